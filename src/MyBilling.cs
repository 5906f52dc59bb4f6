using Billing;
using UnityEngine;

/// <summary>
/// Purchases through the store plug-in: hints bought from the hint button, and the ad removal
/// bought in an earlier version, which now gives hints instead.
/// </summary>
public class MyBilling : MonoBehaviour {
    const string HintsProduct = "hints";
    const string RemoveAdProduct = "remove_ad";
    const int HintsInPurchase = 10;

    /// <summary>
    /// Shown while the store is asked. Help hands over the overlay of its scene.
    /// </summary>
    public GameObject Loading;

    public void Init() {
        Store.Connect();
    }

    /// <summary>
    /// Gives the hints instead of the ad removal once, if the store says it was bought.
    /// </summary>
    public void CheckAdPurshase() {
        if (Store.IsPurchased(RemoveAdProduct) && !Settings.CheckAddHintInsteadAd()) {
            Settings.AddHintInsteadAd();
        }
    }

    public void PushAddHints() {
        NGUITools.SetActive(Loading, true);
        Store.Purchase(HintsProduct, OnPurchased);
    }

    /// <summary>
    /// Hints are added only on a paid answer.
    /// </summary>
    void OnPurchased(bool paid) {
        NGUITools.SetActive(Loading, false);
        if (paid) {
            Settings.HintCount += HintsInPurchase;
        }
    }
}
