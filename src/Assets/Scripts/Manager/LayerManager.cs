/*
 * Resolves a fixed set of layer names to their layer indices once, in Awake, and keeps them on a
 * singleton as read-only properties so other code can compare layer numbers without looking names
 * up again.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 
/// 
/// 등록하는 레이어 번호들을 여기에 초기화 시켜줌. !
/// 
/// </summary> 
public class LayerManager : SingletonMonoBehaviour<LayerManager>
{
    public int _ballLayer { get; private set; }
    public int _liveLayer { get; private set; }
    public int _deathLaer { get; private set; }

    public int _uiLayer { get; private set; }
    public int _groundLayer { get; private set; }
    public int _checkRange { get; private set; }
    public int _eye { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // NameToLayer returns -1 for a name missing from the project's layer settings, so a
        // missing layer shows up as -1 rather than an error.
        _ballLayer = LayerMask.NameToLayer("BALL");
        _liveLayer = LayerMask.NameToLayer("LIVE");
        _deathLaer = LayerMask.NameToLayer("DEATH");
        _uiLayer = LayerMask.NameToLayer("UI");
        _groundLayer = LayerMask.NameToLayer("GROUND");
        _checkRange = LayerMask.NameToLayer("CHECKRANGE");
        _eye = LayerMask.NameToLayer("EYE");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
