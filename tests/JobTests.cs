/*
 * Plays each game feature end to end through the player's text commands and checks what the screen
 * output and game state show afterwards. Each test starts from the base class's fresh saved
 * progress, so every count and coin total below starts from a new 125-cube first cube. Waits
 * advance game time, which drives tools, boosters and the store's delayed answers. Cheats open
 * with ten quick presses and then set gold, levels or tools directly, skipping play the test does
 * not cover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of shared/JOBS.md, played as a player does.
public class JobTests : GameTest
{
    [Fact]
    public void LaunchShowsTheGameAndASecondLaunchKeepsTheProgress()
    {
        // Relaunching over the same saved progress must show a fresh game's screen, with the
        // tutorial, as the first check before anything is saved.
        string screen = Launch();
        Assert.Contains("LevelText: \"LEVEL 1\"", screen);
        Assert.Contains("TutorialPanel: shown", screen);
        // Level 1's cube has side 5, so 5³ = 125 small cubes.
        Assert.Equal(125, CubesLeft);
        ShowCheats();
        Do("press UIManager.SetLevel 2", "press UIManager.HideCheats");
        FinishCube();
        ShowCheats();
        // 40 diamonds less the 20 spent on the first diamond bonus leave the 20 checked after the
        // relaunch; 12345 coins show as "12.3K", with the tenths cut rather than rounded.
        Do("press IAPManager.GiveDiamonds 40", "press IAPBonusSlot#0.PurchaseBonus", "press GameManager.SetVibrate", "press UIManager.SetPremium", "press UIManager.SetGold 12345");
        long coins = Coins;

        // Everything changed above must survive a second launch from the saved file.
        screen = Launch();
        Assert.Contains("LevelText: \"LEVEL 2\"", screen);
        Assert.Contains("CoinsText: \"12.3K\"", screen);
        Assert.Contains("FullCoinsText: \"" + coins + "\"", screen);
        Assert.Contains("DiamondText: \"20\"", screen);
        Assert.Contains("PermanentMultiplierText: \"X1\"", screen);
        Assert.Contains("VibrationButton: VibrationOff", screen);
        Assert.Contains("TutorialPanel: hidden", screen);
        Assert.Equal(1, GameManager.instance.CubeForLevel);
        Assert.Equal(1, Tool(100).level);
        Assert.NotNull(Find("Tool PICKAXE(Clone)"));
        Assert.True(VoodooSauce.IsPremium());
    }

    [Fact]
    public void TapsAndSwipesBreakTheCubesUnderTheFinger()
    {
        // The centre of the 1080×1920 screen hits one cube, worth 1 coin at the base cube value,
        // and the first touch hides the tutorial.
        string changes = Do("tap 540 960");
        Assert.Equal(124, CubesLeft);
        Assert.Equal(1, Coins);
        Assert.Contains("TutorialPanel: hidden", changes);
        Assert.Contains("Hit effects: 1", changes);
        // The hit effect's particle system is alive for its duration of 1 s, so after a one-second
        // wait none remain.
        Assert.Contains("Hit effects: 0", Do("wait 1"));

        int vibrations = Handheld.Vibrations;
        // At y 672 the swipe passes (672 − 960) / 120 = −2.4 world units below the centre, across
        // the cube.
        Do("swipe 200 672 880 672");
        Assert.True(CubesLeft < 120);
        Assert.Equal(2, Handheld.Vibrations - vibrations);
        // The trail follows the finger to its end: (880 − 540) / 120 ≈ 2.83.
        Assert.Equal(2.83f, GameManager.instance.Trail.transform.position.x, 2);
        // Every break so far pays one coin per cube, so the coins equal the cubes gone.
        Assert.Equal(125 - CubesLeft, Coins);
        Assert.Contains("ProgressBar: ", Do("swipe 200 816 880 816"));

        // The screen's corner hits no cube, so the coins stay the same.
        Do("tap 0 0");
        Assert.Equal(125 - CubesLeft, Coins);
    }

    [Fact]
    public void TwoFingersTurnTheCube()
    {
        Transform cube = Find("Cube").transform;
        Do("twist 300 0");
        // A two-finger twist turns the cube's forward axis away from the camera but breaks
        // nothing.
        Assert.True(Math.Abs(cube.forward.x) > 0.3f);
        Assert.Equal(125, CubesLeft);
    }

    [Fact]
    public void TheFirstChestGivesTheFirstToolAndClosingItBuildsTheNextCube()
    {
        BreakCube();
        Assert.Equal(0, CubesLeft);
        Do("tap 540 960");
        Assert.NotNull(Find("Tool PICKAXE(Clone)"));
        // The chest's pop-up holds the won tool's model as its first child.
        Assert.Equal("PICKAXE(Clone)", Find("BonusPop").transform.GetChild(0).gameObject.name);
        Do("tap 540 960");
        Assert.False(ChestShown);
        Assert.Equal(1, GameManager.instance.CubeForLevel);
        // Closing the chest counts one finished cube and builds the next one.
        Assert.True(CubesLeft > 120);
    }

    [Fact]
    public void LevelUpGivesItsRewardAndTheNextLevelsCube()
    {
        // Each pass finishes one cube; the level-up button stays off until the level's quota is
        // met.
        for (int i = 0; i < GameManager.instance.GetCubeForLevel(); i++)
        {
            Assert.False(UIManager.instance.LevelUpButton.interactable);
            FinishCube();
        }
        ShowCheats();
        // Tools are turned off so they break no cubes and add no coins during the coin comparison
        // below.
        Do("press UIManager.DeactivateTools");
        long coins = Coins;
        string popUp = Do("press GameManager.LevelUp");
        Assert.Contains("LevelUpText: \"200\"", popUp);
        Assert.Contains("LevelText: \"LEVEL 2\"", popUp);
        // Passing false takes the plain reward, the 200 shown in the pop-up.
        Do("press GameManager.HideLevelUp false");
        Assert.Equal(coins + 200, Coins);
        Assert.False(UIManager.instance.LevelUpPanel.activeSelf);
        // The next level starts its quota at zero with a new 125-cube cube.
        Assert.Equal(125, CubesLeft);
        Assert.Equal(0, GameManager.instance.CubeForLevel);
    }

    [Fact]
    public void TheShopShowsTheToolsAndAnUpgradeSpendsTheCoins()
    {
        string shop = Launch();
        Assert.Contains("BonusSlot#1/TimeText: \"1 coins / cube\"", shop);
        // Locked tools show the level or levels where a chest can give them, and their price stays
        // hidden as "???".
        Assert.Contains("BonusSlot#2/TimeText: \"Find in level 1\"", shop);
        Assert.Contains("BonusSlot#4/TimeText: \"Find in levels 2-3\"", shop);
        Assert.Contains("BonusSlot#4/BuyButton/BuyButtonText: \"???\"", shop);
        ShowCheats();
        Assert.Contains("BonusSlot#0/BuyButton: on", Do("press UIManager.SetGold 150"));

        // The first upgrade costs 100 of the 150 coins; the 50 left are too few for the next
        // price, so the button turns off and a press on it is refused.
        shop = Do("press BonusSlot#0.Upgrade");
        Assert.Equal(50, Coins);
        Assert.Contains("BonusSlot#0/TimeText: \"2 cubes / tap\"", shop);
        Assert.Contains("BonusSlot#0/BuyButton: off", shop);
        Assert.Equal(1, GameManager.instance.TouchBonusLevel);
        Assert.Contains("BuyButton is off", Do("press BonusSlot#0.Upgrade"));

        shop = Do("press GameManager.UnlockNext", "press GameManager.UnlockNext", "press GameManager.UnlockNext");
        Assert.Contains("BonusSlot#4/BuyButton/BuyButtonText: \"LVL 2\"", shop);
        Assert.Contains("BonusSlot#4/NameText: \"Drill\"", shop);
        // Past the last level the slot shows MAX in place of a price.
        Tool(80).level = 10;
        BonusList.instance.UpdateBonusList();
        Assert.Equal("MAX", Find("BonusSlot(Clone)").GetComponent<BonusSlot>().BuyButtonText.text);
    }

    [Fact]
    public void AnOwnedToolBreaksCubesByItselfForCoins()
    {
        // Finishing the first cube grants the first tool, which then breaks outer cubes on its own
        // timer.
        FinishCube();
        int cubes = CubesLeft;
        long coins = Coins;
        // The extra 0.1 s lets the fifth break fall inside the wait; the leftover time carries
        // over between breaks, so the tool keeps its rate across frames.
        Do("wait 10.1");
        Assert.Equal(cubes - 5, CubesLeft);
        Assert.Equal(coins + 5, Coins);

        ShowCheats();
        Do("press UIManager.DeactivateTools");
        cubes = CubesLeft;
        // With tools off, no time runs toward a break and no cube is lost.
        Do("wait 4");
        Assert.Equal(cubes, CubesLeft);
        Do("press UIManager.ActivateTools", "wait 4");
        Assert.Equal(cubes - 2, CubesLeft);
    }

    [Fact]
    public void OfflineEarningsPayTheToolsIncomeForTheTimeAway()
    {
        FinishCube();
        Do("quit");
        // Saved to the second: 99.5 s ago reads as 99 or 100 s away, both 50 cubes at 0.5 a second
        PlayerPrefs.SetString(PassiveGeneration.PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.AddSeconds(-99.5).ToString());
        int cubes = CubesLeft;
        long coins = Coins;
        Assert.Contains("RewardText: \"50\"", Launch());
        Do("tap 540 960");
        // The offline cubes are broken when the reward panel is touched.
        Assert.Equal(cubes - 50, CubesLeft);
        Do("press PassiveGeneration.GiveNormalReward");
        // The range allows one coin above the reward.
        Assert.InRange(Coins, coins + 50, coins + 51);
        Assert.False(UIManager.instance.RewardPanel.activeSelf);

        Do("pause");
        PlayerPrefs.SetString(PassiveGeneration.PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.AddSeconds(-399.5).ToString());
        // Pausing and resuming also pays offline time: 399 or 400 s at 0.5 a second is 200 cubes.
        Assert.Contains("RewardText: \"200\"", Do("resume"));
        // The 250 offline cubes in all run through two full 125-cube cubes after the first, so the
        // count reaches 3.
        Assert.Equal(3, GameManager.instance.CubeForLevel);
        coins = Coins;
        Do("press PassiveGeneration.GiveSuperReward");
        // The super reward pays twice the 200 shown.
        Assert.InRange(Coins, coins + 400, coins + 401);
    }

    [Fact]
    public void BoostersRaiseTheCubeValueAndGameSpeedForTheirTime()
    {
        // The big booster runs for three minutes, already counting down, and raises the cube value
        // to 3 and the game speed to 2.
        Assert.Contains("BigBonus/WatchButton/WatchButtonText: \"2min 59s\"", Do("press GameManager.WatchBigBonus"));
        Assert.Equal(3, BonusManager.instance.CubeValue);
        Assert.Equal(2, Time.timeScale);
        Do("press GameManager.WatchSmallBonus");
        // The small booster adds 2 more on top, for a cube value of 5.
        Assert.Equal(5, BonusManager.instance.CubeValue);
        Assert.Contains("SmallBonus/WatchButton/WatchButtonText: \"1min\"", Do("wait 60"));
        Assert.Equal(3, BonusManager.instance.CubeValue);
        Do("wait 120");
        // Once both expire, the base value and normal speed return and the big booster can be
        // watched again.
        Assert.Equal(1, BonusManager.instance.CubeValue);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Find("BigBonus").GetComponent<VideoBonusSlot>().WatchButton.interactable);
    }

    [Fact]
    public void TheStoreSellsDiamondsAndNoAdsOnceItOpens()
    {
        // Until the store opens, initialization fails and purchase buttons show UNAVAILABLE and
        // refuse presses.
        Assert.Contains("IAPPurchaseSlot#0/PurchaseButton/PurchaseButtonText: \"UNAVAILABLE\"", Launch());
        Assert.Contains("PurchaseButton is off", Do("press IAPPurchaseSlot#0.Purchase"));
        VoodooSauce.OpenStore(new Dictionary<string, string> { ["com.moonlight.cube.iap.55diamonds"] = "$1.99", ["com.moonlight.cube.iap.noads"] = "$2.99" });
        // The store answers on a later frame, so a short wait lets its initialization reach the
        // slots.
        Assert.Contains("IAPPurchaseSlot#1/PurchaseButton/PurchaseButtonText: \"$1.99\"", Do("wait 0.1"));
        Do("press IAPPurchaseSlot#1.Purchase");
        Assert.Equal(55, IAPManager.instance.Diamonds);
        // After a purchase of consumable diamonds, the button goes back to its price.
        Assert.Equal("$1.99", BonusList.instance.IAPSlots[1].PurchaseButtonText.text);
        Assert.Contains("NoAdsSlot/PurchaseButton/PurchaseButtonText: \"OWNED\"", Do("press NoAdsSlot.PurchaseNoAds"));
        Assert.True(VoodooSauce.IsPremium());
    }

    [Fact]
    public void DiamondsBuyThePermanentMultiplierAndATimeWarp()
    {
        ShowCheats();
        Do("press IAPManager.GiveDiamonds 50");
        // The 50 diamonds are not enough for the time warp at first.
        Assert.Contains("PurchaseButton is off", Do("press IAPBonusSlot#1.PurchaseBonus"));
        Do("press IAPBonusSlot#0.PurchaseBonus", "press IAPBonusSlot#0.PurchaseBonus");
        Assert.Equal("X2", UIManager.instance.PermanentMultiplierText.text);
        Assert.Equal(2, BonusManager.instance.CubeValue);

        FinishCube();
        long coins = Coins;
        Do("press IAPBonusSlot#1.PurchaseBonus");
        long given = Coins - coins;
        // The time warp pays a fixed span of tool income at once; the range allows slack for a
        // cube broken in the same step.
        Assert.InRange(given, 7200, 7210);
        string warp = Do("wait 1");
        Assert.Contains("TimeWarpButtonText: \"COLLECT\"", warp);
        Assert.Contains("TimeWarpRewardText: \"" + given + "\"", warp);
        Do("press UIManager.HideTimeWarp");
        Assert.False(UIManager.instance.TimeWarpPanel.activeSelf);
    }

    [Fact]
    public void TheStarterPackCountsDownItsDayAndThenHides()
    {
        // A fresh starter pack offers one day; the seconds digit is left open because a few
        // seconds may pass before the check.
        Assert.Contains("StarterPackTimer: \"23:59:5", Launch());
        // Backdating the pack's start by 25 hours puts it past its day, so the next launch hides
        // it.
        PlayerPrefs.SetString(UIBuyIAPStarterPack.PLAYER_PREFS_STARTER_PACK, DateTime.UtcNow.AddHours(-25).ToString());
        Launch();
        Assert.False(Find("StarterPack").activeSelf);
    }

    [Fact]
    public void VibrationCanBeTurnedOff()
    {
        int vibrations = Handheld.Vibrations;
        Do("tap 540 960");
        // Each tap vibrates the device once while vibration is on.
        Assert.Equal(vibrations + 1, Handheld.Vibrations);
        Assert.Contains("VibrationButton: VibrationOff", Do("press GameManager.SetVibrate"));
        Do("tap 540 960");
        Assert.Equal(vibrations + 1, Handheld.Vibrations);
        // The setting is saved as an int through PlayerPrefsX under "vibrate".
        Assert.False(PlayerPrefsX.GetBool("vibrate", true));
    }

    [Fact]
    public void TheTutorialShowsAgainUntilTheNextTouch()
    {
        Do("tap 540 960");
        Assert.Contains("TutorialPanel: shown", Do("press UIManager.ShowTutorial"));
        Assert.Contains("TutorialPanel: hidden", Do("swipe 100 100 200 200"));
    }

    [Fact]
    public void CheatsOpenWithTenQuickTaps()
    {
        // Before ten quick presses open the cheat panel, its commands are refused.
        Assert.Contains("CheatPanel is off", Do("press UIManager.SetLevel 4"));
        ShowCheats();
        Assert.True(UIManager.instance.CheatPanel.activeSelf);
        Do("press UIManager.SetLevel 4", "press UIManager.UnlockAllTools", "press UIManager.ChangeCameraColor 00FF00");
        // The level counter is zero-based: SetLevel 4 stores 3, and that level's cube has side 7,
        // giving 7³ = 343 cubes.
        Assert.Equal(3, GameManager.instance.Level);
        Assert.Equal(343, CubesLeft);
        Assert.Equal(10, BonusManager.instance.GetPlayerBonusList().Count);
        Assert.Equal("#00FF00", GameManager.instance.GameCamera.backgroundColor.ToString());
        // Hiding the panel and then opening it through the hidden button shows it again.
        Do("press UIManager.HideUI", "press UIManager.HideCheats", "press UIManager.ShowCheatHidden");
        Assert.True(UIManager.instance.CheatPanel.activeSelf);
        Do("press UIManager.ResetAll");
        Assert.Equal(0, GameManager.instance.Level);
        // A reset goes back to level 0 and the two tools a new game owns.
        Assert.Equal(2, BonusManager.instance.GetPlayerBonusList().Count);
    }
}
