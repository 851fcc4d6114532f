using UnityEngine;

/// <summary>
/// 콤보 스킬 : 화살, 통나무, 번개, 미사일, 병사 돌격
/// </summary>
public class SkillManager : SingletonMonoBehaviour<SkillManager>
{
    public AudioSource _audioSource;    //스킬 사운드

    //스킬 해금
    public void CheckUnlockSkill()
    {
        // TODO: J39 combo -> skill
    }

    //스킬 공격력 (SKILL_TYPE)
    public float GetAtkValue(int skillType)
    {
        // TODO: J39 combo -> skill (comboskill table)
        return 0f;
    }

    //스킬 종료 이벤트
    public void EndEvent(SKILL_TYPE type)
    {
        // TODO: J39 combo -> skill
    }

    //돌격 병사 죽음
    public void SoldierGoDeath(uint index)
    {
        // TODO: J39 combo -> skill (soldier go)
    }
}
