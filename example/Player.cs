// The start's player: turns a typed line into a player's taps, drags and button presses, as Lean Touch and the
// scene's buttons deliver them, runs the game on, and tells what changed on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
    /// <summary>
    /// Drags run DragFrames + 1 frames, both ends included: swipe 200 to 880 moves 68 px a frame.
    /// </summary>
    const int DragFrames = 10;
    Dictionary<string, string> screen = new Dictionary<string, string>();

    // What shows at launch, once the first frames have run.
    public string Launch()
    {
        Engine.Run(0.5f);
        // The baseline is the full state, so later changes are measured against it, not against
        // the launch view.
        screen = Screen(false);
        return string.Concat(Screen(true).Values.Select(v => v + "\n"));
    }

    public string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word that is no number reads as 0; too few numbers throw IndexOutOfRangeException.
        float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        string said = "";
        switch (words.FirstOrDefault())
        {
            case null:
                return "";
            case "tap":
                Tap(new Vector3(n[0], n[1], 0));
                break;
            case "swipe":
                Drag(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]), 1);
                break;
            case "twist":
                Drag(new Vector2(540, 960), new Vector2(540 + n[0], 960 + n[1]), 2);
                break;
            case "press":
                said = Press(words[1], words.Length > 2 ? words[2] : "");
                break;
            case "wait":
                Engine.Run(n[0]);
                break;
            case "pause":
            case "resume":
                Engine.Send("OnApplicationFocus", words[0] == "resume");
                Engine.Send("OnApplicationPause", words[0] == "pause");
                break;
            case "quit":
                // No frames run, and the snapshot stays as it was.
                Engine.Send("OnApplicationQuit");
                PlayerPrefs.Save();
                return "";
            default:
                return "unknown: " + line + "\n";
        }
        // Every command but wait adds half a second so delayed effects show; wait runs only its
        // own time.
        if (words[0] != "wait")
        {
            Engine.Run(0.5f);
        }
        return said + Changes();
    }

    // A one-finger tap: down, then up, when Lean Touch's tap event reaches GameManager.FingerTap.
    void Tap(Vector3 point)
    {
        Input.mousePosition = point;
        Input.buttonDown = true;
        Engine.Frame();
        // FingerTap falls between the down frame and the up frame, as Lean Touch reports a tap on
        // release.
        Input.buttonUp = true;
        GameManager.instance.FingerTap();
        Engine.Frame();
    }

    // Fingers dragged together from one point to another: GameManager.FingerDrag for each finger each frame.
    void Drag(Vector2 from, Vector2 to, int fingers)
    {
        List<LeanFinger> down = Enumerable.Range(0, fingers).Select(i => new LeanFinger { StartScreenPosition = from, LastScreenPosition = from, ScreenPosition = from }).ToList();
        LeanTouch.Fingers.AddRange(down);
        Input.buttonDown = true;
        // The first step has no movement: the last and current positions are both from.
        for (int i = 0; i <= DragFrames; i++)
        {
            Input.mousePosition = new Vector2(from.x + (to.x - from.x) * i / DragFrames, from.y + (to.y - from.y) * i / DragFrames);
            foreach (LeanFinger finger in down)
            {
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.ScreenPosition = Input.mousePosition;
                GameManager.instance.FingerDrag(finger);
            }
            Engine.Frame();
        }
        // The fingers go before the release frame, which sees none.
        LeanTouch.Fingers.Clear();
        Input.buttonUp = true;
        Engine.Frame();
    }

    // A button or field of the scene calls its public method, unless it is hidden or turned off.
    string Press(string target, string arg)
    {
        string[] parts = target.Split('.');
        string[] typeAndIndex = parts[0].Split('#');
        // "Type#k" is the k-th component of that type in Engine.Objects order, from 0; no #k means
        // the first.
        int index = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : 0;
        Component component = Engine.Objects.SelectMany(o => o.GetComponents<Component>()).Where(c => c.GetType().Name == typeAndIndex[0]).ElementAtOrDefault(index);
        MethodInfo method = component ? component.GetType().GetMethods().FirstOrDefault(m => m.Name == parts.Last()) : null;
        if (method == null)
        {
            return "nothing to press: " + target + "\n";
        }
        GameObject control = Control(component, method.Name, arg);
        // Blocked when inactive in the hierarchy or when its Button is not interactable; no
        // control means no check.
        if (control && !(control.activeInHierarchy && (!control.GetComponent<Button>() || control.GetComponent<Button>().interactable)))
        {
            return control.name + " is off\n";
        }
        // Every parameter gets the same argument, quotes removed, converted in the invariant
        // culture.
        object[] args = method.GetParameters().Select(p => Convert.ChangeType(arg.Trim('"'), p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        try
        {
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
        return "";
    }

    // The button or field that calls a method in the scene; the cheats' are in the cheat panel.
    static GameObject Control(Component c, string method, string arg)
    {
        UIManager ui = UIManager.instance;
        switch (c.GetType().Name + "." + method)
        {
            case "GameManager.LevelUp": return ui.LevelUpButton.gameObject;
            case "GameManager.HideLevelUp": return (arg == "true" ? ui.SuperLevelUpPopUpButton : ui.LevelUpPopUpButton).gameObject;
            case "GameManager.SetVibrate": return ui.VibrationButton.gameObject;
            case "GameManager.WatchBigBonus": return Engine.Objects.First(o => o.name == "BigBonus").GetComponent<VideoBonusSlot>().WatchButton.gameObject;
            case "GameManager.WatchSmallBonus": return Engine.Objects.First(o => o.name == "SmallBonus").GetComponent<VideoBonusSlot>().WatchButton.gameObject;
            case "PassiveGeneration.GiveNormalReward": return ui.RewardButton.gameObject;
            case "PassiveGeneration.GiveSuperReward": return ui.SuperRewardButton.gameObject;
            case "UIManager.HideTimeWarp": return ui.TimeWarpButton.gameObject;
            case "UIManager.ShowTutorial": return ui.TutorialButton;
            // Never blocked, so these work while the cheat panel is hidden.
            case "UIManager.HitCheatButton": return null;
            case "UIManager.ShowCheatHidden": return null;
            case "BonusSlot.Upgrade": return ((BonusSlot)c).BuyButton.gameObject;
            case "IAPPurchaseSlot.Purchase": return ((IAPPurchaseSlot)c).PurchaseButton.gameObject;
            case "NoAdsSlot.PurchaseNoAds": return ((NoAdsSlot)c).PurchaseButton.gameObject;
            case "IAPBonusSlot.PurchaseBonus": return ((IAPBonusSlot)c).PurchaseButton.gameObject;
            case "RestoreSlot.Restore": return c.gameObject;
            default: return ui.CheatPanel;
        }
    }

    string Changes()
    {
        Dictionary<string, string> now = Screen(false);
        string changes = string.Concat(now.Where(p => !screen.TryGetValue(p.Key, out string was) || was != p.Value).Select(p => p.Value + "\n"));
        // Of the vanished entries only the |active ones print, as "path: gone".
        changes += string.Concat(screen.Keys.Except(now.Keys).Where(k => k.EndsWith("|active")).Select(k => k.Split('|')[0] + ": gone\n"));
        screen = now;
        return changes;
    }

    // Texts, buttons, images, cameras and objects shown or hidden, by path; the cube and the hit effects counted.
    // At launch: what is in view, the canvas's panels shown or hidden, and the images that are not full.
    static Dictionary<string, string> Screen(bool launch)
    {
        Dictionary<string, string> state = new Dictionary<string, string>();
        Dictionary<Transform, string> paths = new Dictionary<Transform, string>();
        foreach (GameObject o in Engine.Objects)
        {
            string path = Path(o.transform, paths);
            bool panel = o.transform.parent && o.transform.parent.gameObject.name == "Canvas";
            // At launch, inactive objects count only when they are direct children of the Canvas.
            if (path == null || (launch && !o.activeInHierarchy && !panel))
            {
                continue;
            }
            if (!launch || panel)
            {
                state[path + "|active"] = path + ": " + (o.activeSelf ? "shown" : "hidden");
            }
            foreach (Component c in o.GetComponents<Component>())
            {
                string value = c is Text text ? "\"" + text.text + "\"" : c is Button button ? (button.interactable ? "on" : "off")
                    : c is Image image && !o.name.EndsWith("Shadow") ? (image.sprite ? image.sprite.name + " " : "") + Math.Round(image.fillAmount * 100) + "%"
                    : c is Camera camera ? camera.backgroundColor.ToString() : null;
                // Only a bare "100%" is dropped at launch; an image with a sprite shows even when
                // full.
                if (value != null && !(launch && value == "100%"))
                {
                    // One entry per component type: a second Text on an object overwrites the
                    // first.
                    state[path + "|" + c.GetType().Name] = path + ": " + value;
                }
            }
        }
        state["|cubes"] = "Cubes left: " + Engine.Objects.Count(o => o.activeSelf && o.GetComponent<Cube>());
        // Throws if no object is named Cube; two decimals hide smaller turns.
        Vector3 facing = Engine.Objects.Last(o => o.name == "Cube").transform.forward;
        state["|facing"] = string.Format(CultureInfo.InvariantCulture, "Cube facing: {0:0.00} {1:0.00} {2:0.00}", facing.x, facing.y, facing.z);
        state["|effects"] = "Hit effects: " + Engine.Objects.Count(o => o.GetComponent<CFX_AutoDestructShuriken>());
        state["|speed"] = "Game speed: x" + Time.timeScale;
        state["|vibrations"] = "Vibrations: " + Handheld.Vibrations;
        return state;
    }

    // Names from the top, "(Clone)" left out, "#k" among same-named siblings; null for the cube and its effects.
    static string Path(Transform t, Dictionary<Transform, string> paths)
    {
        // Memoized per Screen call; null is stored too, and descendants of a null path get null.
        if (!paths.TryGetValue(t, out string path))
        {
            string name = t.gameObject.name.Replace("(Clone)", "");
            string parent = t.parent ? Path(t.parent, paths) : "";
            if (parent == null || name == "CubeBuilder" || name == "HitEffect" || name == "[DOTween]")
            {
                return paths[t] = null;
            }
            // Matched on the raw name, (Clone) included; #k counts from 0 among them, only when
            // there are several. Roots are never numbered.
            List<Transform> namesakes = t.parent ? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(s => s.gameObject.name == t.gameObject.name).ToList() : null;
            if (namesakes != null && namesakes.Count > 1)
            {
                name += "#" + namesakes.IndexOf(t);
            }
            path = paths[t] = parent == "" ? name : parent + "/" + name;
        }
        return path;
    }
}
