/*
 * Pooled spear projectile thrown in a high arc at either a player or a soldier, then returned to
 * the WOLF04_SPEAR pool. Init records target, damage and a scale relative to the prefab scale
 * captured in Awake, and ObjectOn starts MovePorc when a soldier target is set, otherwise
 * MovePorcPlayer. Both coroutines fly the same arc in about two thirds of a second and call
 * SetDamage on arrival. ObjectOff removes any attached boss-skill effects, detaches the spear and
 * clears both targets so the next Init starts clean.
 */
using UnityEngine;
using System.Collections;

public class Wolf4Spear : CObject
{
    CSoldier _target;

    CPlayer _targetPlayer;

    float _atk;

    WaitForSeconds _wait;

    Vector3 _originalScale;

    bool _isRemain;

    /// <summary>
    /// Stays NONE unless the player overload sets it; it picks the tail-particle color and the boss
    /// skill started in ObjectOff.
    /// </summary>
    BOSS_SKILL_TYPE _bossSkillType = BOSS_SKILL_TYPE.NONE;
    CObject _skillProperty;
    CObject _skillTailParticle;

    Vector3 _start;
    Vector3 _end;
    Vector3 _mid;
    Vector3 _temp;
    Vector3 _forward;
    Vector3 _prePos;

    #region Unity Event
    public override void Awake()
    {
        base.Awake();

        _originalScale = _transform.localScale;
        // Built once, so every remaining spear waits the same 10 seconds in OffDelay without
        // creating a new WaitForSeconds per throw.
        _wait = new WaitForSeconds(10.0f);
    }
    #endregion

    /// <summary>
    /// Player overload, which may carry a boss-skill object that rides on the spear. It does not
    /// touch _target; ObjectOn still picks MovePorcPlayer because _target is null on a fresh object
    /// and ObjectOff clears it on return.
    /// </summary>
    public void Init(float atk, CPlayer target, Vector3 position, float scale = 1.0f, BOSS_SKILL_TYPE type = BOSS_SKILL_TYPE.NONE, CObject skillProp = null)
    {
        _transform.position = position;
        _transform.localScale = _originalScale * scale;

        _targetPlayer = target;
        _atk = atk;
        _bossSkillType = type;
        _skillProperty = skillProp;

        ObjectOn();
    }

    /// <summary>
    /// Soldier overload; isRemain decides whether a soldier that survives the hit keeps the spear
    /// stuck on its head for a while.
    /// </summary>
    public void Init(float atk, CSoldier target, Vector3 position, float scale = 1.0f, bool isRemain = true)
    {
        _transform.position = position;
        _transform.localScale = _originalScale * scale;

        _target = target;
        _atk = atk;
        _isRemain = isRemain;

        ObjectOn();
    }

    #region override
    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        if (null != _target)
        {
            StartCoroutine("MovePorc");
        }
        else
        {
            StartCoroutine("MovePorcPlayer");
        }
    }
    #endregion

    IEnumerator MovePorcPlayer()
    {
        if (null != _targetPlayer)
        {
            if (null != _skillProperty)
            {
                _skillProperty._transform.parent = _transform;
                _skillProperty._transform.localPosition = Vector3.zero;

                _skillTailParticle = SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.DUSTLINGER);
                _skillTailParticle.InitBossProjectileEffect(_transform, SingletonMonoBehaviour<BossSkillManager>.Instance.GetBossSkillColor(_bossSkillType));
            }

            float fs = 0.0f;

            _start = _transform.position;
            // The arc starts at height 1 and ends near 1.5 above the target, with small random x
            // and y offsets and a 0.3 push in z, so successive spears land at slightly different
            // points.
            _start.y = 1.0f;

            _end = _targetPlayer.transform.position;
            _end.y = 1.5f + Random.Range(-0.2f, 0.2f);
            _end.x += Random.Range(-0.3f, 0.3f);
            _end.z += 0.3f;

            _mid = _start + (_end - _start) * 0.5f;
            // The pull point sits halfway along the path at height 10. The nested Lerp below gives
            // (1-t)²·start + t(1-t)·mid + t·end, so with heights 1, 10 and 1.5 the peak is about
            // 3.5, near t = 0.53.
            _mid.y = 10f;

            _prePos = _transform.position;
            while (fs < 1.0f)
            {
                // fs grows 1.5 per second, so the flight lasts about 0.67 s; the last step may
                // push fs past 1, but Vector3.Lerp clamps t, so the spear ends exactly at _end.
                fs += Time.deltaTime * 1.5f;
                _temp = Vector3.Lerp(_start, _mid, fs);
                _transform.position = Vector3.Lerp(_temp, _end, fs);

                _forward = (_transform.position - _prePos).normalized;
                // A zero step, such as a frame with no elapsed time, would give a zero direction,
                // so the spear keeps its previous heading instead.
                if (_forward != Vector3.zero)
                {
                    _transform.forward = _forward;
                }
                _prePos = _transform.position;

                yield return null;
            }

            _targetPlayer.SetDamage(_atk);
        }
        
        ObjectOff();
    }

    IEnumerator MovePorc()
    {
        if(null != _target)
        {
            float fs = 0.0f;

            _start = _transform.position;
            _start.y = 1.0f;

            _end = _target.transform.position;
            _end.y = 1.5f + Random.Range(-0.2f, 0.2f);
            _end.x += Random.Range(-0.3f, 0.3f);
            _end.z += 0.3f;

            _mid = _start + (_end - _start) * 0.5f;
            _mid.y = 10f;

            _prePos = _transform.position;
            while (fs < 1.0f)
            {
                fs += Time.deltaTime * 1.5f;
                _temp = Vector3.Lerp(_start, _mid, fs);
                _transform.position = Vector3.Lerp(_temp, _end, fs);

                _forward = (_transform.position - _prePos).normalized;
                if (_forward != Vector3.zero)
                {
                    _transform.forward = _forward;
                }
                _prePos = _transform.position;

                yield return null;
            }

            _target.SetDamage(_atk);

            if (_target._isDeath)
            {
                // 대상이 죽었을 경우에는 현재 창을 빼게함
                ObjectOff();
            }
            else if(_isRemain)
            {
                // Parenting to the head makes the spear move with the surviving soldier; ObjectOff
                // is also registered with the soldier through AddDelegate, and OffDelay ends the
                // spear after 10 seconds.
                _transform.parent = _target._headTransform;

                _target.AddDelegate(ObjectOff);
                StartCoroutine("OffDelay");
            }
            else
            {
                ObjectOff();
            }
        }
        else
        {
            ObjectOff();
        }
    }

    IEnumerator OffDelay()
    {
        yield return _wait;
        // RemainDelegate has to run before ObjectOff, because ObjectOff sets _target to null.
        _target.RemainDelegate();
        ObjectOff();
    }

    public override void ObjectOff()
    {
        if (null != _skillProperty)
        {
            _skillProperty.ObjectOff();
            _skillProperty = null;
            // The boss skill starts whenever the spear is switched off, whether after a hit or
            // straight away when there is no player target.
            SingletonMonoBehaviour<BossSkillManager>.Instance.StartBossSkill(_bossSkillType);
        }

        if (null != _skillTailParticle)
        {
            _skillTailParticle.ObjectOff();
            _skillTailParticle = null;
        }

        // Detaching keeps a spear that was stuck on a soldier's head from staying parented to it
        // in the pool, and clearing both targets lets ObjectOn choose the right coroutine on
        // reuse.
        _transform.parent = null;
        _target = null;
        _targetPlayer = null;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.WOLF04_SPEAR, this);
    }
}
