/*
 * Shows AdMob banner and interstitial ads once Init has created them; before Init, both show
 * methods return without doing anything. Both skip showing when the play data marks ads as
 * removed. Interstitials are rate limited by a tick timestamp stored on GameManager. After each
 * show, that timestamp is moved forward by a minute count read from FireBaseDatabaseManager.
 */
using GoogleMobileAds.Api;

/// <summary>
/// AdMob 배너, 전면 광고.
/// </summary>
public class AdmobManager : SingletonMonoBehaviour<AdmobManager>
{
    private const string _appId = "ca-app-pub-0000000000000000~0000000000";
    private const string _bannerId = "ca-app-pub-0000000000000000/0000000001";
    private const string _interstitialId = "ca-app-pub-0000000000000000/0000000002";

    private BannerView _bannerView;
    private InterstitialAd _interstitial;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        MobileAds.Initialize(_appId);
        _bannerView = new BannerView(_bannerId);
        _interstitial = new InterstitialAd(_interstitialId);
        _interstitial.LoadAd();
    }

    /// <summary>
    /// 배너 on/off (광고 제거 구매시 항상 off).
    /// </summary>
    public void SetBanner(bool show)
    {
        if (_bannerView == null)
            return;

        if (show && !SingletonMonoBehaviour<GameManager>.Instance._playData._isNoBanner)
            _bannerView.Show();
        else
            _bannerView.Hide();
    }

    /// <summary>
    /// 전면 광고 (광고 제거 구매시 안함, 한번 보여준 뒤 Public admobdelay 분 동안 안함).
    /// </summary>
    public void SetFullBanner()
    {
        GameManager gameManager = SingletonMonoBehaviour<GameManager>.Instance;
        // _admobDelay holds the UTC ticks before which no interstitial is shown. Example: a show
        // at time T with a delay of 3 blocks every call until T plus three minutes.
        if (_interstitial == null || gameManager._playData._isNoBanner || gameManager.GetUtcTime().Ticks < gameManager._admobDelay)
            return;

        if (_interstitial.IsLoaded())
        {
            _interstitial.Show();
            gameManager._admobDelay = gameManager.GetUtcTime().AddMinutes(SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._admobDelay).Ticks;
        }
        // Requests the next ad after every call that passes the checks, whether or not an ad was
        // shown.
        _interstitial.LoadAd();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
