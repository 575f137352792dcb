using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the example's scene on fresh saved progress and plays it through the example's player.
public abstract class GameTest : IDisposable
{
    protected Player player = new Player();

    protected GameTest()
    {
        // Saves go to a temp file, wiped so every test starts from no progress.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "program-tests", "PlayerPrefs.txt");
        PlayerPrefs.DeleteAll();
        Launch();
    }

    // A test that opens the store closes it again.
    public void Dispose()
    {
        // With no prices the store again fails initialization and every purchase.
        VoodooSauce.OpenStore(null);
    }

    protected string Launch()
    {
        Scene.Load();
        return player.Launch();
    }

    protected string Do(params string[] lines)
    {
        return string.Concat(lines.Select(player.Do));
    }

    protected static long Coins { get { return BonusManager.instance.coins; } }
    protected static int CubesLeft { get { return Engine.Objects.Count(o => o.activeSelf && o.GetComponent<Cube>()); } }
    protected static bool ChestShown { get { return GameManager.instance.ChestCamera.gameObject.activeSelf; } }
    protected static GameObject Find(string name) { return Engine.Objects.FirstOrDefault(o => o.name == name); }
    protected static BonusParameter.BonusParam Tool(int index) { return BonusManager.instance.GetBonusList().First(b => b.index == index); }

    protected static string TapOn(Vector3 world)
    {
        // 120 px per world unit around 540 960, z ignored: (1, -0.5) gives "tap 660 900".
        return "tap " + (540 + world.x * 120) + " " + (960 + world.y * 120);
    }

    // Taps the cubes in view until the last one breaks and the chest shows.
    protected void BreakCube()
    {
        // Capped at 1000 taps so a cube that never breaks ends the loop.
        for (int i = 0; i < 1000 && !ChestShown; i++)
        {
            Do(TapOn(Engine.Objects.First(o => o.activeSelf && o.GetComponent<Cube>()).transform.position));
        }
    }

    // Breaks the cube, opens the chest and closes it: the next cube comes.
    protected string FinishCube()
    {
        BreakCube();
        return Do("tap 540 960", "tap 540 960");
    }

    protected void ShowCheats()
    {
        // Each press runs 0.5 s after it, so the ten taps come 0.5 s apart.
        Do(Enumerable.Repeat("press UIManager.HitCheatButton", 10).ToArray());
    }
}
