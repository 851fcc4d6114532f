using UnityEngine;

// Scrolls this scroll view's content so that the point `pos` pixels along _direction is at the start.
// As an NGUI scroll view does, the panel's clip offset moves the other way so the view stays in place;
// a UICenterOnChild on it then centres on the child nearest the middle of the view.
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
        // _pos holds the last focus, so only the difference is applied. SetFocus(600) and then
        // SetFocus(1000) moves 400 along _direction.
        Vector3 move = _direction * (pos - _pos);
        transform.localPosition += move;
        _pos = pos;

        // A UIPanel is required on this object.
        UIPanel panel = GetComponent<UIPanel>();
        Vector2 clipOffset = panel.clipOffset;
        clipOffset.x -= move.x;
        clipOffset.y -= move.y;
        panel.clipOffset = clipOffset;

        UICenterOnChild center = GetComponent<UICenterOnChild>();
        if (center != null)
            center.Recenter();
    }
}
