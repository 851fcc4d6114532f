/*
 * Wraps two rewarded video networks, AdColony and AppLovin, which Init configures. GetAdReady and
 * ShowAds both try AdColony first and fall back to AppLovin. The caller's callback receives
 * whether the reward was earned.
 */
using System;

/// <summary>
/// 보상형 동영상 광고 (AdColony, AppLovin).
/// </summary>
public class AdsManager : SingletonMonoBehaviour<AdsManager>
{
    private const string _adColonyAppId = "app0000000000000000";
    private const string _adColonyZoneId = "vz0000000000000000";

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        AdColony.Ads.Configure(_adColonyAppId, _adColonyZoneId);
        AppLovin.InitializeSdk();
    }

    public bool GetAdReady()
    {
        return AdColony.Ads.IsReady(_adColonyZoneId) || AppLovin.IsIncentInterstitialReady();
    }

    /// <summary>
    /// Reports AppLovin readiness alone, while GetAdReady accepts either network.
    /// </summary>
    public bool GetAppLovin()
    {
        return AppLovin.IsIncentInterstitialReady();
    }

    /// <summary>
    /// 광고 시청, 보상 여부를 돌려준다. AdColony 우선.
    /// </summary>
    public void ShowAds(Action<bool> onComplete)
    {
        // If neither network is ready, the callback runs at once with false and no ad is shown.
        if (AdColony.Ads.IsReady(_adColonyZoneId))
            AdColony.Ads.ShowRewarded(_adColonyZoneId, onComplete);
        else if (AppLovin.IsIncentInterstitialReady())
            AppLovin.ShowRewardedInterstitial(onComplete);
        else
            onComplete(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
