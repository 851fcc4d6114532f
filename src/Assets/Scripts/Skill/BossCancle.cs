/*
 * A pooled HUD gauge that follows a world target for a boss skill. Init sets the vertical offset,
 * target and skill sprite, resets the fill and hidden label, and then shows the gauge.
 * SpriteAmount updates the fill, and each LateUpdate projects the target through the main camera
 * into UI space, disabling the panel when the target is well off screen. Off(true) plays a closing
 * animation before pooling under POOL_NAME.BOSSCANCLE; Off(false) pools at once.
 */
using UnityEngine;
using System.Collections;

public class BossCancle : CObject {
    // 취소
    private static string[] _bossSkillSprNames = new string[] { "atk", "dmg", "heal", "ice", "pow", "none" };
    /// <summary>
    /// Index 0 plays when the gauge is shown, index 1 before pooling after Off(true).
    /// </summary>
    private static string[] _animationName = new string[] { "popupGo", "bossCancleOff" };
    private UIPanel _panel;
    private UISprite _foreSpr;
    private UISprite _backSpr;
    private Animation _animation;
    private UILabel _hitlabel;
    
    private Transform _target;

    private Vector3 _position;
    private Vector3 _offset = Vector3.zero;

    public override void Awake() {
        base.Awake();
        _panel = _transform.GetComponent<UIPanel>();
        _animation = _transform.GetComponent<Animation>();
        _foreSpr = _transform.FindChild("Fore").GetComponent<UISprite>();
        _backSpr = _transform.FindChild("Back").GetComponent<UISprite>();
        _hitlabel = _transform.FindChild("Label").GetComponent<UILabel>();
    }

    public void Init(Transform target, float offsetY, BOSS_SKILL_TYPE type) {
        // Only the vertical offset is set; x and z stay 0.
        _offset.y = offsetY;
        _target = target;
        // Fill starts empty; SpriteAmount raises it later.
        _foreSpr.fillAmount = 0;
        _foreSpr.transform.localScale = Vector3.one;
        _foreSpr.alpha = 1;
        _backSpr.gameObject.SetActive(true);
        _hitlabel.enabled = false;

        switch (type) {
            case BOSS_SKILL_TYPE.NONE:
                _foreSpr.spriteName = _bossSkillSprNames[5];
                _backSpr.spriteName = _bossSkillSprNames[5];
                break;
            case BOSS_SKILL_TYPE.ICE:
                _foreSpr.spriteName = _bossSkillSprNames[3];
                _backSpr.spriteName = _bossSkillSprNames[3];
                break;
            case BOSS_SKILL_TYPE.MEAT:
                _foreSpr.spriteName = _bossSkillSprNames[4];
                _backSpr.spriteName = _bossSkillSprNames[4];
                break;
            case BOSS_SKILL_TYPE.HEAL:
                _foreSpr.spriteName = _bossSkillSprNames[2];
                _backSpr.spriteName = _bossSkillSprNames[2];
                break;
            case BOSS_SKILL_TYPE.FIRE:
                _foreSpr.spriteName = _bossSkillSprNames[1];
                _backSpr.spriteName = _bossSkillSprNames[1];
                break;
            case BOSS_SKILL_TYPE.MISTIC:
                _foreSpr.spriteName = _bossSkillSprNames[0];
                _backSpr.spriteName = _bossSkillSprNames[0];
                break;
        }

        ObjectOn();
    }

    public void SpriteAmount(float amout) {
        if (!_hitlabel.enabled) {
            // The label appears only once a fill amount has been reported.
            _hitlabel.enabled = true;
        }
        _foreSpr.fillAmount = amout;
    }

    void LateUpdate() {
        SetHudPos();
    }

    private void SetHudPos() {
        _position = SingletonMonoBehaviour<StageManager>.Instance._mainCamera.WorldToViewportPoint(_target.position);
        // Viewport coordinates run 0..1 on screen; with the 0.1 margin a target at x = 1.05 keeps
        // the panel on, while x = 1.2 turns it off.
        if (_position.x < -0.1f || _position.x > 1.1f || _position.y < -0.1f || _position.y > 1.1f) {
            if (_panel.enabled) {
                _panel.enabled = false;
            }
        }
        else {
            if (!_panel.enabled) {
                _panel.enabled = true;
            }
        }

        // Main-camera depth is dropped so the UI camera converts the point at zero distance, after
        // which it is shifted by _offset.
        _position.z = 0;
        _position = SingletonMonoBehaviour<IngameUIManager>.Instance._uiCamera.ViewportToWorldPoint(_position) + _offset;
        _transform.position = _position;
    }

    public override void ObjectOn() {
        _gameobject.SetActive(true);
        // Reparented under the HUD root each time it is shown and reset to unit scale.
        _transform.parent = SingletonMonoBehaviour<IngameUIManager>.Instance._hudParent;
        _transform.localScale = Vector3.one;
        _animation.Play(_animationName[0]);
    }

    public void Off(bool isComplete) {
        if (isComplete) {
            StartCoroutine("DelayOff");
        }
        else {
            ObjectOff();
        }
    }
    IEnumerator DelayOff() {
        _animation.Play(_animationName[1]);
        while (_animation.isPlaying) {
            yield return null;
        }
        ObjectOff();
    }

    public override void ObjectOff() {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.BOSSCANCLE, this);
    }
}
