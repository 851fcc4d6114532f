using System.Collections;
using UnityEngine;

// Base of Tutorial01-05: TutorialManager runs TutorialProc and hands in the boss / position events.
public abstract class TutorialBase : MonoBehaviour
{
    public bool _isSkipBtnClick;
    public bool _isTutorialPosOn;
    public CWolf _tutorialBoss;

    /// <summary>
    /// Implementations must call action(index) when finished; TutorialManager passes EndTutorial.
    /// </summary>
    public abstract IEnumerator TutorialProc(int index, System.Action<int> action);

    // 튜토리얼 보스를 풀차지 없이 맞췄을 때 (CWolf)
    public virtual void ReStart() { }
}
