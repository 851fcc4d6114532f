/// <summary>
/// Shared enums, plain data structs, one delegate type and constant ids used across the game. The
/// structs are field bags with no behavior, and enum members without explicit values take their
/// number from their position. Inserting, removing or reordering a member therefore changes the
/// integer value of every later member, wherever those values are stored, compared or cast.
/// </summary>
internal enum ADS_KIND
{
    ADCOLONY,
    APPLOVIN
}

/// <summary>
/// Values follow declaration order from BATTLE_BUTTON = 0, so COIN1_BUY is 1 and MEAT1_BUY is 5,
/// while PURCHASE_KIND has MEAT1 = 0 and COIN1 = 5; casting PURCHASE_KIND.COIN1 to this enum gives
/// MEAT1_BUY, so the two need an explicit mapping.
/// </summary>
public enum ADJUST_EVENT
{
    BATTLE_BUTTON,
    COIN1_BUY,
    COIN2_BUY,
    COIN3_BUY,
    COIN4_BUY,
    MEAT1_BUY,
    MEAT2_BUY,
    MEAT3_BUY,
    MEAT4_BUY,
    MEAT5_BUY,
    HEART1_BUY,
    HEART2_BUY,
    HEART3_BUY,
    FACEBOOK_LOGIN,
    GUEST_LOGIN,
    HOUSE2_BUY,
    HOUSE3_BUY,
    HOUSE4_BUY,
    PACKAGE1_BUY,
    PACKAGE2_BUY,
    PACKAGE3_BUY,
    PIG2_BUY,
    PIG3_BUY,
    PIG4_BUY,
    PIG5_BUY,
    SOLDIER2_BUY,
    SOLDIER3_BUY,
    SOLDIER4_BUY,
    SOLDIER5_BUY,
    SOLDIER6_BUY,
    /// <summary>
    /// WAEPON1_BUY is 30 and WAEPON10_BUY is 39, so WEAPON_ID n (1 to 10) lines up with value n +
    /// 29 here; NOADS follows at 40.
    /// </summary>
    WAEPON1_BUY,
    WAEPON2_BUY,
    WAEPON3_BUY,
    WAEPON4_BUY,
    WAEPON5_BUY,
    WAEPON6_BUY,
    WAEPON7_BUY,
    WAEPON8_BUY,
    WAEPON9_BUY,
    WAEPON10_BUY,
    NOADS
}

public struct APP_REQUEST_INFO
{
    public string _requestId;
    public string _senderName;
    public string _senderId;
    /// <summary>
    /// HEART_KIND has REQUEST = 0 and RECIEVE = 1, the reverse of FACEBOOK_HEART_TAB, so a
    /// zero-initialized record reads REQUEST.
    /// </summary>
    public HEART_KIND _heartKind;
    public long _sendTime;
}

