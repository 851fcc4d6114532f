/*
 * Drives login from the title screen to the lobby. CheckAuth starts the flow: with no saved login
 * type, FirstStepProc plays the title, then either logs in again through Facebook or shows the
 * login panel. Facebook logins go through GetUserProfileCallBack, then a Firebase sign-in, then
 * FirebaseLoginComplete; guest logins go straight to GetPlayerData. OnGetPlayerData either opens
 * DataSyncManager with the local and server data or calls SyncData. SyncData applies the data and
 * finishes the lobby setup. _isAutoSignin and _param are set early in this chain and read late in
 * it, so the order of calls matters.
 */
using Facebook.Unity;
using Firebase.Auth;
using UnityEngine;

public class LoginManager : SingletonMonoBehaviour<LoginManager>
{
    /// <summary>
    /// Set to true only when FirstStepProc logs in again through a remembered Facebook login.
    /// OnGetPlayerData reads it to skip the DataSyncManager prompt for that path.
    /// </summary>
    private bool _isAutoSignin;

    /// <summary>
    /// The string given to ClickFacebook. In SyncData, "1" or "2" selects a short in-lobby refresh
    /// instead of the full first-entry sequence. Each of those branches clears it back to empty.
    /// </summary>
    private string _param;

    /// <summary>
    /// Only this class can set it, and nothing here sets it back to false, so once it is true it
    /// stays true.
    /// </summary>
    public bool _isFirstLoadComplete { get; private set; }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The NONE case starts the title sequence. Any other saved login type goes straight to the
    /// lobby without showing the login panel.
    /// </summary>
    public void CheckAuth()
    {
        switch (SingletonMonoBehaviour<GameManager>.Instance._loginType)
        {
            case LOGIN_TYPE.NONE:
                {
                    _isAutoSignin = false;
                    // The coroutine is started by its name as a string, so renaming FirstStepProc
                    // would quietly stop it from starting.
                    StartCoroutine("FirstStepProc");
                    break;
                }

            default:
                {
                    // 이전에 접속한 기록
                    SingletonMonoBehaviour<LobbyManager>.Instance.SwitchLoginPanel(false);
                    SingletonMonoBehaviour<LobbyManager>.Instance.OnPanelNHeartCheck(true);
                    SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
                    break;
                }
        }
    }

    /// <summary>
    /// Shows the title objects and blocks here, one frame at a time, until the title animation
    /// stops playing. Only then does it choose a login path.
    /// </summary>
    private System.Collections.IEnumerator FirstStepProc()
    {
        SingletonMonoBehaviour<LobbyManager>.Instance._copyRight.SetActive(true);
        SingletonMonoBehaviour<LobbyManager>.Instance._titleObj.SetActive(true);
        SingletonMonoBehaviour<LobbyManager>.Instance._titleAnimation.Play();
        SingletonMonoBehaviour<LobbyManager>.Instance.PlayLobbyCamIn();
        while (SingletonMonoBehaviour<LobbyManager>.Instance._titleAnimation.isPlaying) yield return null;

        // 이전에 페이스북 연동 -> 이대로 로그인 시도.
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            SingletonMonoBehaviour<SocialManager>.Instance.SignIn((result) =>
            {
            });

            // This must be set before StartAutoLogin, because OnGetPlayerData checks it when the
            // server data comes back.
            _isAutoSignin = true;
            StartAutoLogin();
        }

