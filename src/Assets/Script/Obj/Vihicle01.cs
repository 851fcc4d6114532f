/*
 * Pooled vehicle enemy that, while idle or moving, hits any soldier it touches and then takes 1
 * damage itself; on teardown it goes back to the VIHICLE01 pool.
 */
using UnityEngine;

public class Vihicle01 : CVihicle
{
    public override void Awake()
    {
        base.Awake();
        _poolName = POOL_NAME.VIHICLE01;
    }

    public override void ObjectOff()
    {
        base.ObjectOff();

        //풀에 집어넣어야한다
        ObjectPool.Instance.ReturnObject(_poolName, this);
    }

    public override void ObjectOn()
    {
        base.ObjectOn();
    }

    private void OnTriggerEnter(Collider col)
    {
        switch (_status)
        {
            case STATUS.IDLE:
            case STATUS.MOVE:
                // Tags are upper-cased first, so the match ignores case.
                switch (col.gameObject.tag.ToUpper())
                {
                    case "SOLDIER":
                        _target = col.GetComponent<CSoldier>();

                        // With a rider, the rider's attack value is used instead of the vehicle's
                        // own.
                        if (_hasRider)
                        {
                            _target.SetDamage(_wolfRider._property._atk);
                        }
                        else
                        {
                            _target.SetDamage(_property._atk);
                        }

                        // _canDamage is raised just before the self-hit, so every soldier
                        // collision also costs the vehicle 1 damage.
                        _canDamage = true;
                        SetDamage(1f);
                        break;
                    default:
                        break;
                }

                break;
            default:
                break;
        }
    }

    protected override void ThrowMesh(float power, float delay = 3f, float scale = 2f)
    {
        ObjectPool.Instance.GetObject(POOL_NAME.VIHICLE01_DEATH).InitDeathMesh(_transform.position, power, delay, scale);
    }

    public override void PlayDeathSound()
    {
        SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SHEEP_DEATH);
    }
}
