// Stand-in for the VoodooSauce SDK: ads, analytics and the store are services that are not rebuilt.
// Ads: a rewarded video and an interstitial are always ready and end at once (a video as watched); with premium
// no interstitial or banner shows, the callback still comes. Analytics go to the log. The store answers unpaid,
// on a following frame: it can't be reached, so initialization and every purchase fail, unless a test's own
// call opens it with its products (OpenStore).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public static class VoodooSauce
{
    const string PremiumKey = "VoodooSauce.Premium";
    static IPurchaseDelegate purchaseDelegate;
    static Dictionary<string, string> prices;
    static string[] owned = new string[0];

    public static void ShowBanner() { Show("banner"); }
    public static void ShowCrossPromo() { }
    public static void HideCrossPromo() { }
    public static bool IsRewardedVideoAvailable() { return true; }
    public static bool IsInterstitialAvailable() { return true; }

    public static void ShowInterstitial(Action onClosed)
    {
        Show("interstitial");
        onClosed();
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        Debug.Log("VoodooSauce: rewarded video watched");
        onComplete(true);
    }

    static void Show(string ad)
    {
        if (!IsPremium())
        {
            Debug.Log("VoodooSauce: " + ad + " shown");
        }
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties = null)
    {
        Debug.Log("VoodooSauce event: " + eventName + (eventProperties == null ? "" : " " + string.Join(", ", eventProperties.Select(p => p.Key + "=" + p.Value))));
    }

    public static void OnGameStarted() { Debug.Log("VoodooSauce: game started"); }
    public static void OnGameFinished(float score) { Debug.Log("VoodooSauce: game finished " + score); }

    public static void EnablePremium() { PlayerPrefs.SetInt(PremiumKey, 1); }
    public static bool IsPremium() { return PlayerPrefs.GetInt(PremiumKey) == 1; }

    public static void RegisterPurchaseDelegate(IPurchaseDelegate newDelegate)
    {
        purchaseDelegate = newDelegate;
        Engine.Later(Initialize);
    }

    // For a test's own call only: the store opens with these products and prices, and holds those owned
    // (bought before: buying them again fails, restoring gives them back).
    public static void OpenStore(Dictionary<string, string> productPrices, params string[] ownedProducts)
    {
        prices = productPrices;
        owned = ownedProducts;
        Engine.Later(Initialize);
    }

    static void Initialize()
    {
        if (prices == null)
        {
            purchaseDelegate.OnInitializeFailure(InitializationFailureReason.PurchasingUnavailable);
        }
        else
        {
            purchaseDelegate.OnInitializeSuccess();
        }
    }

    public static string GetLocalizedProductPrice(string productId)
    {
        return prices != null && prices.TryGetValue(productId, out string price) ? price : null;
    }

    public static void Purchase(string productId)
    {
        IPurchaseDelegate listener = purchaseDelegate;
        Engine.Later(() =>
        {
            if (prices == null)
            {
                listener.OnPurchaseFailure(productId, PurchaseFailureReason.PurchasingUnavailable);
            }
            else if (!prices.ContainsKey(productId))
            {
                listener.OnPurchaseFailure(productId, PurchaseFailureReason.ProductUnavailable);
            }
            else if (owned.Contains(productId))
            {
                listener.OnPurchaseFailure(productId, PurchaseFailureReason.DuplicateTransaction);
            }
            else
            {
                listener.OnPurchaseComplete(productId);
            }
        });
    }

    public static void RestorePurchases()
    {
        IPurchaseDelegate listener = purchaseDelegate;
        Engine.Later(() =>
        {
            foreach (string productId in prices == null ? new string[0] : owned)
            {
                listener.OnPurchaseComplete(productId);
            }
        });
    }
}

namespace VoodooSauceInternal
{
    public static class VoodooAds
    {
        public static void OnGamePlayed() { Debug.Log("VoodooSauce: game played"); }

        public static void ForceShowInterstitial(Action onClosed)
        {
            Debug.Log("VoodooSauce: interstitial shown");
            onClosed();
        }
    }
}
