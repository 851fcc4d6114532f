/*
 * Persistent central manager that starts the game and holds state shared across scenes. Awake
 * keeps the object alive across scene loads and finds the system UI. Start then sets the language
 * and culture, builds per-wave level tables from GameData queries, loads the saved play data and
 * requests the Title scene. From the title, CheckNetworkForTitle fetches a server info string that
 * supplies the reference clock, the required version and the notice list, after which GameRun
 * starts the analytics and ad services and either asks for an update or loads the lobby.
 * GetUtcTime moves that clock forward by the real seconds elapsed, RefreshLocalTime and
 * OnApplicationFocus resync it, and fades and scene loads run as coroutines guarded by _isFade or
 * _isLoading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Threading;
using System.Globalization;
using System.Text;
using UnityEngine.SceneManagement;




public class GameManager : SingletonMonoBehaviour<GameManager>
{
    public bool _isSkipTutorial;
    public double _wholeTime = 0;

    //공용 콜백
    EventDelegate.Callback _callBack = null;
    //공용 색 설정
    Color? _color = null;

    //옵션들
    bool _isBgmOn;
    bool _isEffectOn;
    bool _isBloodOn;
    bool _isNotification;

    /// <summary>
    /// 화면에 그림을 그린후 경과한 초단위 시간(Time.time 과 동일한 가치.)
    /// 다른 스레드에서 Time.time을 사용하는 것이 지원되지 않기 때문입니다.
    /// </summary>
    float _realtimeSinceStartup = 0f;
    /// <summary>
    /// Callback handed to RefreshLocalTime; RefreshLocalTimeProc calls it with _isGetTime after the
    /// resync, and a second RefreshLocalTime before the first finishes replaces it.
    /// </summary>
    Action<bool> _refreshTimeAction = null;

    /// <summary>
    /// 인게임 데이터를 세팅하기 위한 딕셔너리
    /// </summary>
    Dictionary<int, List<LEVEL_DATA>> _playerLevelData   = null; //($), 플레이어
    Dictionary<int, List<LEVEL_DATA>> _soldierLevelData  = null; //($), 아군
    Dictionary<int, List<LEVEL_DATA>> _houseLevelData    = null; //(G) , 집
    Dictionary<int, List<LEVEL_DATA>> _weaponLevelData  = null; //(G),  무기
    Dictionary<int, List<LEVEL_DATA>> _skillLevelData    = null; //($) , 스킬
    Dictionary<int, List<LEVEL_DATA>> _fieldLevelData    = null; //($) , 자연물(필드아이템)
    /// <summary>
    /// Wolf rows keyed by their raw value column rather than by band, so GetUnlockWolf finds a row
    /// only for that exact wave number.
    /// </summary>
    Dictionary<int, LEVEL_DATA> _wolfLevelData      = null; //($) , 늑대

    #region LoadingObj
    //로딩바
    GameObject _loadingObj = null;
    #endregion
    #region PopFadeObj
    //페이드 인, 아웃시 사용되는 변수
    UISprite _fadeSpr = null;
    BoxCollider _fadeCollider = null;
    /// <summary>
    /// Fade-in coroutine stored by FadeIn while another fade runs; FadeOutProc starts it when it
    /// ends, and FadeInProc clears it at its own end.
    /// </summary>
    IEnumerator _fadeInAction = null;
    #endregion
    #region LoadingFadeObj
    //로딩화면 페이드 인, 아웃시 사용되는 변수
    UIPanel _loadingCirclePanel = null;
    UITexture _loadingCircleTexture = null;
    Material _loadingCircleMaterial = null;
    /// <summary>
    /// Shader property ID for _Distance, cached in Awake so the circle fade loops set the material
    /// float without a name lookup each frame.
    /// </summary>
    int _circleDistance;
    #endregion

    public CONTROL_TYPE _controlType;

    /// <summary>
    /// Counts offline results in CheckNetworkProc; nothing here resets it, so the retry limit
    /// covers the whole session.
    /// </summary>
    int _networkConnectCount = 0;  //서버 연결 조건 체크용
    /// <summary>
    /// Reused by SetLevelData for both queries and column names; setting Length to 0 clears it
    /// before each use.
    /// </summary>
    StringBuilder _stringBuilder = new StringBuilder();  //string builder


    /// <summary>
    /// Reference clock, taken from the info URL response or from device UtcNow when the request
    /// fails; GetUtcTime moves it forward.
    /// </summary>
    DateTime _utcDateTime;              //서버시간
    /// <summary>
    /// Time.realtimeSinceStartup at the moment _utcDateTime was last set or advanced; GetUtcTime
    /// adds the gap between this mark and the current real time.
    /// </summary>
    float _preTime;                     //서버와 시간연결 되어있는 체크 시간
    public string IOS_VERSION;       //애플스토어 버전 정보 설정
    public string FILENAME;          //저장용 
    public string INFO_URL_ANDROID;  //받아오는 url 
    public string INFO_URL_IOS;      //받아오는 url

    public string MARKET_URL_ANDROID; //추가한 마켓 url 
    public string MARKET_URL_IOS;     //추가한 마켓 url 


    public string CALTETEC_FACEBOOK_URL; //팀 홍보페이지 url 

    /// <summary>
    /// 추후 버전 아이폰버전용이 필요할 수 있으므로 변수 설정
    /// </summary>
    private string _getInfoUrl;

    /// <summary>
    /// Target scene and callback kept here when LoadLevel loads the "loading" scene instead of
    /// sceneName.
    /// </summary>
    public EventDelegate.Callback _loadingDelegate;
    public string _loadingSceneName;


    /// <summary>
    /// 임시코드
    /// </summary>
    public int _currentWaveTemp = 1;

    public readonly string _tierUpKey = "TIER_UP";

    /// <summary>
    /// True from the start of LoadLevelProc until after its callback returns; LoadLevel ignores
    /// calls while it is set.
    /// </summary>
    public bool _isLoading { get; private set; } = false;
    public uint _reviewIndex { get; set; } = 0;
    public bool _isShowFullAd { get; set; } = false;
    public bool _isDailyPopupOn { get; set; } = false;
    /// <summary>
    /// Set by each fade proc for its whole run. While it is true, FadeOut and the circle fades
    /// refuse to start and FadeIn queues itself.
    /// </summary>
    public bool _isFade { get; private set; } = false;
    public bool CAN_CLICK { get; private set; } = false;
    public bool CAN_ESC { get; private set; } = false;
    public bool TUTORIAL_COMPLETE { get; set; } = false;
    public long _admobDelay { get; set; } = 0;

    public GAME_RESULT_STATUS _gameResultStatus { get; set; }
    public CURRENT_SCENE _currentScene { get; private set; }
    /// <summary>
    /// Mirrors the loading panel's active state set by OnLoading and OffLoading; being static, it
    /// can be read without the instance.
    /// </summary>
    public static bool _isOnLoading { get; private set; } = false;

    public PlayData _playData { get; private set; } = null;
    public LOGIN_TYPE _loginType { get; private set; }
    public bool _isUpdate { get; private set; }
    /// <summary>
    /// Filled by GetGameBaseInfo. _noticeUrl and _noticeLink are parallel arrays taken from the
    /// response's middle fields, and _noticeIndex comes from its last comma-separated field.
    /// </summary>
    public string[] _noticeUrl { get; private set; }
    public string[] _noticeLink { get; private set; }
    public int[] _noticeIndex { get; private set; }
    public bool _isNoticeShow { get; private set; }
    /// <summary>
    /// Set to true when a time request fails and on both paths of RefreshLocalTimeProc;
    /// GetGameBaseInfo's success path leaves it unchanged.
    /// </summary>
    public bool _isGetTime { get; private set; }
    public string _gameVersion { get; private set; }
    public string _marketUrl { get; private set; }
    public bool _isTiearUp { get; private set; }

    #region Awake
    /// <summary>
    /// Runs before Start. It sets persistence, the key list and screen sleep, finds the system UI
    /// objects in Init, and picks the info and market URLs, so every field that Start and the fade
    /// methods rely on is ready.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        //씬을 넘어갈 경우에도 살아 있는 오브젝트를 해당함수를 이용해서 사용할수 있다.;
        DontDestroyOnLoad(gameObject);

        // Assigned before any EncryptedPlayerPrefs read or write in this class; the first such
        // read comes in Start through LoadPlayInfo.
        EncryptedPlayerPrefs.keys = new string[] { "KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3", "KEY_PLACEHOLDER_4", "KEY_PLACEHOLDER_5" };
        // Keeps the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        _reviewIndex = 0;
        // Init must run here, before any fade or loading call, because it looks up the fade
        // sprite, loading panel and circle texture those calls use.
        Init();
        SetCurrentScene(CURRENT_SCENE.INIT);
        _circleDistance = Shader.PropertyToID("_Distance");
        _getInfoUrl = INFO_URL_ANDROID;
        _marketUrl = MARKET_URL_ANDROID;
        _gameVersion = Application.version;
        SetCanEsc(true);
    }
    #endregion

    #region Start
    #region Start

    /// <summary>
    /// Order matters: the message language must be set before SetCurrentCulture reads it, GameData
    /// must be initialized before SetLevelData queries it, and play data is loaded before the Title
    /// scene is requested.
    /// </summary>
    private void Start()
    {
        //메시지 언어값 세팅
        SingletonMonoBehaviour<MessageManager>.Instance.SetLanguage();

        //실제 언어 값 세팅
        SetCurrentCulture();

        //게임데이터 생성
        SingletonMonoBehaviour<GameData>.Instance.InitGamedata();

        //인게임 데이터 세팅
        SetLevelData();

        //메시지 받아오기
        SingletonMonoBehaviour<MessageManager>.Instance.LoadMessage();


        //플레이 데이터 로드
        LoadPlayInfo();

        //타이틀씬으로 이동
        LoadLevel("Title");
    }
    #endregion


    public void SetCanClick(bool value)
    {
        CAN_CLICK = value;
    }

    public void SetCanEsc(bool value)
    {
        CAN_ESC = value;
    }

    public void IsTearUp(bool value)
    {
        _isTiearUp = value;
    }

    #endregion
    #region CurrentCulture Setting
    /// <summary>
    /// Maps the message language to a specific culture on the calling thread only, which changes
    /// that thread's default number and date formatting and parsing. CHN maps to zh-TW, and any
    /// unlisted value falls back to en.
    /// </summary>
    public void SetCurrentCulture()
    {
        switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
        {
            case LANGUAGE.KOR:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("ko");
                break;
            case LANGUAGE.ENG:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en");
                break;
            case LANGUAGE.ESP:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("es");
                break;
            case LANGUAGE.FRE:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("fr");
                break;
            case LANGUAGE.DEA:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("de");
                break;
            case LANGUAGE.POR:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("pt");
                break;
            case LANGUAGE.RUS:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("ru");
                break;
            case LANGUAGE.JAP:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("ja");
                break;
            case LANGUAGE.CHN:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("zh-TW");
                break;
            case LANGUAGE.THA:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("th");
                break;
            case LANGUAGE.IDS:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("id");
                break;
            case LANGUAGE.VIT:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("vi");
                break;
            case LANGUAGE.ITA:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("it");
                break;
            default:
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en");
                break;
        }
    }
    #endregion
    #region CheckNetwork, GetGameBaseInfo, GameRun
    /// <summary>
    /// 사용자 재접속
    /// </summary>
    void CheckNetwork(bool value)
    {
        CheckNetworkProc();
    }

    /// <summary>
    /// Entry point for the title flow. The result of CheckNetworkProc is discarded, so outcomes
    /// arrive through the popup or through GetGameBaseInfo.
    /// </summary>
    public void CheckNetworkForTitle()
    {
        CheckNetworkProc();
    }


    /// <summary>
    /// Returns false only when offline. With a carrier or LAN connection it starts GetGameBaseInfo
    /// and returns true; any other reachability value also returns true, but without starting it.
    /// </summary>
    public bool CheckNetworkProc()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:

                // Post-increment: counts 0 to 3 show the retry popup, so the player gets four
                // prompts, and the fifth offline result quits at once.
                if (_networkConnectCount++ < 4)
                {
                    SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(2), BUTTON_KIND.RETRY_QUIT, CheckNetwork, NetworkCheckNo, null);
                }
                else
                {
                    NetworkCheckNo(true);
                }

                return false;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                // Started by name as a string, so renaming GetGameBaseInfo breaks this at runtime
                // rather than at compile time.
                StartCoroutine("GetGameBaseInfo");
                return true;
        }
        return true;
    }

    /// <summary>
    /// Quit callback; the bool comes from the popup callback signature and is ignored.
    /// </summary>
    void NetworkCheckNo(bool value)
    {
        Application.Quit();
    }

    /// <summary>
    /// Started by GetGameBaseInfo once the clock and version data are set. It waits one frame,
    /// starts the analytics and ad services and applies the saved sound options, then either shows
    /// the update popup with GoUpdate as its callback or asks TitleManager to load the lobby. The
    /// lobby is not loaded on the update path.
    /// </summary>
    IEnumerator GameRun()
    {
        yield return null;

        SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.Init();
        SingletonMonoBehaviour<AdmobManager>.Instance.Init();
        SingletonMonoBehaviour<AdsManager>.Instance.Init();
        // isBgm and isEffect read the stored option on each call and default to on when nothing is
        // saved.
        SingletonMonoBehaviour<SoundManager>.Instance.SwitchBgm(isBgm);
        SingletonMonoBehaviour<SoundManager>.Instance.SwitchEffect(isEffect);


        if (_isUpdate)
        {
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(3), BUTTON_KIND.OK, null, null, GoUpdate);
        }

        else
        {
            SingletonMonoBehaviour<TitleManager>.Instance.LoadLobby();
        }
    }

    /// <summary>
    /// Opens _marketUrl, which Awake sets from the Android market field.
    /// </summary>
    void GoUpdate(bool value)
    {
        Application.OpenURL(_marketUrl);
    }

    /// <summary>
    /// Game Notice 및 버전 확인, 출석을 위한 시간(GMT시간) 체크(정보 받아오기 실패이거나, 네트워크 에러시에만 임으로 기기시간 대입)
    /// </summary>
    /// <returns></returns>
    IEnumerator GetGameBaseInfo()
    {
        // Response fields are separated by '@': [0] is the server time as yyyy-mm-dd hh:mm:ss, [1]
        // the store version, [2] an update flag, then url/link pairs, and the last field a
        // comma-separated list of notice numbers. Quotes are stripped before splitting.
        bool updateCheck = false;
        using (WWW www = new WWW(_getInfoUrl))
        {
            yield return www;

            // The loading panel is hidden as soon as the request completes, on success or error.
            OffLoading();

            if (www.error == null)
            {
                string data = www.text.Trim().Replace("\"", string.Empty);
                string[] splitText = data.Split('@');
                //yyyy-mm-dd hh:mm:ss
                string preDate = splitText[0];
                preDate = preDate.Replace("\"", string.Empty);
                preDate = preDate.Trim();
                string[] date = preDate.Split(' ');

                string[] YMD = date[0].Split('-');
                string[] HMS = date[1].Split(':');

                // A malformed date part makes int.Parse throw, which ends the coroutine before
                // GameRun is started.
                int year = int.Parse(YMD[0]);
                int month = int.Parse(YMD[1]);
                int day = int.Parse(YMD[2]);

                int hour = int.Parse(HMS[0]);
                int minute = int.Parse(HMS[1]);
                int second = int.Parse(HMS[2]);

                // Built with DateTimeKind.Unspecified. GetLocalTime's ToLocalTime treats such a
                // value as UTC, so the server string must be UTC for local times to come out
                // right.
                _utcDateTime = new DateTime(year, month, day, hour, minute, second);

                // Any positive flag turns on the version comparison; zero or a negative value
                // leaves _isUpdate as it was.
                if (Convert.ToInt32(splitText[2]) > 0)
                {
                    updateCheck = true;
                }

                if (updateCheck)
                {
                    // Versions become integers for comparison: a single-digit last part is padded
                    // with a 0, otherwise the parts are simply joined. 1.2.3 becomes 1203 and
                    // 1.2.10 becomes 1210, so a client at 1.2.3 facing server 1.2.10 gets
                    // _isUpdate true. The padded branch reads exactly three parts.
                    string[] clientVersionSplit = _gameVersion.Split('.');
                    string[] serverVersionSplit = splitText[1].Split('.');
                    string clientVersionText = string.Empty;
                    string serverVersionText = string.Empty;
                    if (clientVersionSplit[clientVersionSplit.Length - 1].Length == 1)
                    {
                        clientVersionText = string.Format("{0}{1}0{2}", clientVersionSplit[0], clientVersionSplit[1], clientVersionSplit[2]);
                    }
                    else
                    {
                        for (int i = 0; i < clientVersionSplit.Length; i++)
                        {
                            clientVersionText = string.Format("{0}{1}", clientVersionText, clientVersionSplit[i]);
                        }
                    }

                    if (serverVersionSplit[serverVersionSplit.Length - 1].Length == 1)
                    {
                        serverVersionText = string.Format("{0}{1}0{2}", serverVersionSplit[0], serverVersionSplit[1], serverVersionSplit[2]);
                    }
                    else
                    {
                        for (int i = 0; i < serverVersionSplit.Length; i++)
                        {
                            serverVersionText = string.Format("{0}{1}", serverVersionText, serverVersionSplit[i]);
                        }
                    }

                    int clientVersion = int.Parse(clientVersionText);
                    int serverVersion = int.Parse(serverVersionText);

                    if (clientVersion < serverVersion)//클라가 낮을때
                    {
                        _isUpdate = true;
                    }
                }

                //공지 데이터 초기화
                int noticeCount = (splitText.Length - 4) / 2;
                _noticeUrl = new string[noticeCount];
                _noticeLink = new string[noticeCount];

                int tmpIndex = 3;

                for (int i = 0; i < noticeCount; i++)
                {
                    _noticeUrl[i] = splitText[tmpIndex++];
                    _noticeLink[i] = splitText[tmpIndex++];
                }


                // Each comma-separated entry must parse as an integer; otherwise Convert.ToInt32
                // throws and the coroutine stops before GameRun starts.
                string[] tempNotice = splitText[splitText.Length - 1].Split(',');

                _noticeIndex = new int[tempNotice.Length];
                for (int i = 0; i < tempNotice.Length; i++)
                {
                    _noticeIndex[i] = Convert.ToInt32(tempNotice[i]);
                }
            }
            else
            {
                // On any request error, the device clock stands in for server time, and no version
                // or notice data is set.
                _isGetTime = true;
                _utcDateTime = DateTime.UtcNow;
            }
            // Marks the real time of this sync so that GetUtcTime measures elapsed seconds from
            // here.
            _preTime = Time.realtimeSinceStartup;
        }
        StartCoroutine("GameRun");
    }
    #endregion
    #region 서버시간 새로고침
    /// <summary>
    /// Resyncs the reference clock from the same info URL without touching version or notice data;
    /// the optional action receives _isGetTime when the resync is done.
    /// </summary>
    public void RefreshLocalTime(Action<bool> action = null)
    {
        _refreshTimeAction = action;
        StartCoroutine("RefreshLocalTimeProc");
    }

    /// <summary>
    /// Uses the same date parsing as GetGameBaseInfo, but only field [0] is read. Both branches set
    /// _isGetTime to true before the callback runs, and the error branch falls back to device
    /// UtcNow.
    /// </summary>
    IEnumerator RefreshLocalTimeProc()
    {
        using (WWW www = new WWW(_getInfoUrl))
        {
            yield return www;
            if (www.error == null)
            {
                string data = www.text.Trim().Replace("\"", string.Empty);
                string[] splitText = data.Split('@');
                //	yyyy-mm-dd hh:mm:ss
                string preDate = splitText[0];
                preDate = preDate.Replace("\"", string.Empty);
                preDate = preDate.Trim();


                string[] date = preDate.Split(' ');

                string[] YMD = date[0].Split('-');
                string[] HMS = date[1].Split(':');

                int year = int.Parse(YMD[0]);
                int month = int.Parse(YMD[1]);
                int day = int.Parse(YMD[2]);

                int hour = int.Parse(HMS[0]);
                int minute = int.Parse(HMS[1]);
                int second = int.Parse(HMS[2]);

                _utcDateTime = new DateTime(year, month, day, hour, minute, second);
                _isGetTime = true;

            }

            else
            {
                _isGetTime = true;
                _utcDateTime = DateTime.UtcNow;
            }
            _preTime = Time.realtimeSinceStartup;

            if (_refreshTimeAction != null)
            {
                _refreshTimeAction(_isGetTime);
            }
        }
    }
    #endregion
    #region 유틸
    #region GetUtcTime
    /// <summary>
    /// Advances the stored clock by the real seconds since the last sync or call, then moves the
    /// sync mark so repeated calls do not count the same time twice. Example: synced at realtime
    /// 100 s, a call at 160 s adds 60 s, and a later call at 170 s adds only 10 more.
    /// Time.realtimeSinceStartup ignores timeScale.
    /// </summary>
    public DateTime GetUtcTime()
    {
        // 얼마나 지났는지 
        _realtimeSinceStartup = Time.realtimeSinceStartup;
        // 전과 비교하여 실행.
        _utcDateTime = _utcDateTime.AddSeconds(_realtimeSinceStartup - _preTime);
        // 다시 초기화.
        _preTime = _realtimeSinceStartup;
        return _utcDateTime;
    }
    #endregion
    #region GetLocalTime
    public DateTime GetLocalTime()
    {
        return GetUtcTime().ToLocalTime();
    }
    #endregion

    #region 인게임 데이터 세팅
    #region GetUnlockWolf
    /// <summary>
    /// Exact-wave lookup that returns the wolf row whose value column equals wave, or null when
    /// there is none; with wolves at 10 and 20, GetUnlockWolf(15) is null.
    /// </summary>
    public LEVEL_DATA? GetUnlockWolf(int wave)
    {
        if (_wolfLevelData.ContainsKey(wave))
        {
            return _wolfLevelData[wave];
        }
        else
        {
            return null;
        }
    }
    #endregion
    #region GetLevelDatas
    /// <summary>
    /// index is a wave band from 0 to 19, and any other index throws KeyNotFoundException. ALL
    /// builds a new list each call from the player, soldier, house and weapon rows of that band, in
    /// that order, leaving out skill and field items. The other kinds return the stored list
    /// itself, so editing it edits the table. WOLF and any other kind give null.
    /// </summary>
    public List<LEVEL_DATA> GetLevelData(int index, LEVEL_DATA_KIND kind)
    {
        switch (kind)
        {
            case LEVEL_DATA_KIND.PLAYER:
                return _playerLevelData[index];
            case LEVEL_DATA_KIND.SOLDIER:
                return _soldierLevelData[index];
            case LEVEL_DATA_KIND.HOME:
                return _houseLevelData[index];
            case LEVEL_DATA_KIND.WEAPON:
                return _weaponLevelData[index];
            case LEVEL_DATA_KIND.SKILL:
                return _skillLevelData[index];
            case LEVEL_DATA_KIND.FIELD_ITEM:
                return _fieldLevelData[index];
            case LEVEL_DATA_KIND.ALL:
                List<LEVEL_DATA> total = new List<LEVEL_DATA>();
                for (int i = 0; i < _playerLevelData[index].Count; i++)
                {
                    total.Add(_playerLevelData[index][i]);
                }
                for (int i = 0; i < _soldierLevelData[index].Count; i++)
                {
                    total.Add(_soldierLevelData[index][i]);
                }
                for (int i = 0; i < _houseLevelData[index].Count; i++)
                {
                    total.Add(_houseLevelData[index][i]);
                }
                for (int i = 0; i < _weaponLevelData[index].Count; i++)
                {
                    total.Add(_weaponLevelData[index][i]);
                }
                return total;

            default:
                return null;
        }
    }
    #endregion
    #region Set level data
    /// <summary>
    /// Rebuilds all tables from scratch. Seven queries run in a fixed order, with i choosing both
    /// the SQL and the target table, and only the first four are filtered on valid = '1'. Every row
    /// must have picture and value columns, while atk_type is optional.
    /// </summary>
    void SetLevelData()
    {
        _playerLevelData = new Dictionary<int, List<LEVEL_DATA>>();
        _soldierLevelData = new Dictionary<int, List<LEVEL_DATA>>();
        _houseLevelData = new Dictionary<int, List<LEVEL_DATA>>();
        _weaponLevelData = new Dictionary<int, List<LEVEL_DATA>>();
        _skillLevelData = new Dictionary<int, List<LEVEL_DATA>>();
        _fieldLevelData = new Dictionary<int, List<LEVEL_DATA>>();
        _wolfLevelData = new Dictionary<int, LEVEL_DATA>();

        // Bands 0 to 19 exist up front, so a non-wolf row's value / 5 must fall in that range
        // (values up to 99); a larger value has no band and the indexer throws.
        for (int i = 0; i < 20; i++)
        {
            _playerLevelData.Add(i, new List<LEVEL_DATA>());
            _soldierLevelData.Add(i, new List<LEVEL_DATA>());
            _houseLevelData.Add(i, new List<LEVEL_DATA>());
            _weaponLevelData.Add(i, new List<LEVEL_DATA>());
            _skillLevelData.Add(i, new List<LEVEL_DATA>());
            _fieldLevelData.Add(i, new List<LEVEL_DATA>());
        }
        int waveType = 0;
        for (int i = 0; i < 7; i++)
        {
            _stringBuilder.Length = 0;
            switch (i)
            {
                case 0:
                    _stringBuilder.Append("select * from pig WHERE valid = '1'");
                    break;
                case 1:
                    _stringBuilder.Append("select * from soldier WHERE valid = '1'");
                    break;
                case 2:
                    _stringBuilder.Append("select * from house WHERE valid = '1'");
                    break;
                case 3:
                    _stringBuilder.Append("select * from weapon WHERE valid = '1'");
                    break;
                case 4:
                    _stringBuilder.Append("select * from comboskill");
                    break;
                case 5:
                    _stringBuilder.Append("select * from fielditem");
                    break;
                case 6:
                    _stringBuilder.Append("select * from wolf");
                    break;
            }
            // Each returned Hashtable is read by column name below.
            List<Hashtable> tempList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_stringBuilder.ToString());
            if (tempList.Count > 0)
            {
                for (int j = 0; j < tempList.Count; j++)
                {
                    //각 아이템 정보를 저장
                    LEVEL_DATA levelData = new LEVEL_DATA();

                    _stringBuilder.Length = 0;
                    _stringBuilder.Append("atk_type");
                    // _hasProperty records whether the row has an atk_type column, and _type is
                    // set only when it does.
                    levelData._hasProperty = tempList[j].ContainsKey(_stringBuilder.ToString());
                    if(levelData._hasProperty)
                    {
                         levelData._type = Convert.ToInt32(tempList[j][_stringBuilder.ToString()].ToString());
                    }

                    //사진 파일명 저장
                    _stringBuilder.Length = 0;
                    _stringBuilder.Append("picture");
                    levelData._photoName = tempList[j][_stringBuilder.ToString()].ToString();
                    //Wave 구간값을 설정

                    _stringBuilder.Length = 0;
                    _stringBuilder.Append("value");
                    // Integer division puts five values in each band: values 0 to 4 go to band 0,
                    // 12 goes to band 2, and 99 goes to band 19.
                    waveType = Convert.ToInt32(tempList[j][_stringBuilder.ToString()].ToString()) / 5;

                    switch (i)
                    {
                        case 0:
                            levelData._itemType = LEVEL_DATA_KIND.PLAYER;
                            _playerLevelData[waveType].Add(levelData);
                            break;
                        case 1:
                            levelData._itemType = LEVEL_DATA_KIND.SOLDIER;
                            _soldierLevelData[waveType].Add(levelData);
                            break;
                        case 2:
                            levelData._itemType = LEVEL_DATA_KIND.HOME;
                            _houseLevelData[waveType].Add(levelData);
                            break;
                        case 3:
                            levelData._itemType = LEVEL_DATA_KIND.WEAPON;
                            _weaponLevelData[waveType].Add(levelData);
                            break;
                        case 4:
                            levelData._itemType = LEVEL_DATA_KIND.SKILL;
                            _skillLevelData[waveType].Add(levelData);
                            break;
                        case 5:
                            levelData._itemType = LEVEL_DATA_KIND.FIELD_ITEM;
                            _fieldLevelData[waveType].Add(levelData);
                            break;
                        case 6:
                            levelData._itemType = LEVEL_DATA_KIND.WOLF;
                            // _stringBuilder still holds "value" here, so wolves are keyed by the
                            // raw value rather than the band; a second wolf row with the same
                            // value makes Dictionary.Add throw.
                            _wolfLevelData.Add(Convert.ToInt32(tempList[j][_stringBuilder.ToString()].ToString()), levelData);
                            break;
                    }
                }
            }
        }
    }
    #endregion
    #endregion
    #endregion

    /// <summary>
    /// Looks up the system UI below this object by fixed child paths, so renaming or moving those
    /// children breaks Awake. The fade overlay and its collider start off, the loading panel starts
    /// hidden, and the circle texture's material is kept so the circle fades can set _Distance.
    /// </summary>
    void Init()
    {
        SetCanClick(true);

        _fadeSpr = transform.FindChild("SystemUIRoot/FadePanel/FadeSpr").GetComponent<UISprite>();
        _fadeCollider = _fadeSpr.GetComponent<BoxCollider>();
        _fadeSpr.enabled = false;
        _fadeCollider.enabled = false;

        _loadingObj = transform.FindChild("SystemUIRoot/LoadingPanel").gameObject;
        _loadingObj.SetActive(false);

        _loadingCirclePanel = transform.FindChild("SystemUIRoot/LoadFadePanel").GetComponent<UIPanel>();
        _loadingCircleTexture = _loadingCirclePanel.transform.FindChild("LoadCircle").GetComponent<UITexture>();
        _loadingCircleMaterial = _loadingCircleTexture.material;
    }


    #region 상태 설정
    /// <summary>
    /// 현재 씬 상태 설정
    /// </summary>
    public void SetCurrentScene(CURRENT_SCENE scene)
    {
        _currentScene = scene;
    }

    /// <summary>
    /// 타이틀 버튼 상태 설정
    /// </summary>
    public void SetLoginType(LOGIN_TYPE type)
    {
        _loginType = type;
    }

    /// <summary>
    /// 타이틀 버튼 오픈일때 상태 설정
    /// </summary>
    public void SetNoticeView(bool value)
    {
        _isNoticeShow = value;
    }
    #endregion

    #region 씬 로딩
    /// <summary>
    /// 인게임 -> 타이틀 또는 타이틀 -> 인게임
    /// </summary>
    public void LoadLevel(string sceneName, EventDelegate.Callback callBack = null, bool isLoadingScene = false)
    {
        // Calls made while a load runs, including any from the previous load's callback, are
        // dropped without notice.
        if (_isLoading)
        { return; }

        // The banner is hidden and the object pool reinitialized before every accepted load.
        SingletonMonoBehaviour<AdmobManager>.Instance.SetBanner(false);
        SingletonMonoBehaviour<ObjectPool>.Instance.Init();

        // With isLoadingScene, the "loading" scene is loaded instead and sceneName and callBack
        // are kept in fields. callBack is still passed on, so it runs once the loading scene
        // itself has loaded.
        if (!isLoadingScene)
        {
            StartCoroutine(LoadLevelProc(sceneName, callBack));
        }
        else
        {
            _loadingSceneName = sceneName;
            _loadingDelegate = callBack;
            StartCoroutine(LoadLevelProc("loading", callBack));
        }
    }

    /// <summary>
    /// Polls the async load once per frame until it is done, then runs the callback; _isLoading is
    /// cleared only after the callback returns.
    /// </summary>
    IEnumerator LoadLevelProc(string sceneName, EventDelegate.Callback callBack)
    {
        _isLoading = true;

        AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        while (!op.isDone)
        {
            yield return null;
        }


        if (callBack != null)
        {
            callBack();
        }

        _isLoading = false;
    }
    #endregion
    #region 게임옵션
    /// <summary>
    /// Reads storage on every get, and notifications default to on when nothing is saved. The
    /// setter writes TRUE1 or FALSE0 under NOTIFICATION.
    /// </summary>
    public bool isNotification
    {
        get
        {
            if (EncryptedPlayerPrefs.HasKey("NOTIFICATION"))
            {
                return EncryptedPlayerPrefs.GetInt("NOTIFICATION").Equals((int)TRUE_OR_FALSE.TRUE1) ? true : false;
            }
            else
            {
                return true;
            }
        }
        set
        {
            _isNotification = value;
            EncryptedPlayerPrefs.SetInt("NOTIFICATION", (int)(_isNotification ? TRUE_OR_FALSE.TRUE1 : TRUE_OR_FALSE.FALSE0));
        }
    }

    /// <summary>
    /// Same pattern under the BLOOD key, but this option defaults to off when nothing is saved.
    /// </summary>
    public bool isBlood
    {
        get
        {
            if (EncryptedPlayerPrefs.HasKey("BLOOD"))
            {
                return EncryptedPlayerPrefs.GetInt("BLOOD").Equals((int)TRUE_OR_FALSE.TRUE1) ? true : false;
            }
            else
            {
                return false;
            }
        }
        set
        {
            _isBloodOn = value;
            EncryptedPlayerPrefs.SetInt("BLOOD", (int)(_isBloodOn ? TRUE_OR_FALSE.TRUE1 : TRUE_OR_FALSE.FALSE0));
        }
    }

    /// <summary>
    /// Same pattern under the BGM key, defaulting to on.
    /// </summary>
    public bool isBgm
    {
        get
        {
            if (EncryptedPlayerPrefs.HasKey("BGM"))
            {
                return EncryptedPlayerPrefs.GetInt("BGM").Equals((int)TRUE_OR_FALSE.TRUE1) ? true : false;
            }
            else
            {
                return true;
            }
        }
        set
        {
            _isBgmOn = value;
            EncryptedPlayerPrefs.SetInt("BGM", (int)(_isBgmOn ? TRUE_OR_FALSE.TRUE1 : TRUE_OR_FALSE.FALSE0));
        }
    }

    /// <summary>
    /// The key is Effect with this exact casing; any other casing would be a separate stored entry.
    /// </summary>
    public bool isEffect
    {
        get
        {
            if (EncryptedPlayerPrefs.HasKey("Effect"))
            {
                return EncryptedPlayerPrefs.GetInt("Effect").Equals((int)TRUE_OR_FALSE.TRUE1) ? true : false;
            }
            else
            {
                return true;
            }
        }
        set
        {
            _isEffectOn = value;
            EncryptedPlayerPrefs.SetInt("Effect", (int)(_isEffectOn ? TRUE_OR_FALSE.TRUE1 : TRUE_OR_FALSE.FALSE0));
        }
    }

    #endregion
    #region Fade
    /// <summary>
    /// Two-second fade-in of a black overlay. It goes through FadeIn, so it is queued if a fade is
    /// running.
    /// </summary>
    public void BlackFadeIn()
    {
        FadeIn(2.0f, Color.black);
    }
    public void WhiteFadeIn()
    {
        FadeIn(2.0f, Color.white);
    }
    #endregion
    #region 로딩화면 onoff
    /// <summary>
    /// 로딩화면 on
    /// </summary>
    public void OnLoading()
    {
        // Shows the loading panel; GetGameBaseInfo hides it when its request ends.
        _isOnLoading = true;
        _loadingObj.SetActive(true);
    }

    /// <summary>
    /// 로딩화면 off
    /// </summary>
    public void OffLoading()
    {
        _isOnLoading = false;
        _loadingObj.SetActive(false);
    }
    #endregion
    #region Fade
    /// <summary>
    /// FadeIn
    /// </summary>
    public bool FadeIn(float inTime, Color? color = null, EventDelegate.Callback callBack = null, bool isLinear = false)
    {
        // While another fade runs, the fade-in is stored rather than started and FadeIn returns
        // false, and only FadeOutProc starts a stored one when it ends. A later FadeIn during the
        // same fade replaces the stored one.
        if (_isFade)
        {
            _fadeInAction = FadeInProc(inTime, color, callBack, isLinear);
            return false;
        }
        else
        {
            StartCoroutine(FadeInProc(inTime, color, callBack, isLinear));
            return true;
        }
    }

    /// <summary>
    /// FadeOut
    /// </summary>
    public bool FadeOut(float outTime, Color? color = null, EventDelegate.Callback callBack = null, bool isLinear = false)
    {
        // A fade-out requested during any fade is refused and its callback is never called, so
        // callers must check the return value.
        if (_isFade)
        {
            return false;
        }
        else
        {
            // Callback and color travel through shared fields rather than arguments; this works
            // only because _isFade keeps a second fade-out from overwriting them.
            _callBack = callBack;
            _color = color;
            StartCoroutine(FadeOutProc(outTime, isLinear));
            return true;
        }
    }

    /// <summary>
    /// Refused like FadeOut while any fade runs; outTime is the length of the 0 to 0.8 sweep.
    /// </summary>
    public bool FadeInCircle(float outTime, EventDelegate.Callback callBack = null)
    {
        if (_isFade)
        {
            return false;
        }
        else
        {
            _callBack = callBack;
            StartCoroutine(FadeInCircleProc(outTime));
            return true;
        }
    }

    /// <summary>
    /// isEndOff chooses whether the circle texture is hidden when the sweep ends. Passing false
    /// leaves it shown, and LoadingSceneOnFadeCircle can turn it off later.
    /// </summary>
    public bool FadeOutCircle(float outTime, bool isEndOff = true, EventDelegate.Callback callBack = null)
    {
        if (_isFade)
        {
            return false;
        }
        else
        {
            _callBack = callBack;
            StartCoroutine(FadeOutCircleProc(outTime, isEndOff));
            return true;
        }

    }

    /// <summary>
    /// Takes its callback as an argument, so a queued fade-in keeps its own callback apart from the
    /// _callBack of the fade-out that starts it. Alpha falls from 1 to 0 over inTime seconds of
    /// unscaled time, so it still runs when timeScale is 0; afterwards the overlay and its collider
    /// are turned off.
    /// </summary>
    IEnumerator FadeInProc(float inTime, Color? col, EventDelegate.Callback callBack, bool isLinear)
    {
        _fadeSpr.color = col != null ? new Color(col.Value.r, col.Value.g, col.Value.b, 0) : new Color(1, 1, 1, 0);
        _isFade = true;
        float fs = 0f;
        while (fs < 1.0f)
        {
            // fs is the fraction of inTime elapsed; with inTime 2 at 60 frames per second, it
            // gains about 0.0083 per frame and ends after about 120 frames.
            fs += Time.unscaledDeltaTime / inTime;
            if (isLinear)
            {
                _fadeSpr.alpha = NGUIMath.Lerp(1f, 0f, fs);
            }
            else
            {
                // SpringLerp with strength 10 eases toward the target rather than moving evenly;
                // either way the alpha is forced to 0 after the loop.
                _fadeSpr.alpha = NGUIMath.SpringLerp(1f, 0f, 10f, fs);
            }
            yield return null;
        }
        _fadeSpr.alpha = 0f;
        _fadeCollider.enabled = false;
        _fadeSpr.enabled = false;
        if (callBack != null)
        {
            callBack();
        }
        _isFade = false;
        _fadeInAction = null;
    }

    /// <summary>
    /// Enables the overlay and its collider before raising alpha from 0 to 1, so the collider is on
    /// for the whole time the screen is covered. After the callback it clears _callBack and _color
    /// and drops _isFade, and only then starts any stored fade-in.
    /// </summary>
    IEnumerator FadeOutProc(float outTime, bool isLinear)
    {
        _fadeCollider.enabled = true;
        _fadeSpr.enabled = true;
        // A null color gives white.
        _fadeSpr.color = _color != null ? new Color(_color.Value.r, _color.Value.g, _color.Value.b, 0) : new Color(1, 1, 1, 0);
        _isFade = true;
        float fs = 0f;
        while (fs < 1.0f)
        {
            fs += Time.unscaledDeltaTime / outTime;
            if (isLinear)
            {
                _fadeSpr.alpha = NGUIMath.Lerp(0, 1f, fs);
            }
            else
            {
                _fadeSpr.alpha = NGUIMath.SpringLerp(0f, 1f, 10f, fs);
            }
            yield return null;
        }
        _fadeSpr.alpha = 1f;
        if (_callBack != null)
        {
            _callBack();
            _callBack = null;
        }
        _color = null;
        _isFade = false;

        if (_fadeInAction != null)
        {
            StartCoroutine(_fadeInAction);
        }
    }

    /// <summary>
    /// Sweeps the circle material's _Distance from 0 to 0.8 over outTime unscaled seconds,
    /// refreshing the panel after each change so it redraws with the new value. It then hides the
    /// texture and runs _callBack once.
    /// </summary>
    IEnumerator FadeInCircleProc(float outTime)
    {
        _isFade = true;
        _loadingCircleTexture.enabled = true;
        _loadingCircleMaterial.SetFloat(_circleDistance, 0f);
        _loadingCirclePanel.Refresh();
        float fs = 0f;
        while (fs < 1.0f)
        {
            fs += Time.unscaledDeltaTime / outTime;
            _loadingCircleMaterial.SetFloat(_circleDistance, Mathf.Lerp(0, 0.8f, fs));
            _loadingCirclePanel.Refresh();
            yield return null;
        }

        _loadingCircleMaterial.SetFloat(_circleDistance, 0.8f);
        _loadingCirclePanel.Refresh();
        _loadingCircleTexture.enabled = false;
        if (_callBack != null)
        {
            _callBack();
            _callBack = null;
        }
        _isFade = false;
    }

    /// <summary>
    /// Reverse sweep from 0.8 to 0; the end value is set again after the loop, and the texture
    /// stays shown only when isEndOff is false.
    /// </summary>
    IEnumerator FadeOutCircleProc(float outTime, bool isEndOff)
    {
        _isFade = true;
        _loadingCircleTexture.enabled = true;
        _loadingCircleMaterial.SetFloat(_circleDistance, 0.8f);
        _loadingCirclePanel.Refresh();
        float fs = 0f;
        while (fs < 1.0f)
        {
            fs += Time.unscaledDeltaTime / outTime;
            _loadingCircleMaterial.SetFloat(_circleDistance, Mathf.Lerp(0.8f, 0f, fs));
            _loadingCirclePanel.Refresh();
            yield return null;
        }
        _loadingCircleMaterial.SetFloat(_circleDistance, 0f);
        _loadingCirclePanel.Refresh();
        _loadingCircleTexture.enabled = !isEndOff;
        if (_callBack != null)
        {
            _callBack();
            _callBack = null;
        }


        _isFade = false;
    }

    public void LoadingSceneOnFadeCircle(bool value)
    {
        _loadingCircleTexture.enabled = value;
    }
    #endregion
    #region ETC
    /// <summary>
    /// The default of 1 restores normal speed; fades use unscaled time, so they keep running at 0.
    /// </summary>
    public void SetTimeScale(float value = 1.0f)
    {
        Time.timeScale = value;
    }

    /// <summary>
    /// Returns what the coin balance would be after paying, without deducting anything; a negative
    /// result means the price is not covered, e.g. 100 coins and price 150 give -50. _playData must
    /// already exist from LoadPlayInfo.
    /// </summary>
    public int CalcPriceCoin(int price)
    {
        return _playData._coin - price;
    }

    public int CalcPriceMeat(int price)
    {
        return _playData._meat - price;
    }

    /// <summary>
    /// Five waves per tier: waves 1 to 5 give tier 1, waves 6 to 10 give tier 2, and wave 11 gives
    /// tier 3.
    /// </summary>
    public int GetUnlockTier(int unlockWave)
    {
        return (unlockWave - 1) / 5 + 1;
    }

    /// <summary>
    /// 플레이어 데이터 로드
    /// </summary>
    public void LoadPlayInfo(Action<bool> action = null)
    {
        // Always replaces _playData with a fresh object. Saved data is decoded by
        // ConvertData.LoadData, parsed as CPlayerData JSON and copied in; without a saved entry,
        // Init gives the new object its defaults.
        _playData = new PlayData();
        if (EncryptedPlayerPrefs.HasKey(FILENAME))
        {
            CPlayerData playData = JsonUtility.FromJson<CPlayerData>(ConvertData.LoadData(EncryptedPlayerPrefs.GetString(FILENAME)));
            playData.MoveToData(_playData);
        }
        else
        {
            _playData.Init();
        }
    }


    /// <summary>
    /// 기기의 크기 파악용
    /// </summary>
    /// <returns></returns>
    public float DeviceDiagonalSizeInInches()
    {
        // Pixel size divided by dots per inch gives inches; for example, 1080 by 1920 at 480 dpi
        // is 2.25 by 4 inches, a diagonal of about 4.59.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.LogError("Getting Device Inches : " + diagonalInches);
        return diagonalInches;
    }
    #endregion

    /// <summary>
    /// On regaining focus, the clock is resynced from the server. In the lobby with a non-guest
    /// login, the lobby's RefreshFocusIn receives the result, and losing focus stops the lobby's
    /// time check. Notification handling depends on _playData._isNotification, not on the
    /// isNotification option.
    /// </summary>
    void OnApplicationFocus(bool value)
    {
        //로비에 있을떄 타이머 돌아가도록, 이벤트만듬
        if (_currentScene == CURRENT_SCENE.LOBBY && !_loginType.Equals(LOGIN_TYPE.GUEST) && null != SingletonMonoBehaviour<LobbyManager>.Instance)
        {
            if (value)
            {
                RefreshLocalTime(SingletonMonoBehaviour<LobbyManager>.Instance.RefreshFocusIn);
            }
            else
            {
                SingletonMonoBehaviour<LobbyManager>.Instance.StopTimeCheck();
            }
        }
        else
        {
            if (value)
            {
                RefreshLocalTime();
            }
        }

        // Gaining focus cancels pending notifications, and losing focus schedules one for each
        // free reward whose stored time is still ahead of GetUtcTime.
        if (_playData != null && _playData._isNotification)
        {
            if (value)
            {
                SingletonMonoBehaviour<NotificationManager>.Instance.StopNotification();
            }
            else
            {
                // Stored reward times are compared as DateTime ticks against the synced clock, not
                // against the device clock.
                long utcTime = GetUtcTime().Ticks;
                #region FreeCoin
                if (_playData._freeCoinTime != 0)
                {
                    long freeCoinTime = _playData._freeCoinTime;
                    // Remaining time is target ticks minus now; a target ten minutes ahead gives
                    // 6,000,000,000 ticks, which becomes a 600-second delay. Targets that are past
                    // or equal to now schedule nothing.
                    TimeSpan calcFreeCoin = new TimeSpan(freeCoinTime - utcTime);
                    if (calcFreeCoin.Ticks > 0)
                    {
                        SingletonMonoBehaviour<NotificationManager>.Instance.SetNotification(NOTIFICATION_ID.FREECOIN, (long)calcFreeCoin.TotalSeconds, SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(50), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(51), true, true, true);
                        // Records the scheduled notification ID under its own name in
                        // EncryptedPlayerPrefs.
                        EncryptedPlayerPrefs.SetInt(NOTIFICATION_ID.FREECOIN.ToString(), NOTIFICATION_ID.FREECOIN.ToInt());
                    }
                }
                #endregion
                #region FreeMeat
                if (_playData._freeMeatTime != 0)
                {
                    long freeMeatTime = _playData._freeMeatTime;
                    TimeSpan calcFreeMeat = new TimeSpan(freeMeatTime - utcTime);
                    if (calcFreeMeat.Ticks > 0)
                    {
                        SingletonMonoBehaviour<NotificationManager>.Instance.SetNotification(NOTIFICATION_ID.FREEMEAT, (long)calcFreeMeat.TotalSeconds, SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(50), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(52), true, true, true);
                        EncryptedPlayerPrefs.SetInt(NOTIFICATION_ID.FREEMEAT.ToString(), NOTIFICATION_ID.FREEMEAT.ToInt());
                    }
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Resets the in-memory play data to its defaults; nothing is stored until SavePlayInfo runs.
    /// </summary>
    public void ResetData()
    {
        _playData.Init();
    }

    /// <summary>
    /// 플레이어 데이터 저장
    /// </summary>
    public void SavePlayInfo(Action<bool> action = null)
    {
        // Reverse of LoadPlayInfo: snapshot into CPlayerData, serialize to JSON, pass through
        // ConvertData.SaveData, then store under FILENAME; the action, when given, always receives
        // true.
        CPlayerData playData = new CPlayerData(_playData);
        string saveData = ConvertData.SaveData(JsonUtility.ToJson(playData));
        EncryptedPlayerPrefs.SetString(FILENAME, saveData);
        if (action != null) { action(true); }
    }

    #region Static Method
    /// <summary>
    /// string float로 변환
    /// </summary>
    public static float CultureNumeric(string value)
    {
        // Invariant parsing reads "1.5" as 1.5 even when SetCurrentCulture picked a culture with a
        // comma decimal separator, such as de; a malformed string throws FormatException.
        return Convert.ToSingle(value, NumberFormatInfo.InvariantInfo);
    }

    public static double CultureNumericDouble(string value)
    {
        return Convert.ToDouble(value, NumberFormatInfo.InvariantInfo);
    }
    #endregion

    /// <summary>
    /// Has the same bool signature as NetworkCheckNo, which is passed to PopupMessage as a button
    /// callback; the value is ignored.
    /// </summary>
    public void GameQuit(bool value)
    {
        Application.Quit();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
