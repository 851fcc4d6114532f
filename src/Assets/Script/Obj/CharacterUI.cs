/*
 * Floating HUD for one character: an HP bar with a number, a boss-skill icon, and spawned damage
 * numbers, taken from and returned to ObjectPool. CharacterUIInit binds a target and a starting
 * HP, then activates the HUD. After that, SetHP animates the bar and queues requests so only one
 * animation runs at a time. OffUI either returns the HUD at once or waits for that animation to
 * finish. Every LateUpdate the HUD is placed over the target by projecting it through the main
 * camera into the UI camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterUI : CObject
{
    static int _depth = 0;

    Transform _target;    
    UISprite _in;
    UILabel _hpLabel;
    float _preHp;
    UISprite _bossSkillSpr;
    Animation _bossSkillAni;

    bool _isOff;

    //몬스터가 흔들려도 HUD는 그자리에
    Vector3 _position;

    //hp Slider
    UISlider _slider;
    /// <summary>
    /// Pending SmoothSliderProc coroutines, started one after another as each running animation
    /// finishes.
    /// </summary>
    Queue<IEnumerator> _smoothQueue = new Queue<IEnumerator>();
    /// <summary>
    /// True while a slider animation runs; SetHP and OffProc both check it.
    /// </summary>
    bool _isSliderProc;

    //hud의 위치 이동 조정
    public Vector3 _offset;

    //UI로 옮기기 위한 카메라 참조
    Camera _refUiCam;
    Camera _refMainCam;

    static string[] _bossSkillSprNames = { "atk", "dmg", "heal", "ice", "pow" };

    WaitForSeconds _wait = new WaitForSeconds(3f);

    bool _preActiveSelf = false;
    int index;

    /// <summary>
    /// Depth handed to each damage number, cycling through 16 to 20.
    /// </summary>
    int _damageDepth = 16;

    //최초 생성일때만 호출
    public override void Awake()
    {
        base.Awake();

        // Child objects Back, In, hp and BossSkill must exist under this transform; these lookups
        // run once per instance, not on each reuse from the pool.
        _slider = _transform.FindChild("Back").GetComponent<UISlider>();
        _in = _transform.FindChild("In").GetComponent<UISprite>();
        _hpLabel = _transform.FindChild("hp").GetComponent<UILabel>();
        _bossSkillSpr = _transform.FindChild("BossSkill").GetComponent<UISprite>();
        _bossSkillAni = _bossSkillSpr.GetComponent<Animation>();

        // Both managers must already exist when this runs, since their cameras are cached here for
        // SetHudPos.
        _refUiCam = IngameUIManager.Instance._uiCamera;
        _refMainCam = StageManager.Instance._mainCamera;
    }

    //오브젝트 풀에서 생성
    public override void ObjectOn()
    {
        _preActiveSelf = true;
        
        // Drops animations queued by an earlier use of this pooled instance and starts from a full
        // bar.
        _smoothQueue.Clear();
        _slider.value = 1f;
        _bossSkillSpr.enabled = false;
        _gameobject.SetActive(true);
        // Reparenting can change the local scale, so it is reset to one right after.
        _transform.parent = IngameUIManager.Instance._hudParent;
        _transform.localScale = Vector3.one;
    }

    public override void ObjectOff()
    {
        ObjectPool.Instance.ReturnObject(POOL_NAME.CHARACTERUI, this);
    }

    public void OnBossSkillSpr(BOSS_SKILL_TYPE type)
    {
        // A type not listed here keeps the previous sprite name, yet the icon is still shown and
        // its animation played.
        switch (type)
        {
            case BOSS_SKILL_TYPE.ICE:
                _bossSkillSpr.spriteName = _bossSkillSprNames[3];
                break;

            case BOSS_SKILL_TYPE.MEAT:
                _bossSkillSpr.spriteName = _bossSkillSprNames[4];
                break;

            case BOSS_SKILL_TYPE.HEAL:
                _bossSkillSpr.spriteName = _bossSkillSprNames[2];
                break;

            case BOSS_SKILL_TYPE.FIRE:
                _bossSkillSpr.spriteName = _bossSkillSprNames[1];
                break;

            case BOSS_SKILL_TYPE.MISTIC:
                _bossSkillSpr.spriteName = _bossSkillSprNames[0];
                break;
        }

        _bossSkillSpr.enabled = true;
        _bossSkillAni.Play();
    }

    public void OffBossSkillSpr()
    {
        _bossSkillSpr.enabled = false;
    }

    /// <summary>
    /// Must run before SetHP. It seeds _preHp so the first SetHP animates from this value, shows HP
    /// rounded up (12.1 shows 13), and tints bar and label outline, with a fixed color when none is
    /// given.
    /// </summary>
    public override void CharacterUIInit(Transform target, float hp, Color? color = null, float offsetY = 0.12f)
    {
        _target = target;
        _preHp = hp;
        _hpLabel.text = string.Format("{0}", Mathf.CeilToInt(hp));
        if (color == null)
        {
            _in.color = _hpLabel.effectColor = new Color(0.847f, 0f, 0.278f);
        }
        else
        {
            _in.color = _hpLabel.effectColor = (Color)color;
        }

        // Only the vertical offset is set; x and z keep whatever _offset already held.
        _offset.y = offsetY;

        ObjectOn();
    }

    /// <summary>
    /// With now false the HUD stays until any running HP animation ends, so the last change is
    /// still seen.
    /// </summary>
    public void OffUI(bool now = false)
    {
        if (now)
        {
            ObjectOff();
        }
        else
        {
            StartCoroutine("OffProc");
        }
    }

    IEnumerator OffProc()
    {
        _slider.value = 1f;
        // Queued animations keep _isSliderProc true, so this waits for the whole queue to drain.
        while (_isSliderProc)
        {
            yield return null;
        }

        OffBossSkillSpr();
        ObjectOff();
    }

    /// <summary>
    /// value is the bar fraction and hp the number to show; a request arriving mid-animation is
    /// queued instead of interrupting it.
    /// </summary>
    public void SetHP(float value, float hp)
    {
        if (_isSliderProc)
        {
            _smoothQueue.Enqueue(SmoothSliderProc(value, hp));
        }
        else
        {
            StartCoroutine(SmoothSliderProc(value, hp));
        }
    }

    IEnumerator SmoothSliderProc(float value, float hp)
    {
        if (hp < 0)
        {
            hp = 0;
        }

        _isSliderProc = true;

        float fs = 0;
        float startValue = _slider.value;
        while (fs < 1f)
        {
            // Speed 8 makes each animation last about 1/8 second. Example: a bar moving from 0.5
            // to 0.3 while the label goes from 100 to 60 reads 0.4 and 80 at fs 0.5.
            fs += Time.deltaTime * 8f;
            _slider.value = Mathf.Lerp(startValue, value, fs);
            _hpLabel.text = string.Format("{0}", Mathf.CeilToInt(Mathf.Lerp(_preHp, hp, fs)));
            yield return null;
        }

        // fs usually overshoots 1, so the final values are set exactly here.
        _slider.value = value;
        _hpLabel.text = string.Format("{0}", Mathf.CeilToInt(hp));
        _preHp = hp;

        // Hands off to the next queued request without clearing the flag, so SetHP keeps queuing
        // until the chain ends.
        if (_smoothQueue.Count > 0)
        {
            StartCoroutine(_smoothQueue.Dequeue());
        }
        else
        {
            _isSliderProc = false;
        }
    }

    public void SetDamage(float damage, bool isCritical = false, bool isFullcharging = false)
    {
        DAMAGE_KIND kind = DAMAGE_KIND.NORMAL;
        if (isCritical)
        {
            kind = DAMAGE_KIND.CRITICAL;
        }
        // Full charge wins when both flags are set.
        if (isFullcharging)
        {
            kind = DAMAGE_KIND.FULLCHARGE;
        }
        ObjectPool.Instance.GetObject(POOL_NAME.DAMAGE).DamageInit(_hpLabel.transform.position, damage, kind, _damageDepth++);

        // The post-increment passes 16, 17, 18, 19, 20, then the counter wraps back to 16.
        if (_damageDepth > 20)
        {
            _damageDepth = 16;
        }
    }

    public void SwitchPanel(bool value)
    {
    }

    /// <summary>
    /// LateUpdate runs after Update, so the HUD follows the target's position for this frame.
    /// </summary>
    void LateUpdate()
    {
        SetHudPos();
    }

    void SetHudPos()
    {
        //hp바가 몬스터 흔들림의 영향을 받지 않도록
        _position = _refMainCam.WorldToViewportPoint(_target.position);        
        // Viewport z is cleared so the target's distance from the main camera does not carry into
        // the UI camera's space.
        _position.z = 0;
        _position = _refUiCam.ViewportToWorldPoint(_position) + _offset;
        _transform.position = _position;
    }
}
