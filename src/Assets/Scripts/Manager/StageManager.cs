/*
 * Runs one in-game stage through a status machine in Update. PREPLAY calls StageInit, which reads
 * table data, finds the scene anchor positions and spawns the house, player and soldiers. OPENING
 * starts OpeningProc, which hands off to the tutorial, to the instant-item popup or straight to
 * IntroProc. In PLAY, play time builds up and CallWolf spawns the current wave entry once its time
 * and section match; wolves leaving play report back through MinusWolfCount, which moves sections
 * on. When WaveManager has no entries left and no wolves remain, NextWave shows the round-end
 * popup and either starts the next wave or ends the run through GameOver.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Assumes GameManager and the other manager singletons already exist; Awake loads the Init scene
/// instead when they don't.
/// </summary>
public class StageManager : SingletonMonoBehaviour<StageManager>
{
	//캐릭터 죽음
	public bool					_isDeath = false;

	/// <summary>
	/// Last projectile taken from the pool by ShotBall. For daggers it is the centre dagger, which
	/// the two side daggers receive as their CWeapon link.
	/// </summary>
	private CObject				_fireBall;				//시전자의 볼
	/// <summary>
	/// Cached world position of FirePos from StageInit. Every shot starts here, so moving FirePos
	/// later does not move the launch point.
	/// </summary>
	private Vector3				_firePos;				//화염구 발사 위치
	/// <summary>
	/// Only grows in PLAY while no boss warning is showing.
	/// </summary>
	private double				_wholeTime;				//전체 플레이 타임
	/// <summary>
	/// Seconds into the current section. RefreshGamePlayTime and a finished section reset it to -1,
	/// and Update compares it with the pending entry's _time to decide when CallWolf fires.
	/// </summary>
	private float				_playTime;				//게임 플레이 시간
	/// <summary>
	/// Starts at 1 each wave. A wave entry spawns only when its _section equals this value, and
	/// MinusWolfCount moves it on.
	/// </summary>
	private int					_currentSection;		//현재 섹션
	/// <summary>
	/// The entry that has not spawned yet. GetWaveData replaces it right after each spawn.
	/// </summary>
	private WAVE_INFO			_currentWaveInfo;		//현재 웨이브 정보
	/// <summary>
	/// Set when WaveManager returns no more entries. Update then stops spawning and waits for the
	/// remaining wolves to reach zero.
	/// </summary>
	private bool				_isWaveEnd;				//현재 웨이브 끝났는지
	/// <summary>
	/// Guards OPENING so that Update starts OpeningProc once instead of every frame.
	/// </summary>
	private bool				_isOpeningStart;		//오프닝 시작했는지
	private AnimationExtention	_cameraAnimation;		//메인카메라 애니메이션
	/// <summary>
	/// OpeningProc plays index 0 and PlayMainCameraBoss plays index 1.
	/// </summary>
	private	string[]			_cameraAniName = new string[] { "ingameStart", "ingameBoss" };

	/// <summary>
	/// Wolves counted this wave. The round-end popup callback reports it and then clears it.
	/// </summary>
	private int					_waveWolfKillCount;

#region Public
	public GAME_STATUS			_gameStatus;			//현재 게임 상태
	/// <summary>
	/// Cleared once _currentWave is above 1, either in StageInit or in WaveCountUp; nothing in this
	/// class sets it back to true.
	/// </summary>
	public bool					_bossNoSkill = true;	//2라운드(보스 처음 출현)일때 보스출동연출시 스킬쿨타임 정지 기능
	/// <summary>
	/// Wave 0 during the tutorial. Otherwise it starts from GameManager's _currentWaveTemp and
	/// WaveCountUp raises it.
	/// </summary>
	public int					_currentWave;			//현재 웨이브
	/// <summary>
	/// Hits taken this wave. NextWave turns it into stars and WaveCountUp clears it.
	/// </summary>
	public int					_currentWaveDamageCount;//현재 라운드에 맞은 횟수
#endregion

#region Private
	private	List<uint>			_randomLineList = new List<uint>();		//랜덤으로 출현할 라인의 리스트
	/// <summary>
	/// Shared scratch list. CallWolf fills it with the line order for the five wave slots, and
	/// BossCallWolf refills it as its own pool of lines to draw from.
	/// </summary>
	private	List<uint>			_lineList = new List<uint>();			//라인 별로 나뉘어진 리스트
	/// <summary>
	/// Wolf names a boss may throw, indexed by BossCallWolf's bossNum.
	/// </summary>
	private	List<string>		_bossThrowWolfList = new List<string>();//보스가 던질수 있는 늑대 리스트
	/// <summary>
	/// Reused for query strings; Length is set to 0 before each use so that older text is not
	/// carried over.
	/// </summary>
	private	StringBuilder		_sb = new StringBuilder();
	/// <summary>
	/// Created only for dagger or battleaxe weapons. ShotBall moves and rotates it to work out the
	/// side-dagger targets.
	/// </summary>
	private Transform			_daggerTransform;
	/// <summary>
	/// Captured in Awake. CamShake offsets from it and puts the camera back there when it finishes.
	/// </summary>
	private	Vector3				_originalMainCamPos;	//메인카메라 초기 위치

	/// <summary>
	/// Running shake coroutine. A new shake stops it before starting its own.
	/// </summary>
	private	IEnumerator			_camShaking;
	/// <summary>
	/// While set, MainCameraShaking ignores every request until the protected shake ends.
	/// </summary>
	private bool				_isDontStop = false;
	/// <summary>
	/// Wolves spawned but not yet removed. SetWolf results add to it and MinusWolfCount takes one
	/// off; a wave can only end once it is zero or below.
	/// </summary>
	private	int					_remainWolfCount = 0;	//현재 남은 늑대 수
	/// <summary>
	/// Scaled seconds spent in PLAY after the last entry with no wolves left; NextWave runs once it
	/// reaches 2.
	/// </summary>
	private	float				_nextWaveDelay = 0.0f;	//다음 웨이브 시작 딜레이
	/// <summary>
	/// Read from the system table's wavecount row in StageInit.
	/// </summary>
	private uint				_maxWave;				//최대 웨이브

	//스킬 적용 카운트
	private int					_soldierCount = 5;		//소환 병사 수

	//머테리얼 관련
	private	Material[]			_preMaterial;			//플래시시키기 전 스킨 오브젝트 저장
	/// <summary>
	/// Written to the _FlashColor shader property during FlashProc and set back to black
	/// afterwards.
	/// </summary>
	private Color				_flashColor = new Color(0.258f, 0, 0);	//플래시 시킬 색상


	/// <summary>
	/// Vehicle rows keyed by id, built in SetVihicleProperty. Wolves refer to them through
	/// _vihicleId, where 0 means no vehicle.
	/// </summary>
	private Dictionary<uint, VIHICLE_PROPERTY>	_vihicleProperty;		//탈것 정보

	/// <summary>
	/// Non-null while TimeScaleProc runs. SetPause uses this to store 1, rather than the temporary
	/// 0.1, as the scale to restore.
	/// </summary>
	private IEnumerator			_timeScaleProc = null;
	/// <summary>
	/// Running FlashProc. FlashMaterial stops it and sets its materials back before starting
	/// another.
	/// </summary>
	private IEnumerator			_flashProc = null;
	/// <summary>
	/// Last SlowMotionProc started. SlowMotion stops it before beginning a new one.
	/// </summary>
	private IEnumerator			_slowProc = null;
	/// <summary>
	/// True from SlowMotion until SlowMotionProc finishes. TimeScale does nothing meanwhile, and
	/// GameOverProc waits on it.
	/// </summary>
	private bool				_isSlowMotion;		//슬로우모션 되고있는지

	/// <summary>
	/// Consecutive combo hits, compared with _maxCombo in SetCombo.
	/// </summary>
	private uint				_comboCount;		//콤보 횟수
	/// <summary>
	/// Field-item coroutines. Each one restores its effect and clears its field when it completes,
	/// and AllStopFieldItem stops any that are still running.
	/// </summary>
	private IEnumerator			_coinDoubleProc = null;
	private IEnumerator			_invinsibleProc = null;
	private IEnumerator			_attackIncreaseProc = null;

	/// <summary>
	/// Scale that SetPause gives back when unpausing.
	/// </summary>
	private float				_preTimeScale;		//이전 타임 스케일
	/// <summary>
	/// While true, TimeScaleProc leaves the scale alone at its end and SlowMotionProc stops
	/// advancing its timer.
	/// </summary>
	private bool				_isPause;			//일시정지

	/// <summary>
	/// Set by the FadeInCircle callback; OpeningProc polls it each frame.
	/// </summary>
	private bool				_isFadeInComplete;

#region Wolf name
	/// <summary>
	/// Row names used by wave data and as keys in _wolfProperty. Each _b variant spawns the same
	/// pooled wolf as a boss.
	/// </summary>
	private const string		_wolf01 = "wolf01";
	private const string		_wolf02 = "wolf02";
	private const string		_wolf03 = "wolf03";
	private const string		_wolf04 = "wolf04";
	private const string		_wolf05 = "wolf05";
	private const string		_wolf06 = "wolf06";
	private const string		_wolf07 = "wolf07";
	private const string		_wolf08 = "wolf08";
	private const string		_wolf09 = "wolf09";
	private const string		_wolf10 = "wolf10";
	private const string		_wolf11 = "wolf11";
	private const string		_wolf01_b = "wolf01_b";
	private const string		_wolf02_b = "wolf02_b";
	private const string		_wolf03_b = "wolf03_b";
	private const string		_wolf04_b = "wolf04_b";
	private const string		_wolf05_b = "wolf05_b";
	private const string		_wolf06_b = "wolf06_b";
	private const string		_wolf07_b = "wolf07_b";
	private const string		_wolf08_b = "wolf08_b";
	private const string		_wolf09_b = "wolf09_b";
	private const string		_wolf10_b = "wolf10_b";
	private const string		_wolf11_b = "wolf11_b";
#endregion
#endregion

	/// <summary>
	/// Toggles the OnDrawGizmos lines. NonSerialized keeps it out of the inspector and out of saved
	/// scene data.
	/// </summary>
	[System.NonSerialized]
	public bool					_drawGizmo = false;
	/// <summary>
	/// Grid points for the editor gizmo. OnDrawGizmos reads 7 left/right pairs and 8 down/up pairs,
	/// so these arrays need at least that many entries once _drawGizmo is on.
	/// </summary>
	public Transform[]			left;
	public Transform[]			right;

	public Transform[]			up;
	public Transform[]			down;

	/// <summary>
	/// Gizmo lines run from wolfs[i] to pigs[i], so pigs needs at least as many entries as wolfs.
	/// </summary>
	public Transform[]			wolfs;
	public Transform[]			pigs;

	//체력 100 고정 콤보 테스트용 시작
	
	[Range(1.0f, 20.0f)]
	public float _addDamage = 1.5f;
	/// <summary>
	/// Combo hits needed to fire StartComboProc. With 5, each hit fills the gauge by 1/5.
	/// </summary>
	public uint _maxCombo = 5;	//최대 콤보 횟수

#region Property

	/// <summary>
	/// Set to FirePos in StageInit; the player object is parented to it.
	/// </summary>
	public Transform _firePosTr { get; private set; }	//파이어볼 위치

	/// <summary>
	/// World position of ObjectPosition/eyePos, set in StageInit.
	/// </summary>
	public Vector3 _eyeEndPos { get; private set; }

	/// <summary>
	/// Clip last sent to PlayBGM. The intro coroutines compare it with _ingameBgm so that the same
	/// track is not restarted.
	/// </summary>
	public BGMCLIP _currentClip { get; set; }
	/// <summary>
	/// Chosen from the house id 1 to 4 in OpeningProc; any other id leaves it at its default.
	/// </summary>
	public BGMCLIP _ingameBgm { get; private set; }

	/// <summary>
	/// Read from the system table's bosscoinpercent row in StageInit.
	/// </summary>
	public int _bossCoinPercet { get; private set; }

#region 게임결과
	public int _wolfKillCount { get; private set; }		//죽인 늑대 수
	/// <summary>
	/// Cleared in the round-end popup callback after it is reported, so it holds boss kills for the
	/// current wave only.
	/// </summary>
	public int _wolfKillBossCount { get; private set; }	//보스 죽인 늑대 수
#endregion

	/// <summary>
	/// One spawn point per line, taken from StartPos_1 to StartPos_5.
	/// </summary>
	public Vector3[] _wolfStartPos { get; private set; }
	/// <summary>
	/// Taken from TutorialPos2 to TutorialPos4.
	/// </summary>
	public Vector3[] _tutorialPos { get; private set; }
	/// <summary>
	/// Line end points taken from EndPos_1 to EndPos_5. CreateSoldier also places soldier i here.
	/// </summary>
	public Vector3[] _pigStartPos { get; private set; }
	public Vector3[] _newPigStartPos { get; private set; }
	/// <summary>
	/// Minimum z per line for a touch to count, checked by CheckTouchPos.
	/// </summary>
	public float[] _touchZPos { get; private set; }
	/// <summary>
	/// Normalized direction from each line's start point to its end point.
	/// </summary>
	public Vector3[] _wolfForward { get; private set; }
	/// <summary>
	/// Position of ObjectPosition/PigBase.
	/// </summary>
	public Vector3 _housePosition { get; private set; }

	/// <summary>
	/// Found by object name in Awake.
	/// </summary>
	public Camera _mainCamera { get; private set; }
	public Camera _particleCamera { get; private set; }
	public Light _directionalLight { get; private set; }

	/// <summary>
	/// Changed only through SetWind.
	/// </summary>
	public Vector3 _windDirection { get; private set; }

#region Player & House & Soldier
	public CPlayer _player { get; private set; }
	public CHouse _house { get; private set; }
	/// <summary>
	/// Ten slots. Slots 0–4 are the line soldiers from CreateSoldier. The field-item coroutines
	/// treat slots from _soldierCount (5) upward as extra soldiers placed through SetSoldierGo. A
	/// slot is null when it is empty or its soldier was eaten.
	/// </summary>
	public CSoldier[] _soldiers { get; private set; }
	/// <summary>
	/// One flag per line, set by SetSoldierDeath. The field-item coroutines skip dead lines by this
	/// flag instead of checking _soldiers for null.
	/// </summary>
	public bool[] _soldiersDeath { get; private set; }
	/// <summary>
	/// Tombstones per line, taken from the pool by SetSoldierRip and returned by ReleaseSoldierRip.
	/// </summary>
	public CObject[] _soldierRip { get; private set; }
#endregion

	/// <summary>
	/// Shader property id for _FlashColor, used by the hit flash.
	/// </summary>
	public int _wolfWhitColor { get; private set; }

	/// <summary>
	/// Shader property id for _Height.
	/// </summary>
	public int _arrowHeight { get; private set; }

#region Dictionary
	/// <summary>
	/// Keyed by the prefab column. SetWolf removes "_b" from a boss name to find its entry.
	/// </summary>
	public Dictionary<string, WOLF_PROPERTY> _wolfProperty { get; private set; }	//늑대 정보

	public Dictionary<uint, VIHICLE_PROPERTY> VihicleProperty { get { return this._vihicleProperty; } }

	/// <summary>
	/// Live wolves keyed by _index. Dictionary.Add throws on a key that is already present, so
	/// indices must be unique while the wolves are alive.
	/// </summary>
	public Dictionary<uint, CWolf> _currentWolf { get; private set; }			//현재 나온 늑대 (인덱스 값으로)
	public Dictionary<uint, List<CWolf>> _wolfPerLine { get; private set; }		//라인별로 나온 늑대
	/// <summary>
	/// Filled through SetBoss and emptied through DeleteBoss; both ignore repeated calls.
	/// </summary>
	public Dictionary<uint, CWolf> _bossList { get; private set; }				//보스로 출현했던 늑대 리스트
#endregion

#region Coin proc
	/// <summary>
	/// Coins for the whole run. _waveCoin is the part earned this wave and is cleared after the
	/// round-end popup.
	/// </summary>
	public int _coin { get; private set; }			//획득 코인
	public int _waveCoin { get; private set; }		//라운드 별 획득 코인
	/// <summary>
	/// Coin multiplier: 1 normally, and the item's value while CoinDoubleProc runs.
	/// </summary>
	public float _coinDouble { get; private set; }		//코인 2배 적용 시간
	public bool _isInvincible { get; private set; }	//무적일때
	/// <summary>
	/// Attack multiplier: 1 normally. AttackIncreaseProc adds the item value for the item's
	/// duration.
	/// </summary>
	public float _attackIncrease { get; private set; }	//공격 증가값
#endregion

	/// <summary>
	/// Instant-item values. StageInit starts these at 1, except the coin percent, which starts at
	/// 0.
	/// </summary>
	public float _chargingSpeedPercent { get; private set; }	//충전속도 감소 적용값
	public float _soldierAttackPercent { get; private set; }	//병사위력 적용값
	public float _soldierHpPercent { get; private set; }	//병사 체력 적용값
	/// <summary>
	/// Extra coin fraction. Saved coins are _waveCoin plus ceil(_waveCoin * this); for example, 120
	/// coins at 0.25 save 120 + 30 = 150.
	/// </summary>
	public float _coinPercent { get; private set; }	//코인 증가 적용값

	/// <summary>
	/// Counts of pending coin and eye effects, changed from outside this class. _canOpenPopup needs
	/// both to be 0.
	/// </summary>
	public uint _remainCoinProc { get; set; }
	public uint _remainEyeProc { get; set; }

	/// <summary>
	/// True between BossWarningOn and the warning callback. It freezes play-time counting and stops
	/// a focus loss from pausing the game.
	/// </summary>
	public bool _isBossWarningDelay { get; private set; }	//보스 경고 연출 딜레이
	/// <summary>
	/// Set in NextWave and cleared when the next wave or the post-tutorial wave starts. While it or
	/// the boss warning flag is set, _canComboProc is false.
	/// </summary>
	public bool _isWaveEndPopup { get; private set; }	//라운드 종료 팝업

	public bool _canOpenPopup {
		get {
			if(0 == _remainCoinProc && 0 == _remainEyeProc) {
				return true;
			}
			else {
				return false;
			}
		}
	}

	public bool _canComboProc {
		get {
			if(!_isBossWarningDelay && !_isWaveEndPopup) {
				return true;
			}
			else {
				return false;
			}
		}
	}

	/// <summary>
	/// Copied from the player's _chargingSpeed when the player is created.
	/// </summary>
	public float _chargeTime { get; private set; }

#endregion

	protected override void Awake() {

		// Without a GameManager object, this loads the Init scene and returns before base.Awake,
		// so none of the setup below runs.
		if(null == GameObject.Find("GameManager")) {

			UnityEngine.SceneManagement.SceneManager.LoadScene("Init");
			return;
		}

		base.Awake();

		GameManager.Instance.LoadingSceneOnFadeCircle(true);
		GameManager.Instance.SetCurrentScene(CURRENT_SCENE.INGAME);

		// Property ids are looked up once so that the flash and arrow code can set shader values
		// by integer id.
		_wolfWhitColor = Shader.PropertyToID("_FlashColor");
		_arrowHeight = Shader.PropertyToID("_Height");

		//레이어 및 물리 충돌 설정
		//화살과 부딪히지 않을 레이어 설정
		Physics.IgnoreLayerCollision(LayerManager.Instance._ballLayer, LayerManager.Instance._deathLaer);
		// The ball layer also ignores other balls and the range checker, and the death layer
		// ignores the live layer.
		Physics.IgnoreLayerCollision(LayerManager.Instance._ballLayer, LayerManager.Instance._ballLayer);
		Physics.IgnoreLayerCollision(LayerManager.Instance._ballLayer, LayerManager.Instance._checkRange);
		Physics.IgnoreLayerCollision(LayerManager.Instance._deathLaer, LayerManager.Instance._liveLayer);

		//인게임 초기화

		GameManager.Instance.SetTimeScale(1);			//시간 다시 흐르게
		// PREPLAY defers StageInit to the first Update, after the other scene objects have run
		// Awake.
		_gameStatus = GAME_STATUS.PREPLAY;				//게임 초기 세팅 상태로
		GameManager.Instance.SetCanClick(true);

		// These object names must exist in the scene; otherwise GetComponent runs on null and
		// Awake throws.
		_mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		_cameraAnimation = _mainCamera.GetComponent<AnimationExtention>();
		// Captured before any shake can move the camera, so CamShake has a rest position.
		_originalMainCamPos = _mainCamera.transform.localPosition;
		_particleCamera = GameObject.Find("Particles").GetComponent<Camera>();
		_directionalLight = GameObject.Find("Directional Light").GetComponent<Light>();
	}

	//게임 시작시 초기화
	private void StageInit() {
		// Called once from Update in PREPLAY. Order matters. FirePos must be found before
		// CreatePlayer parents the player to it. _pigStartPos must be filled before CreateSoldier
		// places soldiers there. CreatePlayer must run before CreateSoldier, because soldier stats
		// use the player's bonus percents.
		GameManager.Instance._gameResultStatus = GAME_RESULT_STATUS.NONE;

		TouchManager.Instance.SetCanTouch(true);

		#region 적 스킬 관련
		_coinDouble = 1;					//코인 2배
		_isInvincible = false;			//무적
		_attackIncrease = 1;				//공격증가
		#endregion

		#region 병사 스킬 관련
		_chargingSpeedPercent = 1;			//충전속도 증가 퍼센트
		_soldierAttackPercent = 1;			//병사 위력 증가 퍼센트
		_soldierHpPercent = 1;				//병사 체력 증가 퍼센트
		_coinPercent = 0;						//코인 증가 퍼센트
		#endregion

		_sb.Length = 0;
		// Each system-table lookup reads the value column of row 0, so the row must exist.
		_maxWave = Convert.ToUInt32(GameData.Instance.GetGameData(_sb.Append("select * from system where name = wavecount").ToString())[0]["value"].ToString());
		_sb.Length = 0;
		_bossCoinPercet = Convert.ToInt32(GameData.Instance.GetGameData(_sb.Append("select * from system where name = bosscoinpercent").ToString())[0]["value"].ToString());
		// Unless the tutorial is skipped, a tutorial index below 2 starts at wave 0. Otherwise the
		// saved start wave is used, and from wave 2 on bosses may use skills right away.
		if(!GameManager.Instance._isSkipTutorial && GameManager.Instance._playData._tutorialIndex < 2) {
			
			WaveCountCustom(0);
		}
		else {
			WaveCountCustom(GameManager.Instance._currentWaveTemp);
			if(_currentWave > 1) {
				_bossNoSkill = false;
			}

		}
		_currentWaveDamageCount = 0;

		IngameUIManager.Instance.Init();					//UI 초기화
		IngameUIPosManager.Instance.Init();					//UI 위치 초기화

		_firePosTr = GameObject.Find("ObjectPosition/FirePos").transform;	//화염구 생성 포스
		_firePos = _firePosTr.position;

		_eyeEndPos = GameObject.Find("ObjectPosition/eyePos").transform.position;
		
		#region 늑대 등장 위치 초기화
		// Scene anchors are numbered from 1 (StartPos_1 to StartPos_5), while the arrays are
		// indexed by line from 0.
		_wolfStartPos = new Vector3[5];
		for(int i = 0; i < _wolfStartPos.Length; i++) {
			_wolfStartPos[i] = GameObject.Find(string.Format("ObjectPosition/StartPos_{0}", i + 1)).transform.position;
		}
		#endregion

		// Tutorial anchors are offset by 2: index 0 reads TutorialPos2.
		_tutorialPos = new Vector3[3];
		for(int i = 0; i < _tutorialPos.Length; i++) {
			_tutorialPos[i] = GameObject.Find(string.Format("ObjectPosition/TutorialPos{0}", i + 2)).transform.position;
		}

		_pigStartPos = new Vector3[5];
		for(int i = 0; i < _pigStartPos.Length; i++) {
			_pigStartPos[i] = GameObject.Find(string.Format("ObjectPosition/EndPos_{0}", i + 1)).transform.position;
		}

		_newPigStartPos = new Vector3[5];
		for(int i = 0; i < _newPigStartPos.Length; i++) {
			_newPigStartPos[i] = GameObject.Find(string.Format("ObjectPosition/NewPig_{0}", i + 1)).transform.position;
		}

		#region 늑대 이동 방향 초기화
		_wolfForward = new Vector3[5];
		for(int i = 0; i < _wolfForward.Length; i++) {
			// For example, start (0,0,10) and end (0,0,0) give forward (0,0,-1).
			_wolfForward[i] = (_pigStartPos[i] - _wolfStartPos[i]).normalized;
		}
		#endregion

		#region 터치 가능 위치 구하기
		_touchZPos = new float[5];
		for(int i = 0; i < _touchZPos.Length; i++) {
			_touchZPos[i] = GameObject.Find(string.Format("ObjectPosition/TouchPos_{0}", i + 1)).transform.position.z;
		}
		#endregion

		_housePosition = GameObject.Find("ObjectPosition").transform.FindChild("PigBase").position;

		CreateHouse();
		CreatePlayer();
		SetWolfProperty();
		SetVihicleProperty();
		CreateSoldier();

		// Both shot timers start at the weapon's delay, which comes from _player, so this must
		// follow CreatePlayer.
		TouchManager.Instance._canShotTime = TouchManager.Instance._shotTimeCheck = _player.GetBallProperty._delay;

		_wolfKillCount = 0;			//현재 도망간 늑대 수 초기화
		_wolfKillBossCount = 0;		//보스 도망간 늑대 수 초기화
		_waveWolfKillCount = 0;		//웨이브마다 도망간 늑대 수 초기화
		_comboCount = 0;			//콤보 카운트 초기화

		_currentWolf = new Dictionary<uint, CWolf>();
		_wolfPerLine = new Dictionary<uint, List<CWolf>>();
		for(int i = 0 ; i < 5 ; i++) {
			_wolfPerLine.Add((uint)i, new List<CWolf>());
		}
		//늑대 던지기 기술을 가지고 있는 늑대 리스트
		_bossThrowWolfList.Add(_wolf01);
		// The list order maps bossNum to a wolf: 0 is wolf01, 1 wolf02, 2 wolf05, 3 wolf07, 4
		// wolf08, 5 wolf09, 6 wolf11.
		_bossThrowWolfList.Add(_wolf02);
		_bossThrowWolfList.Add(_wolf05);
		_bossThrowWolfList.Add(_wolf07);
		_bossThrowWolfList.Add(_wolf08);
		_bossThrowWolfList.Add(_wolf09);
		_bossThrowWolfList.Add(_wolf11);

		_bossList = new Dictionary<uint, CWolf>();
	}

	/// <summary>
	/// Ignores an index that is already registered, so the first boss stored for an index is kept.
	/// </summary>
	public void SetBoss(uint index, CWolf boss) {
		if(!_bossList.ContainsKey(index)) {
			_bossList.Add(index, boss);
		}
	}

	public void DeleteBoss(uint index) {
		if(_bossList.ContainsKey(index)) {
			_bossList.Remove(index);
		}
	}

	/// <summary>
	/// True when z is at or beyond the line's threshold. With a threshold of 4, z 4 or 5 passes and
	/// z 3.9 fails. line must be 0–4.
	/// </summary>
	public bool CheckTouchPos(uint line, float z) {
		if(z < _touchZPos[line]) {
			return false;
		}
		return true;
	}

	//충전 속도 감소
	public void SetInstantItemChargingSpeed(float percent) {
		_chargingSpeedPercent = percent;
	}

	//병사 위력
	public void SetInstantItemSoldierAtk(float percent)
	{
		_soldierAttackPercent = percent;
	}

	//병사 체력
	public void SetInstantItemSoldierHp(float percent) {
		// Pushes the new percent to slots 0–4 at once, calling each slot, so all five line
		// soldiers must be present when this runs.
		_soldierHpPercent = percent;
		for(int i = 0; i < _soldierCount; i++) {
			_soldiers[i].SetInstantItemHp(_soldierHpPercent);
		}
	}

	//코인 증가 퍼센트
	public void SetInstantItemCoin(float percent) {
		_coinPercent = percent;
	}

	//부활
	public void Rebirth() {
		// Restores the player and the surviving soldiers, resumes time at 1 in PLAY, and restarts
		// the in-game music that GameOverProc may have replaced with the death track.
		_player.InitHp();

		for(int i = 0; i < _soldierCount; i++) {
			if(null == _soldiers[i]) {
				continue;
			}
			_soldiers[i].InitHp();
		}

		GameManager.Instance.SetTimeScale(1);
		_gameStatus = GAME_STATUS.PLAY;
		IngameUIManager.Instance.OffContinuePopup();

		#region 계승 시 인게임 음악 다시 재생
		_currentClip = _ingameBgm;
		SoundManager.Instance.PlayBGM(_currentClip);
		#endregion
	}

	//플레이어 생성
	private void CreatePlayer() {
		// With no row for the chosen character, nothing is spawned and _player stays unset.
		List<Hashtable> data = GameData.Instance.GetGameData(string.Format("select * from pig where id = '{0}'", GameManager.Instance._playData._characterId));
		if(data.Count <= 0) {
			return;
		}
		//리소스에서 읽어오기
		GameObject prefab = Resources.Load<GameObject>(string.Format("Prefab/Player/{0}", data[0]["prefab"].ToString()));
		GameObject playerObject = GameObject.Instantiate(prefab);
		_player = playerObject.GetComponent<CPlayer>();
		#region 전역에서 사용하게 변환
		// Parenting to FirePos at zero offset puts the player exactly at the launch point.
		_player._transform.parent = _firePosTr;
		_player._transform.localPosition = Vector3.zero;
		_player._transform.localRotation = Quaternion.identity;
		#endregion
		//캐릭터 관련 세팅
		_player.Init(data);

		_chargeTime = _player._chargingSpeed;

		// Pre-creates one pooled projectile of the weapon's pool.
		ObjectPool.Instance.CreateObject(_player.GetBallProperty._poolName, 1);
		//터치와 플레이어 위치 연산
		TouchManager.Instance.SetPlayerScreenPos();

		// Dagger and battleaxe weapons both get the helper transform; ShotBall only uses it for
		// DAGGER.
		switch(_player.GetBallProperty._poolName) {
			case POOL_NAME.DAGGER :
			case POOL_NAME.BATTLEAXE :
                _daggerTransform = new GameObject("daggerRot").transform;
				break;
		}
	}

	//집 생성
	private void CreateHouse() {
		// With no row for the chosen house, no house is spawned.
		List<Hashtable> data = GameData.Instance.GetGameData(string.Format("select * from house where id = '{0}'", GameManager.Instance._playData._houseId));
		if(data.Count <= 0) {
			return;
		}
		//리소스에서 읽어오기
		GameObject prefab = Resources.Load<GameObject>(string.Format("Prefab/House/{0}", data[0]["prefab"].ToString()));
		_house = GameObject.Instantiate(prefab).GetComponent<CHouse>();
		#region 집 위치 설정
		_house._transform.parent = GameObject.Find("ObjectPosition/PigBase/HomePos").transform;
		// Fixed local offset, turn and scale under HomePos, so the prefab's own transform values
		// are replaced.
		_house._transform.localPosition = new Vector3(0, -12.3f, 0);
		_house._transform.localRotation = Quaternion.Euler(0, 180, 0);
		_house._transform.localScale = new Vector3(5, 5, 5);
		#endregion
	}

	//레이스 벗어났을때
	public void SoldierGoDeath(uint index) {
		#region 병사 혼이 웨이브 종료까지 유지
		// Hands the lost soldier to SkillManager by line index.
		SkillManager.Instance.SoldierGoDeath(index);
		#endregion
	}

	///계승으로 되살릴때
	private void RebirthSoldier(uint index) {

	}

	//병사 생성
	private void CreateSoldier() {
		//검색 정보 담을 변수
		List<Hashtable> data = null;
		List<Hashtable> levelData = null;

		// Line arrays hold 5 entries, one per line, while _soldiers has 10 slots.
		_soldiersDeath = new bool[5]{false, false, false, false, false};

		_soldiers = new CSoldier[10];
		_soldierRip = new CObject[5];
		POOL_NAME poolName = POOL_NAME.SOLDIER01;
		// The loop index is also used as the line, so _soldierIds can hold at most five entries
		// for _pigStartPos and the line arrays.
		for (int i = 0; i < GameManager.Instance._playData._soldierIds.Length; i++)
		{
			IDnIDX equipSoldier = GameManager.Instance._playData.GetEquipSoldierIndex(i);
			_sb.Length = 0;
			data = GameData.Instance.GetGameData(_sb.AppendFormat("select * from soldier where id = {0}", equipSoldier._id).ToString());
			
			SOLDIER_PROPERTY soldierProperty = new SOLDIER_PROPERTY();
			if(data.Count > 0) {
				_sb.Length = 0;
				soldierProperty._id = Convert.ToInt32(data[0]["id"].ToString());
				soldierProperty._level = GameManager.Instance._playData.GetSoldierLevel(equipSoldier._id, equipSoldier._idx);
				_sb.Length = 0;
				// Level rows are read ordered by level, so row level-1 holds that level's data;
				// level 3 reads row 2.
				levelData = GameData.Instance.GetGameData(_sb.AppendFormat("select * from soldierlevel WHERE id = '{0}' orderby level", soldierProperty._id)
					.ToString());
				#region 레벨에 맞는 데이터 적용
				_sb.Length = 0;
				soldierProperty._name = data[0]["name"].ToString();
				_sb.Length = 0;
				soldierProperty._atkType = (ATK_TYPE)Convert.ToInt32(data[0]["atk_type"].ToString());
				_sb.Length = 0;
				soldierProperty._atk = GameManager.CultureNumeric(levelData[soldierProperty._level - 1]["atk"].ToString());
				// Attack gains the player's bonus rounded up. With a bonus of 0.15, atk 40 adds 6
				// for 46, and atk 41 adds ceil(6.15) = 7 for 48.
				soldierProperty._atk += Mathf.CeilToInt(soldierProperty._atk * _player.GetPlayerProperty._addAtkPercent);
				_sb.Length = 0;
				soldierProperty._delay = GameManager.CultureNumeric(data[0]["delay"].ToString());
				// Delay shrinks by the attack-speed level as a percent: delay 2.0 at level 10
				// becomes 2.0 - 2.0*10*0.01 = 1.8.
				soldierProperty._delay -= soldierProperty._delay * GameManager.Instance._playData._soldierAttackSpeedUp * 0.01f;	// 공격속도 레벨 업에 따른 변경
				//공격쿨타임 = 공격쿨타임 - 공격쿨타임*충전속도레벨*0.01
				_sb.Length = 0;
				soldierProperty._range = GameManager.CultureNumeric(data[0]["range"].ToString());
				_sb.Length = 0;
				soldierProperty._hp = GameManager.CultureNumeric(levelData[soldierProperty._level - 1]["hp"].ToString());
				soldierProperty._hp += Mathf.CeilToInt(soldierProperty._hp * _player.GetPlayerProperty._addHpPercent);
				_sb.Length = 0;
				// Table speed is scaled by 0.01, so 150 becomes 1.5.
				soldierProperty._speed = GameManager.CultureNumeric(data[0]["speed"].ToString()) * 0.01f;
				#endregion

				// Ids 1–6 choose their pool. Any other id keeps the pool from the previous
				// iteration, or SOLDIER01 on the first one.
				switch(equipSoldier._id) {
					case 1:
						poolName = POOL_NAME.SOLDIER01;
						break;
					case 2:
						poolName = POOL_NAME.SOLDIER02;
						break;
					case 3:
						poolName = POOL_NAME.SOLDIER03;
						break;
					case 4:
						poolName = POOL_NAME.SOLDIER04;
						break;
					case 5:
						poolName = POOL_NAME.SOLDIER05;
						break;
					case 6:
						poolName = POOL_NAME.SOLDIER06;
						break;

				}

				// Soldier i stands at line i's end point.
				_soldiers[i] = ObjectPool.Instance.GetObject(poolName) as CSoldier;
				_soldiers[i]._transform.position = _pigStartPos[i];
				_soldiers[i]._transform.localRotation = Quaternion.identity;
				_soldiers[i].InitSoldier(soldierProperty, (uint)i, false);
			}
		}
	}

	//먹을 경우
	public void SetSoldierDeath(uint lineNumber) {
		// Marks the line dead and empties its slot. The field-item coroutines rely on the flag to
		// skip this slot.
		_soldiersDeath[lineNumber] = true;
		_soldiers[lineNumber] = null;
	}

	///실패하고 팝업 뜰때 묘비 생성
	public void SetSoldierRip(uint lineNumber, Vector3 position) {
		// One tombstone per line; a second call for the same line replaces the stored reference.
		_soldierRip[lineNumber] = ObjectPool.Instance.GetObject(POOL_NAME.RIP);
		_soldierRip[lineNumber].SetPosition(position);
	}

	///게임 종료시 묘비 파괴
	public void ReleaseSoldierRip() {
		// Returns each tombstone to the pool and clears its slot, so a second call finds nothing
		// to do.
		for(int i = 0 ; i < _soldierRip.Length ; i++) {
			if(null != _soldierRip[i]) {
				_soldierRip[i].ObjectOff();
				_soldierRip[i] = null;
			}
		}
	}

	//늑대 정보 세팅
	private void SetWolfProperty() {
		// Builds one entry per wolf row keyed by prefab; a repeated prefab makes Add throw.
		_wolfProperty = new Dictionary<string, WOLF_PROPERTY>();

		//늑대 종류별 데이터 받아오기
		List<Hashtable> data = GameData.Instance.GetGameData("select * from wolf");
		for(int i = 0; i < data.Count; i++) {
			WOLF_PROPERTY p = new WOLF_PROPERTY();
			p._name = data[i]["name"].ToString();
			p._coin = Convert.ToInt32(data[i]["gold"].ToString());
			p._atkType = (ATK_TYPE)Convert.ToInt32(data[i]["atk_type"].ToString());
			p._range = GameManager.CultureNumeric(data[i]["range"].ToString());
			p._atk = GameManager.CultureNumeric(data[i]["atk"].ToString());
			p._hp = GameManager.CultureNumeric(data[i]["hp"].ToString());
			// Speed 200 becomes 2.0, and wolf speed-down level 10 then gives 2.0 - 2.0*10*0.01 =
			// 1.8.
			p._speed = GameManager.CultureNumeric(data[i]["speed"].ToString()) * 0.01f;
			p._speed -= p._speed * GameManager.Instance._playData._wolfSpeedDown * 0.01f;			// 늑대 이속 레벨 업에 따른 변경 
			//이동속도 = 이동속도 - 이동속도*늑대이속레벨*0.01;
			p._delay = GameManager.CultureNumeric(data[i]["delay"].ToString());
			// A null or empty vehicle column means no vehicle, stored as 0.
			if(data[i]["vihicle"] != null && !string.IsNullOrEmpty(data[i]["vihicle"].ToString())) {
				p._vihicleId = Convert.ToUInt32(data[i]["vihicle"].ToString());
			}
			else {
				p._vihicleId = 0;
			}
			p._bossScale = GameManager.CultureNumeric(data[i]["bossscale"].ToString());
			p._bossHp = GameManager.CultureNumeric(data[i]["hpadd"].ToString());
			p._bossAtk = GameManager.CultureNumeric(data[i]["atkadd"].ToString());
			p._bossSpeed = GameManager.CultureNumeric(data[i]["speedadd"].ToString());
			p._bossThrowCount = Convert.ToInt32(data[i]["throwcount"].ToString());
			p._bossAtkDelay = GameManager.CultureNumeric(data[i]["bossdelay"].ToString());
			p._cancleTime = GameManager.CultureNumeric(data[i]["cancletime"].ToString());
			// Cancel time grows with the boss charging level: 3.0 at level 20 gives 3.0 +
			// 3.0*20*0.01 = 3.6.
			p._cancleTime += p._cancleTime * GameManager.Instance._playData._bossChargingIncrease * 0.01f;		//보스 충전 쿨타임 레벨 업에 따른 변경
			//캔슬 시간 = 캔슬 시간 + 캔슬 시간 * 보스충전 쿨타임 레벨 * 0.01
			p._bossPattern = data[i]["pattern"].ToString();
			_wolfProperty.Add(data[i]["prefab"].ToString(), p);
		}
	}

	//탈것 정보 세팅
	private void SetVihicleProperty() {
		// Keyed by the id column; a repeated id makes Add throw.
		_vihicleProperty = new Dictionary<uint, VIHICLE_PROPERTY>();

		List<Hashtable> data = GameData.Instance.GetGameData("select * from vihicle");
		for(int i = 0; i < data.Count; ++i) {
			VIHICLE_PROPERTY p = new VIHICLE_PROPERTY();
			p._name = data[i]["name"].ToString();
			
			p._atk = GameManager.CultureNumeric(data[i]["atk"].ToString());
			p._prefab = data[i]["prefab"].ToString();
			_vihicleProperty.Add(Convert.ToUInt32(data[i]["id"].ToString()), p);
		}
	}

	//웨이브 중복 방지
	private	void WaveCountUp() {
		// Starting a new wave clears the hit count, and from wave 2 on bosses may use skills.
		_currentWaveDamageCount = 0;
		_currentWave++;
		if(_currentWave > 1) {
			_bossNoSkill = false;
		}
	}

	private	void WaveCountCustom(int value) {
		// Sets the wave directly, without clearing the hit count or touching _bossNoSkill.
		_currentWave = value;
	}

	///게임 시간 초기화 용도
	private	void RefreshGamePlayTime() {
		// Starting at -1 instead of 0 means an entry with _time 0 fires after about one second of
		// play.
		_playTime = -1.0f;
	}

	public void SetWind(Vector3 direction) {
		_windDirection = direction;
	}

	/// <summary>
	/// Plays the shot animation, spawns projectiles from _firePos toward destPos, then releases the
	/// aim. DAGGER fires three projectiles: the aimed one carries the aim, and the two side ones
	/// link to it.
	/// </summary>
	public void ShotBall(Vector3 destPos) {
		_player.ShotAnimation();

		switch(_player.GetBallProperty._poolName) {
			case POOL_NAME.DAGGER:
				_fireBall = ObjectPool.Instance.GetObject(_player.GetBallProperty._poolName);
				_fireBall.InitBall(_firePos, destPos, _player.GetBallProperty._atk, TouchManager.Instance._aim, null);
				// i = 0 and i = 2 give the side daggers, rotated about the touch start point by
				// -7.5 and +7.5 degrees around the up axis. i = 1 is skipped because the aimed
				// dagger already covers that direction.
				for(int i = 0 ; i < 3; i++) {
					if(i == 1) {
						continue;
					}
					// Reset to destPos before each rotation so the second side dagger's angle is
					// not added onto the first's.
					_daggerTransform.position = destPos;
					_daggerTransform.RotateAround(TouchManager.Instance.StartPoint, Vector3.up, -7.5f + (7.5f * i));
					ObjectPool.Instance.GetObject(_player.GetBallProperty._poolName).InitBall(_firePos, _daggerTransform.position, _player.GetBallProperty._atk, null, _fireBall as CWeapon);
				}
				break;
			default:
				_fireBall = ObjectPool.Instance.GetObject(_player.GetBallProperty._poolName);
				_fireBall.InitBall(_firePos, destPos, _player.GetBallProperty._atk, TouchManager.Instance._aim, null);
				break;
		}

		TouchManager.Instance.ReleaseAim();
	}

	//게임 오프닝
	private IEnumerator OpeningProc() {
		// Started once from Update in OPENING. It plays the house's music, waits 2 unscaled
		// seconds, starts the camera move and the circle fade, waits for the fade callback, then
		// routes to the tutorial, the item popup or the wave intro.
		_isFadeInComplete = false;
		_isOpeningStart = true;

		switch(_house.GetProperty._id) {
			case 1:
				_ingameBgm = BGMCLIP.INGAME1;
				break;
			case 2:
				_ingameBgm = BGMCLIP.INGAME2;
				break;
			case 3:
				_ingameBgm = BGMCLIP.INGAME3;
				break;
			case 4:
				_ingameBgm = BGMCLIP.INGAME4;
				break;
		}
		#region 최대한 영상적 효과를 높여줄수있는 위치에 재생위치 변경
		_currentClip = _ingameBgm;
		SoundManager.Instance.PlayBGM(_currentClip);
		#endregion

		float curTime = 0;
		// Unscaled time, so the wait also passes while the time scale is 0.
		while(curTime < 2) {
			curTime += Time.unscaledDeltaTime;
			yield return null;
		}

		//전체 카메라 다이나믹 연출
		_cameraAnimation.Play(_cameraAniName[0]);

		GameManager.Instance.FadeInCircle(1.3f, () => {
			_isFadeInComplete = true;
		});

		while(!_isFadeInComplete) {
			yield return null;
		}

		AdmobManager.Instance.SetBanner(true);

		// Uses the same tutorial test as StageInit. From wave 2 on, time stops at 0 and the item
		// popup opens; this coroutine ends there, and EndInstantItemPopup resumes play.
		if(!GameManager.Instance._isSkipTutorial && GameManager.Instance._playData._tutorialIndex < 2) {
			_gameStatus = GAME_STATUS.TUTORIAL;

			EndInstantItemPopupTutorial();
		}
		else {
			if(_currentWave > 1) {
				_gameStatus = GAME_STATUS.INSTANT_ITEM;
				//시간 정지
				GameManager.Instance.SetTimeScale(0);

				//아이템 팝업 열기
				OpenInstantItemPopup();
				yield break;
			}
			EndInstantItemPopup();
		}
	}

	private	void OpenInstantItemPopup() {
		//오픈 팝업
		IngameUIManager.Instance.OnInstantItem();
	}

	public void EndInstantItemPopup() {
		// Restores time scale 1, shows the wave banner, resets the section to 1 and WaveManager,
		// then starts IntroProc, which waits for the banner before switching to PLAY.
		GameManager.Instance.SetTimeScale(1);
		_gameStatus = GAME_STATUS.INTRO;

		IngameUIManager.Instance.PlayWaveInfo(_currentWave, false);
		_currentSection = 1;
		WaveManager.Instance.Init();
		_isWaveEnd = false;
		StartCoroutine("IntroProc");
	}

	private	void EndInstantItemPopupTutorial() {
		// Shows banner 0 in tutorial mode, and TutorialIntroProc takes over from there.
		IngameUIManager.Instance.PlayWaveInfo(0, true);
		_isWaveEnd = false;
		StartCoroutine("TutorialIntroProc");
	}

	private void Update() {
		// Only PREPLAY, OPENING and PLAY do work here. The other statuses wait for coroutines or
		// popups to change _gameStatus.
		switch(_gameStatus) {
			case GAME_STATUS.TUTORIAL:
			break;

			#region 게임 오프닝
			case GAME_STATUS.OPENING:
				if(!_isOpeningStart) {
					StartCoroutine(OpeningProc());
				}
			break;
			#endregion

			#region 웨이브 별 아이템 팝업
			case GAME_STATUS.INSTANT_ITEM:
			break;
			#endregion

			#region 인트로
			case GAME_STATUS.INTRO:
				
			break;
			#endregion

			#region 인게임 시작전 기초 세팅
			case GAME_STATUS.PREPLAY:
				// PREPLAY lasts a single frame.
				StageInit();
				_gameStatus = GAME_STATUS.OPENING;
			break;
			#endregion
			#region 게임 플레이
			case GAME_STATUS.PLAY:
				// Play time stops during the boss warning, so the spawn schedule and the total
				// time pause with it.
				if(!_isBossWarningDelay) {
					_playTime += Time.deltaTime;
					_wholeTime += Time.deltaTime;
					GameManager.Instance._wholeTime += Time.deltaTime;
				}

				//라운드 종료 전일때 //늑대 출현
				if(!_isWaveEnd) {
					// An entry spawns once its time is reached and it belongs to the current
					// section. An entry for section 2 at time 3 waits until MinusWolfCount reaches
					// section 2, then about 4 more seconds, because _playTime restarts at -1.
					if(_currentWaveInfo._time <= _playTime && _currentSection == _currentWaveInfo._section) {
						CallWolf();
					}
				}

				//라운드 종료 직전 상태 && 남은 늑대 수 0
				else if(_isWaveEnd) {
					// After the last entry, this waits for every live wolf to be gone, then 2 more
					// scaled seconds, before calling NextWave.
					if(_remainWolfCount <= 0) {
						_nextWaveDelay += Time.deltaTime;
						if(_nextWaveDelay >= 2) {
							_nextWaveDelay = 0;
							NextWave();
						}
					}
				}
			break;
			#endregion
			#region 게임결과
			case GAME_STATUS.RESULT:
			break;
			#endregion
			#region 게임끝
			case GAME_STATUS.END:
			break;
			#endregion

			#region 라운드 종료 팝업
			case GAME_STATUS.INTERIM_RESULT:
			break;
			#endregion
			
		}
	}

	//인게임 일시정지
	private void OnApplicationFocus(bool value) {
		//포커스 잃을 경우
		if(!value) {
			// Pauses automatically only in normal play, not during the boss warning or a tutorial
			// step. It registers ClosePause so that closing the message popup resumes the game.
			if(_gameStatus == GAME_STATUS.PLAY && !_isBossWarningDelay && !TutorialManager.Instance._isTutorialProcess) {
				MessagePopupManager.Instance.AddCloseFunc(ClosePause);
				SetPause(true);
			}
		}
	}

	/// <summary>
	/// Pausing switches to PAUSE, saves the current scale and sets it to 0. Resuming always returns
	/// to PLAY at the saved scale. If a hit-stop is running, 1 is saved instead of its 0.1.
	/// </summary>
	public void SetPause(bool value) {
		_isPause = value;
		//시간 멈추기
		if(_isPause) {
			_gameStatus = GAME_STATUS.PAUSE;
			SoundManager.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);
			IngameUIManager.Instance.SwitchPausePopup(true);
			if(null != _timeScaleProc) {
				//대기중에 일시정지면 시간 원래대로 해줌
				_preTimeScale = 1.0f;
			}
			else {
				_preTimeScale = Time.timeScale;
			}
			GameManager.Instance.SetTimeScale(0);
		}
		else {
			_gameStatus = GAME_STATUS.PLAY;
			IngameUIManager.Instance.SwitchPausePopup(false);
			GameManager.Instance.SetTimeScale(_preTimeScale);
		}
	}

	public void ClosePause(bool value) {
		SetPause(false);
	}

	/////////////몬스터 출현 처리/////////////

	//늑대 콜
	private void CallWolf() {
		// Spawns the current entry's five line slots, adds the number that actually appeared to
		// _remainWolfCount, then fetches the next entry.
		_lineList.Clear();

		#region 라인 출현 방식 결정(random, 순서대로)
		if(_currentWaveInfo._isRandomLine) {
			//기존 리스트 초기화
			_randomLineList.Clear();
			//0부터 4까지 라인
			for(uint i = 0; i < 5; i++) {
				_randomLineList.Add(i);
			}

			int randIdx = 0;
			//이 중 랜덤으로 뽑기
			for(int i = 0; i < 5; i++) {
				randIdx = UnityEngine.Random.Range(0, _randomLineList.Count);
				_lineList.Add(_randomLineList[randIdx]);
				_randomLineList.RemoveAt(randIdx);
			}
		}
		else {
			for(uint i = 0; i < 5; i++) {
				_lineList.Add(i);
			}
		}
		#endregion

		#region 라인 배치
		// SetWolf returns 0 for an unknown or empty name, so a blank slot spawns nothing and adds
		// nothing.
		_remainWolfCount += SetWolf(_currentWaveInfo._line1, _lineList[0]);
		_remainWolfCount += SetWolf(_currentWaveInfo._line2, _lineList[1]);
		_remainWolfCount += SetWolf(_currentWaveInfo._line3, _lineList[2]);
		_remainWolfCount += SetWolf(_currentWaveInfo._line4, _lineList[3]);
		_remainWolfCount += SetWolf(_currentWaveInfo._line5, _lineList[4]);
		#endregion

		// Fetching right after spawning keeps _currentWaveInfo on the entry not yet spawned; a
		// null result marks the end of the wave.
		GetWaveData();
	}

	/// <summary>
	/// 보스가 늑대 던질때
	/// </summary>
	/// <param name="start">늑대 시작 위치</param>
	/// <param name="count">보스가 몇번 던질 수 잇는지(최대 5)</param>
	/// <param name="bossNum">보스가 어떤 늑대 던질 수 잇는지</param>
	public void BossCallWolf(Vector3 start, int count, int bossNum, float throwSpeed, List<uint> line = null) {
		// Without a line list, this picks count distinct random lines, so count must be at most 5
		// because each line is removed once drawn. With a list, the list must hold at least count
		// lines.
		if(null == line) {
			_lineList.Clear();
			for(uint i = 0; i < 5; i++) {
				_lineList.Add(i);
			}

			int randIdx = 0;
			for(int i = 0; i < count; i++) {
				randIdx = UnityEngine.Random.Range(0, _lineList.Count);
				// bossNum indexes _bossThrowWolfList, from 0 to 6.
				_remainWolfCount += SetWolf(_bossThrowWolfList[bossNum], _lineList[randIdx], start, throwSpeed);
				_lineList.RemoveAt(randIdx);
			}
		}
		else {
			for(int i = 0; i < count; i++) {
				_remainWolfCount += SetWolf(_bossThrowWolfList[bossNum], line[i], start, throwSpeed);
			}
		}
	}

	///////////웨이브 처리///////////
	///웨이브 이동
	private void NextWave() {
		// Runs once when a wave is finished. Quest updates come first. INTERIM_RESULT then stops
		// Update's play logic, the pause button hides, and stars are scored from hits taken. The
		// popup callback records the wave's results and decides what comes next.
		switch(_currentWave) {
			case 1:
				GameManager.Instance._playData.UpdateQuest(3, 1);
				break;
			// Waves 15, 25 and so on up to 75 advance quest 5; wave 1 advances quest 3.
			case 15:
			case 25:
			case 35:
			case 45:
			case 55:
			case 65:
			case 75:
				GameManager.Instance._playData.UpdateQuest(5, 1);
				break;
		}

		_gameStatus = GAME_STATUS.INTERIM_RESULT;		//임시 결과
		IngameUIManager.Instance.SwitchPauseBtn(false);

		// 0–3 hits give 2 stars, 4–10 give 1, and 11 or more give 0; for example, 7 hits give 1
		// star.
		int starCount = 2;
		if(3 < _currentWaveDamageCount && _currentWaveDamageCount <= 10) {
			starCount = 1;
		}
		else if(10 < _currentWaveDamageCount) {
			starCount = 0;
		}

		_isWaveEndPopup = true;
		Firebase.Analytics.Parameter[] wave = {
			new Firebase.Analytics.Parameter(FireBaseAnalyticsManager.Instance._parameterWave, _currentWave)
		};
		FireBaseAnalyticsManager.Instance.SendLog(FireBaseAnalyticsManager.Instance._eventWaveClear, wave);

		// Runs when the popup closes; the bool argument is not read.
		IngameUIManager.Instance.OnWaveEndPopup(starCount, delegate(bool value) {
			#region Task #243 퇴각 시 진행했던 내용 보상
			//현재 코인 기록
			FireBaseDatabaseManager.Instance.SetCoin(_waveCoin + Mathf.CeilToInt(_waveCoin * _coinPercent));
			//현재 라운드 에서 도망간 늑대 수 기록
			FireBaseDatabaseManager.Instance.SetWolfKillCount(_waveWolfKillCount);
			//퀘스트
			GameManager.Instance._playData.UpdateQuest(12, _waveWolfKillCount);
			// Wave kills feed quest 12 and boss kills feed quest 4. The coin saved just above is
			// _waveCoin plus its _coinPercent share rounded up.
			GameManager.Instance._playData.UpdateQuest(4, _wolfKillBossCount);
			#endregion

			

			SocialManager.Instance.ReportScore(GameManager.Instance._playData._wolfKillCount);
			if(GameManager.Instance._playData._tutorialIndex >= 5) {
				// The saved wave is the next one, and it is only saved once the tutorial index
				// reaches 5.
				FireBaseDatabaseManager.Instance.SetCurrentWave(_currentWave + 1);
			}
			FireBaseDatabaseManager.Instance.SetTempWholePlayTime(GameManager.Instance._wholeTime);
			GameManager.Instance.SavePlayInfo();
			
			// Per-wave counters are cleared after saving so the next wave starts from 0; the run
			// totals are kept.
			_waveCoin = 0;
			_waveWolfKillCount = 0;
			_wolfKillBossCount = 0;

			// Up to wave 100, every fifth wave ends the run as a clear, so finishing wave 5 or 10
			// goes to GameOver instead of wave 6 or 11. Beyond 100, waves continue without this
			// stop.
			if(_currentWave <= 100) {
				if(_currentWave % 5 == 0) {
					#region 목숨 계승 패배시 클리어로 적용
					#region 목숨 계승 문구 수정
					IngameUIManager.Instance.SetIsViewAd();
					#endregion
					// Not dead, so GameOverProc skips the death sequence.
					SetIsDeath(false);
					GameOver();
					GameManager.Instance._gameResultStatus = GAME_RESULT_STATUS.CLEAR;
					#endregion
					return;
				}

				//첫 계승시 로컬에서 값을 변경시켜 계승수가 강제로 5번으로 도달하게함
				if(_currentWave == 2 && GameManager.Instance._playData._tutorialIndex == 4) {
					#region 목숨 계승 패배시 클리어로 적용
					#region 목숨 계승 문구 수정
					IngameUIManager.Instance.SetIsViewAd();
					#endregion
					SetIsDeath(false);
					GameOver();
					GameManager.Instance._gameResultStatus = GAME_RESULT_STATUS.CLEAR;
					#endregion
					return;
				}

				_gameStatus = GAME_STATUS.INTRO;
				// Reports the wave just finished, before WaveCountUp moves on to the next one.
				AdjustManager.Instance.SendEvent(_currentWave - 1);
				WaveCountUp();
				_currentSection = 1;
				WaveManager.Instance.Init();
				IngameUIManager.Instance.PlayWaveInfo(_currentWave, false);
				_isWaveEnd = false;
				StartCoroutine("IntroProc");

				_isWaveEndPopup = false;	//팝업 종료
			}
			else {
				// Same as the branch above, without the event report.
				_gameStatus = GAME_STATUS.INTRO;
				WaveCountUp();
				_currentSection = 1;
				WaveManager.Instance.Init();
				IngameUIManager.Instance.PlayWaveInfo(_currentWave, false);
				_isWaveEnd = false;
				StartCoroutine("IntroProc");

				_isWaveEndPopup = false;	//팝업 종료
			}
		});
	}

	//게임 실패
	public void SetIsDeath(bool value)
	{
		_isDeath = value;
	}

	//늑대 사라지면 카운트 차감
	public void MinusWolfCount(uint index, uint lineNumber) {

		// Called when a wolf leaves play. It drops the wolf from the counter and the lists. When
		// WaveManager reports the current section empty, the section moves on and its clock
		// restarts at -1.
		_remainWolfCount--;

		//현재 늑대 리스트 제거
		RemoveCurrentWolf(index, lineNumber);

		//이 섹션에서 다음 섹션 넘어가야되는지 체크
		if(WaveManager.Instance.MinusWolfPerSection(_currentSection)) {
			_currentSection++;
			_playTime = -1;
		}
	}

	//보스 경고 딜레이
	public void BossWarningOn(int index) {
		// The callback clears the flag, which lets play time, pausing and combos run again.
		_isBossWarningDelay = true;
		IngameUIManager.Instance.PlayBossWarning(index, delegate (bool result) {
			_isBossWarningDelay = false;
		});
	}

	//보스 등장
	public void PlayMainCameraBoss() {
		_cameraAnimation.Play(_cameraAniName[1]);
	}

	////////늑대 생성 처리///////////
	//일반
	private int SetWolf(string name, uint line) {
		// Maps a wave-slot name to a pool. A _b name spawns the same wolf as a boss, using the
		// base name's stats. Unknown names, including an empty slot, return 0 and spawn nothing.
		int result = 0;

		CObject temp = null;
		CWolf wolf = null;
		bool isBoss = false;

		POOL_NAME idx = POOL_NAME.WOLF01;
		#region 이름별 타입 구분
		switch(name) {
			case _wolf01:
				idx = POOL_NAME.WOLF01;
				break;
			case _wolf02:
				idx = POOL_NAME.WOLF02;
				break;
			case _wolf03:
				idx = POOL_NAME.WOLF03;
				break;
			case _wolf04:
				idx = POOL_NAME.WOLF04;
				break;
			case _wolf05:
				idx = POOL_NAME.WOLF05;
				break;
			case _wolf06:
				idx = POOL_NAME.WOLF06;
				break;
			case _wolf07:
				idx = POOL_NAME.WOLF07;
				break;
			case _wolf08:
				idx = POOL_NAME.WOLF08;
				break;
			case _wolf09:
				idx = POOL_NAME.WOLF09;
				break;
			case _wolf10:
				idx = POOL_NAME.WOLF10;
				break;
			case _wolf11:
				idx = POOL_NAME.WOLF11;
				break;
			//보스
			case _wolf01_b:
				idx = POOL_NAME.WOLF01;
				isBoss = true;
				break;
			case _wolf02_b:
				idx = POOL_NAME.WOLF02;
				isBoss = true;
				break;
			case _wolf03_b:
				idx = POOL_NAME.WOLF03;
				isBoss = true;
				break;
			case _wolf04_b:
				idx = POOL_NAME.WOLF04;
				isBoss = true;
				break;
			case _wolf05_b:
				idx = POOL_NAME.WOLF05;
				isBoss = true;
				break;
			case _wolf06_b:
				idx = POOL_NAME.WOLF06;
				isBoss = true;
				break;
			case _wolf07_b:
				idx = POOL_NAME.WOLF07;
				isBoss = true;
				break;
			case _wolf08_b:
				idx = POOL_NAME.WOLF08;
				isBoss = true;
				break;
			case _wolf09_b:
				idx = POOL_NAME.WOLF09;
				isBoss = true;
				break;
			case _wolf10_b:
				idx = POOL_NAME.WOLF10;
				isBoss = true;
				break;
			case _wolf11_b:
				idx = POOL_NAME.WOLF11;
				isBoss = true;
				break;
			default:
				return 0;
		}
		#endregion

		temp = ObjectPool.Instance.GetObject(idx);
		// Boss lookup strips _b, so wolf03_b uses _wolfProperty["wolf03"] from pool WOLF03.
		wolf = temp.InitWolf(_wolfProperty[name.Replace("_b", string.Empty)], _wolfStartPos[line], _wolfForward[line], line, isBoss, false);
		result = 1;		//늑대 출현

		// Unless the tutorial is skipped, the first boss at wave 2 starts tutorial step 4 while
		// the index is still below 4.
		if(!GameManager.Instance._isSkipTutorial && _currentWave == 2 && isBoss && GameManager.Instance._playData._tutorialIndex < 4) {
			TutorialManager.Instance.StartTutorial(4);
			TutorialManager.Instance.SetTutorialBoss(wolf);
		}

		if(null != wolf) {
			_currentWolf.Add(wolf._index, wolf);
			_wolfPerLine[line].Add(wolf);
		}

		return result;
	}

	//보스의 늑대 던지기
	private int SetWolf(string name, uint line, Vector3 startPos, float throwSpeed) {
		// Thrown wolves start at startPos with throwSpeed and are never bosses. Only the seven
		// throwable names map to a pool; any other name returns 0.
		int result = 0;

		CObject temp = null;
		CWolf wolf = null;

		POOL_NAME idx = POOL_NAME.WOLF01;

		switch(name) {
			case _wolf01:
				idx = POOL_NAME.WOLF01;
			break;
			case _wolf02:
				idx = POOL_NAME.WOLF02;
			break;
			case _wolf05:
				idx = POOL_NAME.WOLF05;
				break;
			case _wolf07:
				idx = POOL_NAME.WOLF07;
				break;
			case _wolf08:
				idx = POOL_NAME.WOLF08;
			break;
			case _wolf09:
				idx = POOL_NAME.WOLF09;
			break;
			case _wolf11:
				idx = POOL_NAME.WOLF11;
				break;
			default:
				return 0;
		}

		temp = ObjectPool.Instance.GetObject(idx);
		wolf = temp.InitWolf(_wolfProperty[name.Replace("_b", string.Empty)], startPos, _wolfForward[line], line, false, true, throwSpeed);
		result = 1;		//늑대 출현

		//늑대의 경우 돌리는 시간이 있음
		WaveManager.Instance.AddWolfCount(_currentSection);
		if(null != wolf) {
			_currentWolf.Add(wolf._index, wolf);
			_wolfPerLine[line].Add(wolf);
		}

		return result;
	}

	/// <summary>
	/// 라인 바꿨을 때 늑대 리스트에 전달
	/// </summary>
	/// <param name="wolf"></param>
	/// <param name="oriLine"></param>
	/// <param name="changeLine"></param>
	public void ChangeWolfPerLine(CWolf wolf, uint oriLine, uint changeLine) {
		// Moves the wolf with the same _index from the old line's list to the new one. If it is
		// not found in the old list, nothing changes.
		List<CWolf> wolves = _wolfPerLine[oriLine];
		uint targetIdx = wolf._index;
		for(int i = 0 ; i < wolves.Count; i++) {
			if(wolves[i]._index == targetIdx) {
				wolves.RemoveAt(i);
				_wolfPerLine[oriLine] = wolves;
				_wolfPerLine[changeLine].Add(wolf);
				break;
			}
		}
	}

	//죽은 늑대 제거
	private void RemoveCurrentWolf(uint index, uint lineNumber) {
		// Removes the first entry with this index from the line list and from _currentWolf;
		// entries that are not found are skipped.
		List<CWolf> wolves = _wolfPerLine[lineNumber];
		for(int i = 0; i < wolves.Count; i++) {
			if(wolves[i]._index == index) {
				wolves.RemoveAt(i);
				_wolfPerLine[lineNumber] = wolves;
				break;
			}
		}

		if(_currentWolf.ContainsKey(index)) {
			_currentWolf.Remove(index);
		}
	}

	//모든 늑대 죽이기(테스트용)
	private void AllKillWolf() {
		// Deals 10000 damage to every wolf in _currentWolf.
		IEnumerator wolfEnumerator = _currentWolf.Values.GetEnumerator();
		while(wolfEnumerator.MoveNext()) {
			((CWolf)wolfEnumerator.Current).SetDamage(10000, false, false, null);
		}
	}

	/////////////코루틴 함수/////////////////////
	//인트로
	private IEnumerator IntroProc() {
		// Restores the in-game music only if another clip is playing, fades the BGM, waits for the
		// wave banner, then loads the first entry, resets the clock and enters PLAY.
		if(_currentClip != _ingameBgm) {
			_currentClip = _ingameBgm;
			SoundManager.Instance.PlayBGM(_currentClip);
		}

		SoundManager.Instance.VolumeControlLerp(AUDIOMIXER.BGM, 0.1f, true);

		while(!IngameUIManager.Instance._isWaveShowComplete) {
			yield return null;
		}

		// Must run before PLAY so that Update compares against this wave's first entry.
		GetWaveData();
		RefreshGamePlayTime();
		_gameStatus = GAME_STATUS.PLAY;
		IngameUIManager.Instance.SwitchPauseBtn(true);

		#region add 기준
		// At wave 2 before tutorial index 3, touch and clicks stay locked until a skill is ready,
		// then tutorial step 3 starts.
		if(!GameManager.Instance._isSkipTutorial && _currentWave == 2 && GameManager.Instance._playData._tutorialIndex < 3) {
			//스킬 충전 될 때 까지 대기상태 지속
			StartCoroutine("Tutorial3CheckProc");
		}

		SkillManager.Instance.CheckUnlockSkill();
		FieldItemManager.Instance.UnlockCheck();
		#endregion
	}

	private IEnumerator Tutorial3CheckProc() {
		// The lock stays until the tutorial step started below releases it; nothing in this class
		// unlocks it.
		TouchManager.Instance.SetCanTouch(false);
		GameManager.Instance.SetCanClick(false);
		while(!IngameUIManager.Instance._isSkillReady) {
			yield return null;
		}

		TutorialManager.Instance.StartTutorial(3);
	}

	private	IEnumerator TutorialIntroProc() {
		// Tutorial version of IntroProc. No wave data is loaded and the status stays TUTORIAL. It
		// retries StartTutorial(2) each frame until it returns true, with EndTutorial2 as the
		// completion callback.
		if(_currentClip != _ingameBgm) {
			_currentClip = _ingameBgm;
			SoundManager.Instance.PlayBGM(_currentClip);
		}
		SoundManager.Instance.VolumeControlLerp(AUDIOMIXER.BGM, 0.1f, true);

		while(!IngameUIManager.Instance._isWaveShowComplete) {
			yield return null;
		}

		RefreshGamePlayTime();
		while(!TutorialManager.Instance.StartTutorial(2, EndTutorial2)) {
			yield return null;
		}
	}

	private	void EndTutorial2(bool value) {
		// Leaves tutorial wave 0 for the saved start wave and starts the normal intro.
		_gameStatus = GAME_STATUS.INTRO;

		WaveCountCustom(GameManager.Instance._currentWaveTemp);
		_currentSection = 1;
		WaveManager.Instance.Init();
		IngameUIManager.Instance.PlayWaveInfo(_currentWave, false);
		_isWaveEnd = false;
		StartCoroutine("IntroProc");

		_isWaveEndPopup = false;	//팝업종료
	}

	//웨이브 데이터 읽어오기
	private void GetWaveData() {
		// A null result means WaveManager has no more entries for this wave.
		WAVE_INFO? data = WaveManager.Instance.GetWaveData();
		if(null != data) {
			_currentWaveInfo = data.Value;
		}
		else {
			_isWaveEnd = true;
		}
	}

	//메인 카메라 흔들림 //옵션을 다룰 스크립트로 이동
	public void MainCameraShaking(float time = 0.7f, float shakeAmount = 0.4f, float decreaseFactor = 1f, bool dontStop = false) {
		// A dontStop shake cannot be replaced until it ends. Any other request restarts shaking
		// from the rest position with its own values.
		if(_isDontStop) {
			return;
		}

		if(dontStop) {
			_isDontStop = true;
		}

		if(null != _camShaking) {
			StopCoroutine(_camShaking);
		}
		_camShaking = CamShake(time, shakeAmount, decreaseFactor);
		StartCoroutine(_camShaking);
	}

	public void TimeScale() {
		// Short hit-stop, only in PLAY and never during slow motion; a new call restarts it.
		if(_isSlowMotion) {
			return;
		}

		if(_gameStatus != GAME_STATUS.PLAY) {
			return;
		}

		if(null != _timeScaleProc) {
			StopCoroutine(_timeScaleProc);
		}
		_timeScaleProc = TimeScaleProc();
		StartCoroutine(_timeScaleProc);
	}

	/// <summary>
	/// 타임 스케일
	/// </summary>
	/// <returns></returns>
	private	IEnumerator TimeScaleProc() {
		// Holds scale 0.1 for 5 to 9 frames (the integer Random.Range excludes its upper bound),
		// then returns to 1 unless the game is paused.
		int count = 0;

		int desc = UnityEngine.Random.Range(5, 10);

		GameManager.Instance.SetTimeScale(0.1f);
		while(count < desc) {
			count++;
			yield return null;
		}

		if(!_isPause) {
			GameManager.Instance.SetTimeScale(1);
		}
		_timeScaleProc = null;
	}

	/// <summary>
	/// Flashes one set of materials at a time. A running flash is stopped and its materials are set
	/// back to black before the new set starts.
	/// </summary>
	public void FlashMaterial(Material[] material) {
		//겜끝나면 이벤트 못쓰게
		if(GAME_STATUS.PLAY != _gameStatus) {
			return;
		}

		//이미 돌고있었다면
		if(null != _flashProc) {
			StopCoroutine(_flashProc);

			//머테리얼 컬러 원래대로
			if(null != _preMaterial) {
				for(int i = 0; i < _preMaterial.Length; i++) {
					_preMaterial[i].SetColor(_wolfWhitColor, Color.black);
				}
			}
		}

		_preMaterial = material;
		_flashProc = FlashProc();
		StartCoroutine(_flashProc);
	}

	/// <summary>
	/// Lasts the same 5 to 9 frames as the hit-stop.
	/// </summary>
	private IEnumerator FlashProc() {
		for(int i = 0; i < _preMaterial.Length; i++) {
			_preMaterial[i].SetColor(_wolfWhitColor, _flashColor);
		}

		int count = 0;

		int desc = UnityEngine.Random.Range(5, 10);

		while(count < desc) {
			count++;
			yield return null;
		}

		for(int i = 0; i < _preMaterial.Length; i++) {
			_preMaterial[i].SetColor(_wolfWhitColor, Color.black);
		}

		_preMaterial = null;
		_flashProc = null;
	}

	/// <summary>
	/// Cancels any hit-stop first, because its end would set the scale back to 1 in the middle of
	/// the slow motion.
	/// </summary>
	public void SlowMotion(bool isRevertScale = true, float slowDelay = 0.5f) {
		//슬로우 모션 걸동안 좌표값 임시 정지
		_isSlowMotion = true;

		//타임 스케일 안되고 있으면 조건 안맞음
		if(null != _timeScaleProc) {
			StopCoroutine(_timeScaleProc);
			_timeScaleProc = null;
		}

		//이미 슬로우 상태이면
		if(null != _slowProc) {
			StopCoroutine(_slowProc);
		}
		_slowProc = SlowMotionProc(isRevertScale, slowDelay);
		StartCoroutine(_slowProc);
	}

	/// <summary>
	/// Holds 0.1 for slowDelay unscaled seconds, not counting paused time. When reverting, curTime
	/// climbs at half the unscaled delta, so the spring blend from 0.1 to 1 takes about 2 seconds.
	/// Scale ends at 1 either way.
	/// </summary>
	private IEnumerator SlowMotionProc(bool isRevertScale, float slowDelay) {
		GameManager.Instance.SetTimeScale(0.1f);
		float curTime = 0;

		while(curTime < slowDelay) {
			if(!_isPause) {
				curTime += Time.unscaledDeltaTime;
			}
			yield return null;
		}

		//시간 되돌리기
		if(isRevertScale) {
			curTime = 0;
			while(curTime < 1) {
				if(!_isPause) {
					curTime += Time.unscaledDeltaTime * 0.5f;

					GameManager.Instance.SetTimeScale(NGUIMath.SpringLerp(0.1f, 1, 8, curTime));
				}
				yield return null;
			}
		}
		GameManager.Instance.SetTimeScale(1);
		_isSlowMotion = false;
	}

	/// <summary>
	/// Each frame offsets the camera from its rest position by a random point in a sphere of radius
	/// shakeAmount. time falls by unscaled delta times decreaseFactor, so 0.7 lasts 0.7 seconds at
	/// factor 1 and about 0.35 at factor 2.
	/// </summary>
	private IEnumerator CamShake(float time, float shakeAmount, float decreaseFactor) {
		Transform camTr = _mainCamera.transform;

		while(time > 0) {
			camTr.localPosition = _originalMainCamPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
			time -= Time.unscaledDeltaTime * decreaseFactor;
			yield return null;
		}

		camTr.localPosition = _originalMainCamPos;
		_camShaking = null;
		_isDontStop = false;
	}

	#region 필드아이템 처리
	//아이템 획득
	public void SetFieldItemEffect(FILED_ITEM_KIND kind, float value, float time) {
		// REPAIR heals right away. The other kinds restart their timed coroutine, and the UI icon
		// is shown for every kind.
		switch(kind) {
			#region 보급
			case FILED_ITEM_KIND.REPAIR :
				// value is a fraction of full HP for the player: 0.2 with full HP 500 heals 100.
				// Soldiers receive value unchanged.
				float hp = _player._fullHp * value;
				_player.AddHp(hp);
				IngameUIManager.Instance.SetAddHp(hp);
				for(int i = 0; i < _soldiers.Length; i++) {
					if(null != _soldiers[i]) {
						_soldiers[i].AddHp(value);
					}
				}
			break;
			#endregion

			#region 공격력 상승
			case FILED_ITEM_KIND.ATTACK_INCREASE :
				// Reset to 1 before restarting, so pickups do not stack beyond 1 plus the newest
				// value.
				if(null != _attackIncreaseProc) {
					StopCoroutine(_attackIncreaseProc);
					_attackIncrease = 1;
				}
				_attackIncreaseProc = AttackIncreaseProc(value, time);
				StartCoroutine(_attackIncreaseProc);
			break;
			#endregion

			#region 쉴드
			case FILED_ITEM_KIND.SHIELD :
				if(null != _invinsibleProc) {
					StopCoroutine(_invinsibleProc);
				}
				_invinsibleProc = InvinsibleProc(value, time);
				StartCoroutine(_invinsibleProc);
			break;
			#endregion

			#region 골드 2배
			case FILED_ITEM_KIND.GOLD_DOUBLE :
				if(null != _coinDoubleProc) {
					StopCoroutine(_coinDoubleProc);
				}
				_coinDoubleProc = CoinDoubleProc(value, time);
				StartCoroutine(_coinDoubleProc);
			break;
			#endregion

		}

		IngameUIManager.Instance.OnFieldItemSpr(kind, time);
	}

	/// <summary>
	/// Used for the extra soldier slots that the field-item coroutines scan from index 5 up.
	/// </summary>
	public void SetSoldierGo(CSoldier soldier, int index) {
		_soldiers[index] = soldier;
	}

	//필드 아이템 모두 정지 (소유권이 이양됐을때 호출)
	private void AllStopFieldItem() {
		// Stops running item coroutines and returns each multiplier to its neutral value.
		if(null != _attackIncreaseProc) {
			StopCoroutine(_attackIncreaseProc);
			_attackIncrease = 1;
			_attackIncreaseProc = null;
		}

		if(null != _invinsibleProc) {
			StopCoroutine(_invinsibleProc);
			_isInvincible = false;
			_invinsibleProc = null;
		}

		if(null != _coinDoubleProc) {
			StopCoroutine(_coinDoubleProc);
			_coinDouble = 1;
			_coinDoubleProc = null;
		}
	}

	//공격력 상승
	private IEnumerator AttackIncreaseProc(float value, float time) {
		//앞에 서있는 주인이 판단해서 해줌
		_player.OnFieldAttack();
		// Line soldiers 0–4 are chosen by their death flags; slots from 5 up are checked for null.
		for(int i = 0 ; i < _soldiersDeath.Length; i++) {
			if(!_soldiersDeath[i]) {
				_soldiers[i].OnFieldAttack();
			}
		}
		for(int i = _soldierCount ; i < _soldiers.Length; i++) {
			if(null != _soldiers[i] ) {
				_soldiers[i].OnFieldAttack();
			}
		}
		// With value 0.5, the multiplier is 1.5 for the duration.
		_attackIncrease += value;
		// Scaled time, so the effect does not run down while the game is paused at scale 0.
		while(time >= 0) {
			time -= Time.deltaTime;
			yield return null;
		}
		_player.OffFieldAttack();
		for(int i = 0; i < _soldiersDeath.Length; i++) {
			if(!_soldiersDeath[i]) {
				_soldiers[i].OffFieldAttack();
			}
		}

		for(int i = _soldierCount; i < _soldiers.Length; i++) {
			if(null != _soldiers[i]) {
				_soldiers[i].OffFieldAttack();
			}
		}
		_attackIncrease = 1;
		_attackIncreaseProc = null;
	}

	//쉴드
	private IEnumerator InvinsibleProc(float value, float time) {
		// Also counts down in scaled time, like the attack boost.
		_isInvincible = true;
		//앞에 서있는 주인이 판단해서 해줌
		_player.OnFieldShield();
		for(int i = 0; i < _soldiersDeath.Length; i++) {
			if(!_soldiersDeath[i]) {
				_soldiers[i].OnFieldShield();
			}
		}
		for(int i = _soldierCount; i < _soldiers.Length; i++) {
			if(null != _soldiers[i]) {
				_soldiers[i].OnFieldShield();
			}
		}
		while(time >= 0) {
			time -= Time.deltaTime;
			yield return null;
		}
		_player.OffFieldShield();
		for(int i = 0; i < _soldiersDeath.Length; i++) {
			if(!_soldiersDeath[i]) {
				_soldiers[i].OffFieldShield();
			}
		}
		for(int i = _soldierCount; i < _soldiers.Length; i++) {
			if(null != _soldiers[i]) {
				_soldiers[i].OffFieldShield();
			}
		}
		_isInvincible = false;
		_invinsibleProc = null;
	}

	//골드 2배
	private IEnumerator CoinDoubleProc(float value, float time) {
		// Holds value as the coin multiplier, then sets 1 again when time runs out.
		_coinDouble = value;
		while(time >= 0) {
			time -= Time.deltaTime;
			yield return null;
		}
		_coinDouble = 1;
		_coinDoubleProc = null;
	}
	#endregion

	//늑대 사망
	public void WolfKillCount(int coin, bool isBoss) {
		// Regular kills add to the run and wave totals; boss kills add to the boss and wave
		// totals.
		if(!isBoss) {
			_wolfKillCount++;			//도망 늑대 카운트
			_waveWolfKillCount++;		//웨이브 중 도망간 늑대 카운트
		}
		else {
			_wolfKillBossCount++;		//도망 보스 늑대 카운트
			_waveWolfKillCount++;		//도망간 늑대 수
		}
	}

	//획득 코인 연산
	public void SetCoin(int coin) {
		// Adds to both the run and the wave total, and refreshes the UI with the run total.
		this._coin += coin;
		this._waveCoin += coin;

		IngameUIManager.Instance.RefreshCoin(this._coin);
	}

	//새로운 기능
	//보스 클리어시 임시 증가
	public void IterimResultCoin(int coin, bool isOriginal = true) {
		// Same totals as SetCoin, with isOriginal passed on to the UI refresh.
		this._coin += coin;
		this._waveCoin += coin;
		IngameUIManager.Instance.RefreshCoin(this._coin, isOriginal);
	}

	public void SetCoinFake(int coin) {
		// Shows a value on the UI without changing the stored coins.
		IngameUIManager.Instance.RefreshCoin(coin, false);
	}

	//콤보 체크(보스는 콤보 카운트 제외)
	public void SetCombo(bool isInit = false, Vector3? position = null) {
		//콤보 중에는 패스
		if(!IngameUIManager.Instance._canComboCountAdd) {
			return;
		}
		//연속으로 맞았을 경우 초기화
		if(isInit) {
			_comboCount = 0;
		}
		else {
			_comboCount++;
			IngameUIManager.Instance.ChargningValue((float)_comboCount / _maxCombo);
		}
		//최대 콤보 보다 많을 경우
		if(_comboCount >= _maxCombo) {
			_comboCount = 0;
			IngameUIManager.Instance.StartComboProc();
		}
	}

	//인게임 정지
	private void ClickPause(string param) {
		// Pauses first, then registers ClosePause so that closing the popup resumes the game.
		SetPause(true);
		MessagePopupManager.Instance.AddCloseFunc(ClosePause);
	}

	//게임 오버 처리
	public void GameOver()
	{
		//몇몇 기능 중지
		AllStopFieldItem();
		// Item effects stop first, then GameOverProc leads to the continue popup.
		StartCoroutine("GameOverProc");
	}

	//게임오버 코루틴
	private IEnumerator GameOverProc() {
		// RESULT stops Update's play logic. On death it plays the house and death sounds and waits
		// through a 5-second slow motion that is not reverted. In every case it then waits for the
		// HP gauge, lowers the BGM, freezes time and opens the continue popup.
		_gameStatus = GAME_STATUS.RESULT;

		// Stops a running hit-stop so its end cannot set the scale back to 1 during the result.
		if(null != _timeScaleProc) {
			StopCoroutine(_timeScaleProc);
		}

		
		//죽었는지
		if(_isDeath)
		{
			float curTime = 0;

			_house.PlayHouseDestroySound();
			#region 골드/눈 콤보 팝업 다 처리 후 성공 or 실패에 따른 배경음 재생되게
			SoundManager.Instance.PlayBGM(BGMCLIP.DEATH_BGM, false);
			#endregion
			SlowMotion(false, 5);
			while(_isSlowMotion) {
				curTime += Time.unscaledDeltaTime;
				yield return null;
			}
		}
		while(!IngameUIManager.Instance._hpGuage._isComplete) {
			yield return null;
		}

		SoundManager.Instance.VolumeControlLerp(AUDIOMIXER.BGM, 0.1f, false);

		GameManager.Instance.SetTimeScale(0);
		IngameUIManager.Instance.OpenContinuePopup();
	}

	//실패했을 경우 현재 코인 저장
	public	void FailCoinSave() {
		//현재 코인 기록
		FireBaseDatabaseManager.Instance.SetCoin(_waveCoin + Mathf.CeilToInt(_waveCoin * _coinPercent));
	}

	//재시작
	private void RestartGame(string param) {
		//모두 삭제
		ObjectPool.Instance.ClearAll();
		// The pool and popup callbacks are cleared before the scene reloads.
		MessagePopupManager.Instance.AllClearCloseFunc();

		GameManager.Instance.LoadLevel("testScene", null, false);
	}

	protected override void OnDestroy() {
		// Only the base singleton teardown runs.
		base.OnDestroy();
	}

	void OnDrawGizmos() {
		// Red lines draw the grid, and blue lines join each wolf anchor to its pig anchor.
		if(_drawGizmo) {
			Gizmos.color = Color.red;
			for(int i = 0; i < 7; i++) {
				Gizmos.DrawLine(left[i].position, right[i].position);
			}

			for(int i = 0; i < 8; i++) {
				Gizmos.DrawLine(down[i].position, up[i].position);
			}

			Gizmos.color = Color.blue;
			for(int i = 0; i < wolfs.Length; i++) {
				Gizmos.DrawLine(wolfs[i].position, pigs[i].position);
			}
		}
	}

	//커스텀 웨이브 시작(개발자 전용)
	private	void ClickCustomWave(string param) {
		// Takes the start wave and weapon id from UI inputs. A weapon id from 1 to 11 is bought if
		// not owned, then equipped. The pool is cleared and the scene reloaded so that StageInit
		// reads the new values.
		GameManager.Instance._currentWaveTemp = Convert.ToInt32(IngameUIManager.Instance._input.value);

		uint idx = uint.Parse(IngameUIManager.Instance._weapon.value);
		if(1 <= idx && idx <= 11) {
			if(!GameManager.Instance._playData.CheckOwnWeapon(Convert.ToInt32(IngameUIManager.Instance._weapon.value))) {
				FireBaseDatabaseManager.Instance.SetPurchaseWeapon(Convert.ToInt32(IngameUIManager.Instance._weapon.value));
			}
			FireBaseDatabaseManager.Instance.SetWeaponId(Convert.ToInt32(IngameUIManager.Instance._weapon.value));
		}

		//모두 삭제
		ObjectPool.Instance.ClearAll();
		MessagePopupManager.Instance.AllClearCloseFunc();

		//game 씬으로 다시 로드
		GameManager.Instance.LoadLevel("testScene", null, false);
	}
}
