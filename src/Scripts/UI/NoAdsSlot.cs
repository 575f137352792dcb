using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// No-ads purchase button. Once the user is premium, every handler except PurchaseNoAds either
/// keeps or sets the owned state.
/// </summary>
public class NoAdsSlot : MonoBehaviour
{

    public Button PurchaseButton;                                       // The interactable button
    public Image PurchaseButtonShadow;                                  // The button shadow
    public Text PurchaseButtonText;                                     // The display of the specific value (USD)
    public Color AvailableColor;                                        // The button color when available
    public Color AvailableShadowColor;                                  // The shadow color when available
    public Color UnavailableColor;                                      // The button color when not available
    public Color UnavailableShadowColor;                                // The shadow color when not available

    /// <summary>
    /// Must be filled in before InitializeSuccess or PurchaseFail, or the label is left empty.
    /// </summary>
    [HideInInspector]
    public string price = string.Empty;

    // Use this for initialization
    private void Start()
    {
        // If the user already purchased the premium edition, show the button as owned
        if (VoodooSauce.IsPremium())
        {
            PurchaseButton.interactable = false;
            // Owned uses the available colors with the button disabled, so it looks active but
            // cannot be pressed.
            PurchaseButton.image.color = AvailableColor;
            PurchaseButtonShadow.color = AvailableShadowColor;
            PurchaseButtonText.text = LeanLocalization.GetTranslationText("OWNED");
        }
    }

    public void InitializeSuccess()
    {
        // If the user already purchased the premium edition, leave the button as it is
        if (VoodooSauce.IsPremium())
        {
            return;
        }

        PurchaseButton.interactable = true;
        PurchaseButton.image.color = AvailableColor;
        PurchaseButtonShadow.color = AvailableShadowColor;
        PurchaseButtonText.text = price;
    }

    public void InitializeFail()
    {
        // If the user already purchased the premium edition, leave the button as it is
        if (VoodooSauce.IsPremium())
        {
            return;
        }

        PurchaseButton.interactable = false;
        PurchaseButton.image.color = UnavailableColor;
        PurchaseButtonShadow.color = UnavailableShadowColor;
        PurchaseButtonText.text = LeanLocalization.GetTranslationText("UNAVAILABLE");
    }

    public void PurchaseNoAds()
    {
        // If the user already purchased the premium edition, there is nothing to buy
        if (VoodooSauce.IsPremium())
        {
            return;
        }

        VoodooSauce.Purchase("com.moonlight.cube.iap.noads");
        // Only the colors and label change; the interactable state is left as it was.
        PurchaseButton.image.color = UnavailableColor;
        PurchaseButtonShadow.color = UnavailableShadowColor;
        PurchaseButtonText.text = LeanLocalization.GetTranslationText("LOADING") + "...";
    }

    public void PurchaseSuccess()
    {
        PurchaseButton.interactable = false;
        PurchaseButton.image.color = AvailableColor;
        PurchaseButtonShadow.color = AvailableShadowColor;
        PurchaseButtonText.text = LeanLocalization.GetTranslationText("OWNED");
    }

    public void PurchaseFail()
    {
        // If the user already purchased the premium edition, leave the button as it is
        if (VoodooSauce.IsPremium())
        {
            return;
        }

        // Restores the purchasable state after a failed purchase.
        PurchaseButton.interactable = true;
        PurchaseButton.image.color = AvailableColor;
        PurchaseButtonShadow.color = AvailableShadowColor;
        PurchaseButtonText.text = price;
    }
}
