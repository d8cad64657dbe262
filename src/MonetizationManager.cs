/*
 * Wraps the Unity Ads "rewardedVideo" placement. ShowAd stores two callbacks and shows the ad.
 * OnFinished calls the watched callback only for a Finished result, otherwise the not-watched one,
 * and then clears both.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public sealed class MonetizationManager : MonoBehaviour
{
    private const string REWARDED_VIDEOS = "rewardedVideo";
    private Action m_OnWatched;
    private Action m_OnNotWatched;

    public bool IsAdReady()
    {
        return Advertisement.IsReady(REWARDED_VIDEOS);
    }
    public void ShowAd(System.Action onWatched, System.Action onNotWatched)
    {
        m_OnWatched = onWatched;
        m_OnNotWatched = onNotWatched;

        var options = new ShowOptions { resultCallback = OnFinished };
        Advertisement.Show(REWARDED_VIDEOS, options);
    }

    private void OnFinished(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            if (m_OnWatched != null)
            {
                m_OnWatched.Invoke();
            }
        }
        else
        {
            if (m_OnNotWatched != null)
            {
                m_OnNotWatched.Invoke();
            }
        }
        // Cleared so a later result cannot invoke a previous caller's callbacks.
        m_OnWatched = null;
        m_OnNotWatched = null;
    }
}
