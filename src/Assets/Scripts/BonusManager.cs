/*
 * Keeps one persistent BonusManager that owns the player's coin balance and the runtime state of
 * every bonus; Skin holds per-skin display data. On Awake it copies each configured BonusParam,
 * restores its unlock state and level from PlayerPrefs, and spawns a Bonus instance for owned
 * entries with index 100 or more and a level above 0. Index 90 feeds the cube value and index 80
 * feeds the touch level in GameManager. Unlock, upgrade, hide, show and reset calls then keep
 * bonusList, bonusPlayerList, activeBonuses and PlayerPrefs in step. Coin changes, unlocks and
 * upgrades call BonusList.UpdateBonusList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class BonusManager : MonoBehaviour {

    /// <summary>
    /// Set by the first instance's Awake; later copies destroy themselves, so other scripts reach
    /// the manager through this field.
    /// </summary>
    public static BonusManager instance;

    /// <summary>
    /// Configured asset. Its entries are copied at startup, so runtime changes to levels and
    /// unlocks go to the copies and not to the asset.
    /// </summary>
    public BonusParameter BonusParameters;

    /// <summary>
    /// Runtime copy of every configured bonus in asset order; GetNextBonus and the index lookups
    /// walk it.
    /// </summary>
    List<BonusParameter.BonusParam> bonusList;
    /// <summary>
    /// Bonuses the player owns. At startup it holds the same objects as bonusList. Entries are
    /// appended on unlock, and those with index 100 and above are removed by ResetApp.
    /// </summary>
    List<BonusParameter.BonusParam> bonusPlayerList;

    /// <summary>
    /// Key prefix with the bonus index appended, holding that bonus's level. Having the key at all
    /// marks the bonus as unlocked on the next load, even with a stored level of 0.
    /// </summary>
    public static string PLAYER_PREFS_BONUS = "PLAYER_PREFS_BONUS_";
    /// <summary>
    /// Coins are saved as a string because the balance is a long, which PlayerPrefs cannot store as
    /// an int.
    /// </summary>
    public static string PLAYER_PREFS_COINS = "PLAYER_PREFS_COINS";
    public static string PLAYER_PREFS_BONUS_SKIN = "PLAYER_PREFS_BONUS_SKIN_";
    public static string PLAYER_PREFS_BONUS_CURRENT_SKIN = "PLAYER_PREFS_BONUS_SKIN_";

    /// <summary>
    /// Spawned Bonus objects in the scene; upgrades find the existing one for a bonus by matching
    /// Bonus.index.
    /// </summary>
    List<Bonus> activeBonuses = new List<Bonus>();

    /// <summary>
    /// Static int, so it is 0 unless assigned elsewhere; its saved key is seeded on a fresh save.
    /// </summary>
    public static int FIRST_BONUS_INDEX;

    long _coins;
    public long coins
    {
        get
        {
            return _coins;
        }
        set
        {
            _coins = value;
            // Negative results are clamped to 0 before saving, for example when SpendCoins accepts
            // a price slightly above the exact balance.
            if(_coins < 0)
            {
                _coins = 0;
            }
            // Every assignment saves and then refreshes the bonus list and the coin display, so
            // the setter needs BonusList.instance and UIManager.instance to exist.
            PlayerPrefs.SetString(PLAYER_PREFS_COINS, _coins.ToString());
            BonusList.instance.UpdateBonusList();
            UIManager.instance.UpdateCoins(_coins);
        }
    }

    /// <summary>
    /// Level of the bonus with index 90, added to the base value of 1 in both cube value getters.
    /// </summary>
    int cubeBonusLevel = 0;
    int cubeValue = 1;

    /// <summary>
    /// Cube value without the temporary boosts: (1 + cubeBonusLevel) times the permanent
    /// multiplier, which is treated as 1 when it is 0 or negative.
    /// </summary>
    public int NoBoosterCubeValue
    {
        get
        {
            int cube = cubeValue + cubeBonusLevel;
            return cube * Mathf.Max(IAPManager.instance.PermanentMultiplier, 1);
        }
    }
    public int CubeValue
    {
        get
        {
            int cube = cubeValue + cubeBonusLevel;
            // Boosts do not multiply together: both active give x5, big alone x3, small alone x2.
            // With cubeBonusLevel 2 and both boosts the value is (1 + 2) * 5 = 15, and a permanent
            // multiplier of 2 makes it 30.
            if(GameManager.instance.BigBonus && GameManager.instance.SmallBonus)
            {
                cube = cube * 5;
            }
            else if(GameManager.instance.BigBonus)
            {
                cube = cube * 3;
            }
            else if(GameManager.instance.SmallBonus)
            {
                cube = cube * 2;
            }
            return cube * Mathf.Max(IAPManager.instance.PermanentMultiplier, 1);
        }
    }

    void Awake()
    {
        // Only the first manager loads saves and survives scene loads; any later copy destroys its
        // own GameObject.
        if (instance == null)
        {
            // Data is loaded before instance is set. It may write to GameManager.instance, so
            // GameManager must already be available at this point.
            InitializePlayerDatas();
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Awake set _coins directly, without the setter's side effects. Start, which Unity runs
        // after the Awake calls in the scene, passes the same value through the setter so the
        // save, the bonus list and the coin display are updated.
        string savedCoins = PlayerPrefs.GetString(PLAYER_PREFS_COINS, "0");
        coins = long.Parse(savedCoins);
    }
    
    void InitializePlayerDatas()
    {
        string savedCoins = PlayerPrefs.GetString(PLAYER_PREFS_COINS, "0");
        _coins = long.Parse(savedCoins);

        // A missing key for the first bonus means a fresh save. That bonus is stored at level 1
        // before the loop and is then read back as unlocked.
        bool hasKeyForFirstBonus = PlayerPrefs.HasKey(PLAYER_PREFS_BONUS + FIRST_BONUS_INDEX);
        if(!hasKeyForFirstBonus)
        {
            CreateFirstPlayerDatas();
        }

        bonusPlayerList = new List<BonusParameter.BonusParam>();

        bonusList = new List<BonusParameter.BonusParam>();
        foreach (BonusParameter.BonusParam bonusParam in BonusParameters.bonus)
        {
            // The copy constructor leaves the ScriptableObject asset unchanged while levels and
            // unlocks are edited at runtime.
            BonusParameter.BonusParam param = new BonusParameter.BonusParam(bonusParam);
            bonusList.Add(param);
            // A bonus is owned if a saved level exists or the asset marks it unlocked; the saved
            // level overrides the asset level.
            if (PlayerPrefs.HasKey(PLAYER_PREFS_BONUS + param.index) || param.unlocked)
            {
                param.level = PlayerPrefs.GetInt(PLAYER_PREFS_BONUS + param.index, param.level);
                param.unlocked = true;

                // Only indexes 100 and above get a scene object; lower indexes are passive
                // upgrades applied just below.
                if(param.level > 0 && param.index >= 100)
                {
                    Bonus bonus = Instantiate(param.prefab);
                    float timeToBreak = param.timeToBreak;
                    // Break time shrinks by reductionPerLevel for levels 2 to 10, then by a fixed
                    // 0.1 per level. With timeToBreak 2 and reductionPerLevel 0.1, level 5 gives 2
                    // - 0.4 = 1.6 and level 13 gives 2 - 0.9 - 0.3 = 0.8. No lower bound is
                    // applied.
                    if(param.level <= 10)
                    {
                        timeToBreak -= param.reductionPerLevel * (param.level - 1);
                    }
                    else
                    {
                        timeToBreak -= param.reductionPerLevel * 9;
                        timeToBreak -= 0.1f * (param.level - 10);
                    }
                    bonus.TimeForBreak = timeToBreak;
                    bonus.Level = param.level;
                    bonus.CubeDestroy = param.cubeDestroy;
                    activeBonuses.Add(bonus);
                }

                if(param.index == 90)
                {
                    cubeBonusLevel = param.level;
                }
                if(param.index == 80)
                {
                    GameManager.instance.TouchBonusLevel = param.level;
                }

                bonusPlayerList.Add(param);
            }
            else
            {
                // Locked bonuses start at level 0 whatever the asset says.
                param.level = 0;
                param.unlocked = false;
            }
            if (param.prefab)
            {
                // The prefab carries the bonus index, so spawned copies can be matched to
                // bonusList entries by index.
                param.prefab.index = param.index;
                float timeToBreak = param.timeToBreak;
                if(param.level <= 10)
                {
                    timeToBreak -= param.reductionPerLevel * (param.level - 1);
                }
                else
                {
                    timeToBreak -= param.reductionPerLevel * 9;
                    timeToBreak -= 0.1f * (param.level - 10);
                }
                param.prefab.TimeForBreak = param.timeToBreak;
            }

        }
    }

    void CreateFirstPlayerDatas()
    {
        PlayerPrefs.SetInt(PLAYER_PREFS_BONUS + FIRST_BONUS_INDEX, 1);
    }

    /// <summary>
    /// Returns the live list, so changes callers make to its entries affect the manager.
    /// </summary>
    public List<BonusParameter.BonusParam> GetBonusList()
    {
        return bonusList;
    }

    public List<BonusParameter.BonusParam> GetPlayerBonusList()
    {
        return bonusPlayerList;
    }

    /// <summary>
    /// Returns the first locked entry in asset order, or null once everything is unlocked.
    /// </summary>
    public BonusParameter.BonusParam GetNextBonus()
    {
        foreach(BonusParameter.BonusParam param in bonusList)
        {
            if(param.unlocked == false)
            {
                return param;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when no entry has the index.
    /// </summary>
    public GameObject GetUnlockObjectForIndex(int index)
    {
        foreach(BonusParameter.BonusParam param in bonusList)
        {
            if(param.index == index)
            {
                return param.unlockObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Ignores bonuses that are already owned, matched by id. Otherwise it raises the level to at
    /// least 1, saves it and refreshes the bonus list. It spawns no scene object; UnlockAllTools
    /// does that afterwards.
    /// </summary>
    public void UnlockBonus(BonusParameter.BonusParam bonus)
    {
        foreach (BonusParameter.BonusParam param in bonusPlayerList)
        {
            if (param.id == bonus.id)
            {
                return;
            }
        }
        bonus.unlocked = true;
        bonus.level = Mathf.Max(1, bonus.level);
        bonusPlayerList.Add(bonus);


        PlayerPrefs.SetInt(PLAYER_PREFS_BONUS + bonus.index, bonus.level);
        BonusList.instance.UpdateBonusList();

    }

    public void GiveCoins()
    {
        coins += 5000;
    }

    /// <summary>
    /// Unlocks the first entry with the given index and saves it at level 0, so it shows as owned
    /// but not yet upgraded, and reports an analytics event.
    /// </summary>
    public void UnlockBonusFromIndex(int index)
    {
        for (int i = 0; i < bonusList.Count; i++)
        {
            BonusParameter.BonusParam param = bonusList[i];
            if (param.index == index)
            {

                param.unlocked = true;
                bonusPlayerList.Add(param);

                PlayerPrefs.SetInt(PLAYER_PREFS_BONUS + param.index, 0);
                BonusList.instance.UpdateBonusList();
                Dictionary<string, object> args = new Dictionary<string, object>();
                args["Index"] = param.index;
                args["ID"] = param.id;
                VoodooSauce.TrackCustomEvent("Unlocked Tool", args);
                // Index 100 is raised one level right away and saved, then its scene object is
                // updated or spawned so it is usable at once. Other indexes remain saved at level
                // 0.
                if (param.index == 100)
                {
                    param.level++;
                    PlayerPrefs.SetInt(PLAYER_PREFS_BONUS + param.index, param.level);
                    BonusList.instance.UpdateBonusList();
                    Dictionary<string, object> args2 = new Dictionary<string, object>();
                    args2["Index"] = param.index;
                    args2["ID"] = param.id;
                    args2["Level"] = param.level;
                    VoodooSauce.TrackCustomEvent("Upgraded Tool", args2);

                    // An existing instance is retuned in place; a new one is spawned only when
                    // none is found.
                    Bonus thisBonus = null;
                    foreach(Bonus bonus in activeBonuses)
                    {
                        if(bonus.index == param.index)
                        {
                            thisBonus = bonus;
                            break;
                        }
                    }
                    if(thisBonus != null)
                    {
                        float timeToBreak = param.timeToBreak;
                        if(param.level <= 10)
                        {
                            timeToBreak -= param.reductionPerLevel * (param.level - 1);
                        }
                        else
                        {
                            timeToBreak -= param.reductionPerLevel * 9;
                            timeToBreak -= 0.1f * (param.level - 10);
                        }
                        thisBonus.TimeForBreak = timeToBreak;
                        thisBonus.Level = param.level;
                        thisBonus.CubeDestroy = param.cubeDestroy;
                    }
                    else
                    {
                        if (param.level > 0 && param.index >= 100)
                        {
                            Bonus bonus = Instantiate(param.prefab);
                            float timeToBreak = param.timeToBreak;
                            if (param.level <= 10)
                            {
                                timeToBreak -= param.reductionPerLevel * (param.level - 1);
                            }
                            else
                            {
                                timeToBreak -= param.reductionPerLevel * 9;
                                timeToBreak -= 0.1f * (param.level - 10);
                            }
                            bonus.TimeForBreak = timeToBreak;
                            bonus.Level = param.level;
                            bonus.CubeDestroy = param.cubeDestroy;
                            activeBonuses.Add(bonus);
                        }

                        if (param.index == 90)
                        {
                            cubeBonusLevel = param.level;
                        }
                        if (param.index == 80)
                        {
                            GameManager.instance.TouchBonusLevel = param.level;
                        }
                    }

                    BonusList.instance.UpdateIAPBonuses();

                }
                // Stops at the first match, so a repeated index unlocks only the first entry.
                break;

            }
        }

    

    }


    /// <summary>
    /// Requires the bonus to be unlocked and affordable. The cost comes from Formulas.GetBonusCost
    /// with the level before the increment.
    /// </summary>
    public void UpgradeBonus(BonusParameter.BonusParam bonus)
    {
        if(bonus.unlocked && CanSpendCoins(Formulas.GetBonusCost(bonus)))
        {
            SpendCoins(Formulas.GetBonusCost(bonus));
            bonus.level++;

            PlayerPrefs.SetInt(PLAYER_PREFS_BONUS + bonus.index, bonus.level);
            BonusList.instance.UpdateBonusList();
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["Index"] = bonus.index;
            args["ID"] = bonus.id;
            args["Level"] = bonus.level;
            VoodooSauce.TrackCustomEvent("Upgraded Tool", args);
            // Recomputes the break time for the new level on the existing instance. If there is
            // none, it spawns one for index 100 or above, as on a first upgrade from level 0.
            // Indexes 90 and 80 never spawn, so they always reach the branch that applies the new
            // level to the cube value or the touch level.
            Bonus thisBonus = null;
            foreach(Bonus activeBonus in activeBonuses)
            {
                if(activeBonus.index == bonus.index)
                {
                    thisBonus = activeBonus;
                    break;
                }
            }
            if(thisBonus != null)
            {
                float timeToBreak = bonus.timeToBreak;
                if(bonus.level <= 10)
                {
                    timeToBreak -= bonus.reductionPerLevel * (bonus.level - 1);
                }
                else
                {
                    timeToBreak -= bonus.reductionPerLevel * 9;
                    timeToBreak -= 0.1f * (bonus.level - 10);
                }
                thisBonus.TimeForBreak = timeToBreak;
                thisBonus.Level = bonus.level;
                thisBonus.CubeDestroy = bonus.cubeDestroy;
            }
            else
            {
                if(bonus.level > 0 && bonus.index >= 100)
                {
                    Bonus newBonus = Instantiate(bonus.prefab);
                    float timeToBreak = bonus.timeToBreak;
                    if(bonus.level <= 10)
                    {
                        timeToBreak -= bonus.reductionPerLevel * (bonus.level - 1);
                    }
                    else
                    {
                        timeToBreak -= bonus.reductionPerLevel * 9;
                        timeToBreak -= 0.1f * (bonus.level - 10);
                    }
                    newBonus.TimeForBreak = timeToBreak;
                    newBonus.Level = bonus.level;
                    newBonus.CubeDestroy = bonus.cubeDestroy;
                    activeBonuses.Add(newBonus);
                }
                if (bonus.index == 90)
                {
                    cubeBonusLevel = bonus.level;
                }
                if(bonus.index == 80)
                {
                    GameManager.instance.TouchBonusLevel = bonus.level;
                }
            }
        }
    }

    /// <summary>
    /// Deducts the price if affordable and returns whether it did. When the exact balance is short,
    /// both amounts are also compared in their shortened display form. If both end in the same unit
    /// character from Extensions.StringUnits, the figures before it are parsed with commas read as
    /// dots and then compared. For example, if both display as 1.50 with the same unit, the
    /// purchase goes through even when the exact balance is slightly lower, and the setter clamps
    /// the result to 0.
    /// </summary>
    public bool SpendCoins(long price)
    {
        string priceString = price.ToShortString();
        string coinString = _coins.ToShortString();
        List<string> unitList = new List<string>(Extensions.StringUnits);
        if(_coins >= price)
        {
            coins -= price;
            return true;
        }
        else if(unitList.Contains(priceString.Substring(priceString.Length - 1)) && unitList.Contains(coinString.Substring(coinString.Length - 1)))
        {
            if(priceString.Substring(priceString.Length - 1).Equals(coinString.Substring(coinString.Length - 1)))
            {
                string coinsStr = coinString.Replace(",", ".").Substring(0, coinString.Length - 1);
                string priceStr = priceString.Replace(",", ".").Substring(0, priceString.Length - 1);
                float parsedCoins = float.Parse(coinsStr, System.Globalization.CultureInfo.InvariantCulture);
                float parsedPrice = float.Parse(priceStr, System.Globalization.CultureInfo.InvariantCulture);
                if(parsedCoins >= parsedPrice)
                {
                    coins -= price;
                    return true;
                }
                
            }
            
            return false;
        }
        return false;
    }

    /// <summary>
    /// Same test as SpendCoins without deducting. The two must stay identical so that an enabled
    /// buy button leads to a purchase that succeeds.
    /// </summary>
    public bool CanSpendCoins(long price)
    {
        string priceString = price.ToShortString();
        string coinString = _coins.ToShortString();
        List<string> unitList = new List<string>(Extensions.StringUnits);
        if(_coins >= price)
        {
            return true;
        }
        else if(unitList.Contains(priceString.Substring(priceString.Length - 1)) && unitList.Contains(coinString.Substring(coinString.Length - 1)))
        {
            if (priceString.Substring(priceString.Length - 1).Equals(coinString.Substring(coinString.Length - 1)))
            {
                string coinsStr = coinString.Replace(",", ".").Substring(0, coinString.Length - 1);
                string priceStr = priceString.Replace(",", ".").Substring(0, priceString.Length - 1);
                float parsedCoins = float.Parse(coinsStr, System.Globalization.CultureInfo.InvariantCulture);
                float parsedPrice = float.Parse(priceStr, System.Globalization.CultureInfo.InvariantCulture);
                if (parsedCoins >= parsedPrice)
                {
                    return true;
                }

            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Calls ResetBonus on every spawned bonus; the objects themselves are kept.
    /// </summary>
    public void ResetBonuses()
    {
        foreach(Bonus bonus in activeBonuses)
        {
            bonus.ResetBonus();
        }
    }


    /// <summary>
    /// Guards HideAllTools and ShowAllTools so each acts only when the state changes, avoiding
    /// double destroys or duplicate spawns.
    /// </summary>
    bool toolsHidden = false;
    public void HideAllTools()
    {
        if(toolsHidden)
        {
            return;
        }
        
        foreach(Bonus bonus in activeBonuses)
        {
            // The targeted cube is released before its attacker is destroyed, so it is not left
            // marked as attacked.
            if(bonus.target)
                bonus.target.IsAttackedByBonus = false;
            Destroy(bonus.gameObject);
        }
        activeBonuses.Clear();
        toolsHidden = true;
    }

    public void ShowAllTools()
    {
        if(!toolsHidden)
        {
            return;
        }
        // Rebuilds instances from owned bonuses with index 100 or above and a level above 0, using
        // the same break-time formula as elsewhere.
        foreach(BonusParameter.BonusParam bonus in GetPlayerBonusList())
        {
            if(bonus.level > 0 && bonus.index >= 100)
            {
                Bonus bonusInstance = Instantiate(bonus.prefab);
                float timeToBreak = bonus.timeToBreak;
                if(bonus.level <= 10)
                {
                    timeToBreak -= bonus.reductionPerLevel * (bonus.level - 1);
                }
                else
                {
                    timeToBreak -= bonus.reductionPerLevel * 9;
                    timeToBreak -= 0.1f * (bonus.level - 10);
                }
                bonusInstance.TimeForBreak = timeToBreak;
                bonusInstance.Level = bonus.level;
                bonusInstance.CubeDestroy = bonus.cubeDestroy;
                activeBonuses.Add(bonusInstance);
            }
        }
        toolsHidden = false;
    }

    /// <summary>
    /// First unlocks every configured bonus, skipping owned ones. Then it spawns scene objects for
    /// owned bonuses of index 100 or above that have a level and no instance yet.
    /// </summary>
    public void UnlockAllTools()
    {
        foreach (BonusParameter.BonusParam bonus in bonusList)
        {
            UnlockBonus(bonus);
        }

        foreach(BonusParameter.BonusParam bonus in GetPlayerBonusList())
        {
            if(bonus.level > 0)
            {
                bool isActive = false;
                foreach(Bonus activeBonus in activeBonuses)
                {
                    if(activeBonus.index == bonus.index)
                    {
                        isActive = true;
                        break;
                    }
                }
                if (!isActive && bonus.index >= 100)
                {
                    Bonus bonusInstance = Instantiate(bonus.prefab);
                    float timeToBreak = bonus.timeToBreak;
                    if(bonus.level <= 10)
                    {
                        timeToBreak -= bonus.reductionPerLevel * (bonus.level - 1);
                    }
                    else
                    {
                        timeToBreak -= bonus.reductionPerLevel * 9;
                        timeToBreak -= 0.1f * (bonus.level - 10);
                    }
                    bonusInstance.TimeForBreak = timeToBreak;
                    bonusInstance.Level = bonus.level;
                    bonusInstance.CubeDestroy = bonus.cubeDestroy;
                    activeBonuses.Add(bonusInstance);
                }
            }
        }
    }

    /// <summary>
    /// Destroys all spawned bonuses after detaching their targets' OnCubeDestroyed callbacks.
    /// Indexes below 100 keep their unlock but drop to level 0, with the cube value and touch level
    /// reset to match. Indexes 100 and above are locked again and removed from the owned list.
    /// PlayerPrefs is not written here.
    /// </summary>
    public void ResetApp()
    {
        foreach(Bonus bonus in activeBonuses)
        {
            if(bonus.target)
                bonus.target.OnCubeDestroyed = null;
            Destroy(bonus.gameObject);
        }
        activeBonuses.Clear();

        foreach(BonusParameter.BonusParam param in  bonusList)
        {
            if(param.index < 100)
            {
                param.level = 0;
                if (param.index == 90)
                {
                    cubeBonusLevel = param.level;
                }
                if (param.index == 80)
                {
                    GameManager.instance.TouchBonusLevel = param.level;
                }
            }
            else
            {
                param.unlocked = false;
                param.level = 0;
                if (bonusPlayerList.Contains(param))
                {
                    bonusPlayerList.Remove(param);
                }
            }
        }
    }
}

/// <summary>
/// Serializable per-skin data edited in the inspector: index, icon, model and unlock model.
/// </summary>
[Serializable]
public class Skin
{

    public int index;
    public Sprite icon;
    public GameObject model;
    public GameObject unlockModel;

}
