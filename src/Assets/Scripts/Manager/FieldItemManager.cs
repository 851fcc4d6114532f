/*
 * Unlocks field items by wave and drops them onto the lanes. UnlockCheck reads the fielditem table
 * once, then on every call recomputes which rows the current wave unlocks. It starts the spawn
 * coroutine the first time any item is unlocked. The coroutine keeps running and reads the same
 * _validList, so later UnlockCheck calls change what it can pick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 필드 아이템 : 웨이브에 따라 해금
/// </summary>
public class FieldItemManager : SingletonMonoBehaviour<FieldItemManager>
{
    private FIELD_ITEM[] _fieldItems;                   //fielditem 테이블
    private List<int> _validList = new List<int>();     //해금된 아이템
    private IEnumerator _appearProc;
    private WaitForSeconds _wait = new WaitForSeconds(15);  //등장 간격

    //아이템 종류별 풀 (FILED_ITEM_KIND 순)
    private static POOL_NAME[] _pools = new POOL_NAME[] { POOL_NAME.FIELD_REPAIR, POOL_NAME.FIELD_ATTACK, POOL_NAME.FIELD_SHIELD, POOL_NAME.FIELD_COIN };

    //해금 확인 (웨이브 시작마다)
    public void UnlockCheck()
    {
        // The table is read only on the first call; later calls reuse the cached rows.
        if (null == _fieldItems)
        {
            List<Hashtable> data = GameData.Instance.GetGameData("select * from fielditem");
            _fieldItems = new FIELD_ITEM[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                _fieldItems[i]._kind = (FILED_ITEM_KIND)System.Convert.ToInt32(data[i]["kind"].ToString());
                _fieldItems[i]._value = GameManager.CultureNumeric(data[i]["effect"].ToString());
                _fieldItems[i]._time = GameManager.CultureNumeric(data[i]["time"].ToString());
                _fieldItems[i]._unlockValue = System.Convert.ToInt32(data[i]["value"].ToString());
            }
        }

        _validList.Clear();
        for (int i = 0; i < _fieldItems.Length; i++)
        {
            _fieldItems[i]._isValid = _fieldItems[i]._unlockValue <= StageManager.Instance._currentWave;
            if (_fieldItems[i]._isValid)
            {
                _validList.Add(i);
            }
        }

        // With nothing unlocked the coroutine stays unstarted, which also keeps Random.Range from
        // indexing an empty list.
        if (_validList.Count > 0 && null == _appearProc)
        {
            _appearProc = AppearProc();
            StartCoroutine(_appearProc);
        }
    }

    //플레이 중에만 일정 간격으로 레인 위 던지는 길목에 등장 (게임 오버, 웨이브 종료 시 멈춤)
    private IEnumerator AppearProc()
    {
        while (true)
        {
            yield return _wait;
            // Outside PLAY the tick is skipped rather than delayed, so the next drop waits another
            // full 15 scaled seconds.
            if (StageManager.Instance._gameStatus != GAME_STATUS.PLAY)
            {
                continue;
            }
            FIELD_ITEM item = _fieldItems[_validList[Random.Range(0, _validList.Count)]];
            // The int overload of Random.Range excludes 5, so one of lanes 0 to 4 is used. Height
            // (2 to 4) and depth (15 to 30) are random floats.
            Vector3 position = StageManager.Instance._wolfStartPos[Random.Range(0, 5)];
            position.y = Random.Range(2f, 4f);
            position.z = Random.Range(15f, 30f);
            POOL_NAME pool = _pools[item._kind.ToInt()];
            ObjectPool.Instance.GetObject(pool).InitFieldItem(position, item._value, item._time, item._kind, pool);
        }
    }
}
