// Stand-in for NGUI's UIProgressBar/UISlider, UIInput and UICenterOnChild: they hold their values;
// CenterOn is how a scroll list reports the child it centred on; Recenter picks the child in the middle of the view.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    float _value = 1f;

    public float value { get { return _value; } set { _value = System.Math.Clamp(value, 0f, 1f); } }
}

public class UISlider : UIProgressBar { }

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        centeredObject = target.gameObject;
        if (onCenter != null) onCenter(centeredObject);
    }

    // Centres on the active child nearest the middle of the panel's clip region.
    public void Recenter()
    {
        UIPanel panel = GetComponentInParent<UIPanel>();
        var mid = new Vector3(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y, 0f);
        Transform nearest = null;
        float best = float.MaxValue;
        foreach (Transform child in transform)
        {
            Vector3 at = panel.transform.InverseTransformPoint(child.position);
            float d = (new Vector3(at.x, at.y, 0f) - mid).sqrMagnitude;
            if (child.gameObject.activeSelf && d < best) { best = d; nearest = child; }
        }
        if (nearest != null) CenterOn(nearest);
    }
}
