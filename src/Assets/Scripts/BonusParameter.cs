/*
 * Defines the ScriptableObject asset that lists every bonus, and the serializable BonusParam
 * record that describes each one. BonusManager copies the array at startup and works on the
 * copies. There the index value selects behaviour: 80 and 90 act as passive upgrades, and 100 and
 * above are spawned tools.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusParameter : ScriptableObject {

    /// <summary>
    /// The order here becomes the order of bonusList and of GetNextBonus.
    /// </summary>
    public BonusParam[] bonus;

    [System.Serializable]
    public class BonusParam
    {
        public int index;
        public string id;
        public string name;
        public int cubeDestroy;
        public int level;
        /// <summary>
        /// Zero-based game levels; BonusSlot shows them plus one.
        /// </summary>
        public int levelMinToUnlock;
        public int levelMaxToUnlock;
        public int levelToUse;
        /// <summary>
        /// BonusSlot treats level == levelMax - 1 as the maximum.
        /// </summary>
        public int levelMax;
        public bool unlocked;
        public long price;
        public float priceMultiplier;
        /// <summary>
        /// Base seconds per break at level 1, reduced by reductionPerLevel per level up to level 10
        /// and by 0.1 per level after that.
        /// </summary>
        public float timeToBreak;
        public float reductionPerLevel;
        public Bonus prefab;
        public Sprite icon;

        public GameObject unlockObject;
        [SerializeField]
        public List<Skin> skins;

        /// <summary>
        /// Field-by-field copy. Reference fields such as prefab, icon, unlockObject and the skins
        /// list stay shared with the source, so editing the skins list also changes the asset's
        /// list.
        /// </summary>
        public BonusParam(BonusParam other)
        {
            index = other.index;
            id = other.id;
            name = other.name;
            cubeDestroy = other.cubeDestroy;
            level = other.level;
            levelMinToUnlock = other.levelMinToUnlock;
            levelMaxToUnlock = other.levelMaxToUnlock;
            levelToUse = other.levelToUse;
            levelMax = other.levelMax;
            unlocked = other.unlocked;
            price = other.price;
            priceMultiplier = other.priceMultiplier;
            timeToBreak = other.timeToBreak;
            reductionPerLevel = other.reductionPerLevel;
            prefab = other.prefab;
            icon = other.icon;
            unlockObject = other.unlockObject;
            skins = other.skins;
        }

        public BonusParam(int newIndex, string newId, string newName, int newCubeDestroy, int newLevel, int newLevelMinToUnlock, int newLevelMaxToUnlock, int newLevelToUse, int newLevelMax, bool newUnlocked, long newPrice, float newPriceMultiplier, float newTimeToBreak, float newReductionPerLevel, Bonus newPrefab, Sprite newIcon, GameObject newUnlockObject, List<Skin> newSkins)
        {
            index = newIndex;
            id = newId;
            name = newName;
            cubeDestroy = newCubeDestroy;
            level = newLevel;
            levelToUse = newLevelToUse;
            levelMinToUnlock = newLevelMinToUnlock;
            levelMaxToUnlock = newLevelMaxToUnlock;
            levelMax = newLevelMax;
            unlocked = newUnlocked;
            price = newPrice;
            priceMultiplier = newPriceMultiplier;
            timeToBreak = newTimeToBreak;
            reductionPerLevel = newReductionPerLevel;
            prefab = newPrefab;
            icon = newIcon;
            unlockObject = newUnlockObject;
            skins = newSkins;
        }
    }
}