/// <summary>
/// No explicit values, so each clip's number is its position from WAVEIN = 0; appending keeps
/// existing numbers, while inserting or removing an entry shifts every clip after it.
/// </summary>
public enum AUDIOCLIP
{
    WAVEIN,
    WOLFDEATH1,
    WOLFDEATH2,
    WOLFDEATH3,
    WOLF2DEATH,
    WOLF3DEATH,
    PIG,
    PIG_DIE,
    CHARGING,
    FULLCHARGE,
    BEARBOMB,
    BOWLING,
    COININ,
    WAVECLEAR,
    FIELDITEM_GET,
    DAGGER_HIT,
    BOMB_SHOT,
    CARDRESULT,
    BOMB_HIT,
    CLICK,
    UPGRADE,
    CHOICE_FAIL,
    WEAPON_LSHOT,
    WEAPON_HSHOT,
    BEAT_LIGHT,
    BEAT_HEAVY,
    BEAT_BOMB,
    GET_EYE,
    BOSS_ALRAM,
    WOLF_DIE,
    BOSS_DIE,
    SKILL_ARROW,
    WAVECLEAR_BG,
    SKILL_LIGHTINING,
    SKILL_MISSILE,
    SKILL_BRAVEHORN1,
    SKILL_BRAVEHORN2,
    SKILL_LOG,
    CONTINUE1,
    CONTINUE2,
    TIER_UP,
    BATTLESTART,
    BATTLEAXE,
    PLUNGERSHOT,
    PLUNGERHIT,
    STONEHIT,
    HOME_DESTROY,
    PLAYER_DEATH,
    SHEEP_DEATH,
    FIRE_JAR,
    HEAL,
    DAGGER,
    WOLFATK_129,
    WOLFATK_3,
    WOLFATK_4,
    WOLFATK_58,
    WOLFATK_11,
    WOLFATK_7,
    WOLFATK_10,
    WOLFATK_6,
    COIN_GET,
    REWARD_OK,
    SOLDIERATK,
    SOLDIERDMG,
    SOLDIERGRAVE,
    HOUSEDMG,
    THUNDERDMG,
    BOSS_APEAR,
    BOSS_SHOT,
    BOSS_CHARGING,
    VOODOO_SHOT,
    VOODOO_HIT1,
    VOODOO_HIT2,
    PURCHASE1,
    PURCHASE2,
    PURCHASE3,
    IRON_SHOT,
    IRON_HIT,
    INSTANT_POPUP,
    BEAT_HEAVY2,
    LOGSKILL_HIT,
    LOG_HIT,
    CARDSELECT,
    FIELD_ACTIVE,
    SOLDIERSHOT,
    BEARBOMB2,
    BEAR,
    BEAT_BOMB_HIT_WOLF,
    BETERAN_HIT_HARD_01,
    BETERAN_HIT_HARD_02,
    BREAK_HIT,
    BREAK_HIT1,
    BREAK_HIT2,
    BREAK_HIT3,
    CHARGE_COMBO_HIT2,
    CHARGE_HIT1,
    DAMAGE_GROUND_01,
    DAMAGE_GROUND_02,
    EXPLOSION3,
    FULLENERGYDIE,
    LOG_HIT1,
    LOG_HIT2,
    LOG_HIT3,
    NORMAL_HIT2,
    WEAPON_BOOM1,
    WEAPON_BOOM2,
    WEAPON_BOOM3,
    WEAPON_HIT,
    WEAPON_MAX_HIT,
    WEAPON_MAX_HIT2,
    WEAPON_STONE,
    WOLFDAETH_1,
    WOLFDAETH_2,
    WOLFDAETH_3,
    WOLFDIE_00,
    WOLFDIE_01,
    WOLFDIE_02,
    WOLFDIE_03,
    WOLFDIE_129,
    WOLFDIE_229,
    WOLFDIE_329,
    WOLFDIE_28,
    WOLFDIE_299,
    WOLFEXPLOSION_1,
    WOLF_DEATH_1,
    WOLF_DEATH_2,
    WOLF_DEATH_3,
    WOLF_DEATH_4
}

/// <summary>
/// SIZE comes last, so its value 2 equals the number of real mixers and can size arrays or bound
/// loops over BGM and EFFECT.
/// </summary>
public enum AUDIOMIXER
{
    BGM,
    EFFECT,
    SIZE
}

/// <summary>
/// SIZE is 4, the count of the two master groups and two effect subgroups; a new group has to go
/// before SIZE for that count to stay right.
/// </summary>
public enum AUDIOMIXERGROUP
{
	BGM_MASTER,
    EFFECT_MASTER,
    EFFECT_CONVICECHILD,
    EFFECT_FIREWORKS,
	SIZE
}

/// <summary>
/// NONE is last (2), so a zero-initialized ATK_TYPE field, as in a default SOLDIER_PROPERTY or
/// WOLF_PROPERTY, reads NEAR rather than NONE.
/// </summary>
public enum ATK_TYPE
{
    NEAR,
    FAR,
    NONE
}

public enum BALL_ATK_KIND
{
    POINT,
    RANGE
}

