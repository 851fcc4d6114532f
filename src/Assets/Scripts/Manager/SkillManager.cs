using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 콤보 스킬 : 화살, 통나무, 번개, 미사일, 병사 돌격
/// </summary>
public class SkillManager : SingletonMonoBehaviour<SkillManager>
{
    public AudioSource _audioSource;    //스킬 사운드

    #region 스킬 오브젝트
    [SerializeField] private Arrow      _arrow;
    [SerializeField] private ThreeLog   _threeLog;
    [SerializeField] private Thunder    _thunder;
    [SerializeField] private Missile    _missile;
    [SerializeField] private SoldierGo  _soldierGo;
    #endregion

    /// <summary>
    /// Keyed by the id column cast to SKILL_TYPE. A repeated id overwrites the earlier row.
    /// </summary>
    private Dictionary<SKILL_TYPE, COMBO_SKILL_PROPERTY> _skills = new Dictionary<SKILL_TYPE, COMBO_SKILL_PROPERTY>();  //comboskill 테이블
    private List<SKILL_TYPE> _unlockSkills = new List<SKILL_TYPE>();  //해금된 스킬

    protected override void Awake()
    {
        base.Awake();

        List<Hashtable> data = GameData.Instance.GetGameData("select * from comboskill");
        for (int i = 0; i < data.Count; i++)
        {
            COMBO_SKILL_PROPERTY property = new COMBO_SKILL_PROPERTY();
            property._atk = GameManager.CultureNumeric(data[i]["atk"].ToString());
            property._unlockWave = System.Convert.ToInt32(data[i]["value"].ToString());
            _skills[(SKILL_TYPE)System.Convert.ToInt32(data[i]["id"].ToString())] = property;
        }
    }

    //씬이 내려갈 때 스킬 오브젝트들이 OnDestroy에서 EndEvent 등록을 풀므로 인스턴스를 남겨 둔다
    protected override void OnDestroy()
    {
    }

    //스킬 해금 (웨이브 시작마다)
    public void CheckUnlockSkill()
    {
        // Rebuilt from scratch at each wave start. A skill unlocks once its unlock wave is at or
        // below the current wave.
        _unlockSkills.Clear();
        foreach (KeyValuePair<SKILL_TYPE, COMBO_SKILL_PROPERTY> skill in _skills)
        {
            if (skill.Value._unlockWave <= StageManager.Instance._currentWave)
            {
                _unlockSkills.Add(skill.Key);
            }
        }
    }

    //스킬 버튼 : 해금된 스킬 중 하나 발동 (대상이 없어 시작 못하면 false)
    public bool StartSkill()
    {
        // CheckUnlockSkill must have filled the list first. Picks one unlocked skill uniformly at
        // random.
        switch (_unlockSkills[Random.Range(0, _unlockSkills.Count)])
        {
            case SKILL_TYPE.ARROW:
                _arrow.Init();
                break;
            case SKILL_TYPE.LOG:
                _threeLog.Init();
                break;
            case SKILL_TYPE.THUNDER:
                _thunder.Init();
                break;
            case SKILL_TYPE.MISSILE:
                _missile.Init();
                // Only the missile can report failure: false means it did not start.
                return _missile._isUsing;
            case SKILL_TYPE.SOLDIER_GO:
                _soldierGo.Init();
                break;
        }
        return true;
    }

    //스킬 공격력 (SKILL_TYPE)
    public float GetAtkValue(int skillType)
    {
        // The type must be a key from the comboskill table; otherwise the dictionary throws.
        return _skills[(SKILL_TYPE)skillType]._atk;
    }

    //스킬 종료 이벤트 : 콤보 게이지 다시 충전
    public void EndEvent(SKILL_TYPE type)
    {
        IngameUIManager.Instance.EndSkill();
    }

    //돌격 병사 죽음
    public void SoldierGoDeath(uint index)
    {
        _soldierGo.SoldierGoDeath(index);
    }
}
