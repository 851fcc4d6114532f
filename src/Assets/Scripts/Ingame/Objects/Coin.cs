/*
 * A pooled coin that flies along a curved path to the coin icon of IngameUIManager, resizing from
 * its own size to the icon's size on the way. It then reports itself to StageManager and
 * IngameUIManager and returns to the COIN pool. The two InitCoin overloads set the start point,
 * size and speed, and isWolf decides which move coroutine runs and which StageManager call
 * ObjectOff makes. The position overload raises StageManager._remainCoinProc for wolf coins, and
 * ObjectOff lowers it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coin : CObject
{
    private UISprite _spr;
    private int _width;
    private int _height;
    private int _descW;
    private int _descH;
    private Vector3 _startPos;
    private Vector3 _midPos;
    private Vector3 _endPos;
    private Vector3 _tempPos;
    private bool _isWolf;
    private int _fakeCoin;
    private int _coinValue;
    /// <summary>
    /// Starting speed of the path. It grows by 0.03 every frame, so the coin speeds up as it flies.
    /// </summary>
    private float _speed = 0.5f;

    public override void Awake()
    {
        base.Awake();
        _spr = _transform.FindChild("CoinAni").GetComponent<UISprite>();
        _width = 54;
        _height = 62;
        // The size of the target icon is read once here and used as the end size of every flight.
        _descW = SingletonMonoBehaviour<IngameUIManager>.Instance._coinSprite.width;
        _descH = SingletonMonoBehaviour<IngameUIManager>.Instance._coinSprite.height;
    }

    public override void InitCoin(Transform parent, bool isWolf, int fakeCoin)
    {
        _isWolf = isWolf;
        _fakeCoin = fakeCoin;
        // First parented under the given transform and snapped to its origin. It is then moved to
        // the wave-end panel, which keeps its world position, so the flight starts at the parent's
        // position.
        _transform.parent = parent;

        if (_isWolf)
        {
            _width = 44;
            _height = 44;
            _speed = 0.6f;
        }
        else
        {
            _width = 54;
            _height = 62;
            _speed = 0.5f;
        }
        _spr.SetDimensions(_width, _height);
        _transform.localScale = Vector3.one;
        _transform.localPosition = Vector3.zero;
        _transform.parent = SingletonMonoBehaviour<IngameUIManager>.Instance._waveEndPanel.transform;
        _startPos = _transform.position;
        ObjectOn();
    }
    
    public override void InitCoin(Vector3 position, bool isWolf, int coinValue)
    {
        _isWolf = isWolf;
        _coinValue = coinValue;
        if (_isWolf)
        {
            // Counts a wolf coin still in flight; ObjectOff lowers it again.
            SingletonMonoBehaviour<StageManager>.Instance._remainCoinProc++;
            _width = 44;
            _height = 44;
            _speed = 0.6f;
        }
        else
        {
            _width = 54;
            _height = 62;
            _speed = 0.4f;
        }
        _spr.SetDimensions(_width, _height);
        _transform.parent = SingletonMonoBehaviour<IngameUIManager>.Instance._coinPanel.transform;
        _transform.localScale = Vector3.one;
        _transform.position = position;
        _startPos = _transform.position;
        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        if (_isWolf)
        {
            StartCoroutine("MoveWolfProc");
        }
        else
        {
            StartCoroutine("MoveProc");
        }
    }

    /// <summary>
    /// Each frame lerps from the start toward a random side point and then from that point toward
    /// the icon, both by fs. At fs 0 the coin is at the start and at fs 1 it is on the icon, and in
    /// between it bows out toward the side point.
    /// </summary>
    private IEnumerator MoveProc()
    {
        float fs = 0;
        _endPos = SingletonMonoBehaviour<IngameUIManager>.Instance._coinSprite.transform.position;
        _midPos = _startPos;
        // The side point lands 0.8 to 1.2 units left or right, each side with equal chance, and is
        // then pulled down by a random amount.
        _midPos.x += Random.Range(0, 2) == 0 ? Random.Range(-1.2f, -0.8f) : Random.Range(0.8f, 1.2f);
        _midPos.y += Random.Range(-1f, -2f);
        fs = 0;
        while (fs < 1.0f)
        {
            // Unscaled time lets this flight finish while the game is paused. For example, at
            // speed 0.5 and 60 fps, the first frame adds about 0.008.
            fs += Time.unscaledDeltaTime * _speed;

            _tempPos = Vector3.Lerp(_startPos, _midPos, fs);
            _transform.position = Vector3.Lerp(_tempPos, _endPos, fs);
            // Width and height are cast to int, so fractional sizes are cut off.
            _spr.SetDimensions((int)Mathf.Lerp(_width, _descW, fs), (int)Mathf.Lerp(_height, _descH, fs));
            _speed += 0.03f;
            yield return null;
        }
        ObjectOff();
    }

    private IEnumerator MoveWolfProc()
    {
        float fs = 0;
        _endPos = SingletonMonoBehaviour<IngameUIManager>.Instance._coinSprite.transform.position;
        _midPos = _startPos;
        // Wolf coins bow out by only 0.1 to 0.2 units to the side.
        _midPos.x += Random.Range(0, 2) == 0 ? Random.Range(-0.1f, -0.2f) : Random.Range(0.1f, 0.2f);
        _midPos.y += Random.Range(-0.8f, -1.5f);
        fs = 0;
        while (fs < 1.0f)
        {
            // Uses scaled deltaTime, unlike MoveProc, so this flight stops while Time.timeScale is
            // 0.
            fs += Time.deltaTime * _speed;

            _tempPos = Vector3.Lerp(_startPos, _midPos, fs);
            _transform.position = Vector3.Lerp(_tempPos, _endPos, fs);
            _spr.SetDimensions((int)Mathf.Lerp(_width, _descW, fs), (int)Mathf.Lerp(_height, _descH, fs));
            _speed += 0.03f;
            yield return null;
        }
        ObjectOff();
    }

    /// <summary>
    /// Wolf coins detach, lower the in-flight count and hand _coinValue to
    /// StageManager.IterimResultCoin. Other coins pass _fakeCoin to SetCoinFake instead.
    /// </summary>
    public override void ObjectOff()
    {
        if (_isWolf)
        {
            _transform.parent = null;
            SingletonMonoBehaviour<StageManager>.Instance._remainCoinProc--;
            SingletonMonoBehaviour<StageManager>.Instance.IterimResultCoin(_coinValue, _isWolf);
        }
        else
        {
            SingletonMonoBehaviour<StageManager>.Instance.SetCoinFake(_fakeCoin);
        }
        // Both kinds lower the remaining end-coin count before going back to the pool.
        SingletonMonoBehaviour<IngameUIManager>.Instance.SetRemainEndCoinMinus();
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.COIN, this);
    }
}
