// Stand-in for the publisher's ad SDK. No ad is shown: an interstitial calls back at once and a
// rewarded video is ready and completes, unless RewardedVideoAvailable is set to false.
using System;
using UnityEngine;

public class PublishingService : MonoBehaviour
{
    public static bool RewardedVideoAvailable = true;

    private static PublishingService instance;

    public static PublishingService Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("PublishingService").AddComponent<PublishingService>();
            return instance;
        }
    }

    public event Action OnEnableMusic;
    public event Action OnDisableMusic;
    public event Action OnSessionStartShown;
    public event Action OnSessionStartHidden;

    public bool IsRewardedVideoReady()
    {
        return RewardedVideoAvailable;
    }

    public void ShowRewardedVideo(Action<bool> onCompleted)
    {
        Debug.Log("[Ads] rewarded video " + (RewardedVideoAvailable ? "watched" : "unavailable"));
        onCompleted(RewardedVideoAvailable);
    }

    public void ShowSceneTransitionInterstitial(Action onClosed)
    {
        Debug.Log("[Ads] scene transition interstitial");
        onClosed();
    }

    public void ShowInSceneIntersitital(Action onClosed)
    {
        Debug.Log("[Ads] in-scene interstitial");
        onClosed();
    }

    public void ShowAppShelf()
    {
        Debug.Log("[Ads] app shelf");
    }
}
