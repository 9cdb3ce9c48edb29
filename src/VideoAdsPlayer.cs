/*
 * Wraps Unity Ads: tells whether an ad can be shown, and shows one.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAdsPlayer : MonoBehaviour
{
    public bool IsPrepared
    {
        get { return Advertisement.isInitialized && Advertisement.IsReady(); }
    }

    public void PlayAds()
    {
        Advertisement.Show();
    }
}
