using UnityEngine;

/// <summary>
/// 보스 스킬 : 얼음, 고기, 회복, 불, 미스틱
/// </summary>
public class BossSkillManager : SingletonMonoBehaviour<BossSkillManager>
{
    public static float _bossIce = 1f;  //얼음 스킬 감속 (1 = 정상)

    protected override void Awake()
    {
        base.Awake();
        _bossIce = 1f;
    }

    //보스 스킬 선택
    public BOSS_SKILL_TYPE GetBossSkill(POOL_NAME wolf, BOSS_SKILL_TYPE exclude = BOSS_SKILL_TYPE.NONE)
    {
        // TODO: J41 boss skill
        return BOSS_SKILL_TYPE.NONE;
    }

    public Color GetBossSkillColor(BOSS_SKILL_TYPE type)
    {
        // TODO: J41 boss skill
        return Color.white;
    }

    public void StartBossSkill(BOSS_SKILL_TYPE type)
    {
        // TODO: J41 boss skill
    }
}
