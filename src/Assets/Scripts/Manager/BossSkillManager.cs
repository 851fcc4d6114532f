/*
 * Applies boss projectile effects on the current stage. HEAL heals every living wolf at once. ICE,
 * MEAT, FIRE and MISTIC each run a five-second coroutine per type, switching the effect on for the
 * soldiers and wolves alive at the start and off for those still alive at the end. A repeat hit of
 * a running type stops its coroutine, undoes the effect and starts over, so the timer restarts
 * rather than stacking. ICE also publishes its slow-down through the public static _bossIce.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 보스 스킬 : 얼음, 고기, 회복, 불, 미스틱
/// </summary>
public class BossSkillManager : SingletonMonoBehaviour<BossSkillManager>
{
    public static float _bossIce = 1f;  //얼음 스킬 감속 (1 = 정상)

    #region Private
    private const float _skillTime = 5f;        //스킬 지속 시간 (초)
    private const float _iceSpeed = 0.5f;       //얼음 : 돼지, 병사, 무기 속도
    private const float _meatSpeed = 1.5f;      //고기 : 늑대 속도
    private const float _misticSpeed = 1.2f;    //미스틱 : 늑대 속도
    private const float _misticPower = 1.5f;    //미스틱 : 늑대 공격력

    //스킬별 꼬리 색 (NONE, ICE, MEAT, HEAL, FIRE, MISTIC)
    private static Color[] _skillColors = { Color.white, new Color(0f, .463f, 1f, 1f), new Color(1f, .6f, 0f, 1f), new Color(.3f, 1f, .3f, 1f), new Color(1f, .212f, .361f, 1f), new Color(.7f, .2f, 1f, 1f) };

    private IEnumerator[] _skillProcs = new IEnumerator[6];     //지속 중인 스킬 (같은 스킬이 다시 맞으면 처음부터)
    private List<CSoldier>[] _soldiers = new List<CSoldier>[6]; //스킬이 걸린 병사
    private List<CWolf>[] _wolves = new List<CWolf>[6];         //스킬이 걸린 늑대
    private WaitForSeconds _second = new WaitForSeconds(1f);
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // A static outlives the scene, so a new manager resets it in case the previous scene ended
        // during ICE.
        _bossIce = 1f;
        for (int i = 0; i < _soldiers.Length; i++)
        {
            _soldiers[i] = new List<CSoldier>();
            _wolves[i] = new List<CWolf>();
        }
    }

    //보스 스킬 선택 (exclude 제외)
    public BOSS_SKILL_TYPE GetBossSkill(POOL_NAME wolf, BOSS_SKILL_TYPE exclude = BOSS_SKILL_TYPE.NONE)
    {
        BOSS_SKILL_TYPE type;
        do
        {
            // The int overload of Random.Range excludes its upper bound, hence the + 1, which lets
            // MISTIC be drawn. The loop redraws until the result differs from exclude.
            type = (BOSS_SKILL_TYPE)Random.Range((int)BOSS_SKILL_TYPE.ICE, (int)BOSS_SKILL_TYPE.MISTIC + 1);
        } while (type == exclude);
        return type;
    }

    public Color GetBossSkillColor(BOSS_SKILL_TYPE type)
    {
        return _skillColors[(int)type];
    }

    //발사체가 맞으면 : 얼음 돼지/병사 감속, 불 병사 화상, 회복/고기/미스틱 늑대
    public void StartBossSkill(BOSS_SKILL_TYPE type)
    {
        switch (type)
        {
            case BOSS_SKILL_TYPE.NONE:
                return;
            case BOSS_SKILL_TYPE.HEAL:
                foreach (CWolf wolf in StageManager.Instance._currentWolf.Values)
                {
                    if (!wolf._isDeath) wolf.BossSkillHeal();
                }
                return;
        }

        int i = (int)type;
        // The undo uses the targets gathered by the previous activation, before SkillProc gathers
        // new ones.
        if (null != _skillProcs[i])
        {
            StopCoroutine(_skillProcs[i]);
            SwitchSkill(type, false);
        }
        _skillProcs[i] = SkillProc(type);
        StartCoroutine(_skillProcs[i]);
    }

    private IEnumerator SkillProc(BOSS_SKILL_TYPE type)
    {
        SwitchSkill(type, true);
        // Five passes of one second each, as fs takes the values 0 to 4, so FIRE deals five ticks,
        // each after its wait. WaitForSeconds runs on scaled time, so the skill stalls at
        // timeScale 0.
        for (float fs = 0f; fs < _skillTime; fs += 1f)
        {
            yield return _second;
            if (BOSS_SKILL_TYPE.FIRE == type)
            {
                foreach (CSoldier soldier in _soldiers[(int)type])
                {
                    if (!soldier._isDeath) soldier.SetFireSkillDmg();
                }
            }
        }
        SwitchSkill(type, false);
        // Clearing the slot tells StartBossSkill there is nothing to undo on the next hit.
        _skillProcs[(int)type] = null;
    }

    //켤 때 대상을 모아 두고, 끌 때는 그 중 살아 있는 대상만
    private void SwitchSkill(BOSS_SKILL_TYPE type, bool on)
    {
        List<CSoldier> soldiers = _soldiers[(int)type];
        List<CWolf> wolves = _wolves[(int)type];
        if (on)
        {
            // Targets are fixed at this point: wolves or soldiers that appear while the skill runs
            // are neither affected nor restored.
            soldiers.Clear();
            foreach (CSoldier soldier in StageManager.Instance._soldiers)
            {
                if (null != soldier && !soldier._isDeath) soldiers.Add(soldier);
            }
            wolves.Clear();
            foreach (CWolf wolf in StageManager.Instance._currentWolf.Values)
            {
                if (!wolf._isDeath) wolves.Add(wolf);
            }
        }

        switch (type)
        {
            case BOSS_SKILL_TYPE.ICE:
                // On undo _bossIce returns to 1. The player is switched even when no soldier was
                // gathered.
                _bossIce = on ? _iceSpeed : 1f;
                StageManager.Instance._player.SetAnimationSpeed(_bossIce, on);
                foreach (CSoldier soldier in soldiers)
                {
                    if (!soldier._isDeath) soldier.SetAnimationSpeed(_bossIce, on);
                }
                break;
            case BOSS_SKILL_TYPE.FIRE:
                foreach (CSoldier soldier in soldiers)
                {
                    if (!soldier._isDeath) soldier.SwitchFireSkillDmg(on);
                }
                break;
            case BOSS_SKILL_TYPE.MEAT:
                foreach (CWolf wolf in wolves)
                {
                    if (!wolf._isDeath) wolf.BossSkillMeat(on ? _meatSpeed : 1f, on);
                }
                break;
            case BOSS_SKILL_TYPE.MISTIC:
                foreach (CWolf wolf in wolves)
                {
                    if (!wolf._isDeath) wolf.BossSkillMistic(on ? _misticSpeed : 1f, on ? _misticPower : 1f, on);
                }
                break;
        }
    }
}
