// Stand-in for NGUI's UIProgressBar/UISlider, UIInput and UICenterOnChild: they hold their values;
// CenterOn is how a scroll list reports the child it centred on.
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
}
