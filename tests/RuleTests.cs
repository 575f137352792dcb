/*
 * Checks the single rules the gameplay tests depend on: cube size and quota per level, tap power
 * and coin value, tool speed, the spending rule tied to short number display, upgrade prices,
 * chest rewards, the offline cap, store failure and restore, and the cheat timing. Each test
 * begins from the base class's fresh progress, reaches its state through cheats or direct field
 * writes, and traces exact numbers against the game's code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void LevelsGrowTheCubeAndTheCubesToBreak()
    {
        GameManager game = GameManager.instance;
        // Sizes grow by two from the second level up to a maximum of 17.
        Assert.Equal(new[] { 5, 5, 7, 9, 11, 13, 15, 17, 17 }, new[] { 0, 1, 2, 5, 8, 11, 16, 17, 40 }.Select(game.GetSizeForLevel));
        Assert.Equal(5, game.GetCubeForLevel());
        ShowCheats();
        Do("press UIManager.SetLevel 4");
        Assert.Equal(20, game.GetCubeForLevel());
        Do("press UIManager.SetLevel 11");
        Assert.Equal(105, game.GetCubeForLevel());
        // Level 11 is stored as 10; its cube has side 11, so 11³ = 1331 cubes.
        Assert.Equal(1331, CubesLeft);
    }

    [Fact]
    public void TapPowerBreaksTheCubesAroundAndCubeValueAndMultiplierRaiseTheCoins()
    {
        ShowCheats();
        Do("press UIManager.SetGold 1095", "press IAPManager.GiveDiamonds 60");
        Do("press BonusSlot#1.Upgrade", "press BonusSlot#1.Upgrade", "press BonusSlot#0.Upgrade", "press BonusSlot#0.Upgrade");
        Do("press IAPBonusSlot#0.PurchaseBonus", "press IAPBonusSlot#0.PurchaseBonus", "press IAPBonusSlot#0.PurchaseBonus");
        Assert.Equal(9, BonusManager.instance.CubeValue);
        Assert.Equal(626, Coins);
        Do("tap 540 960");
        // One tap breaks 4 cubes at a cube value of 9: 626 + 4 × 9 = 662.
        Assert.Equal(121, CubesLeft);
        Assert.Equal(662, Coins);
        Do("press BonusSlot#0.Upgrade", "tap 540 960");
        Assert.Equal(113, CubesLeft);
        // The next tap breaks 8 cubes for 72 coins, so the upgrade cost 662 + 72 − 109 = 625.
        Assert.Equal(109, Coins);

        // A cube's core, tapped last beside an object that is no cube: only the core breaks.
        FinishCube();
        foreach (GameObject cube in Engine.Objects.Where(o => o.activeSelf && o.CompareTag("Cube")).ToList())
        {
            // Passive hits add no coins, so the only coins counted below come from the tap.
            cube.GetComponent<Cube>().HitFromPassive();
        }
        new GameObject("Wall").AddComponent<BoxCollider>().transform.position = new Vector3(0, 1, 0);
        long coins = Coins;
        Do(TapOn(Vector3.zero));
        // One cube at a value of 9 is paid, and the tapped cube's break shows the chest.
        Assert.Equal(coins + 9, Coins);
        Assert.True(ChestShown);
    }

    [Fact]
    public void ToolsBreakFasterEachLevelAndByATenthOfASecondPastLevelTen()
    {
        FinishCube();
        ShowCheats();
        Do("press UIManager.SetGold 100000");
        for (int i = 1; i < 12; i++)
        {
            Do("press BonusSlot#2.Upgrade");
        }
        Assert.Equal(12, Tool(100).level);
        // Twelve levels bring the pickaxe's break time down to 0.9 s.
        Assert.Equal(0.9f, Find("Tool PICKAXE(Clone)").GetComponent<Bonus>().TimeForBreak, 3);
        Assert.Equal("1 cubes / 0.90s", Find("BonusSlot(Clone)").transform.parent.GetChild(2).GetComponent<BonusSlot>().TimeText.text);
        // Offline income per second is the inverse of the break time.
        Assert.Equal(1 / 0.9f, PassiveGeneration.instance.GetIncomePerSecond(), 3);
    }

    [Fact]
    public void CoinsCanBeSpentWhenTheyShowAsMuchAsThePrice()
    {
        BonusManager bonuses = BonusManager.instance;
        bonuses.coins = 1540;
        // 1540 and 1549 both show as "1.5K", so the spend is allowed; 1600 shows as "1.6K" and is
        // refused.
        Assert.True(bonuses.CanSpendCoins(1549));
        Assert.False(bonuses.CanSpendCoins(1600));
        Assert.False(bonuses.SpendCoins(1600));
        Assert.True(bonuses.SpendCoins(1549));
        // A spend above the exact balance leaves zero, not a negative balance.
        Assert.Equal(0, Coins);
        bonuses.coins = 999;
        // "999" against "1K" is short, but spending exactly 999 is allowed.
        Assert.False(bonuses.CanSpendCoins(1000));
        Assert.True(bonuses.SpendCoins(999));

        // On a device whose decimal separator is a comma, coins of "1.9K" still fall short of a "2K" price
        CultureInfo.CurrentCulture = new CultureInfo("") { NumberFormat = { NumberDecimalSeparator = ",", NumberGroupSeparator = "." } };
        bonuses.coins = 1900;
        Assert.False(bonuses.CanSpendCoins(2000));
        Assert.False(bonuses.SpendCoins(2000));
        // The culture is shared by the whole process, so it is reset for the tests that run after
        // this one.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void NumbersShowShortAndPricesGrowWithTheLevel()
    {
        // long.MaxValue reaches the last unit, Q: divided by 10¹⁷ that gives 92 tenths, shown as
        // "9.2Q".
        Assert.Equal(new[] { "999", "1K", "1.5K", "999.9K", "12.3M", "4B", "9.2Q" }, new long[] { 999, 1000, 1550, 999999, 12345678, 4000000000, long.MaxValue }.Select(n => n.ToShortString()));
        BonusParameter.BonusParam pickaxe = Tool(100);
        Assert.Equal(20, Formulas.GetBonusCost(pickaxe));
        pickaxe.level = 3;
        Assert.Equal(34, Formulas.GetBonusCost(pickaxe));
    }

    [Fact]
    public void ChestsGiveTheNextToolInItsWindowElseADiamondElseCoins()
    {
        FinishCube();
        BreakCube();
        Do("tap 540 960");
        // The second chest falls outside any tool's window, so it gives a diamond.
        Assert.Equal(1, IAPManager.instance.Diamonds);
        Assert.True(Find("Diamond").activeSelf);
        Do("tap 540 960");
        BreakCube();
        long coins = Coins;
        // The third chest gives 100 coins, and the hammer stays locked because level 1 is outside
        // its window.
        Assert.Contains("BonusCoinsText: \"+100\"", Do("tap 540 960"));
        Assert.Equal(coins + 100, Coins);
        Assert.False(Tool(101).unlocked);

        ShowCheats();
        // At stored level 2 (shown as LEVEL 3) the hammer's window opens; tools are turned off so
        // only the taps break cubes.
        Do("tap 540 960", "press UIManager.SetLevel 3", "press UIManager.DeactivateTools");
        BreakCube();
        Do("tap 540 960");
        Assert.True(Tool(101).unlocked);
        Assert.Equal("HAMMER(Clone)", Find("BonusPop").transform.GetChild(0).gameObject.name);
    }

    [Fact]
    public void OfflineEarningsStopAtTwoDays()
    {
        FinishCube();
        Do("quit");
        PlayerPrefs.SetString(PassiveGeneration.PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.AddHours(-100).ToString());
        Assert.Contains("RewardText: \"86.4K\"", Launch());
        // The offline time is capped at two days, 172800 s × 0.5 = 86400 cubes, or 691 full
        // 125-cube cubes after the first one.
        Assert.Equal(1 + 86400 / 125, GameManager.instance.CubeForLevel);
    }

    [Fact]
    public void AFailedPurchaseGivesTheButtonBackAndRestoreGivesTheOwnedNoAds()
    {
        // No Ads is already owned, so buying it again fails as a duplicate transaction.
        VoodooSauce.OpenStore(new Dictionary<string, string> { ["com.moonlight.cube.iap.noads"] = "$2.99" }, "com.moonlight.cube.iap.noads");
        Do("wait 0.1");
        NoAdsSlot noAds = BonusList.instance.NoAdsSlot;
        noAds.PurchaseNoAds();
        // The button shows LOADING until the store's answer arrives on a later frame.
        Assert.Equal("LOADING...", noAds.PurchaseButtonText.text);
        Do("wait 0.1");
        Assert.Equal("$2.99", noAds.PurchaseButtonText.text);
        Assert.True(noAds.PurchaseButton.interactable);
        Assert.False(VoodooSauce.IsPremium());

        // A restore returns owned products as completed purchases, which turns premium on.
        Assert.Contains("NoAdsSlot/PurchaseButton/PurchaseButtonText: \"OWNED\"", Do("press RestoreSlot.Restore"));
        Assert.True(VoodooSauce.IsPremium());
    }

    [Fact]
    public void LevellingUpWhileTheChestShowsGivesTheRewardAndTheNewLevelsCubeOnClosing()
    {
        for (int i = 0; i < GameManager.instance.GetCubeForLevel(); i++)
        {
            FinishCube();
        }
        ShowCheats();
        Do("press UIManager.DeactivateTools");
        BreakCube();
        long coins = Coins;
        Do("press GameManager.LevelUp", "tap 540 960");
        // While the chest shows, a level-up holds back its reward until the pop-up closes.
        Assert.Equal(coins, Coins);
        Do("press GameManager.HideLevelUp true");
        // Passing true pays 600, three times the plain 200 of the level-up test.
        Assert.Equal(coins + 600, Coins);
        Do("tap 540 960", "tap 540 960");
        Assert.False(ChestShown);
        Assert.Equal(0, GameManager.instance.CubeForLevel);
        Assert.Equal(125, CubesLeft);
    }

    [Fact]
    public void CheatsStayClosedWhenTheTapsAreSlow()
    {
        for (int i = 0; i < 10; i++)
        {
            // With 0.1 s between them, ten presses are too slow to open the panel.
            Do("press UIManager.HitCheatButton", "wait 0.1");
        }
        Assert.False(UIManager.instance.CheatPanel.activeSelf);
        Assert.Contains("CheatPanel is off", Do("press BonusManager.GiveCoins"));
    }
}
