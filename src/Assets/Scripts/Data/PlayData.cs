/*
 * Holds the player's progress, currencies, owned items and quest progress, with plain setters and
 * small helpers over the ownership dictionaries. Characters, weapons and houses are keyed by id
 * and map to a level. Soldiers can be owned in several copies, so each copy is keyed "id,idx", and
 * the five equipped slots hold such keys. Quest progress is a "step,complete" string per
 * "category,id". RefreshQuestInfo fills it from the quest table, UpdateQuest advances it and
 * RewardQuest closes it; the last two then call FireBaseDatabaseManager.SetQuestInfo. Init, or a
 * CPlayerData.MoveToData, must fill the dictionaries before any helper here uses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

// 플레이어 저장 데이터 (GameManager._playData). Writes come through FireBaseDatabaseManager, which mirrors them to Firebase.
public class PlayData
{
    #region Variables
    private const int _maxHeart = 5;
    private const int _soldierCount = 5;        // 병사 슬롯 / 같은 병사 최대 보유 수

    public string _userId;
    public int _tier;
    public int _currentWave;
    public int _bestScore;
    public int _tutorialIndex;
    public int _coin;
    public int _meat;
    public int _heart;
    public int _dailyCount;
    public long _heartTime;
    public long _freeCoinTime;
    public long _freeMeatTime;
    public long _dailyTime;
    public long _wolfKillCount;
    public double _tempWholePlayTime;

    public int _characterId;
    public int _weaponId;
    public int _houseId;
    public string[] _soldierIds;                                // "id,idx" x 5
    public Dictionary<int, int> _ownCharacterId;                // id -> level
    public Dictionary<int, int> _ownWeaponId;
    public Dictionary<int, int> _ownHouseId;
    public Dictionary<string, int> _ownSoldierId;               // "id,idx" -> level

    public Dictionary<string, long> _heartSendTime;             // friend id -> ticks
    public Dictionary<string, long> _heartRecieveTime;
    public Dictionary<string, long> _heartRequestTime;
    public Dictionary<string, string> _questInfo;               // "category,id" -> "step,complete(0|1)"

    public int _chargingSpeedUp;                                // 스페셜 카드 (%)
    public int _bossChargingIncrease;
    public int _wolfSpeedDown;
    public int _soldierAttackSpeedUp;

    public bool _isNoBanner;
    public bool _isNotification;
    public bool _isReview;
    public bool _isSynopsisShow;
    public bool _existTierUp;
    public bool _package1;
    public bool _package2;
    public bool _package3;

    /// <summary>
    /// Shared scratch buffer for keys and queries. Each user resets Length and takes ToString
    /// before the next reuse, so a returned key is a separate string that later calls do not
    /// change.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();
    #endregion

    #region Init
    // 신규 유저 데이터
    public void Init()
    {
        // A new account starts at tier 1 and wave 1 with 5 hearts. It owns item 1 of each kind at
        // level 1 and has it equipped, and its five soldier slots hold copies 0 to 4 of soldier 1.
        _userId = string.Empty;
        _tier = 1;
        _currentWave = 1;
        _bestScore = 0;
        _tutorialIndex = 0;
        _coin = 0;
        _meat = 0;
        _heart = _maxHeart;
        _dailyCount = 0;
        _heartTime = _freeCoinTime = _freeMeatTime = _dailyTime = 0;
        _wolfKillCount = 0;
        _tempWholePlayTime = 0;

        _characterId = _weaponId = _houseId = 1;
        _ownCharacterId = new Dictionary<int, int> { { 1, 1 } };
        _ownWeaponId = new Dictionary<int, int> { { 1, 1 } };
        _ownHouseId = new Dictionary<int, int> { { 1, 1 } };
        _ownSoldierId = new Dictionary<string, int>();
        _soldierIds = new string[_soldierCount];
        for (int i = 0; i < _soldierCount; i++)
        {
            // Slot i gets the key "1,i", for example "1,3" for slot 3. The same key is registered
            // as owned at level 1, so every equipped key has a level entry.
            _soldierIds[i] = string.Format("1,{0}", i);
            _ownSoldierId.Add(_soldierIds[i], 1);
        }

        _heartSendTime = new Dictionary<string, long>();
        _heartRecieveTime = new Dictionary<string, long>();
        _heartRequestTime = new Dictionary<string, long>();
        _questInfo = new Dictionary<string, string>();

        _chargingSpeedUp = _bossChargingIncrease = _wolfSpeedDown = _soldierAttackSpeedUp = 0;

        _isNoBanner = _isReview = _isSynopsisShow = _existTierUp = false;
        _package1 = _package2 = _package3 = false;
        _isNotification = true;
    }
    #endregion

    #region Setter
    public void SetUserId(string id) { _userId = id; }
    public void SetTier(int tier) { _tier = tier; }
    public void SetBestScore(int score) { _bestScore = score; }
    public void SetTutorialIndex(int index) { _tutorialIndex = index; }
    public void SetCoin(int coin) { _coin = coin; }
    public void SetMeat(int meat) { _meat = meat; }
    public void SetHeart(int heart) { _heart = heart; }
    public void SetHeartTime(long time) { _heartTime = time; }
    public void SetFreeCoinTime(long time) { _freeCoinTime = time; }
    public void SetFreeMeatTime(long time) { _freeMeatTime = time; }
    public void SetDailyTime(long time) { _dailyTime = time; }
    public void SetDailyCount(int count) { _dailyCount = count; }
    public void SetTempWholePlayTime(double time) { _tempWholePlayTime = time; }
    public void SetWolfKillCount(long count) { _wolfKillCount = count; }
    public void SetCharacterId(int id) { _characterId = id; }
    public void SetWeaponId(int id) { _weaponId = id; }
    public void SetHouseId(int id) { _houseId = id; }
    /// <summary>
    /// index is the slot, 0 to 4. ids must be an "id,idx" key; it is not checked against
    /// _ownSoldierId here.
    /// </summary>
    public void SetSoldierIds(string ids, int index) { _soldierIds[index] = ids; }
    public void SetPurchasePakcage1(bool value) { _package1 = value; }
    public void SetPurchasePakcage2(bool value) { _package2 = value; }
    public void SetPurchasePakcage3(bool value) { _package3 = value; }
    public void SetNoBanner(bool value) { _isNoBanner = value; }
    public void SetReview(bool value) { _isReview = value; }
    public void SetPushNotification(bool value) { _isNotification = value; }
    public void SetExistTierup(bool value) { _existTierUp = value; }
    public void SetViewSynopsis(bool value) { _isSynopsisShow = value; }
    public void SetSpecialOne(int value) { _chargingSpeedUp = value; }
    public void SetSpecialTwo(int value) { _bossChargingIncrease = value; }
    public void SetSpecialThree(int value) { _wolfSpeedDown = value; }
    public void SetSpecialFour(int value) { _soldierAttackSpeedUp = value; }

    public void SetCurrentWave(int wave) { _currentWave = wave; }

    /// <summary>
    /// The indexer adds a friend the first time and overwrites the time afterwards.
    /// </summary>
    public void SetHeartSendTime(string key, long time) { _heartSendTime[key] = time; }
    public void SetHeartRecieveTime(string key, long time) { _heartRecieveTime[key] = time; }
    public void SetHeartRequestTime(string key, long time) { _heartRequestTime[key] = time; }
    #endregion

    #region Unit
    /// <summary>
    /// Writing through the indexer sets level 1 whether or not the id was already owned, so calling
    /// this on an owned item resets its level.
    /// </summary>
    public void SetPurchaseCharacter(int id) { _ownCharacterId[id] = 1; }
    public void SetPurchaseWeapon(int id) { _ownWeaponId[id] = 1; }
    public void SetPurchaseHouse(int id) { _ownHouseId[id] = 1; }

    // 비어있는 첫 인덱스로 병사 추가, 인덱스 반환
    public int SetPurchaseSoldier(int id)
    {
        // Takes the lowest free copy index. Owning "2,0" and "2,2" gives idx 1 and adds "2,1" at
        // level 1. No upper bound is applied here; CanPurchase only looks at indices 0 to 4.
        int idx = 0;
        while (_ownSoldierId.ContainsKey(SoldierKey(id, idx)))
            idx++;
        _ownSoldierId.Add(SoldierKey(id, idx), 1);
        return idx;
    }

    /// <summary>
    /// ++ on an id that is not owned throws KeyNotFoundException, and so do the level getters
    /// below.
    /// </summary>
    public void SetCharacterUpgrade(int id) { _ownCharacterId[id]++; }
    public void SetWeaponUpgrade(int id) { _ownWeaponId[id]++; }
    public void SetHouseUpgrade(int id) { _ownHouseId[id]++; }
    public void SetSoldierUpgrade(int id, int index) { _ownSoldierId[SoldierKey(id, index)]++; }

    public bool IsOwnCharacter(int id) { return _ownCharacterId.ContainsKey(id); }
    public bool IsOwnWeapon(int id) { return _ownWeaponId.ContainsKey(id); }
    public bool CheckOwnWeapon(int id) { return _ownWeaponId.ContainsKey(id); }
    public bool IsOwnHouse(int id) { return _ownHouseId.ContainsKey(id); }
    public bool IsOwnSoldier(string key) { return _ownSoldierId.ContainsKey(key); }

    public bool CanPurchase(LEVEL_DATA_KIND kind, int id)
    {
        // PLAYER, WEAPON and HOME can be bought only when not yet owned. Any other kind falls
        // through to the soldier check, which allows a purchase while some copy index 0 to 4 is
        // free. Owning "3,0" to "3,4" returns false for id 3.
        switch (kind)
        {
            case LEVEL_DATA_KIND.PLAYER: return !IsOwnCharacter(id);
            case LEVEL_DATA_KIND.WEAPON: return !IsOwnWeapon(id);
            case LEVEL_DATA_KIND.HOME: return !IsOwnHouse(id);
        }
        for (int i = 0; i < _soldierCount; i++)
        {
            if (!_ownSoldierId.ContainsKey(SoldierKey(id, i)))
                return true;
        }
        return false;
    }

    public int GetSelectedCharacterLevel(int id) { return _ownCharacterId[id]; }
    public int GetSelectedWeaponLevel(int id) { return _ownWeaponId[id]; }
    public int GetSelectedHouseLevel(int id) { return _ownHouseId[id]; }
    public int GetSoldierLevel(int id, int index) { return _ownSoldierId[SoldierKey(id, index)]; }

    /// <summary>
    /// Parses the slot's "id,idx" key into an IDnIDX.
    /// </summary>
    public IDnIDX GetEquipSoldierIndex(int slot) { return ParseKey(_soldierIds[slot]); }

    public IDnIDX[] GetEquipSoldierToArray()
    {
        IDnIDX[] result = new IDnIDX[_soldierIds.Length];
        for (int i = 0; i < result.Length; i++)
            result[i] = ParseKey(_soldierIds[i]);
        return result;
    }

    /// <summary>
    /// Keeps only the ids, so two equipped copies of one soldier give the same number twice.
    /// </summary>
    public int[] GetEquipSoldierToInt()
    {
        int[] result = new int[_soldierIds.Length];
        for (int i = 0; i < result.Length; i++)
            result[i] = ParseKey(_soldierIds[i])._id;
        return result;
    }

    public IDnIDX[] GetOwnCharacterIdToArray() { return ToArray(_ownCharacterId); }
    public IDnIDX[] GetOwnWeaponIdToArray() { return ToArray(_ownWeaponId); }
    public IDnIDX[] GetOwnHouseIdToArray() { return ToArray(_ownHouseId); }

    public IDnIDX[] GetOwnSoldierToArray()
    {
        List<IDnIDX> result = new List<IDnIDX>();
        foreach (string key in _ownSoldierId.Keys)
            result.Add(ParseKey(key));
        return result.ToArray();
    }

    /// <summary>
    /// These dictionaries are keyed by id alone, so each entry gets idx 0, and the level is
    /// dropped.
    /// </summary>
    private IDnIDX[] ToArray(Dictionary<int, int> own)
    {
        List<IDnIDX> result = new List<IDnIDX>();
        foreach (int id in own.Keys)
            result.Add(new IDnIDX(id, 0));
        return result.ToArray();
    }

    private string SoldierKey(int id, int index)
    {
        _sb.Length = 0;
        return _sb.AppendFormat("{0},{1}", id, index).ToString();
    }

    private IDnIDX ParseKey(string key)
    {
        // A key without a comma throws IndexOutOfRangeException, and a non-numeric part throws
        // FormatException.
        string[] split = key.Split(',');
        return new IDnIDX(Convert.ToInt32(split[0]), Convert.ToInt32(split[1]));
    }
    #endregion

    #region Quest
    // 퀘스트 테이블의 모든 퀘스트 진행 정보 채우기
    public void RefreshQuestInfo()
    {
        // Adds "0,0" (no progress, not rewarded) for each quest row not yet tracked. Existing
        // entries keep their progress, and keys whose rows have gone remain. Nothing is sent to
        // Firebase from here.
        List<Hashtable> data = SingletonMonoBehaviour<GameData>.Instance.GetGameData("select * from quest");
        for (int i = 0; i < data.Count; i++)
        {
            _sb.Length = 0;
            // category and id are formatted from the row's values. The result must match the keys
            // that UpdateQuest and RewardQuest build from their int arguments.
            _sb.AppendFormat("{0},{1}", data[i]["category"], data[i]["id"]);
            if (!_questInfo.ContainsKey(_sb.ToString()))
                _questInfo.Add(_sb.ToString(), "0,0");
        }
    }

    // 카테고리의 완료 안 된 퀘스트 진행 + count
    public void UpdateQuest(int category, int count)
    {
        List<string> keys = new List<string>();
        List<int> steps = new List<int>();

        _sb.Length = 0;
        List<Hashtable> data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from quest WHERE category = '{0}'", category).ToString());
        for (int i = 0; i < data.Count; i++)
        {
            _sb.Length = 0;
            string key = _sb.AppendFormat("{0},{1}", category, data[i]["id"]).ToString();
            int step = 0;
            // A rewarded quest ("step,1") is skipped. Otherwise progress grows by count, starting
            // from 0 for an untracked key, so "3,0" with count 2 becomes "5,0". Progress is not
            // capped at the quest's target.
            if (_questInfo.ContainsKey(key))
            {
                string[] value = _questInfo[key].Split(',');
                if (value[1].Equals("1"))
                    continue;
                step = Convert.ToInt32(value[0]);
            }
            step += count;
            _questInfo[key] = string.Format("{0},0", step);
            keys.Add(key);
            steps.Add(step);
        }

        // SetQuestInfo runs once per call, even when no quest changed. The changed keys and steps
        // reach the UI only when a UIQuest instance exists.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetQuestInfo();
        if (null != SingletonMonoBehaviour<UIQuest>.Instance)
            SingletonMonoBehaviour<UIQuest>.Instance.CheckNewReward(keys, steps);
    }

    // 보상 받기: 목표 달성 + 미완료일 때 완료 처리
    public bool RewardQuest(int category, int id)
    {
        _sb.Length = 0;
        // The key is taken as a string before _sb is reset for the query.
        string key = _sb.AppendFormat("{0},{1}", category, id).ToString();
        if (!_questInfo.ContainsKey(key))
            return false;

        string[] value = _questInfo[key].Split(',');
        _sb.Length = 0;
        List<Hashtable> data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from quest WHERE category = '{0}' AND id = '{1}'", category, id).ToString());
        // Refuses when the quest is already rewarded, when its row is missing, or while progress
        // is below the table's step. With step 5, "4,0" returns false, and "5,0" becomes "5,1" and
        // returns true.
        if (value[1].Equals("1") || data.Count == 0 || Convert.ToInt32(value[0]) < Convert.ToInt32(data[0]["step"].ToString()))
            return false;

        _questInfo[key] = string.Format("{0},1", value[0]);
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetQuestInfo();
        return true;
    }
    #endregion
}
