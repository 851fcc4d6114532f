/*
 * Runs the lobby scene. It finds its UI and scene anchors by name, spawns the player, soldier,
 * weapon and house models from play data, and switches between the lobby, deck, shop and tier
 * screens. Update counts down three timers against UTC: heart refill, free coin and free meat.
 * Each end time is held as absolute ticks, so focus changes only pause the per-second polling
 * (StopTimeCheck) and the Check*Charge methods re-arm it. Battle clicks spend a heart, save, fade
 * out and load the game scene. One StringBuilder is shared by almost every method, so each use
 * clears it before appending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using System.Text;
using Firebase.Analytics;

//로비 총괄매니저
public class LobbyManager : SingletonMonoBehaviour<LobbyManager>
{
	/// <summary>
	/// One slot per lobby soldier, index-matched with _soldierPosition and _soldierAni;
	/// SetLobbyCharacter destroys and refills these slots.
	/// </summary>
	private GameObject[] _soldiersObj = new GameObject[5];
	/// <summary>
	/// Index 0 is the entry sweep played by LobbyCamAni, index 1 is played by PlayLobbyCamIn.
	/// </summary>
	private string[] _mainCamAniNames = new string[2]{"lobbycam" , "lobbyIn"};
	private Transform[] _soldierPosition;
	private Animation[] _soldierAni;
	private Transform _homePosition;
	private Transform _playerPosition;
	private Transform _weaponPosition;
	private Camera _mainCamera;
	/// <summary>
	/// Scratch buffer shared by the whole class; each user sets Length to 0 first and must take
	/// ToString before another method reuses it.
	/// </summary>
	private StringBuilder _tempSb = new StringBuilder();
	private Transform _uiRoot;
	private GameObject _startBtn;
	private Animation _startBtnAni;
	private UILabel _waveLabel;
	private GameObject _heartPay;
	private Animation _heartPayAni;

	private UISprite _pigTabNew;

	private GameObject _playerObj;
	private GameObject _weaponObj;
	private GameObject _houseObj;

	private Animation _mainCamAnimation;

	private UILabel _coinLabel;
	/// <summary>
	/// Handle of the running coin count-up, kept so RefreshTopInfo can stop it before starting a
	/// new one.
	/// </summary>
	private IEnumerator _coinProc;

	private UILabel _meatLabel;
	private IEnumerator _meatProc;

	private UILabel _heartLabel;
	private UILabel _heartTime;
	/// <summary>
	/// Minutes per heart, read once in LobbyInit from the system table row named heartchargingtime;
	/// it is used with AddMinutes and TotalMinutes.
	/// </summary>
	private double _heartChargingTime;
	/// <summary>
	/// Minutes already earned toward the next heart when Update grants hearts; CheckHeartCharge
	/// subtracts it once from the next end time and then zeroes it.
	/// </summary>
	private double _remainHeartChargingTime;

	private TimeSpan _heartCheckTimeSpan;
	/// <summary>
	/// Time.time of the last poll of each timer; Update polls a timer only when at least one second
	/// has passed since this value.
	/// </summary>
	private float _heartFs;
	private float _coinFs;
	private float _meatFs;
	private float _currentTime;
	private bool _heartTimeCheck = false; 
	private bool _isCoinTimeCheck = false;
	private bool _isMeatTimeCheck = false;
	/// <summary>
	/// End times in UTC ticks; 0 means no countdown is stored.
	/// </summary>
	private long _heartEndTime = 0L;
	private long _freeCoinEndTime = 0L;
	private long _freeMeatEndTime = 0L;
	private IEnumerator _soldierRandomAniPlayProc;

	/// <summary>
	/// Screen shown now; ClickBottomButton compares against it to skip repeat clicks and to fire
	/// the ad when leaving DECK.
	/// </summary>
	private CURRENT_LOBBY_SCREEN _currentLobbyScreen;
	private GameObject _topPanelObj;
	private GameObject _centerPanelObj;
	private GameObject _bottomPanelObj;
	private GameObject _LoginPanelObj;

	private UIPanel _topPanel;
	private UIPanel _centerpanel;
	private UIPanel _bottomPanel;

	private GameObject _guestButton;
	private GameObject _facebookButton;


	private UISprite _levelBadge;

	/// <summary>
	/// Toggle panel state, flipped only after its open or close animation has finished.
	/// </summary>
	private bool _isToggleOn = false;
	private GameObject _toggleObj;
	private UISprite _toggleArrow;
	private string[] _toggleAniNames = new string[2]{"toggleOn" , "toggleOff"};
	private IEnumerator _toggleProc;
	private Animation _toggleBtnAnimation;

	private UISprite _toggleNewSpr;
	private UISprite _questNewSpr;
	private UISprite _heartMsgSpr;
	private UISprite _freeCoinObj;
	private Animation _freeCoinAni;

	/// <summary>
	/// Shop tab to focus on the next STORE open; the STORE case consumes it and resets it to
	/// NORMAL.
	/// </summary>
	private SHOP_FOCUS_KIND _shopFocusKind;
	public Camera _particleCam{get;private set;}
	public Camera _uiCamera{get;private set;}
	public GameObject _titleObj{get;private set;}
	public GameObject _copyRight{get;private set;}
	public Animation _titleAnimation{get;private set;}
	/// <summary>
	/// Remaining free-coin time, refreshed only by Update while the coin timer runs;
	/// GetFreeCoinTime formats it.
	/// </summary>
	public TimeSpan _coinCheckTimeSpan{get;private set;}
	public TimeSpan _meatCheckTimeSpan{get;private set;}

	/// <summary>
	/// Without a GameManager object the scene was opened directly, so Init is loaded and the method
	/// returns before base.Awake and LobbyInit run.
	/// </summary>
	protected override void Awake()
	{
		_tempSb.Length = 0;
		if(null == GameObject.Find(_tempSb.Append("GameManager").ToString()))
		{	
			_tempSb.Length = 0;
			SceneManager.LoadScene(_tempSb.Append("Init").ToString());
			return;
		}
		base.Awake();

		// _currentScene still names the scene we came from here, because Start sets it to LOBBY
		// only later. INGAME and LOADING share the branch.
		switch(SingletonMonoBehaviour<GameManager>.Instance._currentScene)
		{
		case CURRENT_SCENE.INGAME:
		case CURRENT_SCENE.LOADING:
			SingletonMonoBehaviour<GameManager>.Instance.LoadingSceneOnFadeCircle(true);
			if(SingletonMonoBehaviour<GameManager>.Instance._isTiearUp)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.TIERUP_BGM , false);
			}
			break;
		case CURRENT_SCENE.TITLE:
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.TITLE ,true);
			break;
		default:
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.LOBBY , true);
			break;
		}

		// Every entry starts on the LOBBY screen at normal time scale, before the UI references
		// are gathered.
		_currentLobbyScreen = CURRENT_LOBBY_SCREEN.LOBBY;
		SingletonMonoBehaviour<GameManager>.Instance.SetTimeScale(1F);
		LobbyInit();
	}

	/// <summary>
	/// The reload of "lobby" runs in the save callback, so the reset data is saved before the scene
	/// restarts.
	/// </summary>
	void ClickResetData(string param)
	{
		SingletonMonoBehaviour<GameManager>.Instance.ResetData();
		SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo((bool value)=>{
			SingletonMonoBehaviour<GameManager>.Instance.LoadLevel("lobby" , null ,false);
		});
	}

	/// <summary>
	/// Picks the entry flow from the previous scene: a tier-up return opens screen "3" with clicks
	/// blocked, a normal return opens the review popup and checks auth after the fade, and synopsis
	/// shows the lobby at once and plays the camera sweep.
	/// </summary>
	void Start()
	{	
		switch(SingletonMonoBehaviour<GameManager>.Instance._currentScene)
		{
		case CURRENT_SCENE.INGAME:
		case CURRENT_SCENE.LOADING:
			SingletonMonoBehaviour<LoginManager>.Instance.SetFirstLoadComplete();
			if(SingletonMonoBehaviour<GameManager>.Instance._isTiearUp)
			{
				SingletonMonoBehaviour<LoginManager>.Instance.CheckAuth();
				SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
				ClickBottomButton("3");
				SingletonMonoBehaviour<GameManager>.Instance.FadeInCircle(1F);
			}
			else
			{
				SingletonMonoBehaviour<ReviewPopup>.Instance.Open();
				SingletonMonoBehaviour<GameManager>.Instance.FadeInCircle(1F , SingletonMonoBehaviour<LoginManager>.Instance.CheckAuth);
			}
			break;
		case CURRENT_SCENE.TITLE:
			SingletonMonoBehaviour<GameManager>.Instance.FadeIn(1F , Color.white);
			SingletonMonoBehaviour<LoginManager>.Instance.CheckAuth();
			break;
		case CURRENT_SCENE.SYNOPSIS:
			SingletonMonoBehaviour<LoginManager>.Instance.SetFirstLoadComplete();
			SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
			OnPanelNHeartCheck(false);
			RefreshTopInfo();
			SingletonMonoBehaviour<GameManager>.Instance.FadeInCircle(1F);
			StartCameraAni();
			break;
		default:
			SingletonMonoBehaviour<LoginManager>.Instance.CheckAuth();
			break;
		}

		// Set last, so both Awake and the switch above still see the previous scene.
		SingletonMonoBehaviour<GameManager>.Instance.SetCurrentScene(CURRENT_SCENE.LOBBY);
		SingletonMonoBehaviour<UIQuest>.Instance.CheckNewAllReward();
	}

	/// <summary>
	/// Every lookup below uses a fixed name or path, so the scene hierarchy must contain each one.
	/// A missing object makes the chained .transform or GetComponent call throw.
	/// </summary>
	private void LobbyInit()
	{	
		//canvas
		_tempSb.Length = 0;
		Transform _bg = GameObject.Find(_tempSb.Append("BackGround").ToString()).transform;

		//canvas
		_tempSb.Length = 0;
		_uiRoot = GameObject.Find(_tempSb.Append("Lobby Root").ToString()).transform;
		_tempSb.Length = 0;
		_uiCamera = _uiRoot.FindChild(_tempSb.Append("Camera").ToString()).GetComponent<Camera>();
		_tempSb.Length = 0;
		_topPanelObj = _uiRoot.FindChild(_tempSb.Append("TopPanel").ToString()).gameObject;
		_topPanel = _topPanelObj.GetComponent<UIPanel>();
		_tempSb.Length = 0;
		_centerPanelObj = _uiRoot.FindChild(_tempSb.Append("CenterPanel").ToString()).gameObject;
		_centerpanel = _centerPanelObj.GetComponent<UIPanel>();
		_tempSb.Length = 0;
		_levelBadge = _centerPanelObj.transform.FindChild(_tempSb.Append("levelBadge").ToString()).GetComponent<UISprite>();
		_levelBadge.gameObject.SetActive(true);

		_tempSb.Length = 0;
		_titleObj = _uiRoot.Find(_tempSb.Append("Title/Emblem").ToString()).gameObject;
		_titleAnimation = _titleObj.GetComponent<Animation>();
		_tempSb.Length = 0;
		_copyRight = _uiRoot.Find(_tempSb.Append("Title/CopyRight").ToString()).gameObject;
		// Two-digit tier sprite name, for example tier 3 gives "tier03"; RefreshLevelBadge repeats
		// this.
		_levelBadge.spriteName = string.Format("tier{0:00}", SingletonMonoBehaviour<GameManager>.Instance._playData._tier);

		_tempSb.Length = 0;
		_bottomPanelObj = _uiRoot.FindChild(_tempSb.Append("BottomPanel").ToString()).gameObject;
		_bottomPanel = _bottomPanelObj.GetComponent<UIPanel>();
		_tempSb.Length = 0;
		_LoginPanelObj = _uiRoot.FindChild(_tempSb.Append("LoginPanel").ToString()).gameObject;
		//position
		_soldierPosition = new Transform[5];
		// Anchors are named 1 to 5 under SoldierPos, so slot i uses child i+1.
		for(int i = 0; i < 5; i++)
		{	
			_tempSb.Length = 0;
			_soldierPosition[i] = _bg.FindChild(_tempSb.AppendFormat("SoldierPos/{0}",i+1).ToString());
		}
		_tempSb.Length = 0;
		_homePosition = _bg.FindChild(_tempSb.Append("HomePos").ToString());
		_tempSb.Length = 0;
		_playerPosition = _bg.FindChild(_tempSb.Append("PlayerPos").ToString());
		_tempSb.Length = 0;
		_weaponPosition = _bg.FindChild(_tempSb.Append("WeaponPosition").ToString());
		_tempSb.Length = 0;
		_mainCamera = GameObject.Find(_tempSb.Append("MainCamera").ToString()).GetComponent<Camera>();
		_tempSb.Length = 0;
		_particleCam = GameObject.Find(_tempSb.Append("Present/PresentCamera").ToString()).GetComponent<Camera>();
		_tempSb.Length = 0;

		//button
		_tempSb.Length = 0;
		_startBtn = _bottomPanelObj.transform.FindChild(_tempSb.Append("Button/StartButton").ToString()).gameObject;
		_startBtnAni = _startBtn.GetComponent<Animation>();
		_startBtn.SetActive(true);
		_tempSb.Length = 0;
		_heartPay = _bottomPanelObj.transform.FindChild(_tempSb.Append("Button/HeartPay").ToString()).gameObject;
		_tempSb.Length = 0;
		_heartPayAni = _heartPay.transform.FindChild(_tempSb.Append("heart").ToString()).GetComponent<Animation>();
		_heartPay.SetActive(false);
		_tempSb.Length = 0;
		_waveLabel = _startBtn.transform.FindChild(_tempSb.Append("Label").ToString()).GetComponent<UILabel>();
		_tempSb.Length = 0;
		_tempSb.AppendFormat("WAVE {0}", SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave);
		_waveLabel.text = _tempSb.ToString();
		_tempSb.Length = 0;
		_pigTabNew = _bottomPanelObj.transform.FindChild(_tempSb.Append("Button/PigButton/New").ToString()).GetComponent<UISprite>();

		
		_tempSb.Length = 0;
		_coinLabel = _topPanelObj.transform.FindChild(_tempSb.Append("Coin/Back/Label").ToString()).GetComponent<UILabel>();
		_tempSb.Length = 0;
		_meatLabel = _topPanelObj.transform.FindChild(_tempSb.Append("Meat/Back/Label").ToString()).GetComponent<UILabel>();
		_tempSb.Length = 0;
		_heartLabel = _topPanelObj.transform.FindChild(_tempSb.Append("Heart/Back/HeartSpr/Label").ToString()).GetComponent<UILabel>();
		_tempSb.Length = 0;
		_heartTime = _topPanelObj.transform.FindChild(_tempSb.Append("Heart/Back/Time").ToString()).GetComponent<UILabel>();
		_tempSb.Length = 0;
		// Takes the first row's "value" column, so the system table must hold this row or indexing
		// [0] throws.
		_heartChargingTime = GameManager.CultureNumericDouble(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_tempSb.Append("select * from system where name = heartchargingtime").ToString())[0]["value"].ToString());

		_tempSb.Length = 0;
		_mainCamAnimation = GameObject.Find(_tempSb.Append("MainCamera").ToString()).GetComponent<Animation>();

		_tempSb.Length = 0;
		_toggleObj = _topPanelObj.transform.FindChild(_tempSb.Append("Toggle").ToString()).gameObject;
		_tempSb.Length = 0;
		_toggleBtnAnimation = _topPanelObj.transform.FindChild(_tempSb.Append("Toggle/ToggleBtn").ToString()).GetComponent<Animation>();
		_tempSb.Length = 0;
		_toggleArrow = _toggleBtnAnimation.transform.FindChild(_tempSb.Append("Arrow").ToString()).GetComponent<UISprite>();
		_tempSb.Length = 0;
		_toggleNewSpr = _toggleBtnAnimation.transform.FindChild(_tempSb.Append("New").ToString()).GetComponent<UISprite>();
		_toggleNewSpr.enabled = false;
		_tempSb.Length = 0;
		_questNewSpr = _toggleBtnAnimation.transform.FindChild(_tempSb.Append("Achieve/New").ToString()).GetComponent<UISprite>();
		_questNewSpr.enabled = false;
		_tempSb.Length = 0;
		_heartMsgSpr = _toggleBtnAnimation.transform.FindChild(_tempSb.Append("Mail/New").ToString()).GetComponent<UISprite>();
		_heartMsgSpr.enabled = false;

		_tempSb.Length = 0;
		_freeCoinObj = _topPanelObj.transform.FindChild(_tempSb.Append("FreeCoin").ToString()).GetComponent<UISprite>();
		_freeCoinAni = _freeCoinObj.GetComponent<Animation>();

		//로비 캐릭터모양 변경
		switch(SingletonMonoBehaviour<GameManager>.Instance._loginType)
		{
		// Both listed login types build the lobby models; any other type leaves the anchors empty
		// until a later SetLobbyCharacter call, such as returning to the LOBBY screen.
		case LOGIN_TYPE.GUEST:
			SetLobbyCharacter();
			break;
		case LOGIN_TYPE.FACEBOOK_FIREBASE:
		case LOGIN_TYPE.FACEBOOK:
			SetLobbyCharacter();
			break;
		}
	}

	/// <summary>
	/// 포커스 복귀 시 호출
	/// </summary>
	public void RefreshFocusIn(bool value)
	{
		// All three end times are absolute UTC ticks, so re-running the checks picks up time that
		// passed while unfocused.
		CheckHeartCharge();
		CheckFreeCoinCharge();
		CheckFreeMeatCharge();
	}
	/// <summary>
	/// 포커스가 나갔을 때 시간 체크 정지
	/// </summary>
	public void StopTimeCheck()
	{
		// Only stops the per-second polling; the stored end times are untouched and RefreshFocusIn
		// restarts it.
		_isCoinTimeCheck = false;
		_isMeatTimeCheck = false;
		_heartTimeCheck = false;
	}

	/// <summary>
	/// Below 5 hearts it arms the heart countdown, creating and saving an end time if none is
	/// stored. At 5 or more it shows "MAX", clears the stored time and saves.
	/// </summary>
	public void CheckHeartCharge()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._heart < 5)
		{
			_heartTimeCheck = true;
			_heartEndTime = SingletonMonoBehaviour<GameManager>.Instance._playData._heartTime;
			if(_heartEndTime == 0L)
			{
				// Carries partial progress: with 10 minutes per heart and 5 minutes left over, the
				// new end time is now plus 5 minutes.
				_heartEndTime = SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().AddMinutes(_heartChargingTime - _remainHeartChargingTime).Ticks;
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartTime(_heartEndTime);
				SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
			}
			// Backdating by one second lets Update poll on the very next frame instead of waiting
			// a second.
			_heartFs = Time.time - 1F;
		}
		else
		{
			_tempSb.Length = 0;
			_heartTime.text = _tempSb.Append("MAX").ToString();
			_heartTimeCheck = false;
			SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartTime(0L);
			SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
		}
		// Leftover progress is applied at most once.
		_remainHeartChargingTime = 0;
	}

	/// <summary>
	/// A stored time of 0 means the free coin is ready. Otherwise its end time is copied and polled
	/// from the next frame on.
	/// </summary>
	public void CheckFreeCoinCharge()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._freeCoinTime == 0)
		{
			SingletonMonoBehaviour<UIFreeCoin>.Instance.SetFreeCoinReady();
			_isCoinTimeCheck = false;
		}
		else
		{
			_freeCoinEndTime = SingletonMonoBehaviour<GameManager>.Instance._playData._freeCoinTime;
			_isCoinTimeCheck = true;
			_coinFs = Time.time - 1F;
		}
		CheckFreeIconAni();
	}

	/// <summary>
	/// Same flow as CheckFreeCoinCharge, for free meat.
	/// </summary>
	public void CheckFreeMeatCharge()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._freeMeatTime == 0)
		{
			SingletonMonoBehaviour<UIFreeCoin>.Instance.SetFreeMeatReady();
			_isMeatTimeCheck = false;
		}
		else
		{
			_freeMeatEndTime = SingletonMonoBehaviour<GameManager>.Instance._playData._freeMeatTime;
			_isMeatTimeCheck = true;
			_meatFs = Time.time - 1F;
		}
		CheckFreeIconAni();
	}

	/// <summary>
	/// The free icon animates while at least one of coin and meat is not counting down. It stops
	/// only when both timers are running.
	/// </summary>
	public void CheckFreeIconAni()
	{
		if(_isMeatTimeCheck && _isCoinTimeCheck)
		{
			if(_freeCoinAni.isPlaying)
			{
				_freeCoinAni.Stop();
			}
		}
		else
		{
			if(_freeCoinAni.isPlaying == false)
			{
				 _freeCoinAni.Play();	
			}
		}
	}

	/// <summary>
	/// Nothing ticks until LoginManager reports its first load complete. Each timer is then polled
	/// at most once a second against GetUtcTime.
	/// </summary>
	void Update()
	{		
		if( SingletonMonoBehaviour<LoginManager>.Instance._isFirstLoadComplete == false)
		{
			return;
		}

		_currentTime = Time.time;
		if(_heartTimeCheck && _currentTime - _heartFs >= 1F) //0초 이하의 시간체크
		{			
			_heartCheckTimeSpan = new System.TimeSpan(_heartEndTime - SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Ticks);
			// Heart end reached, so count the hearts earned. Example: 10 minutes per heart and an
			// end time 25 minutes past gives 1 + 2 = 3 hearts and 5 minutes carried in
			// _remainHeartChargingTime.
			if(_heartCheckTimeSpan.Ticks <= 1L)
			{
				int chargingCnt = 1;
				chargingCnt += (int)(-_heartCheckTimeSpan.TotalMinutes / _heartChargingTime);

				_remainHeartChargingTime = -_heartCheckTimeSpan.TotalMinutes - (chargingCnt-1) * _heartChargingTime; //어디까지 충전했는지 체크
				// Caps the grant so the total does not pass 5; with 3 hearts the 3 above becomes
				// 2.
				if(chargingCnt + SingletonMonoBehaviour<GameManager>.Instance._playData._heart > 5){chargingCnt = 5-SingletonMonoBehaviour<GameManager>.Instance._playData._heart;} // 5개가 초과하면 계산

				// Polling stops after a grant; the next CheckHeartCharge call decides whether
				// another countdown starts.
				_heartTimeCheck = false;
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartTime(0L);
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeart(chargingCnt);
				RefreshTopInfo();
				SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
			}
			else
			{
				_tempSb.Length = 0;
				// Shows only the Minutes and Seconds parts of the span.
				_heartTime.text = _tempSb.AppendFormat("{0:00}:{1:00}", _heartCheckTimeSpan.Minutes , _heartCheckTimeSpan.Seconds).ToString();
			}
			_heartFs = _currentTime;
		}

		// When the free coin end time is reached it is marked ready, its stored time is cleared
		// and saved, and the icon animation is re-evaluated.
		if(_isCoinTimeCheck && _currentTime - _coinFs >= 1F)
		{

			_coinCheckTimeSpan = new System.TimeSpan(_freeCoinEndTime - SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Ticks);
			if(_coinCheckTimeSpan.Ticks <= 1L)
			{
				_isCoinTimeCheck = false;
				SingletonMonoBehaviour<UIFreeCoin>.Instance.SetFreeCoinReady();
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetFreeCoinTime(0L);
				SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
				CheckFreeIconAni();
			}

			_coinFs = _currentTime;
		}

		// Same handling as the coin block, for free meat.
		if(_isMeatTimeCheck && _currentTime - _meatFs >= 1F)
		{
			
			_meatCheckTimeSpan = new System.TimeSpan(_freeMeatEndTime - SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Ticks);
			if(_meatCheckTimeSpan.Ticks <= 1L)
			{
				_isMeatTimeCheck = false;
				SingletonMonoBehaviour<UIFreeCoin>.Instance.SetFreeMeatReady();
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetFreeMeatTime(0L);
				SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
				CheckFreeIconAni();
			}
			_meatFs = _currentTime;
		}
	}

	/// <summary>
	/// Shows hours:minutes at one hour or more and minutes:seconds below. It returns the shared
	/// buffer itself, so callers must read it before any other call clears it.
	/// </summary>
	public StringBuilder GetFreeCoinTime()
	{	
		_tempSb.Length = 0;
		if(_coinCheckTimeSpan.TotalHours >= 1D)
		{
			_tempSb.AppendFormat("{0:00}:{1:00}", _coinCheckTimeSpan.Hours , _coinCheckTimeSpan.Minutes);
		}
		else
		{
			_tempSb.AppendFormat("{0:00}:{1:00}", _coinCheckTimeSpan.Minutes , _coinCheckTimeSpan.Seconds);
		}
		
		return _tempSb;
	}

	/// <summary>
	/// From one hour up it shows the hour part plus one, followed by message 98, so 1h30m shows
	/// "2". Below an hour it shows minutes:seconds. It returns the shared buffer, as
	/// GetFreeCoinTime does.
	/// </summary>
	public StringBuilder GetFreeMeatTime()
	{	
		_tempSb.Length = 0;
		if(_meatCheckTimeSpan.TotalHours >= 1D)
		{
			_tempSb.AppendFormat("{0:0} {1}", _meatCheckTimeSpan.Hours+1 , SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(98));
		}
		else
		{
			_tempSb.AppendFormat("{0:00}:{1:00}", _meatCheckTimeSpan.Minutes , _meatCheckTimeSpan.Seconds);
		}

		return _tempSb;
	}

	/// <summary>
	/// Each add button sets the shop focus before asking for screen "2". The same-screen guard
	/// exempts STORE, so this also works while the shop is already open.
	/// </summary>
	void ClickAddCoin(string param)
	{
		_shopFocusKind = SHOP_FOCUS_KIND.COIN;
		ClickBottomButton("2");
	}

	void ClickAddMeat(string param)
	{
		_shopFocusKind = SHOP_FOCUS_KIND.MEAT;
		ClickBottomButton("2");
	}

	void ClickAddHeart(string param)
	{
		_shopFocusKind = SHOP_FOCUS_KIND.HEART;
		ClickBottomButton("2");
	}
	void ClickAddHeartBattle(bool value)
	{
		_shopFocusKind = SHOP_FOCUS_KIND.HEART;
		ClickBottomButton("2");
	}

	/// <summary>
	/// The bool argument is ignored; the signature matches popup callbacks.
	/// </summary>
	public void ClickAddCoinNotEnough(bool value)
	{
		_shopFocusKind = SHOP_FOCUS_KIND.COIN;
		ClickBottomButton("2");
	}

	public void ClickAddMeatNotEnough(bool value)
	{
		_shopFocusKind = SHOP_FOCUS_KIND.MEAT;
		ClickBottomButton("2");
	}

	/// <summary>
	/// Hiding the panel unblocks clicks. After a FAIL result it asks with message 96 whether to go
	/// to the deck, through GoDeck.
	/// </summary>
	public void SwitchLoginPanel(bool value)
	{
		_LoginPanelObj.SetActive(value);
		if(!value)
		{
			SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
			switch(SingletonMonoBehaviour<GameManager>.Instance._gameResultStatus)
			{
			case GAME_RESULT_STATUS.NONE:
				break;
			case GAME_RESULT_STATUS.CLEAR:
				break;
			case GAME_RESULT_STATUS.FAIL:
				SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(96) , BUTTON_KIND.YESorNO , GoDeck);
				break;
			case GAME_RESULT_STATUS.USER_QUIT:
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Started by name as a coroutine.
	/// </summary>
	public void StartCameraAni()
	{
		StartCoroutine("LobbyCamAni");
	}

	public void StartSynopsisProc()
	{
		_tempSb.Length = 0;
		SingletonMonoBehaviour<GameManager>.Instance.LoadLevel(_tempSb.Append("Synopsis").ToString() , null , false);
	}

	/// <summary>
	/// Tutorial step 5 starts only when tutorials are not skipped and the stored index is exactly
	/// 4.
	/// </summary>
	private void CheckTutorial()
	{
		SingletonMonoBehaviour<TutorialManager>.Instance.InitTutorialPorcess();
		if(SingletonMonoBehaviour<GameManager>.Instance._isSkipTutorial == false && SingletonMonoBehaviour<GameManager>.Instance._playData._tutorialIndex == 4)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.StartTutorial(5);
		}
	}

	/// <summary>
	/// Refreshes all three timers. When active is false the panel alphas are left unchanged and the
	/// free icon is hidden, which the synopsis entry relies on before LobbyCamAni reveals them. The
	/// unit badge and tutorial check run only when active is true.
	/// </summary>
	public void OnPanelNHeartCheck(bool active)
	{
		CheckHeartCharge();
		CheckFreeCoinCharge();
		CheckFreeMeatCharge();
		if(active)
		{	
			_topPanel.alpha = 1F;
			_centerpanel.alpha = 1F;
			_bottomPanel.alpha = 1F;
		}
		_freeCoinObj.enabled = active;
		if(active)
		{
			CheckUnitNew();
			CheckTutorial();
		}
		SingletonMonoBehaviour<LobbyUIPosManager>.Instance.Init();
		SingletonMonoBehaviour<FaceBookManager>.Instance.CallAppRequestsInfo(null);
	}

	public void PlayLobbyCamIn()
	{
		_mainCamAnimation.Play(_mainCamAniNames[1]);
	}

	/// <summary>
	/// Re-arms the timers, plays the entry sweep and waits until it ends. It then shows the panels,
	/// the badges and the tutorial check.
	/// </summary>
	IEnumerator LobbyCamAni()
	{
		CheckHeartCharge();
		CheckFreeCoinCharge();
		CheckFreeMeatCharge();
		_mainCamAnimation.Play(_mainCamAniNames[0]);
		while(_mainCamAnimation.isPlaying)
		{
			yield return null;
		}
		_topPanel.alpha = 1F;
		_centerpanel.alpha = 1F;
		_bottomPanel.alpha = 1F;
		_freeCoinObj.enabled = true;
		CheckUnitNew();
		CheckTutorial();
		SingletonMonoBehaviour<LobbyUIPosManager>.Instance.Init();
		// Past the tutorial, the notice opens first and its close leads to CheckExistTierUp, which
		// opens the tier screen or the daily popup.
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._tutorialIndex >= 5)
		{
			SingletonMonoBehaviour<UINotice>.Instance.Open(CheckExistTierUp);
		}
	}

	/// <summary>
	/// With a pending tier-up it plays the tier-up music, flags it, blocks clicks and opens screen
	/// "3". Otherwise it opens the daily popup.
	/// </summary>
	public void CheckExistTierUp(bool value)
	{
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._existTierUp)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.TIERUP_BGM , false);
			SingletonMonoBehaviour<GameManager>.Instance.IsTearUp(true);
			SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
			ClickBottomButton("3");
		}
		else
		{
			SingletonMonoBehaviour<UIDaily>.Instance.Open();
		}
	}

	/// <summary>
	/// Any running count-up is stopped first, so two coroutines never write the same label. The
	/// heart label is set at once without animation.
	/// </summary>
	public void RefreshTopInfo()
	{
		if(_coinProc != null){StopCoroutine(_coinProc);}
		_coinProc = CoinProc();
		StartCoroutine(_coinProc);

		if(_meatProc != null){StopCoroutine(_meatProc);}
		_meatProc = MeatProc();
		StartCoroutine(_meatProc);


		_tempSb.Length = 0;
		_heartLabel.text = _tempSb.Append(SingletonMonoBehaviour<GameManager>.Instance._playData._heart).ToString();
		_tempSb.Length = 0;

		RefreshPigTab();
	}

	private void RefreshPigTab()
	{
	}

	/// <summary>
	/// Counts the coin label from its shown value to the stored coin total, then writes the exact
	/// total.
	/// </summary>
	IEnumerator CoinProc()
	{	
		float fs = 0F;
		float speed = 3F;
		// The label must hold only digits and the stripped separators (comma, dot, no-break
		// space), or Convert.ToInt32 throws.
		int currCoin = Convert.ToInt32(_coinLabel.text.Replace(",",string.Empty).Replace(".",string.Empty).Replace("\xA0", string.Empty));
		int descCoin = SingletonMonoBehaviour<GameManager>.Instance._playData._coin;
		while(fs < 1F)
		{	
			_tempSb.Length = 0;
			_coinLabel.text = _tempSb.AppendFormat("{0:#,##0}" , Mathf.Lerp(currCoin , descCoin , fs)).ToString();
			// Speed 3 makes fs reach 1 after about a third of a second.
			fs += Time.deltaTime * speed;
			yield return null;
		}
		_tempSb.Length = 0;
		_coinLabel.text = _tempSb.AppendFormat("{0:#,##0}",descCoin).ToString();
	}

	/// <summary>
	/// Same count-up as CoinProc, for the meat label and the stored meat total.
	/// </summary>
	IEnumerator MeatProc()
	{	
		float fs = 0F;
		float speed = 3F;
		int currMeat = Convert.ToInt32(_meatLabel.text.Replace(",",string.Empty).Replace(".",string.Empty).Replace("\xA0", string.Empty));
		int descMeat = SingletonMonoBehaviour<GameManager>.Instance._playData._meat;
		while(fs < 1F)
		{	
			_tempSb.Length = 0;
			_meatLabel.text = _tempSb.AppendFormat("{0:#,##0}" , Mathf.Lerp(currMeat , descMeat , fs)).ToString();
			fs += Time.deltaTime * speed;
			yield return null;
		}
		_tempSb.Length = 0;
		_meatLabel.text = _tempSb.AppendFormat("{0:#,##0}",descMeat).ToString();
	}

	//로비에서 보여줄 캐릭터들 세팅
	public void SetLobbyCharacter()
	{
		// Builds the player, the five soldiers, the weapon and the house from play data ids. Each
		// one is instanced from Prefab/LobbyObject/<prefab> under its anchor, and the row's
		// lobbyscale is applied to the anchor, not to the instance.
		List<Hashtable> tempList = null;
		float tempScale = 1F;
		string prefabName = "";
		//플레이어
		_tempSb.Length = 0;
		tempList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_tempSb.AppendFormat("select * from pig where id = '{0}'" , SingletonMonoBehaviour<GameManager>.Instance._playData._characterId ).ToString());
		if(tempList.Count > 0)
		{
			if(null != _playerObj)
			{
				Destroy(_playerObj);
			}
			_tempSb.Length = 0;
			tempScale = GameManager.CultureNumeric(tempList[0][_tempSb.Append("lobbyscale").ToString()].ToString());
			_tempSb.Length = 0;
			prefabName = _tempSb.AppendFormat("Prefab/LobbyObject/{0}",tempList[0]["prefab"]).ToString();
			_playerObj = GameObject.Instantiate(Resources.Load<GameObject>(
				prefabName
				));
			_playerObj.transform.parent = _playerPosition;
			_playerObj.transform.localScale = Vector3.one;
			_playerObj.transform.localRotation = Quaternion.identity;
			_playerObj.transform.localPosition = Vector3.zero;
			// The scale goes on the anchor, so it persists until the next call overwrites it.
			_playerPosition.localScale = new Vector3(tempScale , tempScale , tempScale);
		}
		else
		{
			//엉뚱한 아이디값
		}
		//병사들
		int[] desc = SingletonMonoBehaviour<GameManager>.Instance._playData.GetEquipSoldierToInt();
		// Rebuilt on every call; a slot whose soldier id has no row keeps a null entry.
		_soldierAni = new Animation[5];
		for(int i = 0; i < 5;i ++ )
		{
			// Unlike the player, weapon and house, a soldier is destroyed before its row is looked
			// up, so an unknown id leaves that slot empty.
			if(null != _soldiersObj[i])
			{
				Destroy(_soldiersObj[i]);
			}
			_tempSb.Length = 0;
			tempList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_tempSb.AppendFormat("select * from soldier where id = {0}" , desc[i]).ToString());
			if(tempList.Count > 0)
			{
				
				_tempSb.Length = 0;
				tempScale = GameManager.CultureNumeric(tempList[0][_tempSb.Append("lobbyscale").ToString()].ToString());
				_tempSb.Length = 0;
				prefabName = _tempSb.AppendFormat("Prefab/LobbyObject/{0}",tempList[0]["prefab"]).ToString();
				_soldiersObj[i] = GameObject.Instantiate(Resources.Load<GameObject>(
					prefabName
					));
				// Parented first and then given zero local position, rotation and unit scale, so
				// it sits exactly on its anchor.
				_soldiersObj[i].transform.parent = _soldierPosition[i];
				_soldiersObj[i].transform.localScale = Vector3.one;
				_soldiersObj[i].transform.localRotation = Quaternion.identity;
				_soldiersObj[i].transform.localPosition = Vector3.zero;
				_soldierAni[i] = _soldiersObj[i].GetComponent<Animation>();
				_soldierPosition[i].localScale = new Vector3(tempScale , tempScale , tempScale);
			}
			else
			{
				//엉뚱한 아이디값
				_tempSb.Length = 0;
			}
		}

		//웨폰
		_tempSb.Length = 0;
		tempList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_tempSb.AppendFormat("select * from weapon where id = {0}", SingletonMonoBehaviour<GameManager>.Instance._playData._weaponId).ToString());
		if(tempList.Count > 0)
		{
			if(null != _weaponObj)
			{
				Destroy(_weaponObj);
			}
			_tempSb.Length = 0;
			tempScale = GameManager.CultureNumeric(tempList[0][_tempSb.Append("lobbyscale").ToString()].ToString());
			_tempSb.Length = 0;
			prefabName = _tempSb.AppendFormat("Prefab/LobbyObject/{0}",tempList[0]["prefab"]).ToString();
			_weaponObj = GameObject.Instantiate(Resources.Load<GameObject>(
				prefabName
				));
			_weaponObj.transform.parent = _weaponPosition;
			_weaponObj.transform.localScale = Vector3.one;
			_weaponObj.transform.localPosition = Vector3.zero;
			_weaponPosition.localScale = new Vector3(tempScale , tempScale , tempScale);
		}
		else
		{
			_tempSb.Length = 0;
			//엉뚱한 아이디값
		}
		//하우스
		tempList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(string.Format("select * from house where id = {0}", SingletonMonoBehaviour<GameManager>.Instance._playData._houseId));
		if(tempList.Count > 0)
		{
			if(null != _houseObj)
			{
				Destroy(_houseObj);
			}
			_tempSb.Length = 0;
			tempScale = GameManager.CultureNumeric(tempList[0][_tempSb.Append("lobbyscale").ToString()].ToString());
			_tempSb.Length = 0;
			prefabName = _tempSb.AppendFormat("Prefab/LobbyObject/{0}",tempList[0]["prefab"]).ToString();
			_houseObj = GameObject.Instantiate(Resources.Load<GameObject>(
				prefabName
				));
			_houseObj.transform.parent = _homePosition;
			_houseObj.transform.localScale = Vector3.one;
			// The house alone is turned 180 degrees about Y under its anchor.
			_houseObj.transform.localRotation = Quaternion.Euler(0F,180F,0F);
			_houseObj.transform.localPosition = Vector3.zero;
			_homePosition.localScale = new Vector3(tempScale , tempScale , tempScale);
		}
		else
		{
			//엉뚱한 아이디값
			_tempSb.Length = 0;
		}
		// Restarts the idle and emote loop so it drives the animations just built.
		RestartRandomPlay();
	}

	/// <summary>
	/// The loop is stopped by its name, which matches the name used when starting it.
	/// </summary>
	public void StopRandomPlay()
	{	
		StopCoroutine("SoldierAniRandomPlay");
	}

	/// <summary>
	/// Stopping first keeps a single loop running.
	/// </summary>
	public void RestartRandomPlay()
	{
		StopRandomPlay();
		StartCoroutine("SoldierAniRandomPlay");
	}

	/// <summary>
	/// First gives each of the 5 soldiers idle, staggered by 1 to 14 frames, then waits 7 seconds.
	/// After that it loops forever: a random soldier plays attack or emoji, goes back to idle when
	/// done, then 7 seconds pass.
	/// </summary>
	IEnumerator SoldierAniRandomPlay()
	{
		int Count = 0;
		int waitFrames = 0;
		WaitForSeconds wait = new WaitForSeconds(7F);
		string[] aniName = new string[3]{"idle" , "attack" , "emoji"};
		int idx = 0;
		while(idx < 5)
		{
			Count = 0;
			_soldierAni[idx].Play(aniName[0]);
			// Random.Range with ints excludes the upper bound, giving 1 to 14.
			waitFrames = UnityEngine.Random.Range(1, 15);
			while(Count < waitFrames)
			{
				Count++;
				yield return null;
			}
			idx++;
		}
		yield return wait;
		int Index = 0;
		while(true)
		{
			Index = UnityEngine.Random.Range(0,5);
			// Range(1,3) yields 1 or 2, so only attack or emoji is chosen here; idle is index 0.
			_soldierAni[Index].Play(aniName[UnityEngine.Random.Range(1,3)]);
			while(_soldierAni[Index].isPlaying)
			{
				yield return null;
			}
			_soldierAni[Index].Play(aniName[0]);
			yield return wait;
		}
	}

	/// <summary>
	/// The pig tab's New mark follows UIDeck.CheckNew.
	/// </summary>
	public void CheckUnitNew()
	{
		_pigTabNew.enabled = SingletonMonoBehaviour<UIDeck>.Instance.CheckNew();
	}

	public void GoDeck(bool value)
	{
		ClickBottomButton("1");
	}

	public void GoBattle()
	{
		ClickBottomButton("0");
	}
	/// <summary>
	/// Used after the tier changes, with the same format as LobbyInit.
	/// </summary>
	public void RefreshLevelBadge()
	{
		_levelBadge.spriteName = string.Format("tier{0:00}", SingletonMonoBehaviour<GameManager>.Instance._playData._tier);
	}

	/// <summary>
	/// For example wave 7 shows "WAVE 7".
	/// </summary>
	public void RefreshWave()
	{
		_tempSb.Length = 0;
		_tempSb.AppendFormat("WAVE {0}", SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave);
		_waveLabel.text = _tempSb.ToString();
	}

	/// <summary>
	/// The argument is the integer value of a CURRENT_LOBBY_SCREEN; callers use "0" to "3".
	/// </summary>
	void ClickBottomButton(string param)
	{		
		int idx = 0;
		// A string that does not parse leaves idx at 0.
		int.TryParse(param , out idx);
		CURRENT_LOBBY_SCREEN targetScreen = (CURRENT_LOBBY_SCREEN)idx;

		// Repeat clicks on the current screen are ignored, except STORE, which may reopen with a
		// new focus.
		if(_currentLobbyScreen != CURRENT_LOBBY_SCREEN.STORE && _currentLobbyScreen == targetScreen)
		{
			return;
		}
		//DECK에서 다른화면으로 이동할 경우 AD 쓰기
		if(_currentLobbyScreen == CURRENT_LOBBY_SCREEN.DECK && SingletonMonoBehaviour<GameManager>.Instance._isShowFullAd == false)
		{
			SingletonMonoBehaviour<AdmobManager>.Instance.SetFullBanner();
			// The flag blocks the ad on later exits from DECK while it stays true.
			SingletonMonoBehaviour<GameManager>.Instance._isShowFullAd = true;
		}
		// Assigned before the switch, so the new screen's Open and Init calls already see it.
		_currentLobbyScreen = targetScreen;
		switch(_currentLobbyScreen)
		{
		case CURRENT_LOBBY_SCREEN.LOBBY:
			_levelBadge.enabled = true;
			_mainCamera.enabled = true;
			_startBtn.SetActive(true);
			_toggleObj.SetActive(true);
			_freeCoinObj.enabled = true;
			SingletonMonoBehaviour<UIDeck>.Instance.Close();
			SingletonMonoBehaviour<UILevel>.Instance.Close();
			SingletonMonoBehaviour<UIShop>.Instance.Close();
			// Rebuilding the models makes the scene match the current play data when the lobby
			// returns.
			SetLobbyCharacter();
			break;
		case CURRENT_LOBBY_SCREEN.DECK:
			Firebase.Analytics.Parameter[] deckParam = new Firebase.Analytics.Parameter[1] {
				new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind , "unit"),
			};
			SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton , deckParam);
			_levelBadge.enabled = false;
			_mainCamera.enabled = false;
			_startBtn.SetActive(false);
			_toggleObj.SetActive(false);
			_freeCoinObj.enabled = false;
			SingletonMonoBehaviour<UILevel>.Instance.Close();
			SingletonMonoBehaviour<UIShop>.Instance.Close();
			SingletonMonoBehaviour<UIDeck>.Instance.Open();
			break;
		case CURRENT_LOBBY_SCREEN.STORE:
			Firebase.Analytics.Parameter[] shopParam = new Firebase.Analytics.Parameter[1] {
				new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind , "inapp"),
			};
			SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton , shopParam);
			_levelBadge.enabled = false;
			_mainCamera.enabled = false;
			_startBtn.SetActive(false);
			_toggleObj.SetActive(false);
			_freeCoinObj.enabled = false;
			SingletonMonoBehaviour<UILevel>.Instance.Close();
			SingletonMonoBehaviour<UIDeck>.Instance.Close();
			SingletonMonoBehaviour<UIShop>.Instance.Open(_shopFocusKind);
			// The focus is reset after use, so a plain shop open later uses NORMAL.
			_shopFocusKind = SHOP_FOCUS_KIND.NORMAL;
			break;
		case CURRENT_LOBBY_SCREEN.LEVEL:
			Firebase.Analytics.Parameter[] levelParam = new Firebase.Analytics.Parameter[1] {
				new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind , "tier"),
			};
			SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton , levelParam);
			_levelBadge.enabled = false;
			_mainCamera.enabled = false;
			_startBtn.SetActive(false);
			_toggleObj.SetActive(false);
			_freeCoinObj.enabled = false;
			// This case only initialises UILevel, with the same lobby elements hidden as the other
			// non-lobby screens.
			SingletonMonoBehaviour<UILevel>.Instance.Init();
			break;
		}
	}

	/// <summary>
	/// A non-null _toggleProc means an animation is under way, so clicks are dropped until
	/// TogglePorc clears it.
	/// </summary>
	private void ToggleClick(string param)
	{
		if(null == _toggleProc)
		{
			_toggleProc = TogglePorc();
			StartCoroutine(_toggleProc);
		}
	}

	/// <summary>
	/// Plays the close or open animation, then flips the state and the arrow, and finally releases
	/// the guard.
	/// </summary>
	IEnumerator TogglePorc()
	{
		if(_isToggleOn)
		{
			_toggleBtnAnimation.Play(_toggleAniNames[1]);
		}
		else
		{
			_toggleBtnAnimation.Play(_toggleAniNames[0]);
		}
		while(_toggleBtnAnimation.isPlaying)
		{
			yield return null;
		}
		// XOR with true flips the flag.
		_isToggleOn ^= true;
		if(_isToggleOn)
		{
			_toggleArrow.flip = UIBasicSprite.Flip.Horizontally;
		}
		else
		{
			_toggleArrow.flip = UIBasicSprite.Flip.Nothing;
		}
		_toggleProc = null;
	}

	/// <summary>
	/// The toggle's New mark is the OR of the quest and mail marks; turning quest off hides it only
	/// when the mail mark is also off.
	/// </summary>
	public void SwitchQuestNew(bool value)
	{
		if(value)
		{
			_questNewSpr.enabled = true;
			_toggleNewSpr.enabled = true;
		}
		else
		{
			_questNewSpr.enabled = false;
			if(_heartMsgSpr.enabled == false)
			{
				_toggleNewSpr.enabled = false;
			}
		}
	}

	/// <summary>
	/// Mirror of SwitchQuestNew, for the mail mark.
	/// </summary>
	public void SwitchHeartMsgNew(bool value)
	{
		if(value)
		{
			_heartMsgSpr.enabled = true;
			_toggleNewSpr.enabled = true;
		}
		else
		{
			_heartMsgSpr.enabled = false;
			if(_questNewSpr.enabled == false)
			{
				_toggleNewSpr.enabled = false;
			}
		}
	}

	/// <summary>
	/// When not signed in, it signs in first and opens achievements from the sign-in callback.
	/// </summary>
	void ClickAchievement(string param)
	{
		if(SingletonMonoBehaviour<SocialManager>.Instance.IsLogin)
		{
			SingletonMonoBehaviour<SocialManager>.Instance.ShowAchivement();
		}
		else
		{
			SingletonMonoBehaviour<SocialManager>.Instance.SignIn((bool value)=>{
				SingletonMonoBehaviour<SocialManager>.Instance.ShowAchivement();
			});
		}
	}

	/// <summary>
	/// Same sign-in-first flow as ClickAchievement, for the leaderboard.
	/// </summary>
	void ClickRank(string param)
	{
		if(SingletonMonoBehaviour<SocialManager>.Instance.IsLogin)
		{
			SingletonMonoBehaviour<SocialManager>.Instance.ShowLeaderBoard();
		}
		else
		{
			SingletonMonoBehaviour<SocialManager>.Instance.SignIn((bool value)=>{
				SingletonMonoBehaviour<SocialManager>.Instance.ShowLeaderBoard();
			});
		}
	}

	//튜토리얼 배턀버튼 클릭시
	public bool TutorialStart()
	{
		// Returns false while a fade is under way, so the caller knows the click was not taken. No
		// heart is spent on this path.
		if(SingletonMonoBehaviour<GameManager>.Instance._isFade)
		{
			return false;
		}
		SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
		SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.BATTLE_BUTTON , 0D, null);
		RefreshTopInfo();
		SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo((bool result)=>{
			SingletonMonoBehaviour<GameManager>.Instance.FadeOutCircle(1F , false , TutorialStartGame);
		});
		return true;
	}

	/// <summary>
	/// Stores the current wave and copies the saved play time into _wholeTime. A start from wave 1
	/// adds 1 to PLAY_WITHOUT_RESTART. The tier-up flag is cleared before testScene loads.
	/// </summary>
	private void TutorialStartGame()
	{
		SingletonMonoBehaviour<GameManager>.Instance._currentWaveTemp = SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave;
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave == 1)
		{
			SingletonMonoBehaviour<GameManager>.Instance._playData.UpdateQuest((int)QUEST_TYPE.PLAY_WITHOUT_RESTART , 1);
		}
		SingletonMonoBehaviour<GameManager>.Instance._wholeTime = SingletonMonoBehaviour<GameManager>.Instance._playData._tempWholePlayTime;
		SingletonMonoBehaviour<GameManager>.Instance.IsTearUp(false);
		_tempSb.Length = 0;
		SingletonMonoBehaviour<GameManager>.Instance.LoadLevel(_tempSb.Append("testScene").ToString() , null , true);
	}

	//배턀버튼 클릭시
	void ClickBattle(string param)
	{
		// Clicks during a fade are ignored.
		if(SingletonMonoBehaviour<GameManager>.Instance._isFade)
		{
			return;
		}

		// Hearts are charged only past tutorial index 4. With none left, message 4 offers the
		// shop's heart tab through ClickAddHeartBattle.
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._tutorialIndex > 4)
		{
			if(SingletonMonoBehaviour<GameManager>.Instance._playData._heart <= 0)
			{
				SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(4) , BUTTON_KIND.YESorNO , ClickAddHeartBattle);
				return;
			}
			SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);

			// Spends one heart. A refill countdown starts a full charging time from now only when
			// no countdown is stored, so a running one keeps its end time.
			SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeart(-1);
			if(SingletonMonoBehaviour<GameManager>.Instance._playData._heartTime == 0L)
			{
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartTime(SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().AddMinutes(_heartChargingTime).Ticks);
			}
		}
		SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.BATTLE_BUTTON , 0D, null);
			RefreshTopInfo();
			// The game start waits for the save callback, so the spent heart is saved before
			// leaving.
			SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo((bool result)=>{
				StartCoroutine("StartGameProc");
			});
	}

	/// <summary>
	/// Past the tutorial, the heart-pay animation plays to the end before the fade out that leads
	/// to StartGame.
	/// </summary>
	IEnumerator StartGameProc()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._tutorialIndex > 4)
		{
			_heartPay.SetActive(true);
			_heartPayAni.Play();
			while(_heartPayAni.isPlaying)
			{
				yield return null;
			}
		}
		SingletonMonoBehaviour<GameManager>.Instance.FadeOutCircle(1F , false , StartGame);
	}

	/// <summary>
	/// Same setup as TutorialStartGame before loading testScene.
	/// </summary>
	private void StartGame()
	{
		SingletonMonoBehaviour<GameManager>.Instance._currentWaveTemp = SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave;
		if(SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave == 1)
		{
			SingletonMonoBehaviour<GameManager>.Instance._playData.UpdateQuest((int)QUEST_TYPE.PLAY_WITHOUT_RESTART , 1);
		}
		SingletonMonoBehaviour<GameManager>.Instance._wholeTime = SingletonMonoBehaviour<GameManager>.Instance._playData._tempWholePlayTime;
		SingletonMonoBehaviour<GameManager>.Instance.IsTearUp(false);
		_tempSb.Length = 0;
		SingletonMonoBehaviour<GameManager>.Instance.LoadLevel(_tempSb.Append("testScene").ToString() , null , true);
	}

	void ClickAppLovin()
	{	
		// An ad is shown only when AdsManager reports one is available.
		if(SingletonMonoBehaviour<AdsManager>.Instance.GetAppLovin())
		{
			SingletonMonoBehaviour<AdsManager>.Instance.ShowAds((bool value)=>{
				Debug.LogError("ApplovinComplete");
			});
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