public struct BALL_PROPERTY
{
    public int _id;
    public int _level;
    public POOL_NAME _poolName;
    public string _prefabName;
    public BALL_ATK_KIND _atkKind;
    public float _atk;
    public float _delay;
    public float _scale;
    public float _speed;
    public float _range;
}

public enum BOSS_MOVE_DIRECTION
{
    NONE,
    HORIZONTAL,
    VERTICAL
}

public struct BOSS_PATTERN
{
    public int _currentRow;
    public int _one;
    public int _two;
    public int _three;
    public BOSS_MOVE_DIRECTION _direction;
    public int _dstLine;
    public bool _isPatternEnd;
}

/// <summary>
/// NONE is 0; the projectile classes start their skill type at NONE and keep it when Init is given
/// no boss skill.
/// </summary>
public enum BOSS_SKILL_TYPE
{
    NONE,
    ICE,
    MEAT,
    HEAL,
    FIRE,
    MISTIC
}

/// <summary>
/// Explicit values leave gaps: TITLE_FAR_2_3 is 10, TITLE_FAR_1_3 is 15 and LINE1 to LINE5 run 20
/// to 24, so a zero-based line index i maps to 20 + i, e.g. i = 3 gives LINE4 (23).
/// </summary>
public enum BOSS_STOP_POS_INDEX
{
    TITLE_FAR_2_3 = 10,
    TITLE_FAR_1_3 = 15,
    LINE1 = 20,
    LINE2,
    LINE3,
    LINE4,
    LINE5
}

/// <summary>
/// Values run in declaration order from GAMEOVER = 0 to SPECIALCARD = 12.
/// </summary>
public enum BGMCLIP
{
    GAMEOVER,
    TITLE,
    BOSS2,
    INGAME1,
    LOBBY,
    SCENARIO
    , TIER_CLEAR
    , INGAME2
    , INGAME3
    , INGAME4
    , DEATH_BGM
    , TIERUP_BGM
    , SPECIALCARD
}

/// <summary>
/// Members are bit flags (YES 1, NO 2, OK 4), so a combined value is tested one button at a time
/// with &amp;.
/// </summary>
public enum BUTTON_KIND
{
    NONE = 0,
    YES = 0x01,     //기본 버튼
    NO = 0x02,
    OK = 0x04,
    /// <summary>
    /// YESorNO, OK_CANCEL and RETRY_QUIT are all YES | NO, value 3, so comparisons cannot tell
    /// these three apart.
    /// </summary>
    YESorNO = YES | NO,
    OK_CANCEL = YES | NO,
    RETRY_QUIT = YES | NO
}

public enum ButtonTypes
{
    NotDefined, Previous, Next
}

public struct COMBO_SKILL_PROPERTY
{
    public float _atk;
    public int _unlockWave;
}

public enum CONTROL_TYPE
{
    SHOT,
    SLING_SHOT,
    DRAG_SHOT,
    PICK,
    NON_RIGIDBODY_SLING_SHOT,
    NON_RIGIDBODY_SLING_SHOT_REVERSE,
}

public struct CoroutineInfo
{
    public System.Collections.IEnumerator coroutine;
    public int Index;
    public CoroutineMgr.RUN_KIND runKind;
    public CoroutineMgr.KIND keyKind;
}

/// <summary>
/// NONE is 0 and GOLD is 1 here, while FILED_ITEM_KIND starts at REPAIR = 0 and puts GOLD_DOUBLE at
/// 3, so a value of one enum does not name the same item in the other.
/// </summary>
public enum CURRENT_FIELD_ITEM
{
    NONE,
    GOLD,
    ATTACK,
    SHIELD,
    REPAIR
}

public enum CURRENT_LOBBY_SCREEN
{
    LOBBY,
    DECK,
    STORE,
    LEVEL
}

public enum CURRENT_SCENE
{
    INIT,
    TITLE,
    LOBBY,
    INGAME,
	SYNOPSIS,
    LOADING,
}

