/*
 * Holds a flat, JsonUtility-friendly copy of PlayData, used both for saving and for setting a
 * local record beside the server one. The PlayData constructor copies each value, clones the
 * soldier slot array, writes every dictionary as a Serialization JSON string and stamps _saveTime
 * with the current time. MoveToData runs the other way and parses those strings back into new
 * dictionaries. A record therefore goes PlayData, then CPlayerData, then JsonUtility.ToJson text,
 * and returns through FromJson and MoveToData. _saveTime exists only here and is never written
 * back to PlayData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// PlayData as saved (JsonUtility) locally and at Firebase Users/{uid}: the field names are FireBaseDatabaseManager's keys,
// dictionaries are JSON strings of Serialization<TKey, TValue>.
[Serializable]
public class CPlayerData
{
    #region Variables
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
    public long _saveTime;
    public double _tempWholePlayTime;

    public int _characterId;
    public int _weaponId;
    public int _houseId;
    public string[] _soldierIds;
    public string _ownCharacterId;
    public string _ownWeaponId;
    public string _ownHouseId;
    public string _ownSoldierId;

    public string _heartSendTime;
    public string _heartRecieveTime;
    public string _heartRequestTime;
    public string _questInfo;

    public int _chargingSpeedUp;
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
    #endregion

    public CPlayerData() { }

    public CPlayerData(PlayData data)
    {
        _userId = data._userId;
        _tier = data._tier;
        _currentWave = data._currentWave;
        _bestScore = data._bestScore;
        _tutorialIndex = data._tutorialIndex;
        _coin = data._coin;
        _meat = data._meat;
        _heart = data._heart;
        _dailyCount = data._dailyCount;
        _heartTime = data._heartTime;
        _freeCoinTime = data._freeCoinTime;
        _freeMeatTime = data._freeMeatTime;
        _dailyTime = data._dailyTime;
        _wolfKillCount = data._wolfKillCount;
        // Taken from the clock, not from PlayData. Ticks are 100-nanosecond units of local time,
        // so later snapshots carry larger values while the device clock runs forward.
        _saveTime = DateTime.Now.Ticks;
        _tempWholePlayTime = data._tempWholePlayTime;

        _characterId = data._characterId;
        _weaponId = data._weaponId;
        _houseId = data._houseId;
        // Clone copies the slot array, so a later SetSoldierIds on the live PlayData leaves this
        // snapshot unchanged. The strings inside are immutable and can be shared. A null array in
        // PlayData throws here.
        _soldierIds = (string[])data._soldierIds.Clone();
        // ToJson triggers Serialization.OnBeforeSerialize, which lists the dictionary's entries.
        // Owning character 1 at level 1 and character 3 at level 2 gives, for example,
        // {"keys":[1,3],"values":[1,2]}.
        _ownCharacterId = JsonUtility.ToJson(new Serialization<int, int>(data._ownCharacterId));
        _ownWeaponId = JsonUtility.ToJson(new Serialization<int, int>(data._ownWeaponId));
        _ownHouseId = JsonUtility.ToJson(new Serialization<int, int>(data._ownHouseId));
        _ownSoldierId = JsonUtility.ToJson(new Serialization<string, int>(data._ownSoldierId));

        // The same pattern applies to the friend heart timers and quest progress. Each dictionary
        // must be non-null here, because OnBeforeSerialize reads its Keys.
        _heartSendTime = JsonUtility.ToJson(new Serialization<string, long>(data._heartSendTime));
        _heartRecieveTime = JsonUtility.ToJson(new Serialization<string, long>(data._heartRecieveTime));
        _heartRequestTime = JsonUtility.ToJson(new Serialization<string, long>(data._heartRequestTime));
        _questInfo = JsonUtility.ToJson(new Serialization<string, string>(data._questInfo));

        _chargingSpeedUp = data._chargingSpeedUp;
        _bossChargingIncrease = data._bossChargingIncrease;
        _wolfSpeedDown = data._wolfSpeedDown;
        _soldierAttackSpeedUp = data._soldierAttackSpeedUp;

        _isNoBanner = data._isNoBanner;
        _isNotification = data._isNotification;
        _isReview = data._isReview;
        _isSynopsisShow = data._isSynopsisShow;
        _existTierUp = data._existTierUp;
        _package1 = data._package1;
        _package2 = data._package2;
        _package3 = data._package3;
    }

    // 로드한 데이터를 PlayData 로 옮기기
    public void MoveToData(PlayData data)
    {
        // Overwrites the target field by field. The dictionaries are replaced by freshly built
        // ones, so code still holding the old PlayData dictionaries keeps the previous contents.
        data._userId = _userId;
        data._tier = _tier;
        data._currentWave = _currentWave;
        data._bestScore = _bestScore;
        data._tutorialIndex = _tutorialIndex;
        data._coin = _coin;
        data._meat = _meat;
        data._heart = _heart;
        data._dailyCount = _dailyCount;
        data._heartTime = _heartTime;
        data._freeCoinTime = _freeCoinTime;
        data._freeMeatTime = _freeMeatTime;
        data._dailyTime = _dailyTime;
        data._wolfKillCount = _wolfKillCount;
        // _saveTime has no PlayData counterpart and is not copied.
        data._tempWholePlayTime = _tempWholePlayTime;

        data._characterId = _characterId;
        data._weaponId = _weaponId;
        data._houseId = _houseId;
        data._soldierIds = (string[])_soldierIds.Clone();
        // A null or empty string yields an empty dictionary through ToDictionary, so that item set
        // loads as nothing owned rather than as null.
        data._ownCharacterId = ToDictionary<int, int>(_ownCharacterId);
        data._ownWeaponId = ToDictionary<int, int>(_ownWeaponId);
        data._ownHouseId = ToDictionary<int, int>(_ownHouseId);
        data._ownSoldierId = ToDictionary<string, int>(_ownSoldierId);

        data._heartSendTime = ToDictionary<string, long>(_heartSendTime);
        data._heartRecieveTime = ToDictionary<string, long>(_heartRecieveTime);
        data._heartRequestTime = ToDictionary<string, long>(_heartRequestTime);
        data._questInfo = ToDictionary<string, string>(_questInfo);

        data._chargingSpeedUp = _chargingSpeedUp;
        data._bossChargingIncrease = _bossChargingIncrease;
        data._wolfSpeedDown = _wolfSpeedDown;
        data._soldierAttackSpeedUp = _soldierAttackSpeedUp;

        data._isNoBanner = _isNoBanner;
        data._isNotification = _isNotification;
        data._isReview = _isReview;
        data._isSynopsisShow = _isSynopsisShow;
        data._existTierUp = _existTierUp;
        data._package1 = _package1;
        data._package2 = _package2;
        data._package3 = _package3;
    }

    private static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(string json)
    {
        if (string.IsNullOrEmpty(json))
            return new Dictionary<TKey, TValue>();
        // FromJson builds the wrapper and calls its OnAfterDeserialize, which pairs keys and
        // values by position into the dictionary that ToDictionary returns.
        return JsonUtility.FromJson<Serialization<TKey, TValue>>(json).ToDictionary();
    }
}
