/*
 * Handles store purchase callbacks: a success marks the game as full in PlayerPrefs, which makes
 * Main.CheckFullGame skip the free-fact allowance, stores the fact count and returns to the menu
 * scene by name. A failure is only logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseListener : MonoBehaviour
{
    public Main MainScript;

    public void OnPurchaseComplete(Product product)
    {
        PlayerPrefs.SetString("is_full_game", "true");
        PlayerPrefs.SetInt("last_enabled_fact", MainScript.Facts.Length);
        PlayerPrefs.Save();
        Debug.Log("Wow! Purchase complete! " + product.transactionID);
        Main.ActivateSceneByString("MenuScene");
    }

    public void OnPurchaseFail(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Fuuu! Purchase Fail " + reason);
    }
}
