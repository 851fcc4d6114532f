/*
 * Runs the settings popup. Open shows the popup and sets every toggle sprite and label from flags
 * held by GameManager, FaceBookManager and MessageManager. Each Click handler flips a shared flag
 * or changes the stored language, then calls the matching Check method, so the popup always
 * redraws from that shared state. A language change writes EncryptedPlayerPrefs before
 * MessageManager.SetLanguage runs, and the culture, lobby and shop are refreshed after it. The
 * support, review and page buttons leave the app through Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// Reached through SingletonMonoBehaviour&lt;Configuration&gt;.Instance. The public fields are the
/// popup's sprites and labels, set up on the object rather than found in code.
/// </summary>
public class Configuration : SingletonMonoBehaviour<Configuration>
{
    #region 변수
    public GameObject _popup;
    public GameObject _restoreBtn;
    public UISprite _bgmBtnSpr;
    public UISprite _bgmSpr;
    public UISprite _effectBtnSpr;
    public UISprite _effectSpr;
    public UISprite _bloodBtnSpr;
    public UISprite _bloodSpr;
    public UILabel _languagelabel;
    public UILabel _facebookLoginLabel;
    public UILabel _restoreLabel;
    public UILabel _notiCheckLabel;
    public UISprite _notiCheck;
    public UILabel _version;
    public UILabel _userId;
    /// <summary>
    /// ClickSupport uses the address and subject to build a mailto link, and the subject is
    /// URL-escaped first.
    /// </summary>
    private const string _emailAddress = "support@mail.example";
    private const string _subject = "Piggy Royale";
    #endregion
    /// <summary>
    /// Indexes 0 and 1 are the on and off button sprites for the music and effect toggles; 2 and 3
    /// are the on and off sprites for the blood toggle.
    /// </summary>
    private readonly string[] _buttonSpritenames = new string[] { "bt_4", "bt_3", "bt_5", "bt_2" };
    /// <summary>
    /// Index 0 is shown while GameManager.isBlood is true and index 1 while it is false.
    /// </summary>
    private readonly string[] _bloodSprNames = new string[] { "blood", "flower" };
    /// <summary>
    /// Dark grey tint for the music and effect icons while they are off; Color.white restores them
    /// when they are back on.
    /// </summary>
    private Color _disableColor = new Color(0.24f, 0.24f, 0.24f, 1);
    #region 유니티 프로세스
    /// <summary>
    /// Both builders are reused by ClickSupport and cleared by setting Length to 0, so text from an
    /// earlier click never carries over.
    /// </summary>
    private System.Text.StringBuilder _sb = new System.Text.StringBuilder();
    private System.Text.StringBuilder _emailSb = new System.Text.StringBuilder();

    protected override void Awake()
    {
        base.Awake();
    }
    #endregion

    #region 메소드
    /// <summary>
    /// The restore button is hidden on every open. CloseFunc is registered with MessagePopupManager
    /// so that manager can also hide the popup. All toggles and labels are then re-read from shared
    /// state, because the flags may have changed while the popup was closed.
    /// </summary>
    private void Open(string param)
    {
        _restoreBtn.SetActive(false);
        _popup.SetActive(true);
        SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);
        CheckSound();
        CheckBlood();
        CheckNoti();
        CheckLanguage();
        // Shows GameManager._gameVersion with a "Ver " prefix.
        _version.text = string.Format("Ver {0}", SingletonMonoBehaviour<GameManager>.Instance._gameVersion);
        CheckFacebookLogin();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);
    }

    /// <summary>
    /// When logged in, shows message 25 and the Firebase user id. Otherwise it shows message 24 and
    /// clears the id. ClickFacebookLogin and the language handlers reuse this so the label follows
    /// both the login state and the current language.
    /// </summary>
    private void CheckFacebookLogin()
    {
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _facebookLoginLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(25);
            _userId.text = string.Format("{0}", SingletonMonoBehaviour<FireBaseAuthManager>.Instance.GetUserId());
        }
        else
        {
            _facebookLoginLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(24);
            _userId.text = string.Empty;
        }
    }

    /// <summary>
    /// Callback passed to MessagePopupManager. It ignores its bool and only hides the popup. Unlike
    /// Close, it does not call DeleteCloseFunc.
    /// </summary>
    private void CloseFunc(bool value)
    {
        _popup.SetActive(false);
    }

    /// <summary>
    /// Removes the registered close callback before hiding, so the manager keeps no handler for a
    /// popup that is already closed.
    /// </summary>
    private void Close(string param)
    {
        SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
        _popup.SetActive(false);
    }

    private void ClickBgm(string param)
    {
        // XOR with true flips the flag. SoundManager gets the new value, and CheckSound then
        // redraws both sound toggles.
        SingletonMonoBehaviour<GameManager>.Instance.isBgm ^= true;
        SingletonMonoBehaviour<SoundManager>.Instance.SwitchBgm(SingletonMonoBehaviour<GameManager>.Instance.isBgm);
        CheckSound();
    }

    private void ClickEffect(string param)
    {
        SingletonMonoBehaviour<GameManager>.Instance.isEffect ^= true;
        SingletonMonoBehaviour<SoundManager>.Instance.SwitchEffect(SingletonMonoBehaviour<GameManager>.Instance.isEffect);
        CheckSound();
    }

    private void ClickBlood(string param)
    {
        // Only the GameManager flag and the sprite change here; no other manager is told.
        SingletonMonoBehaviour<GameManager>.Instance.isBlood ^= true;
        CheckBlood();
    }

    /// <summary>
    /// Maps MessageManager._language to a SystemLanguage, saves it under "language" in
    /// EncryptedPlayerPrefs, and shows that language's own name. For example, FRE stores
    /// SystemLanguage.French and shows "français".
    /// </summary>
    private void CheckLanguage()
    {
        switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
        {
            case LANGUAGE.KOR:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Korean.ToInt());
                _languagelabel.text = "한국어";
                break;
            case LANGUAGE.ENG:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.English.ToInt());
                _languagelabel.text = "ENGLISH";
                break;
            case LANGUAGE.ESP:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Spanish.ToInt());
                _languagelabel.text = "Español";
                break;
            case LANGUAGE.FRE:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.French.ToInt());
                _languagelabel.text = "français";
                break;
            case LANGUAGE.DEA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.German.ToInt());
                _languagelabel.text = "Deutsch";
                break;
            case LANGUAGE.POR:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Portuguese.ToInt());
                _languagelabel.text = "Português";
                break;
            case LANGUAGE.RUS:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Russian.ToInt());
                _languagelabel.text = "русский";
                break;
            case LANGUAGE.JAP:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Japanese.ToInt());
                _languagelabel.text = "日本語";
                break;
            case LANGUAGE.CHN:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Chinese.ToInt());
                _languagelabel.text = "繁體中文";
                break;
            case LANGUAGE.THA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Thai.ToInt());
                _languagelabel.text = "ไทย";
                break;
            case LANGUAGE.IDS:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Indonesian.ToInt());
                _languagelabel.text = "Indonesia";
                break;
            case LANGUAGE.VIT:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Vietnamese.ToInt());
                _languagelabel.text = "Tiếng Việt";
                break;
            case LANGUAGE.ITA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Italian.ToInt());
                _languagelabel.text = "Italiano";
                break;
            // Any language not listed above is saved and shown as English.
            default:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.English.ToInt());
                _languagelabel.text = "ENGLISH";
                break;
        }

        // Messages 114 and 124 are fetched again so these labels match the current language.
        _notiCheckLabel.text =  SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(114);
        _restoreLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(124);
    }

    /// <summary>
    /// Steps forward through a fixed cycle: KOR, ENG, ESP, FRE, DEA, POR, RUS, JAP, CHN, THA, IDS,
    /// VIT, ITA, then back to KOR. The switch only writes the pref and the label. For example, ESP
    /// stores French. A language outside the list has no case, so the pref is left as it was, but
    /// the refresh below still runs.
    /// </summary>
    private void ClickLanguageRight(string param)
    {
        switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
        {
            case LANGUAGE.KOR:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.English.ToInt());
                _languagelabel.text = "ENGLISH";
                break;
            case LANGUAGE.ENG:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Spanish.ToInt());
                _languagelabel.text =  "Español";
                break;
            case LANGUAGE.ESP:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.French.ToInt());
                _languagelabel.text = "français";
                break;
            case LANGUAGE.FRE:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.German.ToInt());
                _languagelabel.text = "Deutsch";
                break;
            case LANGUAGE.DEA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Portuguese.ToInt());
                _languagelabel.text = "Português";
                break;
            case LANGUAGE.POR:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Russian.ToInt());
                _languagelabel.text = "русский";
                break;
            case LANGUAGE.RUS:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Japanese.ToInt());
                _languagelabel.text = "日本語";
                break;
            case LANGUAGE.JAP:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Chinese.ToInt());
                _languagelabel.text = "繁體中文";
                break;
            case LANGUAGE.CHN:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Thai.ToInt());
                _languagelabel.text = "ไทย";
                break;
            case LANGUAGE.THA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Indonesian.ToInt());
                _languagelabel.text = "Indonesia";
                break;
            case LANGUAGE.IDS:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Vietnamese.ToInt());
                _languagelabel.text = "Tiếng Việt";
                break;
            case LANGUAGE.VIT:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Italian.ToInt());
                _languagelabel.text = "Italiano";
                break;
            // The end of the cycle wraps back to Korean.
            case LANGUAGE.ITA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Korean.ToInt());
                _languagelabel.text = "한국어";
                break;
        }

        // Runs only after the pref is written. MessageManager, the culture, the popup labels, the
        // login label, the lobby top info and the shop are refreshed in turn.
        SingletonMonoBehaviour<MessageManager>.Instance.SetLanguage();
        SingletonMonoBehaviour<GameManager>.Instance.SetCurrentCulture();
        _notiCheckLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(114);
        _restoreLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(124);
        // Re-fetches message 24 or 25 so the login label is in the new language.
        CheckFacebookLogin();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        SingletonMonoBehaviour<UIShop>.Instance.RefreshCulture();
    }

    /// <summary>
    /// Steps backward through the same cycle as ClickLanguageRight. For example, ENG stores Korean
    /// and KOR wraps to Italian. The refresh that follows is the same.
    /// </summary>
    private void ClickLanguageLeft(string param)
    {
        switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
        {
            case LANGUAGE.KOR:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Italian.ToInt());
                _languagelabel.text = "Italiano";
                break;
            case LANGUAGE.ENG:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Korean.ToInt());
                _languagelabel.text = "한국어";
                break;
            case LANGUAGE.ESP:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.English.ToInt());
                _languagelabel.text = "ENGLISH";
                break;
            case LANGUAGE.FRE:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Spanish.ToInt());
                _languagelabel.text = "Español";
                break;
            case LANGUAGE.DEA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.French.ToInt());
                _languagelabel.text = "français";
                break;
            case LANGUAGE.POR:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.German.ToInt());
                _languagelabel.text = "Deutsch";
                break;
            case LANGUAGE.RUS:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Portuguese.ToInt());
                _languagelabel.text = "Português";
                break;
            case LANGUAGE.JAP:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Russian.ToInt());
                _languagelabel.text = "русский";
                break;
            case LANGUAGE.CHN:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Japanese.ToInt());
                _languagelabel.text = "日本語";
                break;
            case LANGUAGE.THA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Chinese.ToInt());
                _languagelabel.text = "繁體中文";
                break;
            case LANGUAGE.IDS:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Thai.ToInt());
                _languagelabel.text = "ไทย";
                break;
            case LANGUAGE.VIT:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Indonesian.ToInt());
                _languagelabel.text = "Indonesia";
                break;
            case LANGUAGE.ITA:
                EncryptedPlayerPrefs.SetInt("language", SystemLanguage.Vietnamese.ToInt());
                _languagelabel.text = "Tiếng Việt";
                break;
        }

        SingletonMonoBehaviour<MessageManager>.Instance.SetLanguage();
        SingletonMonoBehaviour<GameManager>.Instance.SetCurrentCulture();
        _notiCheckLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(114);
        _restoreLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(124);
        CheckFacebookLogin();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        SingletonMonoBehaviour<UIShop>.Instance.RefreshCulture();
    }

    /// <summary>
    /// If logged in, signs out of Firebase and then logs out of Facebook, and resets the label as
    /// CheckFacebookLogin does for a logged-out user. If not, it hands off to
    /// LoginManager.ClickFacebook, and the label only changes later through FacebookLoginComplete.
    /// </summary>
    private void ClickFacebookLogin(string param)
    {
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            SingletonMonoBehaviour<FireBaseAuthManager>.Instance.SignOut();
            SingletonMonoBehaviour<FaceBookManager>.Instance.LogOut();
            _facebookLoginLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(24);
            _userId.text = string.Empty;
        }
        else
        {
            SingletonMonoBehaviour<LoginManager>.Instance.ClickFacebook("2");
        }
    }

    /// <summary>
    /// Called from outside when a Facebook login finishes. The label is refreshed only if the login
    /// actually took effect; a failed login leaves it unchanged.
    /// </summary>
    public void FacebookLoginComplete()
    {
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            CheckFacebookLogin();
        }
    }

    private void ClickInvite(string param)
    {
    }

    private void ClickStickyFacebook(string param)
    {
        // Opens the URL stored on GameManager.
        Application.OpenURL(SingletonMonoBehaviour<GameManager>.Instance.CALTETEC_FACEBOOK_URL);
    }

    /// <summary>
    /// Builds a support e-mail body. It holds message 126, a separator, message 127, then the
    /// player's user id, Application.version, the device model and the OS. Subject and body are
    /// escaped separately and placed into a mailto link.
    /// </summary>
    private void ClickSupport(string param)
    {
        string subject = MyEscapeURL(_subject);
        // Both builders are cleared first, so repeated clicks don't add to the previous mail.
        _sb.Length = 0;
        _emailSb.Length = 0;
        string appVersion = Application.version;
        _sb.AppendFormat("{0}\n\n\n\n________\n\n{1}\n\nUserId : {2}\n\nVersion : {3}\n\nModel : {4}\n\nOS : {5}\n\n________",
            SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(126),
            SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(127),
            SingletonMonoBehaviour<GameManager>.Instance._playData._userId,
            appVersion,
            SystemInfo.deviceModel,
            SystemInfo.operatingSystem);
        // The body is escaped on its own so its newlines and any '&' or '?' cannot break the
        // mailto query string.
        _emailSb.AppendFormat("mailto:{0}?subject={1}&body={2}", _emailAddress, subject, MyEscapeURL(_sb.ToString()));
        Application.OpenURL(_emailSb.ToString());
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private void ClickReview(string param)
    {
        // Records the review flag through FireBaseDatabaseManager before opening the store URL.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetReview(true);
        Application.OpenURL(SingletonMonoBehaviour<GameManager>.Instance._marketUrl);
    }

    private void ClickRestore(string param)
    {

    }

    private void ClickNoti(string param)
    {
        // Flips the flag, pushes it to FireBaseDatabaseManager, saves play info, and then redraws
        // the checkmark.
        SingletonMonoBehaviour<GameManager>.Instance.isNotification ^= true;
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetNotification(SingletonMonoBehaviour<GameManager>.Instance.isNotification);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo(null);
        CheckNoti();
    }

    private void CheckNoti()
    {
        // The checkmark sprite is visible exactly while notifications are on.
        _notiCheck.enabled = SingletonMonoBehaviour<GameManager>.Instance.isNotification;
    }

    /// <summary>
    /// Picks the button background and the icon from the blood flag. MakePixelPerfect resizes the
    /// icon to the native size of the newly chosen sprite.
    /// </summary>
    private void CheckBlood()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.isBlood)
        {
            _bloodBtnSpr.spriteName = _buttonSpritenames[2];
            _bloodSpr.spriteName = _bloodSprNames[0];
        }
        else
        {
            _bloodBtnSpr.spriteName = _buttonSpritenames[3];
            _bloodSpr.spriteName = _bloodSprNames[1];
        }
        _bloodSpr.MakePixelPerfect();
    }

    /// <summary>
    /// The two sound toggles are set on their own, each from its own flag: an on/off button sprite
    /// plus a white or grey icon tint.
    /// </summary>
    private void CheckSound()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.isBgm)
        {
            _bgmBtnSpr.spriteName = _buttonSpritenames[0];
            _bgmSpr.color = Color.white;
        }
        else
        {
            _bgmBtnSpr.spriteName = _buttonSpritenames[1];
            _bgmSpr.color = _disableColor;
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.isEffect)
        {
            _effectBtnSpr.spriteName = _buttonSpritenames[0];
            _effectSpr.color = Color.white;
        }
        else
        {
            _effectBtnSpr.spriteName = _buttonSpritenames[1];
            _effectSpr.color = _disableColor;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion
}