public enum CURRENT_SELECT
{
    CHARACTER,
    WEAPON,
    HOUSE,
    SOLDIER1,
    SOLDIER2,
    SOLDIER3,
    SOLDIER4,
    SOLDIER5
}

public struct DAILY_INFO
{
    public int _dailyItem;
    public int _dailyCount;
}

public enum DAMAGE_KIND
{
    NORMAL,
    CRITICAL,
    FULLCHARGE
}

public enum DATA_SYNC_INFO
{
    LOCAL,
    SERVER
}

public enum DECK_BUTTON
{
    PRICE,
    UPGRADE,
    LOCK,
    LEVELMAX
}

/// <summary>
/// Any void method taking one SKILL_TYPE can be assigned to this delegate, and several can be
/// combined with +=.
/// </summary>
public delegate void EndEvent(SKILL_TYPE type);

/// <summary>
/// _textrue holds a Texture2D reference, so copying this struct copies the reference and both
/// copies point at the same texture object.
/// </summary>
public struct FACEBOOK_FREIND
{
    public int _index;
    public string _name;
    public string _id;
    public string _requestId;
    public long _sendTime;
    public bool _isCheck;
    public bool _isGetTexture;
    public UnityEngine.Texture2D _textrue;
}

public struct FACEBOOK_FRIEND_INFO
{
    public string _id;
    public string _name;
    public string _pictureUrl;
    public bool _isSilhouette;
}

/// <summary>
/// Tab values are RECIEVE 0, REQUEST 1, SEND 2; HEART_KIND uses the reversed pair.
/// </summary>
public enum FACEBOOK_HEART_TAB
{
    RECIEVE,    //받을 하트, request
    REQUEST,    //보낼 하트, info
    SEND
}

public struct FACEBOOK_PICTURE_DATA
{
    public UnityEngine.Texture2D _picture;
    public bool _isPictureLoaded;
}

public struct FIELD_ITEM
{
    public int _id;
    public float _value;
    public FILED_ITEM_KIND _kind;
    public bool _isValid;
    public int _unlockValue;
    public float _time;
}

public enum FILED_ITEM_KIND
{
    REPAIR,
    ATTACK_INCREASE,
    SHIELD,
    GOLD_DOUBLE
}

public enum FOCUS_KIND
{
    TOP,
    EQUIPED,
    SELECTED
}

public enum GAME_RESULT_STATUS
{
    NONE,
    CLEAR,
    FAIL,
    USER_QUIT
}

public enum GAME_STATUS
{
    TUTORIAL,
    OPENING,
    INSTANT_ITEM,
    INTRO,
    PREPLAY,
    PLAY,
    PAUSE,
    RESULT,
    END,
    INTERIM_RESULT
}

/// <summary>
/// These are const strings, so their text is built into every caller at compile time; changing one
/// needs a rebuild of each assembly that reads it.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard__ = "GPGS_LEADERBOARD_ID";
    public const string achievement___ = "GPGS_ACHIEVEMENT_ID_1";
    public const string achievement_ = "GPGS_ACHIEVEMENT_ID_2";
    public const string achievement__ = "GPGS_ACHIEVEMENT_ID_3";
}

public enum HEART_KIND
{
    REQUEST,
    RECIEVE
}

public struct HOUSE_PROPERTY
{
    public string _name;
    public float _hp;
    public int _id;
    public int _level;
}

public enum INSTANT_ITEM_KIND
{
    WEAPON_ATK,
    HOME_HP,
    CHARGING_SPEED,
    SOLDIER_ATK,
    SOLDIER_HP,
    COIN_UP
}

public struct InstantItemData
{
    public int _id;
    public string _name;
    public int _baseCoin;
    public int _addCoin;
    public int _price;
    public PRICE_TYPE _type;
    public int _percent;
    public float _effect;
    public INSTANT_ITEM_KIND _itemKind;
    public string _spriteName;
}

