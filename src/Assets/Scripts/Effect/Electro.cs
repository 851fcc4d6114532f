/*
 * Shows an effect object attached 1.5 units above a parent's origin at a uniform scale, until
 * ObjectOff detaches it and returns it to the ELECTRO pool.
 */
using UnityEngine;

public class Electro : CObject
{

    public Electro()
    {

    }

    public override void SetPosition(Transform _parent  , float scale)
    {
        _transform.parent = _parent;
        _transform.localPosition = new Vector3(0, 1.5f, 0);
        // A scale of 2 doubles the effect along every axis.
        _transform.localScale = new Vector3(scale,scale,scale);

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
    }

    public override void ObjectOff()
    {
        _transform.parent = null;
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.ELECTRO, this);
    }

}
