using System;
using UnityEngine;

/// <summary>
/// 튜토리얼 관리 : 인덱스로 튜토리얼 시작, 진행중인 튜토리얼에 보스 전달
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    public bool _isTutorialProcess { get; private set; }   //튜토리얼 진행중
    public TutorialBase _tutorialBase { get; private set; } //진행중인 튜토리얼

    //로비 튜토리얼 상태 초기화
    public void InitTutorialPorcess()
    {
        _isTutorialProcess = false;
        _tutorialBase = null;
        // TODO: J47 tutorial 1 (start it in the lobby while _tutorialIndex == 0)
    }

    //튜토리얼 시작 (시작 못하면 false)
    public bool StartTutorial(int index, Action<bool> onEnd = null)
    {
        // TODO: J47-J51 tutorials (run TutorialProc, then FireBaseDatabaseManager.SetTutorialIndex)
        return false;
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
