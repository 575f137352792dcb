/*
 * Drives one diamond-priced shop slot. Refresh enables and colours its button from the diamond
 * balance held by IAPManager, and PurchaseBonus spends the price and applies the effect chosen by
 * Type.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPBonusSlot : MonoBehaviour
{
    public IAPBonusType Type;
    public int BonusValue;
    public long Price;
    public Text PurchaseButtonText;
    public Button PurchaseButton;
    public Image PurchaseButtonShadow;

    public Color AvailableColor;
    public Color AvailableShadowColor;
    public Color UnavailableColor;
    public Color UnavailableShadowColor;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    /// <summary>
    /// Enabled only when the price is affordable; a PASSIVE slot also stays disabled until the
    /// player owns at least 3 bonuses.
    /// </summary>
    public void Refresh()
    {
        if (IAPManager.instance.CanSpendDiamonds(Price))
        {
            if (Type == IAPBonusType.PASSIVE && BonusManager.instance.GetPlayerBonusList().Count < 3)
            {
                PurchaseButton.interactable = false;
                PurchaseButton.image.color = UnavailableColor;
                PurchaseButtonShadow.color = UnavailableShadowColor;
            }
            else
            {
                PurchaseButton.interactable = true;
                PurchaseButton.image.color = AvailableColor;
                PurchaseButtonShadow.color = AvailableShadowColor;
            }
        }
        else
        {
            PurchaseButton.interactable = false;
            PurchaseButton.image.color = UnavailableColor;
            PurchaseButtonShadow.color = UnavailableShadowColor;
        }
    }

    /// <summary>
    /// Checks the balance again before spending. MULTIPLIER adds BonusValue to the saved permanent
    /// multiplier, and PASSIVE passes BonusValue to TimeWarpReward.
    /// </summary>
    public void PurchaseBonus()
    {
        if (!IAPManager.instance.CanSpendDiamonds(Price))
        {
            return;
        }
        IAPManager.instance.SpendDiamonds(Price);
        if (Type == IAPBonusType.MULTIPLIER)
        {
            IAPManager.instance.PermanentMultiplier += BonusValue;
        }
        else if (Type == IAPBonusType.PASSIVE)
        {
            PassiveGeneration.instance.TimeWarpReward(BonusValue);
        }
    }
}