/// <summary>
/// Thirteen languages, KOR 0 to ITA 12; Unit_Info has one suffixed name field for each member from
/// ENG to ITA, in this same order.
/// </summary>
public enum LANGUAGE
{
    KOR,
    ENG,
    ESP,
    FRE,
    DEA,
    POR,
    RUS,
    JAP,
    CHN,
    THA,
    IDS,
    VIT,
    ITA,
}

public struct LEVEL_DATA
{
    public string _photoName;
    public bool _hasProperty;
    public int _type;
    public LEVEL_DATA_KIND _itemType;
}

public enum LEVEL_DATA_KIND
{
    ALL,
    PLAYER,
    SOLDIER,
    HOME,
    WEAPON,
    SKILL,
    FIELD_ITEM,
    WOLF
}

public enum LOGIN_TYPE
{
    NONE,
    GUEST,
    FACEBOOK,
    FACEBOOK_FIREBASE
}

/// <summary>
/// Explicit values 100 and 200 fix these ids no matter how the members are ordered.
/// </summary>
public enum NOTIFICATION_ID
{
    FREECOIN = 100,
    FREEMEAT = 200
}

public struct PACKAGE_INFO
{
    public int _index;
    public string _name;
    public int _weaponId;
    public int _soldierId;
    public int _soldierCount;
    public int _meatCount;
    public float _price;
    public string _storeId;
    public int _unlockTier;
    public PURCHASE_KIND _type;
}

public struct PLAYER_PROPERTY
{
    public string _name;
    public float _addHpPercent;
    public float _addAtkPercent;
    public int _level;
    public int _id;
}

/// <summary>
/// Members up to WOLF03_STONE carry explicit values 1 to 18; from WOLF01 on they continue
/// implicitly (WOLF01 = 19, WOLF02 = 20, and so on), so inserting a member after 18 renumbers
/// everything below it. No member is 0, so a zero-initialized field holds an unnamed value.
/// </summary>
public enum POOL_NAME
{
    STONE = 1,      //돌
    BEAR = 2,        //곰
    LOG = 3,        //통나무
    IRONBALL = 4,        //쇠공
    BOWLINGBALL = 5,        //볼링공
    FIRE_JAR = 6,        //파이어 자처
    DAGGER = 7,        //단도
    BOMB = 8,        //폭탄
    BATTLEAXE = 9,        //배틀악스
    VOODOO_DOLL = 10,        //부두인형
    PLUNGER = 11,       //변기뚫는기구

    BLOODGROUND = 12,       //늑대 또는 병사 죽을 때 바닥에 피 뿌리는 것
    BLOODELEMENT = 13,       //늑대 뿌렷을 때 파편
    BLOODHIT = 14,       //늑대 맞았을 때 한방에 피가 터지는 것
    BLOODGUSH = 15,       //늑대가 파티클로 피가 뿌려지는 것

    WOLF_HIT = 16,       //늑대가 파편이 발사되었을 때 충돌시 출력됨

    CHARACTERUI = 17,       //캐릭터 화면에 출력되는 UI

    WOLF03_STONE = 18,       //3번 늑대 돌을 던질 때 생성되는 빛

    WOLF01, //늑대들
    WOLF02,
    WOLF03,
    WOLF04,
    WOLF04_SPEAR,       //4번 늑대 창
    COMBO,
    DUSTGROUND,     //땅에 낼려오는 먼지

    WOLF05,
    WOLF09,


    VIHICLE01,  //가마

    WOLF06,
    WOLF07,

    AIM,            //늑대가 가르키는 곳

    WOLF08,
    WOLF10,
    WOLF10_CANNON,      //대포

    WOLF11,

    SOLDIER01_DEATH, //병사들 죽었을 때 뽕 하고 출력
    SOLDIER02_DEATH,
    SOLDIER03_DEATH,
    SOLDIER04_DEATH,
    SOLDIER05_DEATH,
    SOLDIER06_DEATH,
    SOLDIER03_ARROW,    //화살

    SOLDIER01,      //병사들
    SOLDIER02,
    SOLDIER03,
    SOLDIER04,
    SOLDIER05,
    SOLDIER06,
    SOLDIER06_CANNON,       //대포

