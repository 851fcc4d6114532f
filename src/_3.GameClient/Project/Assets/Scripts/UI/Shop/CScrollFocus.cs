using UnityEngine;

// Scrolls this scroll view's content so that the point `pos` pixels along _direction is at the start.
public class CScrollFocus : MonoBehaviour
{
    public Vector3 _direction = Vector3.up;

    private float _pos;

    public void Init()
    {
        SetFocus(0f);
    }

    public void SetFocus(float pos)
    {
        transform.localPosition += _direction * (pos - _pos);
        _pos = pos;
    }
}
