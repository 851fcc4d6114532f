/*
 * Logs events to Firebase Analytics after Init turns collection on. The readonly strings are the
 * event and parameter names that callers pass in. SendLog forwards a name and any number of
 * parameters unchanged. SendSignUpLog logs the standard sign-up event with a single parameter.
 */
using UnityEngine;
using Firebase.Analytics;

/// <summary>
/// Firebase Analytics 이벤트 전송.
/// </summary>
public class FireBaseAnalyticsManager : SingletonMonoBehaviour<FireBaseAnalyticsManager>
{
    #region Event / Parameter Name
    public readonly string _eventButton = "button_click";
    public readonly string _eventFreeCoin = "free_coin";
    public readonly string _eventAdCoin = "ad_coin";
    public readonly string _eventAdMeat = "ad_meat";
    public readonly string _eventWaveClear = "wave_clear";

    public readonly string _parameterButtonKind = "button_kind";
    public readonly string _parameterLoginKind = "login_kind";
    public readonly string _parameterWave = "wave";
    #endregion

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
    }

    public void SendLog(string eventName, params Parameter[] parameters)
    {
        FirebaseAnalytics.LogEvent(eventName, parameters);
    }

    /// <summary>
    /// 가입(로그인) 종류 : _guest, _facebook
    /// </summary>
    public void SendSignUpLog(string parameterName, string value)
    {
        // Only the event name is fixed here; the caller chooses both the parameter key and its
        // value.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSignUp, new Parameter(parameterName, value));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
