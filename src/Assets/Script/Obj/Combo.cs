/*
 * Pooled combo counter. Init places it above a viewport point on the UI camera, shows the count as
 * two digit sprites, and uses the count as panel depth. ObjectOn then keeps it invisible for 0.3
 * s, plays its animation and returns it to the pool once the animation stops.
 */
using UnityEngine;
using System.Collections;

public class Combo : CObject
{
    UIPanel _panel;
    UISprite _combo10;
    UISprite _combo1;
    Animation _animation;

    WaitForSeconds _wait = new WaitForSeconds(0.3f);
    Vector3 _pos;

    public override void Awake()
    {
        base.Awake();

        _panel = _transform.GetComponent<UIPanel>();
        _combo10 = _transform.FindChild("Obj/10").GetComponent<UISprite>();
        _combo1 = _transform.FindChild("Obj/1").GetComponent<UISprite>();
        _animation = _transform.GetComponent<Animation>();
    }

    //combo를 받아서 표시할것을 구분
    public void Init(uint combo, Vector3 position)
    {
        _panel.depth = (int)combo;

        _transform.parent = IngameUIManager.Instance._comboTransform;
        _pos = IngameUIManager.Instance._uiCamera.ViewportToWorldPoint(position);
        _pos.y += 0.3f;
        _pos.z = 0;
        _transform.localScale = Vector3.one;
        _transform.position = _pos;

        // Example: 23 gives sprites c2 and c3, and 7 gives c0 and c7; from 100 up the tens value
        // has more than one digit, so 123 gives c12.
        uint tens = combo / 10;
        combo %= 10;

        _combo10.spriteName = string.Format("c{0}", tens);
        _combo1.spriteName = string.Format("c{0}", combo);

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        _panel.alpha = 0;
        StartCoroutine("AniProc");
    }

    IEnumerator AniProc()
    {
        yield return _wait;
        _panel.alpha = 1;
        _animation.Play();
        while (_animation.isPlaying)
        {
            yield return null;
        }

        ObjectOff();
    }

    //오브젝트 풀로 돌림.
    public override void ObjectOff()
    {
        ObjectPool.Instance.ReturnObject(POOL_NAME.COMBO, this);
    }
}
