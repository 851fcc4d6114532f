/*
 * Keeps player progress in a Firebase Realtime Database and mirrors each change into GameManager's
 * local play data. Init checks the Firebase dependencies. InitializeFirebase then caches the root
 * reference, subscribes to ChildChanged and, when FaceBookManager reports a login, builds the
 * per-user path "Users/{uid}" from FireBaseAuthManager's user. LoadPlayData reads that user node
 * once and creates it from local data on first use, while GetPublicData reads the shared "Public"
 * node for the ad delay and the daily reward table. The setters show GameManager's loading state,
 * put full-path keys into the shared _updateData map, send it through UpdateData when logged in,
 * and most of them also update local play data. InitializeFirebase has to run before any load or
 * set call, because those calls use _reference and _playDataPath.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using SimpleJSON;

/// <summary>
/// A singleton component. Its Awake and OnDestroy overrides chain to the SingletonMonoBehaviour
/// base, so the base setup and teardown still run.
/// </summary>
public class FireBaseDatabaseManager : SingletonMonoBehaviour <FireBaseDatabaseManager>
{
    /// <summary>
    /// Root DatabaseReference, assigned once in InitializeFirebase. It is null until then, so a
    /// read or write made before initialization throws a NullReferenceException.
    /// </summary>
    private DatabaseReference _reference;

    // Database Path
    private const string _rootPath = "Users";               // 유저아이디들을 담고있는 루트
    /// <summary>
    /// Absolute path of the signed-in user's node, such as "Users/abc" for uid "abc". Every setter
    /// prefixes its key with it, and PlayDataPath sets it only when a login is present during
    /// InitializeFirebase.
    /// </summary>
    private string _playDataPath;                           // 플레이데이터위치 ex) Users/테스트 유저아이디/{보유}
    /// <summary>
    /// Shared node read by GetPublicData. Its children "admobdelay", "dailyreward" and "dailycount"
    /// feed _admobDelay and _dailyInfo.
    /// </summary>
    private const string _publicPath = "Public";

    // PlayData Key
    private const string _tempWholePlayTime = "_tempWholePlayTime";
    /// <summary>
    /// Child key names under the user node. A setter joins one to _playDataPath, so _coin becomes
    /// "Users/abc/_coin". The _own* and _heart*Time keys hold a JSON string of a whole dictionary
    /// rather than a nested object.
    /// </summary>
    private const string _characterId = "_characterId";
    private const string _weaponId = "_weaponId";
    private const string _houseId = "_houseId";
    private const string _ownCharacterId = "_ownCharacterId";
    private const string _ownWeaponId = "_ownWeaponId";
    private const string _ownHouseId = "_ownHouseId";
    private const string _ownSoldierId = "_ownSoldierId";
    private const string _userId = "_userId";
    private const string _tutorialIndex = "_tutorialIndex";
    private const string _tier = "_tier";
    private const string _coin = "_coin";
    private const string _meat = "_meat";
    private const string _heart = "_heart";
    private const string _bestScore = "_bestScore";
    private const string _currentWave = "_currentWave";
    /// <summary>
    /// Soldier slots are stored one child per slot index, so slot 2 lives at
    /// "Users/abc/_soldierIds/2".
    /// </summary>
    private const string _soldierIds = "_soldierIds";
    /// <summary>
    /// Written by UpdateData into every batch it sends, so each remote change also refreshes this
    /// timestamp.
    /// </summary>
    private const string _saveTime = "_saveTime";
    private const string _heartTime = "_heartTime";
    private const string _freeCoinTime = "_freeCoinTime";
    private const string _freeMeatTime = "_freeMeatTime";
    private const string _dailyTime = "_dailyTime";
    private const string _dailyCount = "_dailyCount";
    private const string _questInfo = "_questInfo";
    private const string _heartSendTime = "_heartSendTime";
    private const string _heartRecieveTime = "_heartRecieveTime";
    private const string _heartRequestTime = "_heartRequestTime";
    private const string _isSynopsisShow = "_isSynopsisShow";
    private const string _isNotification = "_isNotification";
    private const string _existTierUp = "_existTierUp";
    private const string _package1 = "_package1";
    private const string _package2 = "_package2";
    private const string _package3 = "_package3";
    private const string _isNoBanner = "_isNoBanner";
    private const string _isReview = "_isReview";
    private const string _wolfKillCount = "_wolfKillCount";
    private const string _chargingSpeedUp = "_chargingSpeedUp";
    private const string _bossChargingIncrease = "_bossChargingIncrease";
    private const string _wolfSpeedDown = "_wolfSpeedDown";
    private const string _soldierAttackSpeedUp = "_soldierAttackSpeedUp";

    /// <summary>
    /// Callback of the most recent LoadPlayData call. Only one pending load is tracked, so a second
    /// call before the first finishes replaces the target that OnLoadPlayData invokes.
    /// </summary>
    private Action<object, bool> _action;

    /// <summary>
    /// Firebase auth uid, set in InitializeFirebase when logged in. It is the child key under
    /// "Users" for WriteUser and LoadPlayData.
    /// </summary>
    private string _userIdValue;                                                // 유저 아이디
    /// <summary>
    /// Reused buffer for the dictionary JSON. Each user resets Length to 0 before appending, so no
    /// text is left over from an earlier call.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();
    /// <summary>
    /// Pending path-to-value map shared by all setters and sent whole by UpdateData. Entries are
    /// removed only when ChildChanged clears the map, so until then a later UpdateData resends the
    /// earlier keys together with the new ones.
    /// </summary>
    private Dictionary<string, object> _updateData = new Dictionary<string, object>();

    /// <summary>
    /// Records that ChildChanged was subscribed. OnDestroy unsubscribes only when this is true,
    /// which also means _reference is non-null at that point.
    /// </summary>
    private bool _isEventAdded;

    /// <summary>
    /// Stays UnavailableOther until Init runs CheckDependencies.
    /// </summary>
    private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    /// <summary>
    /// Delay value exposed to other code. It starts at 3 in Awake, may be replaced from
    /// Public/admobdelay, and is set back to 3 if that read fails.
    /// </summary>
    public int _admobDelay { get; private set; }

    /// <summary>
    /// Daily reward table. It is filled either from the Public node or from SetLocalDaily, and it
    /// is null until one of them runs.
    /// </summary>
    public DAILY_INFO[] _dailyInfo { get; private set; }
    /// <summary>
    /// Becomes true only after _dailyInfo has been fully filled, so callers can poll it before
    /// reading the table.
    /// </summary>
    public bool _dailyInfoComplete { get; private set; }


    protected override void Awake()
    {
        base.Awake ();

        // Default delay set at startup so the value is usable before GetPublicData completes or
        // when that read fails.
        _admobDelay = 3;
    }

    public void Init()
    {
        // Sets the database URL that Firebase uses when running inside the Unity editor, before
        // any database instance is requested below.
        FirebaseEditorExtensions.SetEditorDatabaseUrl (FirebaseApp.DefaultInstance,"https://YOUR-FIREBASE-PROJECT.firebaseio.com/");

        // CheckDependencies runs synchronously. If the dependencies are available, initialization
        // happens at once. Otherwise FixDependenciesAsync tries to repair them and the status is
        // checked again inside the continuation.
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            // The continuation is scheduled on the synchronization context captured here. When
            // Init is called from Unity's main thread, InitializeFirebase therefore runs on that
            // thread too.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    // Runs only when the repair succeeded. If the status is still not Available,
                    // nothing is initialized and _reference stays null.
                    InitializeFirebase();
                }
                else
                {
                    // Firebase Unity SDK is not safe to use here.
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        else
        {
            InitializeFirebase();
        }
    }

    /// <summary>
    /// Prepares the database handle and the user path. Both branches of Init call it once the
    /// dependencies are available.
    /// </summary>
    void InitializeFirebase()
    {
        // Keeps an existing reference on a repeated call instead of requesting a new one.
        if(_reference == null)
        {
            _reference = FirebaseDatabase.DefaultInstance.RootReference;
        }

        // After this line, a change to any direct child of the root raises ChildChanged, which
        // empties the pending update map.
        _reference.ChildChanged += this.ChildChanged;
        _isEventAdded = true;

        // The user path is built only when FaceBookManager reports a login at this moment. The uid
        // comes from FireBaseAuthManager's current user.
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _userIdValue = SingletonMonoBehaviour<FireBaseAuthManager>.Instance._user.UserId;

            PlayDataPath (_userIdValue);
        }
    }

    /// <summary>
    /// Ignores the event arguments and only clears _updateData. Keys that were already sent are
    /// dropped from the map after the server reports a change.
    /// </summary>
    private void ChildChanged(object sender, ChildChangedEventArgs e) {
        _updateData.Clear();
    }

    /// <summary>
    /// Serializes the whole local play data through the CPlayerData wrapper with JsonUtility.
    /// SetRawJsonValueAsync then replaces the entire "Users/{uid}" node with it. The returned task
    /// is not awaited, so the caller continues before the write finishes.
    /// </summary>
    public void WriteUser()
    {
        CPlayerData playerData = new CPlayerData(SingletonMonoBehaviour<GameManager>.Instance._playData);
        string json = JsonUtility.ToJson(playerData);

        _reference.Child(_rootPath).Child(_userIdValue).SetRawJsonValueAsync(json);
    }

    private void PlayDataPath(string uId)
    {
        // Joins the root and the uid with "/". With uid "abc" this gives "Users/abc".
        _playDataPath = string.Format ("{0}/{1}" ,_rootPath, uId);
    }

    /// <summary>
    /// Logged in: reads the user node asynchronously and reports the result in OnLoadPlayData.
    /// Logged out: wraps the local play data and invokes the callback synchronously with isFirst
    /// false before this method returns.
    /// </summary>
    public void LoadPlayData (Action<object, bool> action)
    {
        _action = action;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // The continuation runs on the captured synchronization context, so OnLoadPlayData and
            // the caller's callback run on the calling thread.
            _reference.Child(_rootPath).Child(_userIdValue).GetValueAsync().ContinueWith(OnLoadPlayData, TaskScheduler.FromCurrentSynchronizationContext());
        } else {
            CPlayerData data = new CPlayerData (SingletonMonoBehaviour<GameManager>.Instance._playData);
            _action.Invoke (data, false);
        }
    }

    void OnLoadPlayData(Task<DataSnapshot> task)
    {
        // A faulted read gives the callback null data and false, so the callback has to handle a
        // null first argument.
        if (task.IsFaulted)
        {
            _action.Invoke (null, false);
        }
        else if (task.IsCompleted)
        {
            // The first argument of the callback is the data, and the second is true only when the
            // remote node did not exist yet.
            CPlayerData data = null;
            bool isFirst = false;

            // A null value means nothing is stored under this uid yet. The local play data is
            // uploaded in full by WriteUser and returned as first-time data.
            if (task.Result.Value == null)
            {
                WriteUser ();
                data = new CPlayerData(SingletonMonoBehaviour<GameManager>.Instance._playData);
                isFirst = true;
            }
            else
            {
                // JsonUtility copies the matching JSON keys into the CPlayerData fields. Fields
                // missing from the JSON keep their default values.
                data = JsonUtility.FromJson<CPlayerData> (task.Result.GetRawJsonValue ());
            }

            // The callback is not called directly. It is handed to GameManager.SavePlayInfo, which
            // decides when it runs, and the lambda ignores its own argument and passes the
            // captured data and isFirst.
            SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo (e => _action.Invoke (data, isFirst));
        }
    }

    /// <summary>
    /// Reads the shared Public node. Unlike LoadPlayData, this passes no TaskScheduler, so
    /// OnPublicData runs wherever the default scheduler places it. It only assigns fields of this
    /// object.
    /// </summary>
    public void GetPublicData()
    {
        _reference.Child(_publicPath).GetValueAsync().ContinueWith(OnPublicData);
    }

    void OnPublicData(Task<DataSnapshot> task)
    {
        // On failure, the default delay is restored and the built-in reward table is used, so
        // _dailyInfoComplete still becomes true.
        if (task.IsFaulted)
        {
            _admobDelay = 3;
            SetLocalDaily ();
        }
        else
        {
            // Parses the raw JSON of the Public node with SimpleJSON so its keys can be read by
            // name.
            var json = JSON.Parse (task.Result.GetRawJsonValue ());

            // The delay changes only when "admobdelay" has non-empty text. Convert.ToInt32 turns
            // "5" into 5 and throws on text that is not numeric.
            if (!string.IsNullOrEmpty (json ["admobdelay"].Value))
            {
                _admobDelay = Convert.ToInt32 (json ["admobdelay"].Value);
            }

            // The table is built only when this check passes. Otherwise _dailyInfo and
            // _dailyInfoComplete keep their earlier values and SetLocalDaily is not called.
            if (json ["dailycount"].Value != null && json ["dailyreward"].Value != null)
            {
                // The table length follows the "dailyreward" array. Entry i pairs dailyreward[i]
                // as the item with dailycount[i] as the count, so [0,1] with [500,10] gives
                // {0,500} and {1,10}.
                _dailyInfo = new DAILY_INFO[json ["dailyreward"].Count];

                for (int i = 0; i < json ["dailyreward"].Count; i++)
                {
                    DAILY_INFO daily = new DAILY_INFO ();
                    daily._dailyItem = Convert.ToInt32 (json ["dailyreward"] [i].Value);
                    daily._dailyCount = Convert.ToInt32 (json ["dailycount"] [i].Value);
                    _dailyInfo [i] = daily;
                }

                // Set only after every entry is filled, so a reader that polls the flag sees a
                // complete table.
                _dailyInfoComplete = true;
            }
        }
    }

    /// <summary>
    /// Built-in reward table of nine entries, used when the Public read fails. Each entry has item
    /// 0 or 1 and a fixed count, and entries 0 to 8 fill the array in order.
    /// </summary>
    void SetLocalDaily()
    {
        _dailyInfo = new DAILY_INFO[9];
        DAILY_INFO daily = new DAILY_INFO ();
        daily._dailyItem = 0;
        daily._dailyCount = 500;
        _dailyInfo [0] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 0;
        daily._dailyCount = 1000;
        _dailyInfo [1] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 1;
        daily._dailyCount = 10;
        _dailyInfo [2] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 0;
        daily._dailyCount = 1000;
        _dailyInfo [3] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 0;
        daily._dailyCount = 2000;
        _dailyInfo [4] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 1;
        daily._dailyCount = 30;
        _dailyInfo [5] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 0;
        daily._dailyCount = 2000;
        _dailyInfo [6] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 0;
        daily._dailyCount = 5000;
        _dailyInfo [7] = daily;

        daily = new DAILY_INFO ();
        daily._dailyItem = 1;
        daily._dailyCount = 50;
        _dailyInfo [8] = daily;

        // Marks the fallback table as ready, in the same way as a successful remote load.
        _dailyInfoComplete = true;
    }

    /// <summary>
    /// 총 플레이 타임.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetTempWholePlayTime(double value)
    {
        // Setter pattern: show loading, queue the path and value and send them when logged in,
        // update local play data, then hide loading. The remote write is not awaited, so
        // OffLoading runs before the server confirms it.
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // Writes, for example, "Users/abc/_tempWholePlayTime" with the double value unchanged.
            _updateData[string.Format("{0}/{1}", _playDataPath, _tempWholePlayTime)] = value;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetTempWholePlayTime (value);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// Overwrites the selected character id remotely and locally. Unlike the purchase methods, it
    /// takes the value from the argument rather than reading it back from play data.
    /// </summary>
    public void SetCharacterId(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _characterId)] = id;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetCharacterId (id);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetWeaponId(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _weaponId)] = id;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetWeaponId (id);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetHouseId(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _houseId)] = id;
            UpdateData ();
        }
        // The local value is set after queuing the remote write. The order has no effect here
        // because both use the same argument.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHouseId (id);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 병사 장착.
    /// </summary>
    /// <param name="ids">Identifiers.</param>
    /// <param name="index">Index.</param>
    public void SetSoldierIds(string ids, int index)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // The slot index becomes a path segment. Index 1 writes only
            // "Users/abc/_soldierIds/1", and the other slots stay as they are.
            _updateData[string.Format("{0}/{1}/{2}", _playDataPath, _soldierIds, index)] = ids;
            UpdateData ();
        }

        // The same ids and index are passed to the local data, so the local and remote slots
        // match.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetSoldierIds (ids, index);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 캐릭터 구매 .
    /// </summary>
    public void SetPurchaseCharacter(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The local purchase runs first because the upload below reads the updated owned-character
        // dictionary back from _playData.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchaseCharacter (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            // JsonUtility cannot serialize a Dictionary directly, so the owned-character
            // dictionary is passed into Serialization<int,int> and that wrapper is serialized. The
            // result is stored as a JSON string at the key.
            _sb.Append(JsonUtility.ToJson (new Serialization<int , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownCharacterId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownCharacterId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 무기 구매.
    /// </summary>
    public void SetPurchaseWeapon(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The weapon purchase also updates local data first, then uploads the whole owned-weapon
        // dictionary.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchaseWeapon (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<int , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownWeaponId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownWeaponId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 하우스 구매.
    /// </summary>
    public void SetPurchaseHouse(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The house purchase follows the same order: local update, then the full owned-house
        // dictionary as one JSON string.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchaseHouse (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<int , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownHouseId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownHouseId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 병사 구매 .
    /// </summary>
    /// <returns>The purchase soldier.</returns>
    /// <param name="id">Identifier.</param>
    public int SetPurchaseSoldier(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The return value comes only from the local SetPurchaseSoldier and is not affected by the
        // remote write.
        int result = SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchaseSoldier (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            // Owned soldiers use string keys, so Serialization<string,int> is used. The whole map
            // replaces the "_ownSoldierId" value.
            _sb.Append(JsonUtility.ToJson (new Serialization<string , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownSoldierId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownSoldierId)] = _sb.ToString ();

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();

        return result;
    }

    /// <summary>
    /// 캐릭터 업그레이드 .
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetCharacterUpgrade(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Upgrades change the same owned-character dictionary that purchases use, so the whole map
        // is uploaded again to "_ownCharacterId".
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetCharacterUpgrade (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<int , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownCharacterId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownCharacterId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 무기 업그레이드.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetWeaponUpgrade(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The weapon upgrade re-uploads the full owned-weapon dictionary after the local change.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetWeaponUpgrade (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<int , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownWeaponId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownWeaponId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 하우스 업그레이드.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetHouseUpgrade(int id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The house upgrade re-uploads the full owned-house dictionary after the local change.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHouseUpgrade (id);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<int , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownHouseId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownHouseId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 병사 업그레이드.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="index">Index.</param>
    public void SetSoldierUpgrade(int id, int index)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The local upgrade takes both id and index, but the upload sends the entire owned-soldier
        // map, not just that soldier.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetSoldierUpgrade (id, index);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<string , int> (SingletonMonoBehaviour<GameManager>.Instance._playData._ownSoldierId)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _ownSoldierId)] = _sb.ToString ();
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 발송 하트 타임 세팅.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="time">Time.</param>
    public void SetHeartSendTime(string key, long time)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Stores the time under the given key in the local dictionary, then uploads the whole
        // dictionary as JSON through Serialization<string,long>.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHeartSendTime (key, time);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<string , long> (SingletonMonoBehaviour<GameManager>.Instance._playData._heartSendTime)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _heartSendTime)] = _sb.ToString();;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 받은 하트 타임 세팅.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="time">Time.</param>
    public void SetHeartRecieveTime(string key, long time)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Same flow for received hearts: local dictionary entry first, then the full
        // "_heartRecieveTime" map.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHeartRecieveTime (key, time);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<string , long> (SingletonMonoBehaviour<GameManager>.Instance._playData._heartRecieveTime)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _heartRecieveTime)] = _sb.ToString();;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 요청 하트 타임 세팅.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="time">Time.</param>
    public void SetHeartRequestTime(string key, long time)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Same flow for requests: local dictionary entry first, then the full "_heartRequestTime"
        // map.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHeartRequestTime (key, time);

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            _sb.Append(JsonUtility.ToJson (new Serialization<string , long> (SingletonMonoBehaviour<GameManager>.Instance._playData._heartRequestTime)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _heartRequestTime)] = _sb.ToString();;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }
    /// <summary>
    /// 패키지 중복 구매 확인.
    /// </summary>
    public void PurchasePackage1(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Package flags are stored as plain booleans at "_package1" to "_package3", locally first
        // and then remotely.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchasePakcage1 (value);
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _package1)] = value;

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void PurchasePackage2(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchasePakcage2 (value);
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _package2)] = value;

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void PurchasePackage3(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPurchasePakcage3 (value);
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _package3)] = value;

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 광고 제거.
    /// </summary>
    public void SetNoBanner(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The no-banner flag is stored locally and, when logged in, written as a boolean to
        // "_isNoBanner".
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetNoBanner (value);
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _isNoBanner)] = value;

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 리뷰 체크 확인  ( 리뷰 없을시 구글, 앱스토어 안가고 인앱으로 보상 지급).
    /// </summary>
    public void SetReview(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The review flag is stored locally and, when logged in, written as a boolean to
        // "_isReview".
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetReview (value);
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _isReview)] = value;

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetWolfKillCount(long value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The argument is a delta added to the current count. A count of 10 and a value of 3 store
        // 13, and that updated total is read back and sent.
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetWolfKillCount (SingletonMonoBehaviour<GameManager>.Instance._playData._wolfKillCount + value);
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _wolfKillCount)] = SingletonMonoBehaviour<GameManager>.Instance._playData._wolfKillCount;

            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetNotification(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // These boolean setters queue the remote write before the local update. Both use the
        // argument directly, so the order does not change the stored values.
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _isNotification)] = value;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetPushNotification (value);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetExistTierup(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _existTierUp)] = value;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetExistTierup (value);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetViewSynopsis(bool value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _isSynopsisShow)] = value;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetViewSynopsis (value);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetQuestInfo()
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _sb.Length = 0;
            // Uploads the local _questInfo dictionary as it stands. This method does not change
            // local play data, so the local dictionary must already hold the change.
            _sb.Append(JsonUtility.ToJson (new Serialization<string , string> (SingletonMonoBehaviour<GameManager>.Instance._playData._questInfo)));
            _updateData[string.Format("{0}/{1}", _playDataPath, _questInfo)] = _sb.ToString();;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 아이디 세팅.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetUserId(string id)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // Writes the id string as given to "_userId". It is separate from the auth uid used in
            // the path.
            _updateData[string.Format("{0}/{1}", _playDataPath, _userId)] = id;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetUserId (id);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 튜토리얼 인덱스 세팅.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetTutorialIndex(int index)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // The tutorial index is an absolute value and overwrites the previous one remotely and
            // locally.
            _updateData[string.Format("{0}/{1}", _playDataPath, _tutorialIndex)] = index;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetTutorialIndex (index);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 티어 세팅.
    /// </summary>
    /// <param name="tier">Tier.</param>
    public void SetTier(int tier)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // The tier is an absolute value and overwrites the previous one.
            _updateData[string.Format("{0}/{1}", _playDataPath, _tier)] = tier;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetTier (tier);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 고기 세팅.
    /// </summary>
    /// <param name="meat">Meat.</param>
    public void SetMeat(int meat)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Adds the argument to the current amount. Meat 100 with an argument of -30 stores 70 both
        // remotely and locally, and no bound is applied here.
        int value = SingletonMonoBehaviour<GameManager>.Instance._playData._meat + meat;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _meat)] = value;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetMeat (value);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 코인 세팅.
    /// </summary>
    /// <param name="coin">Coin.</param>
    public void SetCoin(int coin)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Coins use the same delta rule. Coin 500 with an argument of 200 stores 700 in both
        // places.
        int value = SingletonMonoBehaviour<GameManager>.Instance._playData._coin + coin;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _coin)] = value;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetCoin (value);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 하트 세팅.
    /// </summary>
    /// <param name="heart">Heart.</param>
    public void SetHeart(int heart)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Hearts use the same delta rule: the current count plus the argument is written
        // everywhere.
        int value = SingletonMonoBehaviour<GameManager>.Instance._playData._heart + heart;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _heart)] = value;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHeart (value);

        // Runs after the local heart count is updated, so the lobby's heart-charge check sees the
        // new value.
        SingletonMonoBehaviour<LobbyManager>.Instance.CheckHeartCharge ();

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 스팩셜 아이템1.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetSpecialOne(int value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Adds the argument to the current "_chargingSpeedUp" amount and stores the total, so 2
        // plus 1 writes 3.
        int setValue = SingletonMonoBehaviour<GameManager>.Instance._playData._chargingSpeedUp + value;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _chargingSpeedUp)] = setValue;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetSpecialOne (setValue);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 스팩셜 아이템2.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetSpecialTwo(int value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Delta rule applied to "_bossChargingIncrease".
        int setValue = SingletonMonoBehaviour<GameManager>.Instance._playData._bossChargingIncrease + value;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _bossChargingIncrease)] = setValue;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetSpecialTwo (setValue);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 스팩셜 아이템3.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetSpecialThree(int value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Delta rule applied to "_wolfSpeedDown".
        int setValue = SingletonMonoBehaviour<GameManager>.Instance._playData._wolfSpeedDown + value;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _wolfSpeedDown)] = setValue;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetSpecialThree (setValue);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 스팩셜 아이템4.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetSpecialFour(int value)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // Delta rule applied to "_soldierAttackSpeedUp".
        int setValue = SingletonMonoBehaviour<GameManager>.Instance._playData._soldierAttackSpeedUp + value;

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _soldierAttackSpeedUp)] = setValue;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetSpecialFour (setValue);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }
    /// <summary>
    /// 최고 점수 세팅.
    /// </summary>
    /// <param name="score">Score.</param>
    public void SetBestScore(int score)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // Writes the score as given. This method does not compare it with the previous best.
            _updateData[string.Format("{0}/{1}", _playDataPath, _bestScore)] = score;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetBestScore (score);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 현재 웨이브 세팅.
    /// </summary>
    /// <param name="wave">Wave.</param>
    public void SetCurrentWave(int wave)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // The wave number overwrites the stored value directly.
            _updateData[string.Format("{0}/{1}", _playDataPath, _currentWave)] = wave;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetCurrentWave (wave);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 현재 하트 충전 도는(돌은) 시간 세팅. 
    /// </summary>
    /// <param name="heartChargingStartTime">Heart charging start time.</param>
    public void SetHeartTime(long heartChargingStartTime)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        // The only setter that also requires a non-empty uid. Without one, the remote write is
        // skipped but the local time is still stored.
        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn && !string.IsNullOrEmpty(_userIdValue))
        {
            _updateData[string.Format("{0}/{1}", _playDataPath, _heartTime)] = heartChargingStartTime;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetHeartTime (heartChargingStartTime);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 코인 충전 쿨타임 세팅.
    /// </summary>
    /// <param name="freeCoinTime">Free coin time.</param>
    public void SetFreeCoinTime(long freeCoinTime)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // Stores the free-coin time as a long, remotely when logged in and always locally.
            _updateData[string.Format("{0}/{1}", _playDataPath, _freeCoinTime)] = freeCoinTime;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetFreeCoinTime (freeCoinTime);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    public void SetDailyTimenCount(long time, int count)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // Both daily keys go into the map together, so a single UpdateChildrenAsync call sends
            // them along with the save time.
            _updateData[string.Format("{0}/{1}", _playDataPath, _dailyTime)] = time;
            _updateData[string.Format("{0}/{1}", _playDataPath, _dailyCount)] = count;
            UpdateData ();
        }

        SingletonMonoBehaviour<GameManager>.Instance._playData.SetDailyTime (time);
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetDailyCount (count);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    /// <summary>
    /// 고기 충전 쿨타임 세팅.
    /// </summary>
    /// <param name="freeMeatTime">Free meat time.</param>
    public void SetFreeMeatTime(long freeMeatTime)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoading ();

        if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
        {
            // Stores the free-meat time as a long, remotely when logged in and always locally.
            _updateData[string.Format("{0}/{1}", _playDataPath, _freeMeatTime)] = freeMeatTime;
            UpdateData ();
        }
        SingletonMonoBehaviour<GameManager>.Instance._playData.SetFreeMeatTime (freeMeatTime);

        SingletonMonoBehaviour<GameManager>.Instance.OffLoading ();
    }

    // 라지 데이터 변경시 사용 (타임라인, 하트) -> 2017.12.15 돈 데이터 변경될때도 사용
    private void UpdateData()
    {   
        // Local-clock DateTime ticks, in 100-nanosecond units, are added to every batch as the
        // save time.
        _updateData[string.Format("{0}/{1}", _playDataPath, _saveTime)] = System.DateTime.Now.Ticks;

        // UpdateChildrenAsync treats each key as a path from the root and writes only those
        // locations, leaving sibling values untouched. The task is not awaited.
        _reference.UpdateChildrenAsync(_updateData);
    }

    protected override void OnDestroy()
    {
        // Unsubscribes only when the handler was added, so _reference is known to be non-null
        // here. The base OnDestroy runs last.
        if (_isEventAdded) 
        {
            _reference.ChildChanged -= ChildChanged;
        }
        base.OnDestroy ();
    }

}
