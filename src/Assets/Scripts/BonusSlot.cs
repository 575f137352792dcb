/*
 * Renders one bonus row: name, effect text, icon, and a buy button whose text, colours and
 * interactable state follow the bonus's unlock state, its level and the player's coins. SetDatas
 * stores the bonus so that Refresh can redraw it and Upgrade can pass it to
 * BonusManager.UpgradeBonus.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class BonusSlot : MonoBehaviour {

    public int index;

    public Text NameText;
    public Text TimeText;
    public Image Icon;
    public Button BuyButton;
    public Image BuyButtonShadow;
    public Text BuyButtonText;
    public Image Background;
    public Sprite LockedIcon;

    public Color BuyColor;
    public Color BuyShadowColor;
    public Color ActiveButtonColor;
    public Color ActiveButtonShadowColor;
    public Color ActiveButtonTextColor;
    public Color InActiveButtonColor;
    public Color InActiveButtonShadowColor;
    public Color InActiveButtonTextColor;

    BonusParameter.BonusParam thisBonus;

    public void SetDatas(BonusParameter.BonusParam bonus)
    {

        Icon.sprite = bonus.icon;

        if (bonus.unlocked)
        {
            BuyButtonText.text = Formulas.GetBonusCost(bonus).ToShortString();
            NameText.text = LeanLocalization.GetTranslationText(bonus.id);
            // Same break-time formula as BonusManager. The shown value is capped at the base time,
            // because level 0 would otherwise give base + reductionPerLevel.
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
            TimeText.text = LeanLocalization.GetTranslationText("CUBE_PER_SECOND").Replace("{X}", bonus.cubeDestroy.ToString()).Replace("{Y}", Mathf.Min(timeToBreak, bonus.timeToBreak).ToString("F2"));
            // Index 80 shows 2 to the power of the level as tap cubes, so level 3 shows 8. Index
            // 90 shows level + 1, matching the 1 + cubeBonusLevel cube value.
            if(bonus.index == 80)
            {
                int tapCube = 1;
                for(int i = 0; i < bonus.level; i ++)
                {
                    tapCube *= 2;
                }
                TimeText.text = LeanLocalization.GetTranslationText("TAP_CUBES").Replace("{X}", tapCube.ToString());
            }
            else if(bonus.index == 90)
            {
                TimeText.text = LeanLocalization.GetTranslationText("CUBE_VALUE_BONUS").Replace("{X}", (bonus.level + 1).ToString());
            }

            // Checks run in priority order: max level, usage level not reached, affordable first
            // purchase at level 0 in the buy colours, affordable upgrade in the active colours,
            // otherwise greyed out.
            if(bonus.level == bonus.levelMax - 1)
            {
                BuyButtonText.text = "MAX";
                BuyButton.interactable = false;
                BuyButton.image.color = InActiveButtonColor;
                BuyButtonShadow.color = InActiveButtonShadowColor;
                BuyButtonText.color = InActiveButtonTextColor;
            }
            else if(GameManager.instance.Level < bonus.levelToUse)
            {
                // Levels are zero-based, so levelToUse 4 shows LVL 5.
                BuyButtonText.text = "LVL " + (bonus.levelToUse + 1);
                BuyButton.interactable = false;
                BuyButton.image.color = InActiveButtonColor;
                BuyButtonShadow.color = InActiveButtonShadowColor;
                BuyButtonText.color = InActiveButtonTextColor;
            }
            else if (bonus.level == 0 && BonusManager.instance.CanSpendCoins(Formulas.GetBonusCost(bonus)))
            {
                if (BonusManager.instance.CanSpendCoins(Formulas.GetBonusCost(bonus)))
                {
                    BuyButton.interactable = true;
                    BuyButton.image.color = BuyColor;
                    BuyButtonShadow.color = BuyShadowColor;
                    BuyButtonText.color = ActiveButtonTextColor;
                }
            }
            else if (BonusManager.instance.CanSpendCoins(Formulas.GetBonusCost(bonus)))
            {
                BuyButton.interactable = true;
                BuyButton.image.color = ActiveButtonColor;
                BuyButtonShadow.color = ActiveButtonShadowColor;
                BuyButtonText.color = ActiveButtonTextColor;
            }
            else
            {
                BuyButton.interactable = false;
                BuyButton.image.color = InActiveButtonColor;
                BuyButtonShadow.color = InActiveButtonShadowColor;
                BuyButtonText.color = InActiveButtonTextColor;
            }

        }
        else
        {
            // Locked bonuses hide the name and icon and show where they can be found, as a range
            // or a single level, both one-based.
            BuyButton.interactable = false;
            BuyButtonText.text = "???";
            Icon.sprite = LockedIcon;
            NameText.text = string.Empty;
            if(bonus.levelMinToUnlock != bonus.levelMaxToUnlock)
            {
                TimeText.text = LeanLocalization.GetTranslationText("FIND_IN_LEVEL").Replace("{X}", (bonus.levelMinToUnlock + 1).ToString()).Replace("{Y}", (bonus.levelMaxToUnlock + 1).ToString());
            }
            else
            {
                TimeText.text = LeanLocalization.GetTranslationText("FIND_IN_ONE_LEVEL").Replace("{X}", (bonus.levelMinToUnlock + 1).ToString());
            }
            BuyButton.image.color = InActiveButtonColor;
            BuyButtonShadow.color = InActiveButtonShadowColor;
            BuyButtonText.color = InActiveButtonTextColor;
        }

        thisBonus = bonus;
        index = thisBonus.index;
    }

    /// <summary>
    /// Requires SetDatas to have run, since it redraws the stored bonus.
    /// </summary>
    public void Refresh()
    {
        SetDatas(thisBonus);
    }

    /// <summary>
    /// UpgradeBonus itself rechecks the unlock and the cost.
    /// </summary>
    public void Upgrade()
    {
        Debug.Log("Upgrade ball : " + thisBonus.id);
        BonusManager.instance.UpgradeBonus(thisBonus);
    }
}
