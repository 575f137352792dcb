using System;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One store slot per gem package. The button shows the store price once initialization succeeds.
/// </summary>
public class IAPPurchaseSlot : MonoBehaviour
{

    public AvailableIAP id;                                             // The Unity Purchasing ID
    public int Free;                                                    // The bonus physical views
    public Text Subtitle;                                               // The bonus physical views display

    public Text PurchaseButtonText;                                     // The display of the specific value (USD)
    public Button PurchaseButton;                                       // The interactable button
    public Image PurchaseButtonShadow;                                  // The button shadow
    public Color AvailableColor;                                        // The button color when available
    public Color AvailableShadowColor;                                  // The shadow color when available
    public Color UnavailableColor;                                      // The button color when not available
    public Color UnavailableShadowColor;                                // The shadow color when not available

    /// <summary>
    /// Cached so PurchaseEnd can put the price back after the loading label.
    /// </summary>
    private string priceString = string.Empty;                          // The specific value associated with the ItemId

    // Use this for initialization
    private void Start()
    {
        // If the bonus is equal to zero, do not show the bonus physical views display
        if (Free > 0)
            Subtitle.text = "(" + LeanLocalization.GetTranslationText("X_FREE").Replace("{X}", Free.ToString()) + ")";
    }

    /// <summary>
    /// The button stays disabled and shows the loading label until PurchaseEnd restores it.
    /// </summary>
    public void Purchase()
    {
        // Purchase the gem package
        IAPManager.instance.PurchaseDiamonds(id);

        // When a purchase is in progress, it is necessary to freeze the button
        PurchaseButton.interactable = false;
        PurchaseButton.image.color = UnavailableColor;
        PurchaseButtonShadow.color = UnavailableShadowColor;
        PurchaseButtonText.text = LeanLocalization.GetTranslationText("LOADING") + "...";
    }

    public void PurchaseEnd()
    {
        PurchaseButton.interactable = true;
        PurchaseButton.image.color = AvailableColor;
        PurchaseButtonShadow.color = AvailableShadowColor;
        // If InitializeSuccess never ran, this sets an empty label.
        PurchaseButtonText.text = priceString;
    }

    public void InitializeSuccess(String price)
    {
        priceString = price;
        PurchaseButtonText.text = price;
        PurchaseButton.interactable = true;
        PurchaseButton.image.color = AvailableColor;
        PurchaseButtonShadow.color = AvailableShadowColor;
    }

    public void InitializeFail()
    {
        // priceString is left unchanged here.
        PurchaseButtonText.text = LeanLocalization.GetTranslationText("UNAVAILABLE");
        PurchaseButton.interactable = false;
        PurchaseButton.image.color = UnavailableColor;
        PurchaseButtonShadow.color = UnavailableShadowColor;
    }
}