    COIN,

    WOLF01_DEATH,       //늑대들 죽었을 때 뽕 하고 출력
    WOLF02_DEATH,
    WOLF03_DEATH,
    WOLF04_DEATH,
    WOLF05_DEATH,
    WOLF06_DEATH,
    WOLF07_DEATH,
    WOLF08_DEATH,
    WOLF09_DEATH,
    WOLF10_DEATH,
    WOLF11_DEATH,
    VIHICLE01_DEATH,


    WOLF06_BULLET,      //6번 늑대 블릿
    MISSILEGROUND,      //6번 늑대 블릿 착탄시 폭팔범위

    FIELD_COIN,         //한방에 얻는 코인
    FIELD_SHIELD,       //벽 앞에 생기는 파티클 효과
    FIELD_ATTACK,       //넓은 면적 상시 세팅
    FIELD_REPAIR,       //회복할 때 출력되는 파티클 효과
    FIELD_HIT,          //보호막 맞을때 빛남다가 사라짐

    FIELD_ATTACK_EFFECT_ON,
    FIELD_ATTACK_EFFECT_LOOP,
    FIELD_SHIELD_EFFECT_ON,
    FIELD_SHIELD_EFFECT_ACTIVE,

    EYE,

    RIP,

    WOLFDUST,       //늑대가 달릴 때 파티클 효과

    WOLFROLL,       //7번 늑대 하강 때 굴러감

    ROPE,           //밧줄

    HELICOPTER,

    BLOODELEMENTALL,
    BLOODGROUNDALL,
    PROPFIRE,
    PROPHEAL,
    PROPICE,

    PROPMEAT,
    PROPMISTIC,
    WOLF07_SPON,
    BOSS_FIRE,
    BOSS_HEAL,
    BOSS_ICE,
    BOSS_POW,
    BOSS_SPEED,

    DUSTLINGER,

    BOSSCANCLE,


    SOLDIER01_STICK,
    SOLDIER02_SWORD,
    SOLDIER04_SPEAR,
    SOLDIER05_IRON,
    FLAMEGROUND,
    GROUNDBOOM,

    DAMAGE,
    FEEDBACK,

    ELECTRO,
    BOOM
}

public struct PRESENT_INFO
{
    public int _index;
    public string _name;
    public int _count;
    public int _addCount;
    public PRICE_TYPE _type;
    public float _price;
    public string _storeId;
}

/// <summary>
/// NONE is 0, so a zero-initialized price field, such as _priceType in a default Unit_Info, reads
/// NONE.
/// </summary>
public enum PRICE_TYPE
{
    NONE,
    GOLD,
    CASH,
    MEAT,
    ADS
}

/// <summary>
/// NONE is -1, so MEAT1 to MEAT5 are 0 to 4, COIN1 to COIN4 are 5 to 8, HEART1 to HEART3 are 9 to
/// 11, PACKAGE1 to PACKAGE3 are 12 to 14 and NOADS is 15; a zero-initialized field of this type
/// reads MEAT1, not NONE.
/// </summary>
public enum PURCHASE_KIND
{
    NONE = -1,

    MEAT1,
    MEAT2,
    MEAT3,
    MEAT4,
    MEAT5,

    COIN1,
    COIN2,
    COIN3,
    COIN4,

    HEART1,
    HEART2,
    HEART3,

    PACKAGE1,
    PACKAGE2,
    PACKAGE3,

    NOADS
}

public struct QUEST_INFO
{
    public bool _isShow;
    public int _index;
    public string _title;
    public string _content;
    public int _category;
    public int _id;
    public PRICE_TYPE _rewardType;
    public int _rewardCount;
    public int _descStep;
    public int _currentStep;
    public bool _isComplete;
    public string _gameCenterId;
    public int _wholeCount;
    public bool _canRewarded;
}

public enum SEARCH_KIND
{
    OWNED,//TYPE_PRODUCT_OWNED
    PURCHASE //TYPE_PRODUCT_PURCHASE
}

