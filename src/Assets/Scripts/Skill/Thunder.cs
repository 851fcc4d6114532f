/*
 * Lightning skill. Init reads damage from SkillManager and starts ShotThunder, which dims the
 * directional light, then plays the bolt with sound and camera shake. Its trigger collider stays
 * on for only the first 0.2 seconds. ShotThunder then waits for the particle to finish, restores
 * the light, and reports completion through SkillManager.EndEvent. Wolves entering the trigger are
 * damaged once each per cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Thunder : MonoBehaviour
{
    public bool _isUsing { get; private set; }
    ParticleSystem _thunderParticle;
    Collider _collider;
    /// <summary>
    /// Indices of wolves already struck this cast; cleared in Init.
    /// </summary>
    Dictionary<uint, uint> _wolfAttackInfo = new Dictionary<uint, uint>();
    const string _wolfTag = "WOLF";
    CWolf _targetWolf;
    float _atk;
    AudioSource _audioSource;

    public void Init()
    {
        _isUsing = true;
        _atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtkValue(SKILL_TYPE.THUNDER.ToInt());
        _wolfAttackInfo.Clear();
        StartCoroutine("ShotThunder");
    }
    IEnumerator ShotThunder()
    {
        float fs = 0;
        
        // Light falls from 1.0 to 0.2 in about 0.1 seconds, since fs grows at ten times the frame
        // time.
        while (fs < 1.0f)
        {
            fs += Time.deltaTime * 10.0f;
            SingletonMonoBehaviour<StageManager>.Instance._directionalLight.intensity = Mathf.Lerp(1.0f, 0.2f, fs);
            yield return null;
        }

        _thunderParticle.Play();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_LIGHTINING);
        _collider.enabled = true;
        float lenth = 0.2f;
        bool isEnable = false;
        fs = 0;
        SingletonMonoBehaviour<StageManager>.Instance.MainCameraShaking(0.5f, 0.2f, 1.0f);
        // The collider is switched off once 0.2 seconds have passed, while the loop keeps waiting
        // for the particle to stop.
        while (_thunderParticle.isPlaying)
        {
            fs += Time.deltaTime;
            if (!isEnable && fs > lenth)
            {
                isEnable = true;
                _collider.enabled = false;
            }
            yield return null;
        }

        fs = 0;

        // The light returns to 1.0 over another 0.1 seconds before the skill reports that it has
        // ended.
        while (fs < 1.0f)
        {
            fs += Time.deltaTime * 10.0f;
            SingletonMonoBehaviour<StageManager>.Instance._directionalLight.intensity = Mathf.Lerp(0.2f, 1.0f, fs);
            yield return null;
        }
        SingletonMonoBehaviour<StageManager>.Instance._directionalLight.intensity = 1.0f;
        _isUsing = false;
        _endEvent(SKILL_TYPE.THUNDER);
    }
    private event EndEvent _endEvent;
    void Awake()
    {
        _thunderParticle = transform.FindChild("thunder").GetComponent<ParticleSystem>();
        _collider = transform.GetComponent<Collider>();
        _collider.enabled = false;
        _audioSource = transform.GetComponent<AudioSource>();
        // Subscribed here and removed again in OnDestroy.
        _endEvent += SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(_wolfTag))
        {
            bool hitable = true;
            uint index = 0;
            _targetWolf = col.transform.GetComponent<CWolf>();
            index = _targetWolf._index;
            if (_wolfAttackInfo.ContainsKey(index))
            {
                if (_wolfAttackInfo[index] <= 0)
                    hitable = false;
            }
            else
            {
                // A first contact records 0 and still deals damage; any later contact from the
                // same wolf finds 0 and is skipped.
                _wolfAttackInfo.Add(index, 0);
            }

            if (hitable)
            {
                // The electric effect is applied only when SetDamage returns false; the damage
                // sound plays on the wolf's own audio source either way.
                if (!_targetWolf.SetDamage(_atk))
                {
                    _targetWolf.SetElectorEffect();
                }
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _targetWolf._audioSource, AUDIOCLIP.THUNDERDMG);
            }
        }
    }
    void OnDestroy()
    {
        _endEvent -= SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
    }
}
