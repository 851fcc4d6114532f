/*
 * Runs a popup that hands out timed free rewards: a coin claim, a follow-up doubled-coin offer
 * behind an ad, and a meat reward behind an ad. Awake loads the amounts and cooldown minutes from
 * the system table. Other code marks each reward available through SetFreeCoinReady or
 * SetFreeMeatReady. While a reward is not available, Update shows LobbyManager's countdown text.
 * Claiming writes the reward and the next availability time through FireBaseDatabaseManager and
 * saves play info. _isPopFullAd decides whether closing asks AdmobManager for a full banner: it is
 * set by a plain coin claim and cleared after any completed reward ad.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Firebase.Analytics;
using UnityEngine;

public class UIFreeCoin : SingletonMonoBehaviour<UIFreeCoin>
{
    private int _freeCoinCount;
    private int _freeCoinDoubleCount;
    private int _freeMeatCount;
    /// <summary>
    /// These are minute counts, passed to AddMinutes when a claim sets the next availability time.
    /// For example, 30 makes the next claim possible 30 minutes after the current UTC time.
    /// </summary>
    private double _freeCoinTime;
    private double _freeMeatTime;
    /// <summary>
    /// Time.time of the last label refresh in Update. It starts at zero, so the first refresh
    /// happens once Time.time reaches 1 second.
    /// </summary>
    private float _fs;
    /// <summary>
    /// These flags are raised only through the Set...Ready methods and lowered when the reward is
    /// taken. While a flag is false, Update overwrites that reward's label with countdown text.
    /// </summary>
    private bool _isFreeCoin;
    private bool _isFreeMeat;
    /// <summary>
    /// True after a coin claim that was not followed by a completed double ad. Open resets it, and
    /// CloseFunc and Close read it.
    /// </summary>
    private bool _isPopFullAd;
    private long _utcTick;
    private StringBuilder _sb = new StringBuilder();

    protected override void Awake()
    {
        base.Awake();

        // The shared builder is emptied before each query string is built; otherwise each query
        // would carry the previous one's text.
        _sb.Length = 0;
        // Each query takes the "value" column of the first returned row. The two times are parsed
        // through GameManager's double helper, and the three counts are parsed with
        // Convert.ToInt32.
        _freeCoinTime = GameManager.CultureNumericDouble(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from system where name = freecointime").ToString())[0]["value"].ToString());
        _sb.Length = 0;
        _freeMeatTime = GameManager.CultureNumericDouble(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from system where name = freemeattime").ToString())[0]["value"].ToString());
        _sb.Length = 0;
        _freeCoinCount = System.Convert.ToInt32(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from system where name = freecoin").ToString())[0]["value"].ToString());
        _sb.Length = 0;
        _freeCoinDoubleCount = System.Convert.ToInt32(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from system where name = freecoindouble").ToString())[0]["value"].ToString());
        _sb.Length = 0;
        _freeMeatCount = System.Convert.ToInt32(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from system where name = freemeat").ToString())[0]["value"].ToString());
    }

    /// <summary>
    /// Only redraws when the popup is visible. If it is hidden, the flag is picked up by the Init
    /// call in the next Open.
    /// </summary>
    public void SetFreeCoinReady()
    {
        _isFreeCoin = true;
        
        if (_popup.activeSelf)
        {
            Init();
        }
    }

    public void SetFreeMeatReady()
    {
        _isFreeMeat = true;
        
        if (_popup.activeSelf)
        {
            Init();
        }
    }

    /// <summary>
    /// The param argument is not read. The popup must be active before Init runs, because Init's
    /// button and label changes are made on its children.
    /// </summary>
    public void Open(
        string param)
    {
        // Reopening always starts without a pending full banner, whatever happened the last time
        // it was shown.
        _isPopFullAd = false;
        
        _popup.SetActive(true);
        // Registers CloseFunc with the message popup manager; Close removes it again with
        // DeleteCloseFunc.
        SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);
        Init();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);
    }

    /// <summary>
    /// Rebuilds the main view from the current flags. For example, a count of 1500 is shown as
    /// "1,500", and as "X 1,500" for meat.
    /// </summary>
    private void Init()
    {
        _sb.Length = 0;
        _freeCoinCountLabel.text = _sb.AppendFormat("{0:#,##0}", _freeCoinCount).ToString();
        _freeCoinCountLabel.MarkAsChanged();
        _sb.Length = 0;
        _freeCoinDoubleCountLabel.text = _sb.AppendFormat("{0:#,##0}", _freeCoinDoubleCount).ToString();
        _freeCoinDoubleCountLabel.MarkAsChanged();
        _sb.Length = 0;
        _freeMeatCountlabel.text = _sb.AppendFormat("X {0:#,##0}", _freeMeatCount).ToString();
        _freeMeatCountlabel.MarkAsChanged();

        // Always returns to the coin-and-meat view, hiding the double panel that OnRewardFreeCoin
        // may have switched to.
        _coinDouble.SetActive(false);
        _freeCoin.SetActive(true);
        _freeMeat.SetActive(true);

        if (_isFreeCoin)
        {
            _freeCoinBtn.SetActive(true);
            _freeDoubleBtn.SetActive(true);
            _freeCoinLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(28);
        }
        else
        {
            _freeCoinBtn.SetActive(false);
            _freeDoubleBtn.SetActive(false);
        }

        if (_isFreeMeat)
        {
            _freeMeatBtn.SetActive(true);
            _freeMeatLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(29);
        }
        else
        {
            _freeMeatBtn.SetActive(false);
        }

        // This check runs after the meat branch, so with no ad ready the meat button stays hidden
        // even when _isFreeMeat is true. In that case the label keeps message 56, because Update
        // only overwrites it while _isFreeMeat is false.
        if (!SingletonMonoBehaviour<AdsManager>.Instance.GetAdReady())
        {
            _freeMeatBtn.SetActive(false);
            _freeMeatLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(56);
        }
    }

    /// <summary>
    /// Throttles the label writes to about once a second. The labels show the ToString of whatever
    /// LobbyManager's time getters return.
    /// </summary>
    private void Update()
    {
        if (Time.time - _fs >= 1.0f)
        {
            if (!_isFreeCoin)
            {
                _freeCoinLabel.text = SingletonMonoBehaviour<LobbyManager>.Instance.GetFreeCoinTime().ToString();
            }
            
            if (!_isFreeMeat)
            {
                _freeMeatLabel.text = SingletonMonoBehaviour<LobbyManager>.Instance.GetFreeMeatTime().ToString();
            }
        
            _fs = Time.time;
        }
    }

    /// <summary>
    /// The button is hidden first so the claim cannot be made twice. Then the coins and the next
    /// availability time are written, and play info is saved before the lobby display is refreshed
    /// and rechecked.
    /// </summary>
    private void ClickFreeCoin(
        string param)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.REWARD_OK);
        _freeCoinBtn.SetActive(false);
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(_freeCoinCount);
        // The next claim time is stored as DateTime ticks: the current UTC time plus _freeCoinTime
        // minutes.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetFreeCoinTime(SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().AddMinutes(_freeCoinTime).Ticks);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.CheckFreeCoinCharge();
        _isFreeCoin = false;
        _sb.Length = 0;
        _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(30), _freeCoinCount);
        // Pressing OK on the reward message calls OnRewardFreeCoin, which decides between the
        // double offer and closing.
        SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK, null, null, OnRewardFreeCoin);
        Parameter[] parameters = new Parameter[]{
            new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coin"),
            new Parameter(FirebaseAnalytics.ParameterValue, (double)_freeCoinCount),
        };
        SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventFreeCoin, parameters);
        // Set last, so a close without a completed double ad shows the full banner.
        _isPopFullAd = true;
    }

    /// <summary>
    /// The button result is ignored. If an ad is ready the view switches to the double panel;
    /// otherwise the popup closes with _isPopFullAd still true.
    /// </summary>
    private void OnRewardFreeCoin(
        bool value)
    {
        if (SingletonMonoBehaviour<AdsManager>.Instance.GetAdReady())
        {
            _freeMeat.SetActive(false);
            _freeCoin.SetActive(false);
            _coinDouble.SetActive(true);
        }
        else
        {
            Close(string.Empty);
        }
    }

    private void ClickFreeCoinDouble(
        string param)
    {
        _freeDoubleBtn.SetActive(false);
        // Unity starts the coroutine by its method name, so renaming CoinDoubleProc breaks this
        // call without a compile error.
        StartCoroutine("CoinDoubleProc");
    }

    /// <summary>
    /// Waits for the length value returned by the reward sound before showing the ad. If that value
    /// is 0 or less, the loop is skipped and the ad is requested on the same frame.
    /// </summary>
    private IEnumerator CoinDoubleProc()
    {
        float length = SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.REWARD_OK);
        float fs = 0.0f;
        while (fs < length)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        SingletonMonoBehaviour<AdsManager>.Instance.ShowAds(OnCompleteCoinDoubleAd);
    }

    /// <summary>
    /// A true result grants the double reward, and closing then skips the full banner. A false
    /// result closes at once, and the banner flag set by ClickFreeCoin is still true.
    /// </summary>
    private void OnCompleteCoinDoubleAd(
        bool value)
    {
        if (value)
        {
            // Adds _freeCoinDoubleCount from the system table as its own amount. It is not derived
            // from _freeCoinCount.
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(_freeCoinDoubleCount);
            SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
            SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
            _sb.Length = 0;
            _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(30), _freeCoinDoubleCount);
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK, null, null, result =>
            {
                Close(string.Empty);
            });
            Parameter[] parameters = new Parameter[]{
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coin"),
                new Parameter(FirebaseAnalytics.ParameterValue, (double)_freeCoinDoubleCount),
            };
            SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventAdCoin, parameters);
            _isPopFullAd = false;
        }
        else
        {
            Close(string.Empty);
        }
    }

    /// <summary>
    /// The meat cooldown is written and saved before the ad plays, so the timer restarts whether or
    /// not the ad completes.
    /// </summary>
    private void ClickFreeMeat(
        string param)
    {
        _freeMeatBtn.SetActive(false);
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetFreeMeatTime(SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().AddMinutes(_freeMeatTime).Ticks);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.CheckFreeMeatCharge();
        StartCoroutine("FreeMeatProc");
    }

    private IEnumerator FreeMeatProc()
    {
        float length = SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.REWARD_OK);
        float fs = 0.0f;
        while (fs < length)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        SingletonMonoBehaviour<AdsManager>.Instance.ShowAds(OnCompleteFreeMeatAd);
    }

    /// <summary>
    /// On a false result the popup stays open with the meat button hidden. _isFreeMeat becomes
    /// false, so Update starts showing the meat countdown.
    /// </summary>
    private void OnCompleteFreeMeatAd(
        bool value)
    {
        _freeMeatBtn.SetActive(false);
        
        if (value)
        {
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetMeat(_freeMeatCount);
            _sb.Length = 0;
            _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(31), _freeMeatCount);
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK, null, null, result =>
            {
                Close(string.Empty);
            });
            Parameter[] parameters = new Parameter[]{
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "meat"),
                new Parameter(FirebaseAnalytics.ParameterValue, (double)_freeMeatCount),
            };
            SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventAdMeat, parameters);
            _isPopFullAd = false;
        }
        // Play info is saved and the top info refreshed on both ad outcomes.
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        _isFreeMeat = false;
    }

    // System Back Key
    private void CloseFunc(
        bool value)
    {
        // Hides the popup and, if _isPopFullAd is still true, asks AdmobManager for the full
        // banner.
        _popup.SetActive(false);
        if (_isPopFullAd) SingletonMonoBehaviour<AdmobManager>.Instance.SetFullBanner();
    }

    // Close Button
    private void Close(
        string param)
    {
        // Removes the handler registered in Open before hiding, then applies the same full-banner
        // rule as CloseFunc.
        SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
        _popup.SetActive(false);
        if (_isPopFullAd) SingletonMonoBehaviour<AdmobManager>.Instance.SetFullBanner();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // 팝업 메인 게임 오브젝트
    public GameObject _popup;
    // 무료 코인
    public GameObject _freeCoin;
    // 무료 고기
    public GameObject _freeMeat;
    // 2배 코인
    public GameObject _coinDouble;

    // 무료 코인 버튼
    public UIButtonClick _freeCoinBtn;
    // 무류 고기 버튼
    public UIButtonClick _freeMeatBtn;
    // 무료 코인 2배 버튼
    public UIButtonClick _freeDoubleBtn;

    // 무료 코인 시간
    public UILabel _freeCoinLabel;
    // 무료 고기 시간
    public UILabel _freeMeatLabel;
    // 무료 코인 값
    public UILabel _freeCoinCountLabel;
    // 무료 코인 더블  값
    public UILabel _freeCoinDoubleCountLabel;
    // 무료 고기 값
    public UILabel _freeMeatCountlabel;
}
