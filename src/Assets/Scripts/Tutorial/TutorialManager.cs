using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 튜토리얼 관리 : 인덱스로 튜토리얼 시작, 진행중인 튜토리얼에 보스 전달
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    public TutorialBase[] _tutorials;                       //이 씬의 튜토리얼 (1~5번, 없는 것은 null)

    public bool _isTutorialProcess { get; private set; }   //튜토리얼 진행중
    public TutorialBase _tutorialBase { get; private set; } //진행중인 튜토리얼

    private IEnumerator _tutorialProc;
    private Action<bool> _onEnd;

    //로비 튜토리얼 : 처음이면 1번 (시작 버튼)
    public void InitTutorialPorcess()
    {
        // Starts tutorial 1 only when tutorials are not skipped and the saved index is still 0.
        if (false == SingletonMonoBehaviour<GameManager>.Instance._isSkipTutorial && 0 == SingletonMonoBehaviour<GameManager>.Instance._playData._tutorialIndex)
        {
            StartTutorial(1);
        }
    }

    //튜토리얼 시작 (다른 튜토리얼 진행중이면 false)
    public bool StartTutorial(int index, Action<bool> onEnd = null)
    {
        if (_isTutorialProcess)
        {
            return false;
        }
        _isTutorialProcess = true;
        _onEnd = onEnd;
        // index is 1-based: index 1 uses _tutorials[0], and that slot must not be null.
        _tutorialBase = _tutorials[index - 1];
        // The enumerator is kept so EndTutorial can stop exactly this run.
        _tutorialProc = _tutorialBase.TutorialProc(index, EndTutorial);
        StartCoroutine(_tutorialProc);
        return true;
    }

    //튜토리얼 끝 (스킵 포함) : 다음 인덱스 저장
    private void EndTutorial(int index)
    {
        // On a normal finish TutorialProc has already reached its end; only a skip needs it
        // stopped.
        if (_tutorialBase._isSkipBtnClick)
        {
            StopCoroutine(_tutorialProc);
        }
        _isTutorialProcess = false;
        // Saves the index of the tutorial that just ended; onEnd always receives true.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetTutorialIndex(index);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        if (null != _onEnd)
        {
            _onEnd(true);
        }
    }

    public void SetTutorialBoss(CWolf boss)
    {
        if (null != _tutorialBase)
        {
            _tutorialBase._tutorialBoss = boss;
        }
    }

    public void TutorialPosOn()
    {
        if (null != _tutorialBase)
        {
            _tutorialBase._isTutorialPosOn = true;
        }
    }
}
