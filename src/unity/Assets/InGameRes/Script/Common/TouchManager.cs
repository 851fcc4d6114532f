using UnityEngine;

/// <summary>
/// 인게임 터치 : 드래그로 조준/충전, 손을 떼면 발사
/// </summary>
public class TouchManager : SingletonMonoBehaviour<TouchManager>
{
    #region Public
    public Aim      _aim;               //조준점
    public float    _addSpeed;          //계산상의 속력 - 공유
    public float    _ballHeight;        //중간 높이 보정
    public float    _powerGuage;        //충전량 0 ~ 1
    public float    _canShotTime;       //발사 대기 시간
    public float    _shotTimeCheck;     //발사 대기 체크

    public Vector3 SlingForward { get; private set; }  //발사 방향
    public Vector3 StartPoint { get; private set; }    //발사 시작 위치
    #endregion

    private bool _canTouch;             //터치 가능

    public void SetCanTouch(bool canTouch)
    {
        _canTouch = canTouch;
    }

    public void SetPlayerScreenPos()
    {
        // TODO: J35 aim and throw
    }

    public void SetDestPointScale(float range)
    {
        // TODO: J35 aim and throw
    }

    public void SwitchDestPoint()
    {
        // TODO: J48 tutorial 2
    }

    public void DeleteAim()
    {
        // TODO: J35 aim and throw
    }

    public void ReleaseAim()
    {
        // TODO: J35 aim and throw
    }
}
