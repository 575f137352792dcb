// The start's scene: what Unity loads from the game's scene file, built in code with blank placeholders for
// the art: the objects that the scripts' fields name, wired as their names say, and the game's data handed over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    // A launch of the game: the scene of a fresh start, on the saved progress.
    public static void Load()
    {
        // Build is handed over rather than called, so the objects are made when Engine.Load runs
        // it, after the phrases below are in place.
        Engine.Reset();
        // These static instances hold their value in the process across calls to Load, so they are
        // emptied before Build creates new manager objects.
        BonusManager.instance = null;
        IAPManager.instance = null;
        // The phrase table is a flat JSON object of string keys to string texts; a missing or
        // malformed file throws here, before any scene object exists.
        LeanLocalization.Phrases = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(DataPath("Phrases.json")));
        Engine.Load(Build);
    }

    /// <summary>
    /// Data files are looked up in a Data folder beside the program's binaries, not in the working
    /// directory, so the program finds them from wherever it is started.
    /// </summary>
    static string DataPath(string file) { return Path.Combine(AppContext.BaseDirectory, "Data", file); }

    /// <summary>
    /// A new named object under parent, or at the root when parent is null. It returns a T the
    /// object already carries, such as the Transform every Unity GameObject starts with, instead of
    /// adding a second one. Objects made with active false start hidden, and in Unity their scripts
    /// get no Awake until they are shown.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// A button is an Image object with a Button on the same GameObject.
    /// </summary>
    static Button NewButton(string name, Transform parent)
    {
        return Add<Image>(name, parent).gameObject.AddComponent<Button>();
    }

    /// <summary>
    /// The panel is made hidden and the popup is made as its child, so showing the panel shows the
    /// popup. The panel goes back through out and the popup is returned for the caller to fill:
    /// "Reward" gives RewardPanel holding RewardPopUp.
    /// </summary>
    static Transform PopUp(string name, Transform parent, out GameObject panel)
    {
        panel = Add<RectTransform>(name + "Panel", parent, false).gameObject;
        return Add<RectTransform>(name + "PopUp", panel.transform);
    }

    // Managers first, so that each Start finds what the others load (IAPManager's multiplier before the offline
    // reward, GameManager's level before the shop's slots); each Awake only needs GameManager before BonusManager.
    static void Build()
    {
        // The game camera sits 20 units in front of the origin. An orthographic size of 8 frames
        // 16 units of height.
        Camera gameCamera = Add<Camera>("GameCamera");
        gameCamera.transform.position = new Vector3(0, 0, -20);
        gameCamera.orthographicSize = 8;
        gameCamera.backgroundColor = new Color(0.2f, 0.3f, 0.5f);
        // The chest camera starts hidden, 1000 units along x, where the chest is placed below, so
        // the chest stays out of the game camera's view.
        Camera chestCamera = Add<Camera>("ChestCamera", null, false);
        chestCamera.transform.position = new Vector3(1000, 0, -20);
        chestCamera.orthographicSize = 8;

        Add<IAPManager>("IAPManager");

        GameManager game = Add<GameManager>("GameManager");
        game.GameCamera = gameCamera;
        game.ChestCamera = chestCamera;
        game.cameras = new[] { gameCamera, chestCamera };
        game.Trail = Add<TrailRenderer>("Trail");
        game.Chest = Add<Chest>("Chest");
        game.Chest.gameObject.tag = "Chest";
        game.Chest.transform.position = new Vector3(1000, 0, 0);
        // A 4-unit box collider gives the chest a volume that raycasts can hit.
        game.Chest.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        game.Chest.TopChest = Add<RectTransform>("TopChest", game.Chest.transform);
        game.Chest.TopChest.localPosition = new Vector3(0, 1, 0);
        game.Chest.BonusPop = Add<RectTransform>("BonusPop", game.Chest.transform);
        game.Chest.Diamond = Add<RectTransform>("Diamond", game.Chest.transform, false).gameObject;
        game.Chest.Coin = Engine.Prefab(new GameObject("Coin"));
        game.Chest.Particles = new List<GameObject>();

        // The stub's JsonUtility skips fields that hold engine objects, so each tool's prefab,
        // icon and unlockObject are filled in here by the loop, keyed by its id.
        BonusParameter parameters = JsonUtility.FromJson<BonusParameter>(File.ReadAllText(DataPath("BonusParameters.json")));
        foreach (BonusParameter.BonusParam param in parameters.bonus)
        {
            // Each tool's prefab carries a Bonus whose index is copied from the JSON entry.
            param.prefab = Engine.Prefab(new GameObject("Tool " + param.id).AddComponent<Bonus>());
            param.prefab.index = param.index;
            param.icon = new Sprite { name = param.id };
            param.unlockObject = Engine.Prefab(new GameObject(param.id));
        }
        Add<BonusManager>("BonusManager").BonusParameters = parameters;
        Add<PassiveGeneration>("PassiveGeneration");

        CubeBuilder builder = Add<CubeBuilder>("CubeBuilder");
        // Small cubes get a BoxCollider so that they can be hit by raycasts. CubeBuilder
        // instantiates this prefab once for every cell of the big cube.
        builder.CubePrefab = Engine.Prefab(new GameObject("SmallCube").AddComponent<Cube>());
        builder.CubePrefab.gameObject.AddComponent<BoxCollider>();
        // Cube.Hit instantiates this effect at each broken cube's place. The ParticleSystem, with
        // its duration, and the auto-destruct script are what clear the copies away.
        builder.HitEffect = new GameObject("HitEffect");
        builder.HitEffect.AddComponent<ParticleSystem>();
        builder.HitEffect.AddComponent<CFX_AutoDestructShuriken>();
        Engine.Prefab(builder.HitEffect);

        // The canvas comes last because its UI fields point at the camera and manager made above.
        BuildCanvas(gameCamera, game);
    }

    static void BuildCanvas(Camera gameCamera, GameManager game)
    {
        Transform canvas = Add<RectTransform>("Canvas");
        UIManager ui = canvas.gameObject.AddComponent<UIManager>();
        ui.GameCamera = gameCamera;
        RectTransform content = Add<RectTransform>("Content", canvas);
        // The content root is the only entry in GameManager's canvasContent array.
        game.canvasContent = new[] { content };
        ui.LevelText = Add<Text>("LevelText", content);
        ui.CoinsText = Add<Text>("CoinsText", content);
        ui.FullCoinsText = Add<Text>("FullCoinsText", content);
        // The bonus coins text, the permanent multiplier box and the cheat panel start hidden; the
        // rest of the HUD starts shown.
        ui.BonusCoinsText = Add<Text>("BonusCoinsText", content, false);
        ui.DiamondText = Add<Text>("DiamondText", Add<RectTransform>("Diamonds", content));
        ui.PermanentMultiplierContainer = Add<RectTransform>("PermanentMultiplier", content, false).gameObject;
        ui.PermanentMultiplierText = Add<Text>("PermanentMultiplierText", ui.PermanentMultiplierContainer.transform);
        ui.ProgressBarContainer = Add<RectTransform>("ProgressBarContainer", content).gameObject;
        ui.ProgressBar = Add<Image>("ProgressBar", ui.ProgressBarContainer.transform);
        ui.ProgressBarShadow = Add<Image>("ProgressBarShadow", ui.ProgressBarContainer.transform);
        ui.LevelUpButton = NewButton("LevelUpButton", content);
        ui.LevelUpButtonShadow = Add<Image>("LevelUpButtonShadow", content);
        ui.VibrationButton = NewButton("VibrationButton", content);
        ui.VibrationButtonImage = ui.VibrationButton.image;
        ui.VibrationOn = new Sprite { name = "VibrationOn" };
        ui.VibrationOff = new Sprite { name = "VibrationOff" };
        ui.TutorialButton = NewButton("TutorialButton", content).gameObject;
        UIBuyIAPStarterPack starterPack = Add<UIBuyIAPStarterPack>("StarterPack", content);
        starterPack.references.descriptionText = Add<Text>("StarterPackTimer", starterPack.transform);
        // There are two video bonus slots: the big one lasts 180 seconds and the small one 60.
        VideoBonus("BigBonus", true, 180, content);
        VideoBonus("SmallBonus", false, 60, content);

        ui.ScrollView = Add<RectTransform>("ScrollView", content).gameObject;
        // BonusList's Start copies SlotPrefab once per tool under the Tools container, so the slot
        // built here is only a template.
        BonusList list = ui.ScrollView.AddComponent<BonusList>();
        list.Content = Add<RectTransform>("Tools", ui.ScrollView.transform);
        BonusSlot toolSlot = Add<BonusSlot>("BonusSlot");
        toolSlot.NameText = Add<Text>("NameText", toolSlot.transform);
        toolSlot.TimeText = Add<Text>("TimeText", toolSlot.transform);
        toolSlot.Icon = Add<Image>("Icon", toolSlot.transform);
        toolSlot.Background = Add<Image>("Background", toolSlot.transform);
        toolSlot.BuyButton = NewButton("BuyButton", toolSlot.transform);
        toolSlot.BuyButtonShadow = Add<Image>("BuyButtonShadow", toolSlot.transform);
        toolSlot.BuyButtonText = Add<Text>("BuyButtonText", toolSlot.BuyButton.transform);
        toolSlot.LockedIcon = new Sprite { name = "Locked" };
        list.SlotPrefab = Engine.Prefab(toolSlot);

        Transform store = Add<RectTransform>("Store", ui.ScrollView.transform);
        // The packs and the free amounts pair by position, so both arrays must keep the same
        // length and order: Diamonds_20 gets 0 free, Diamonds_55 gets 5, and so on to
        // Diamonds_1300 with 300.
        AvailableIAP[] packs = { AvailableIAP.Diamonds_20, AvailableIAP.Diamonds_55, AvailableIAP.Diamonds_115, AvailableIAP.Diamonds_240, AvailableIAP.Diamonds_625, AvailableIAP.Diamonds_1300 };
        int[] free = { 0, 5, 15, 40, 125, 300 };
        list.IAPSlots = packs.Select((id, i) =>
        {
            IAPPurchaseSlot slot = Add<IAPPurchaseSlot>("IAPPurchaseSlot", store);
            slot.id = id;
            slot.Free = free[i];
            slot.Subtitle = Add<Text>("Subtitle", slot.transform);
            slot.PurchaseButton = NewButton("PurchaseButton", slot.transform);
            slot.PurchaseButtonShadow = Add<Image>("PurchaseButtonShadow", slot.transform);
            slot.PurchaseButtonText = Add<Text>("PurchaseButtonText", slot.PurchaseButton.transform);
            return slot;
        }).ToArray();
        list.NoAdsSlot = Add<NoAdsSlot>("NoAdsSlot", store);
        list.NoAdsSlot.PurchaseButton = NewButton("PurchaseButton", list.NoAdsSlot.transform);
        list.NoAdsSlot.PurchaseButtonShadow = Add<Image>("PurchaseButtonShadow", list.NoAdsSlot.transform);
        list.NoAdsSlot.PurchaseButtonText = Add<Text>("PurchaseButtonText", list.NoAdsSlot.PurchaseButton.transform);
        // The restore button goes into the store but not into BonusList's fields, so nothing here
        // refreshes it.
        NewButton("RestoreSlot", store).gameObject.AddComponent<RestoreSlot>();
        // Multiplier is a MULTIPLIER bonus of value 1 for 20, and TimeWarp is a PASSIVE bonus of
        // value 4 for 10. These are the only two slots that UpdateIAPBonuses refreshes.
        list.IAPBonusSlots = new[] { IAPBonus("Multiplier", IAPBonusType.MULTIPLIER, 1, 20, store), IAPBonus("TimeWarp", IAPBonusType.PASSIVE, 4, 10, store) };

        // The same popUp variable is reused for each popup. Only the panels and the popups' parts
        // are kept in UIManager's fields.
        Transform popUp = PopUp("Reward", canvas, out ui.RewardPanel);
        ui.RewardPopUp = popUp.gameObject;
        ui.RewardText = Add<Text>("RewardText", popUp);
        ui.RewardButton = NewButton("RewardButton", popUp);
        ui.SuperRewardButton = NewButton("SuperRewardButton", popUp);
        popUp = PopUp("LevelUp", canvas, out ui.LevelUpPanel);
        ui.LevelUpPopUp = popUp.gameObject;
        ui.LevelUpText = Add<Text>("LevelUpText", popUp);
        ui.LevelUpPopUpButton = NewButton("LevelUpPopUpButton", popUp);
        ui.SuperLevelUpPopUpButton = NewButton("SuperLevelUpPopUpButton", popUp);
        popUp = PopUp("TimeWarp", canvas, out ui.TimeWarpPanel);
        ui.TimeWarpPopUp = popUp.gameObject;
        ui.TimeWarpRewardText = Add<Text>("TimeWarpRewardText", popUp);
        ui.TimeWarpButton = NewButton("TimeWarpButton", popUp);
        ui.TimeWarpButtonText = Add<Text>("TimeWarpButtonText", ui.TimeWarpButton.transform);
        // The tutorial panel starts shown, while the cheat panel starts hidden.
        ui.TutorialPanel = Add<RectTransform>("TutorialPanel", canvas).gameObject;
        ui.CheatPanel = Add<RectTransform>("CheatPanel", canvas, false).gameObject;
    }

    /// <summary>
    /// The slot is not returned or stored; it is only parented under the content.
    /// </summary>
    static void VideoBonus(string name, bool bigBonus, float seconds, Transform parent)
    {
        VideoBonusSlot slot = Add<VideoBonusSlot>(name, parent);
        slot.BigBonus = bigBonus;
        slot.BonusTimeSeconds = seconds;
        slot.WatchButton = NewButton("WatchButton", slot.transform);
        slot.WatchButtonText = Add<Text>("WatchButtonText", slot.WatchButton.transform);
        slot.WatchButtonShadow = Add<Image>("WatchButtonShadow", slot.transform);
    }

    static IAPBonusSlot IAPBonus(string name, IAPBonusType type, int value, long price, Transform parent)
    {
        IAPBonusSlot slot = Add<IAPBonusSlot>(name, parent);
        slot.Type = type;
        slot.BonusValue = value;
        slot.Price = price;
        slot.PurchaseButton = NewButton("PurchaseButton", slot.transform);
        slot.PurchaseButtonShadow = Add<Image>("PurchaseButtonShadow", slot.transform);
        slot.PurchaseButtonText = Add<Text>("PurchaseButtonText", slot.PurchaseButton.transform);
        // The price label starts as the plain number, for example "20", not the short form.
        slot.PurchaseButtonText.text = price.ToString();
        return slot;
    }
}
