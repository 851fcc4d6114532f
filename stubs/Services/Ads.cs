// Stands in for the ad SDKs: Google AdMob (banner and interstitial, GoogleMobileAds.Api) and the rewarded-video
// networks AdColony and AppLovin. Once initialised an ad is always ready; showing one prints it, and a rewarded
// video completes at once with its reward.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static bool Initialized;
        public static void Initialize(string appId) { Initialized = true; Console.Error.WriteLine("[AdMob] initialised " + appId); }
    }

    public sealed class BannerView
    {
        readonly string _adUnitId;
        bool _shown;
        public BannerView(string adUnitId) { _adUnitId = adUnitId; }

        public void Show()
        {
            if (!MobileAds.Initialized || _shown) return;
            _shown = true;
            Console.Error.WriteLine("[AdMob] banner shown " + _adUnitId);
        }

        public void Hide()
        {
            if (!_shown) return;
            _shown = false;
            Console.Error.WriteLine("[AdMob] banner hidden " + _adUnitId);
        }
    }

    public sealed class InterstitialAd
    {
        readonly string _adUnitId;
        bool _loaded;
        public InterstitialAd(string adUnitId) { _adUnitId = adUnitId; }
        public void LoadAd() => _loaded = MobileAds.Initialized;
        public bool IsLoaded() => _loaded;

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Console.Error.WriteLine("[AdMob] interstitial shown and closed " + _adUnitId);
        }
    }
}

namespace AdColony
{
    public static class Ads
    {
        static bool _configured;
        public static void Configure(string appId, params string[] zoneIds) { _configured = true; Console.Error.WriteLine("[AdColony] configured " + appId); }
        public static bool IsReady(string zoneId) => _configured;

        // Shows a rewarded video; the callback gets whether the reward was granted.
        public static void ShowRewarded(string zoneId, Action<bool> onRewardGranted)
        {
            if (!_configured) { onRewardGranted(false); return; }
            Console.Error.WriteLine("[AdColony] rewarded video shown and completed " + zoneId);
            onRewardGranted(true);
        }
    }
}

public static class AppLovin
{
    static bool _initialized;
    public static void InitializeSdk() { _initialized = true; Console.Error.WriteLine("[AppLovin] initialised"); }
    public static bool IsIncentInterstitialReady() => _initialized;

    // Shows a rewarded video; the callback gets whether the reward was granted.
    public static void ShowRewardedInterstitial(Action<bool> onRewardGranted)
    {
        if (!_initialized) { onRewardGranted(false); return; }
        Console.Error.WriteLine("[AppLovin] rewarded video shown and completed");
        onRewardGranted(true);
    }
}
