using UnityEngine;

// The game's button: NGUI's click sends _functionName with _param to _target.
public class UIButtonClick : MonoBehaviour
{
    #region Variables
    public GameObject _target;
    public string _functionName = string.Empty;
    public string _param = string.Empty;

    private bool _isActive = true;
    #endregion

    #region Methods
    //버튼 터치 가능 여부 (콜라이더)
    public void SetActive(bool value)
    {
        _isActive = value;
        Collider col = GetComponent<Collider>();
        if (null != col)
            col.enabled = value;
    }

    /// <summary>
    /// NGUI calls this on click. _isActive blocks the call even while the collider is still
    /// enabled. _target needs a method named _functionName that takes one string.
    /// </summary>
    void OnClick()
    {
        if (_isActive && null != _target)
            _target.SendMessage(_functionName, _param);
    }
    #endregion
}