/// <summary>
/// Values 1 to 10 equal the POOL_NAME values of the same position, so casting WEAPON_ID.DAGGER (7)
/// gives POOL_NAME.DAGGER and STONE_JAR (6) gives POOL_NAME.FIRE_JAR. No member is 0.
/// </summary>
public enum WEAPON_ID
{
    STONE = 1,      //돌
    BEAR = 2,        //곰
    LOG = 3,        //통나무
    IRONBALL = 4,        //쇠공
    BOWLINGBALL = 5,        //볼링공
    STONE_JAR = 6,        //파이어 자처
    DAGGER = 7,        //단도
    BOMB = 8,        //폭탄
    BATTLEAXE = 9,        //배틀악스
    VOODOO_DOLL = 10        //부두인형
}

public enum SHOP_FOCUS_KIND
{
    NORMAL = 0,
    MEAT = 1,
    COIN = 2,
    HEART = 3
}

public enum SHOP_PACKAGE_FOCUS_KIND
{
    BEGINNER,
    NOVICE,
    MASTER
}

public enum SKILL_TYPE
{
    ARROW,          //화살
    LOG,               //통나무
    THUNDER,        //번개
    MISSILE,        //미사일
    SOLDIER_GO,      //타운용 병사
}

public struct SOLDIER_PROPERTY
{
    public int _id;
    public int _level;
    public string _name;
    public ATK_TYPE _atkType;
    public float _range;
    public float _delay;
    public float _atk;
    public float _hp;
    public float _speed;
}

public enum SPECIAL_KIND
{
    CHARGING,
    BOSSCHARGING,
    WOLFSPEED,
    SOLDIERATK,
}

public enum STATUS
{
    IDLE,
    MOVE,
    KNOCKBACK,
    ATTACK,
    DEATH,
    THROW_START,
    THROW_LOOP,
    THROW_END,
    THROW_BOSS
}

public enum TOP_INFO_REFRESH_KIND
{
    CURRENT,
    SOLDIER_ALL,
    ALL
}

public struct Unit_Info
{
    public int _id;
    public int _viewIndex;
    public int _index;
    public int _listIndex;
    public string _name;
    /// <summary>
    /// The twelve suffixed name fields follow LANGUAGE from ENG to ITA in order; _name is the only
    /// one without a suffix.
    /// </summary>
    public string _name_eng;
    public string _name_esp;
    public string _name_fre;
    public string _name_dea;
    public string _name_por;
    public string _name_rus;
    public string _name_jap;
    public string _name_chn;
    public string _name_tha;
    public string _name_ids;
    public string _name_vit;
    public string _name_ita;
    public string _spritename;
    public float _atk;
    public float _hp;
    public PRICE_TYPE _priceType;
    public float _price;
    public int _level;
    public int _upgradePrice;
    public int _unlockWave;
    public float _upgradeAtk;
    public float _upgradeHp;
    public ATK_TYPE _property;
    public DECK_BUTTON _btnType;
    public CURRENT_SELECT _unitType;
    public int _equipIndex;
    public bool _isCurrentSelectItem;
}

public struct VIHICLE_PROPERTY
{
    public string _name;
    public float _atk;
    public string _prefab;
}

public struct WAVE_INFO
{
    public float _time;
    public string _line1;
    public string _line2;
    public string _line3;
    public string _line4;
    public string _line5;
    public float _windPower;
    public bool _isRandomLine;
    public uint _section;
}

public struct WOLF_PROPERTY
{
    public string _name;
    public ATK_TYPE _atkType;
    public float _range;
    public float _delay;
    public float _atk;
    public float _hp;
    public float _speed;
    public uint _vihicleId;
    public float _bossScale;
    public float _bossHp;
    public float _bossAtk;
    public float _bossSpeed;
    public int _bossThrowCount;
    public float _bossAtkDelay;
    public int _coin;
    public float _cancleTime;
    public string _bossPattern;
}
