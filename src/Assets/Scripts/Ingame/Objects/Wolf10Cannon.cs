/*
 * Boss projectile that arcs from its spawn point onto a player or, if there is none, a soldier,
 * following the target's current position each frame. On arrival it deals _atk damage and returns
 * itself to the pool. Init stores the target and options and starts the flight. An optional skill
 * property rides along as a child together with a pooled tail effect, and ObjectOff releases both
 * and starts the boss skill of the stored type.
 */
using UnityEngine;
using System.Collections;

public class Wolf10Cannon : CObject
{
    CPlayer _playertarget;
    CSoldier _soldiertarget;

    float _atk;
    Vector3 _originalScale;
    BOSS_SKILL_TYPE _bossSkillType;
    CObject _skillProperty;
    CObject _skillTailParticle;
    public override void Awake()
    {
        base.Awake();
        _originalScale = _transform.localScale;
    }
    public void Init(float atk, CPlayer player, CSoldier soldier, Vector3 position, float scale = 1.0f, BOSS_SKILL_TYPE type = BOSS_SKILL_TYPE.NONE, CObject skillProp = null)
    {
        _transform.position = position;
        // Scale multiplies the stored original, so reuse from the pool doesn't compound it.
        _transform.localScale = _originalScale * scale;
        _playertarget = player;
        _soldiertarget = soldier;
        _atk = atk;
        _bossSkillType = type;
        _skillProperty = skillProp;
        ObjectOn();
    }
    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        StartCoroutine("MovePorc");
    }
    IEnumerator MovePorc()
    {
        if (null != _skillProperty)
        {
            _skillProperty._transform.parent = _transform;
            _skillProperty._transform.localPosition = Vector3.zero;
            _skillTailParticle = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.DUSTLINGER);
            _skillTailParticle.InitBossProjectileEffect(_transform, SingletonMonoBehaviour<BossSkillManager>.Instance.GetBossSkillColor(_bossSkillType));
        }

        float fs = 0;
        Vector3 start = _transform.position;
        start.y = 1.0f;
        Vector3 end = Vector3.zero;
        if (null != _playertarget)
            end = _playertarget._transform.position;
        else if (null != _soldiertarget)
            end = _soldiertarget._transform.position;
        else
        {
            // With no target the projectile is released at once; a carried skill property still
            // triggers its boss skill in ObjectOff.
            ObjectOff();
            yield break;
        }
        end.y = 1.0f;
        // Start and end are pinned to height 1 and the midpoint is raised to 10. The nested Lerp
        // then gives height (1-fs)² + 10·fs(1-fs) + fs, which is 3.25 at fs 0.5.
        Vector3 mid = start + (end - start) * 0.5f;
        mid.y = 10.0f;

        while (fs < 1.0f)
        {
            // fs advances 0.8 per second, so the flight lasts about 1.25 seconds.
            fs += Time.deltaTime * 0.8f;
            Vector3 temp = Vector3.Lerp(start, mid, fs);
            temp = Vector3.Lerp(temp, end, fs);

            Vector3 forward = (temp - _transform.position).normalized;
            if (forward != Vector3.zero)
            {
                // The model's up axis is turned to point opposite the direction of travel.
                _transform.up = -forward;
            }
            _transform.position = temp;
            // Only the end point follows the target; start and midpoint stay fixed for the whole
            // flight.
            if (null != _playertarget)
                end = _playertarget._transform.position;
            else if (null != _soldiertarget)
                end = _soldiertarget._transform.position;
            end.y = 1.0f;
            yield return null;
        }

        if (null != _playertarget)
        {
            _playertarget.SetDamage(_atk);
        }
        else if (null != _soldiertarget)
        {
            _soldiertarget.SetDamage(_atk, false);
        }
        ObjectOff();
    }
    public override void ObjectOff()
    {
        if (null != _skillProperty)
        {
            _skillProperty.ObjectOff();
            _skillProperty = null;
            SingletonMonoBehaviour<BossSkillManager>.Instance.StartBossSkill(_bossSkillType);
        }

        if (null != _skillTailParticle)
        {
            _skillTailParticle.ObjectOff();
            _skillTailParticle = null;
        }
        // Scale is reset so the pooled object starts at its original size.
        _transform.localScale = _originalScale;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.WOLF10_CANNON, this);
    }
}
