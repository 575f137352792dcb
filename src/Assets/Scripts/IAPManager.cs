/*
 * Keeps the diamond balance and a permanent multiplier in PlayerPrefs and links store purchases to
 * them. It registers itself as the purchase delegate. Store initialisation fills the shop slots'
 * prices, and a completed purchase either enables premium or credits diamonds through the Diamonds
 * property. Every write to Diamonds clamps at zero, saves, and refreshes the UI and the IAP bonus
 * slots, so crediting and spending share that one path.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IPurchaseDelegate
{
    /// <summary>
    /// Single surviving instance across scene loads; Awake destroys any later copy.
    /// </summary>
    public static IAPManager instance;

    public static string PLAYER_PREFS_DIAMOND = "PLAYER_PREFS_DIAMOND";
    public static string PLAYER_PREFS_DIAMOND_EARNED = "PLAYER_PREFS_DIAMOND_EARNED";
    public static string PLAYER_PREFS_PERMANENT_MULTIPLIER = "PLAYER_PREFS_PERMANENT_MULTIPLIER";

    /// <summary>
    /// The balance is a long saved as a string, since PlayerPrefs stores only int, float and
    /// string. The setter clamps negatives to 0: giving -50 to a balance of 20 leaves 0.
    /// </summary>
    public long Diamonds
    {
        get { return diamonds; }
        set { diamonds = value;
            if (diamonds < 0)
            {
                diamonds = 0;
            }
            PlayerPrefs.SetString(PLAYER_PREFS_DIAMOND, diamonds.ToString());
            UIManager.instance.UpdateDiamonds(diamonds);
            BonusList.instance.UpdateIAPBonuses();
        }
    }
    private long diamonds;

    /// <summary>
    /// Saved and pushed to the UI on every set; Start writes the field directly and updates the UI
    /// itself.
    /// </summary>
    public int PermanentMultiplier
    {
        get { return permanentMultiplier; }
        set {
            permanentMultiplier = value;
            PlayerPrefs.SetInt(PLAYER_PREFS_PERMANENT_MULTIPLIER, permanentMultiplier);
            UIManager.instance.UpdatePermanentMultiplier(permanentMultiplier);
        }
    }
    private int permanentMultiplier;

    public int DiamondEarned
    {
        get { return diamondEarned; }
        // Saved to PlayerPrefs on every set.
        set { diamondEarned = value;
            PlayerPrefs.SetInt(PLAYER_PREFS_DIAMOND_EARNED, diamondEarned);
        }
    }
    private int diamondEarned;

    /// <summary>
    /// A copy created while an instance exists is destroyed before registering, so only the first
    /// instance receives purchase callbacks.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            VoodooSauce.RegisterPurchaseDelegate(this);
            DontDestroyOnLoad(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Fields are set directly so loading does not write them back. Diamonds goes through its
        // setter last, which saves it again and refreshes the diamond UI and bonus slots.
        // long.Parse throws if the stored string is not a whole number.
        diamondEarned = PlayerPrefs.GetInt(PLAYER_PREFS_DIAMOND_EARNED, 0);

        string diamondCount = PlayerPrefs.GetString(PLAYER_PREFS_DIAMOND, "0");
        
        permanentMultiplier = PlayerPrefs.GetInt(PLAYER_PREFS_PERMANENT_MULTIPLIER, 0);
        UIManager.instance.UpdatePermanentMultiplier(permanentMultiplier);
        Diamonds = long.Parse(diamondCount);
    }

    /// <summary>
    /// Store callback: gives the no-ads slot and each diamond slot the store's localized price for
    /// its product id.
    /// </summary>
    public void OnInitializeSuccess()
    {
        BonusList.instance.NoAdsSlot.price = VoodooSauce.GetLocalizedProductPrice("com.moonlight.cube.iap.noads");
        BonusList.instance.NoAdsSlot.InitializeSuccess();
        foreach (IAPPurchaseSlot slot in BonusList.instance.IAPSlots)
        {
            slot.InitializeSuccess(VoodooSauce.GetLocalizedProductPrice(PurchaseBundleFromPurchaseCode(slot.id)));
        }
    }

    /// <summary>
    /// Tells every slot that the store could not start.
    /// </summary>
    public void OnInitializeFailure(InitializationFailureReason reason)
    {
        BonusList.instance.NoAdsSlot.InitializeFail();
        foreach (IAPPurchaseSlot slot in BonusList.instance.IAPSlots)
        {
            slot.InitializeFail();
        }
    }

    /// <summary>
    /// Ends the pending state of every diamond slot, whichever one was bought.
    /// </summary>
    private void EndDiamondPurchase()
    {
        foreach (IAPPurchaseSlot slot in BonusList.instance.IAPSlots)
        {
            slot.PurchaseEnd();
        }
    }

    /// <summary>
    /// A no-ads purchase enables premium. Any other id ends the slots' pending state and credits
    /// the amount mapped to that id through Diamonds, which saves it; an unknown id credits
    /// nothing.
    /// </summary>
    public void OnPurchaseComplete(string productId)
    {
        Debug.Log("purchase success");
        if (productId.Equals("com.moonlight.cube.iap.noads"))
        {
            BonusList.instance.NoAdsSlot.PurchaseSuccess();
            VoodooSauce.EnablePremium();
        }
        else
        {
            EndDiamondPurchase();
            switch (productId)
            {
                case "com.moonlight.cube.iap.20diamonds":
                    Diamonds += 20;
                    break;
                case "com.moonlight.cube.iap.55diamonds":
                    Diamonds += 55;
                    break;
                case "com.moonlight.cube.iap.155diamonds":
                    Diamonds += 115;
                    break;
                case "com.moonlight.cube.iap.240diamonds":
                    Diamonds += 240;
                    break;
                case "com.moonlight.cube.iap.625diamonds":
                    Diamonds += 625;
                    break;
                case "com.moonlight.cube.iap.1300diamonds":
                    Diamonds += 1300;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A failure only ends the pending state; the balance does not change.
    /// </summary>
    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
        Debug.Log("purchase fail : " + reason);
        if (productId.Equals("com.moonlight.cube.iap.noads"))
        {
            BonusList.instance.NoAdsSlot.PurchaseFail();
        }
        else
        {
            EndDiamondPurchase();
        }
    }

    /// <summary>
    /// Starts a store purchase for the product id mapped from the enum.
    /// </summary>
    public void PurchaseDiamonds(AvailableIAP purchaseCode)
    {
        Debug.Log("Purchase : " + purchaseCode);
        VoodooSauce.Purchase(PurchaseBundleFromPurchaseCode(purchaseCode));
    }

    /// <summary>
    /// Maps the enum to a store id; unmapped values give an empty string.
    /// </summary>
    private string PurchaseBundleFromPurchaseCode(AvailableIAP purchaseCode)
    {
        switch (purchaseCode)
        {
            case AvailableIAP.Diamonds_20:
                return "com.moonlight.cube.iap.20diamonds";
            case AvailableIAP.Diamonds_55:
                return "com.moonlight.cube.iap.55diamonds";
            case AvailableIAP.Diamonds_115:
                return "com.moonlight.cube.iap.155diamonds";
            case AvailableIAP.Diamonds_240:
                return "com.moonlight.cube.iap.240diamonds";
            case AvailableIAP.Diamonds_625:
                return "com.moonlight.cube.iap.625diamonds";
            case AvailableIAP.Diamonds_1300:
                return "com.moonlight.cube.iap.1300diamonds";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Reverse of PurchaseBundleFromPurchaseCode; unknown strings give DEFAULT.
    /// </summary>
    private AvailableIAP PurchaseCodeFromString(string purchaseString)
    {
        switch (purchaseString)
        {
            case "com.moonlight.cube.iap.20diamonds":
                return AvailableIAP.Diamonds_20;
            case "com.moonlight.cube.iap.55diamonds":
                return AvailableIAP.Diamonds_55;
            case "com.moonlight.cube.iap.155diamonds":
                return AvailableIAP.Diamonds_115;
            case "com.moonlight.cube.iap.240diamonds":
                return AvailableIAP.Diamonds_240;
            case "com.moonlight.cube.iap.625diamonds":
                return AvailableIAP.Diamonds_625;
            case "com.moonlight.cube.iap.1300diamonds":
                return AvailableIAP.Diamonds_1300;
            default:
                return AvailableIAP.DEFAULT;
        }
    }

    public bool CanSpendDiamonds(long price)
    {
        if (Diamonds >= price)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false and leaves the balance untouched when the price exceeds it; otherwise it
    /// deducts through the setter, which saves and refreshes the UI.
    /// </summary>
    public bool SpendDiamonds(long price)
    {
        if (CanSpendDiamonds(price))
        {
            Diamonds -= price;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Credits through the setter, so a negative number can lower the balance but never below 0.
    /// </summary>
    public void GiveDiamonds(int number)
    {
        Diamonds += number;
    }
}