        // 처음 접속 -> 로그인 버튼 활성화.
        else
        {
            SingletonMonoBehaviour<LobbyManager>.Instance.SwitchLoginPanel(true);
            SingletonMonoBehaviour<SocialManager>.Instance.SignIn((result) =>
            {
            });
        }
    }

    /// <summary>
    /// The login type is set to FACEBOOK here and becomes FACEBOOK_FIREBASE later, in
    /// FirebaseLoginComplete.
    /// </summary>
    private void StartAutoLogin()
    {
        SingletonMonoBehaviour<FaceBookManager>.Instance.SetHeartDelayTime();
        SingletonMonoBehaviour<LobbyManager>.Instance.SwitchLoginPanel(false);
        SingletonMonoBehaviour<GameManager>.Instance.SetLoginType(LOGIN_TYPE.FACEBOOK);
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
        SingletonMonoBehaviour<FaceBookManager>.Instance.GetUserProfile(GetUserProfileCallBack);
    }

    /// <summary>
    /// The profile result decides whether to go on to the Firebase sign-in. On failure, loading is
    /// turned off and input is enabled so the Yes/No popup can be answered. Yes fetches the profile
    /// again and No quits the application.
    /// </summary>
    private void GetUserProfileCallBack(bool value)
    {
        if (value == true)
        {
            SingletonMonoBehaviour<FireBaseAuthManager>.Instance.SignInWithFacebook();
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
            SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(97), BUTTON_KIND.YES | BUTTON_KIND.NO, GetUserProfileCallBack_Yes, ClickNo, null);
        }
    }

    /// <summary>
    /// Public entry point that moves the login type to FACEBOOK_FIREBASE and starts loading the
    /// player data.
    /// </summary>
    public void FirebaseLoginComplete()
    {
        SingletonMonoBehaviour<GameManager>.Instance.SetLoginType(LOGIN_TYPE.FACEBOOK_FIREBASE);
        GetPlayerData();
    }

    /// <summary>
    /// Copies the loaded data into GameManager._playData and refreshes the quests and the
    /// notification flag. It then picks a database user id: the Firebase user's id when one exists,
    /// otherwise the Facebook id. Play info is saved before WriteUser runs.
    /// </summary>
    public void SyncData(CPlayerData data)
    {
        data.MoveToData(SingletonMonoBehaviour<GameManager>.Instance._playData);
        SingletonMonoBehaviour<GameManager>.Instance._playData.RefreshQuestInfo();
        SingletonMonoBehaviour<GameManager>.Instance.isNotification = SingletonMonoBehaviour<GameManager>.Instance._playData._isNotification;
        SingletonMonoBehaviour<GameManager>.Instance.OffLoading();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            if (SingletonMonoBehaviour<FireBaseAuthManager>.Instance._user != null)
            {
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetUserId(SingletonMonoBehaviour<FireBaseAuthManager>.Instance._user.UserId);
            }
            else
            {
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetUserId(SingletonMonoBehaviour<FaceBookManager>.Instance._userId);
            }
        }

        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.WriteUser();
        }

        {
            // Any value other than "1" or "2" falls to the final else, including the initial null
            // and the empty string set after a sync. That else is the first entry into the lobby.
            if (!string.IsNullOrEmpty(_param) && _param.Equals("1"))  //UIFacebookFriends
            {
                SingletonMonoBehaviour<UIFacebookFriends>.Instance.FacebookLoginComplete();
                // Clearing the value here means a later sync runs the full first-entry path unless
                // ClickFacebook sets it again.
                _param = string.Empty;
                SingletonMonoBehaviour<LobbyManager>.Instance.SetLobbyCharacter();
                SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
                SingletonMonoBehaviour<LobbyManager>.Instance.RefreshLevelBadge();
                SingletonMonoBehaviour<LobbyManager>.Instance.RefreshWave();
                SingletonMonoBehaviour<UIQuest>.Instance.CheckNewAllReward();
                SingletonMonoBehaviour<LobbyManager>.Instance.CheckFreeCoinCharge();
                SingletonMonoBehaviour<LobbyUIPosManager>.Instance.Init();
                SetFirstLoadComplete();

                SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
            }
            else if (!string.IsNullOrEmpty(_param) && _param.Equals("2"))  //UIConfiguration
            {
                SingletonMonoBehaviour<Configuration>.Instance.FacebookLoginComplete();
                _param = string.Empty;
                SingletonMonoBehaviour<LobbyManager>.Instance.SetLobbyCharacter();
                SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
                SingletonMonoBehaviour<LobbyManager>.Instance.RefreshLevelBadge();
                SingletonMonoBehaviour<LobbyManager>.Instance.RefreshWave();
                SingletonMonoBehaviour<UIQuest>.Instance.CheckNewAllReward();
                SingletonMonoBehaviour<LobbyManager>.Instance.CheckFreeCoinCharge();
                SingletonMonoBehaviour<LobbyUIPosManager>.Instance.Init();
                SetFirstLoadComplete();
                SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
            }
            else
            {
                SingletonMonoBehaviour<InappManager>.Instance.Init();
                // Input stays blocked from here until something outside this method enables it
                // again. The fade calls FadeOutComplete after 1.0 seconds.
                SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
                SingletonMonoBehaviour<FaceBookManager>.Instance.CallAppRequestsInfo();
                SingletonMonoBehaviour<GameManager>.Instance.FadeOutCircle(1.0f, false, FadeOutComplete);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.LOBBY, true);
            }
        }
        // Runs after every branch above, whichever one was taken.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.GetPublicData();
        SingletonMonoBehaviour<FaceBookManager>.Instance.DownloadPictures();
    }

    /// <summary>
    /// The database manager is initialised before the first load. RetryGetData skips this step and
    /// calls LoadPlayData again.
    /// </summary>
    private void GetPlayerData()
    {
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.Init();
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.LoadPlayData(OnGetPlayerData);
    }

    /// <summary>
    /// A null result shows a retry/quit popup. A non-null result is cast to CPlayerData, and local
    /// is a new CPlayerData built from the current play data. DataSyncManager.Open gets both only
    /// on a manual Facebook login, in two cases. First, when isFirst is false and the local data
    /// has no user id. Second, when the local user id matches the Firebase user id. Any other
    /// combination, such as auto sign-in or a login without Facebook, applies the server data
    /// directly through SyncData.
    /// </summary>
    private void OnGetPlayerData(object result, bool isFirst)
    {
        if (result != null)
        {
            CPlayerData data = (CPlayerData)result;
            CPlayerData local = new CPlayerData(SingletonMonoBehaviour<GameManager>.Instance._playData);
            // 최초 1회 페이스북 로그인.
            if (_isAutoSignin == false && isFirst == false && SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn == true &&
                string.IsNullOrEmpty(SingletonMonoBehaviour<GameManager>.Instance._playData._userId) == true)
            {
                SingletonMonoBehaviour<DataSyncManager>.Instance.Open(local, data);
            }
            // 페이스북 연동된 데이터가 있고 처음 설치한 기기에서 로그인한 경우.
            else if (_isAutoSignin == false && SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn == true &&
                     string.IsNullOrEmpty(SingletonMonoBehaviour<GameManager>.Instance._playData._userId) == false &&
                     SingletonMonoBehaviour<GameManager>.Instance._playData._userId.Equals(SingletonMonoBehaviour<FireBaseAuthManager>.Instance.GetUserId()) == true)
            {
                SingletonMonoBehaviour<DataSyncManager>.Instance.Open(local, data);
            }
            // 그 이외.
            else
            {
                SyncData(data);
            }
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
            SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(97), BUTTON_KIND.YES | BUTTON_KIND.NO, RetryGetData, ClickNo, null);
        }
    }

    /// <summary>
    /// Used as the Yes callback of the load-failure popup. It blocks input again and reloads the
    /// data with the same handler, so it can repeat any number of times.
    /// </summary>
    private void RetryGetData(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.LoadPlayData(OnGetPlayerData);
    }

    /// <summary>
    /// If _isSynopsisShow is false, the synopsis starts instead of FirstSetLobbyCharacterProc. In
    /// that case this file does not call SetFirstLoadComplete on this path.
    /// </summary>
    private void FadeOutComplete()
    {
        SingletonMonoBehaviour<LobbyManager>.Instance._titleObj.SetActive(false);
        SingletonMonoBehaviour<LobbyManager>.Instance._copyRight.SetActive(false);

        if (SingletonMonoBehaviour<GameManager>.Instance._playData._isSynopsisShow == false)
            SingletonMonoBehaviour<LobbyManager>.Instance.StartSynopsisProc();
        else
            StartCoroutine("FirstSetLobbyCharacterProc");
    }

    /// <summary>
    /// Waits 2 seconds, refreshes the lobby, then fades in over 1.3 seconds and starts the camera
    /// animation.
    /// </summary>
    private System.Collections.IEnumerator FirstSetLobbyCharacterProc()
    {
        yield return new WaitForSeconds(2.0f);
        SingletonMonoBehaviour<LobbyManager>.Instance.SetLobbyCharacter();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshLevelBadge();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshWave();
        SetFirstLoadComplete();
        SingletonMonoBehaviour<LobbyManager>.Instance.SwitchLoginPanel(false);
        SingletonMonoBehaviour<GameManager>.Instance.FadeInCircle(1.3f, null);
        SingletonMonoBehaviour<LobbyManager>.Instance.StartCameraAni();
    }

    /// <summary>
    /// Public, so code outside this class can also mark the first load as done.
    /// </summary>
    public void SetFirstLoadComplete()
    {
        _isFirstLoadComplete = true;
    }

    /// <summary>
    /// The param argument is not used. The analytics and Adjust events are sent after the data load
    /// has been requested.
    /// </summary>
    private void ClickGuest(string param)
    {
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
        SingletonMonoBehaviour<GameManager>.Instance.SetLoginType(LOGIN_TYPE.GUEST);
        GetPlayerData();
        SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendSignUpLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterLoginKind, "_guest");
        SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.GUEST_LOGIN);
    }

    /// <summary>
    /// Stores param for SyncData before the login starts. Input stays blocked until a failure or a
    /// later step enables it. A failed login shows message 47 with an OK button only and no
    /// callback.
    /// </summary>
    public void ClickFacebook(string param)
    {
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
        _param = param;
        SingletonMonoBehaviour<LobbyManager>.Instance.StopRandomPlay();
        SingletonMonoBehaviour<FaceBookManager>.Instance.Login((result) =>
        {
            if (result == true)
            {
                SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendSignUpLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterLoginKind, "_facebook");
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.FACEBOOK_LOGIN);
                SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
                SingletonMonoBehaviour<GameManager>.Instance.SetLoginType(LOGIN_TYPE.FACEBOOK);
                SingletonMonoBehaviour<FaceBookManager>.Instance.GetUserProfile(GetUserProfileCallBack);
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(47), BUTTON_KIND.OK);
            }
        });
    }

    /// <summary>
    /// The Yes callback of the profile-failure popup. It shows loading again and goes back into
    /// GetUserProfileCallBack.
    /// </summary>
    private void GetUserProfileCallBack_Yes(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
        SingletonMonoBehaviour<FaceBookManager>.Instance.GetUserProfile(GetUserProfileCallBack);
    }

    /// <summary>
    /// Used as the No callback of both failure popups, so declining a retry closes the application.
    /// </summary>
    public void ClickNo(bool value)
    {
        Application.Quit();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
