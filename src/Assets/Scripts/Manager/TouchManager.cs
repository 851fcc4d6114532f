/*
 * Turns presses of the primary mouse button into shots. A press that hits the ground layer during
 * PLAY or TUTORIAL places _destPoint at the hit, takes an aim marker from the pool and starts the
 * charging loop. Holding fills _powerGuage up to 1. On release, if the cooldown has passed, the
 * fire direction is stored and StageManager shoots at _destPoint. _aim stays owned here until
 * DeleteAim cancels it or ReleaseAim passes it on after a shot.
 */
using UnityEngine;

/// <summary>
/// 인게임 터치 : 누른 땅 위치에 조준점, 누르고 있으면 충전, 손을 떼면 발사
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
    public Transform _tutorialDestPoint;    //튜토리얼 조준 위치

    public Vector3 SlingForward { get; private set; }  //발사 방향
    public Vector3 StartPoint { get; private set; }    //발사 시작 위치
    #endregion

    private bool _canTouch;             //터치 가능
    private bool _isTouch;              //누르는 중
    private float _destScale = 1;       //조준 범위 크기
    private Transform _destPoint;       //조준점 위치
    private RaycastHit _hit;

    protected override void Awake()
    {
        base.Awake();
        _destPoint = new GameObject("DestPoint").transform;
    }

    private void Update()
    {
        // This counts every frame, even while touch is disabled, so idle time also counts toward
        // the _canShotTime cooldown.
        _shotTimeCheck += Time.deltaTime;
        // Reads as !_canTouch || (!_isTouch && no press): nothing runs while touch is off, and
        // when idle only a new press is processed, while holds and the release frame pass through.
        if (!_canTouch || !_isTouch && !Input.GetMouseButtonDown(0))
        {
            return;
        }

        //누른 위치 (카메라 레이 -> 땅)
        if (Physics.Raycast(StageManager.Instance._mainCamera.ScreenPointToRay(Input.mousePosition), out _hit, 1000f, 1 << LayerManager.Instance._groundLayer))
        {
            // A miss leaves _destPoint where it was and _hit without a collider.
            _destPoint.position = _hit.point;
        }

        bool canShot = StageManager.Instance._gameStatus == GAME_STATUS.PLAY || StageManager.Instance._gameStatus == GAME_STATUS.TUTORIAL;
        if (Input.GetMouseButtonDown(0))
        {
            // A press that missed the ground, or one made outside PLAY and TUTORIAL, starts no
            // aim.
            if (!canShot || null == _hit.collider)
            {
                return;
            }
            _isTouch = true;
            _powerGuage = 0;
            Vector3 uiPos = IngameUIManager.Instance._uiCamera.ScreenToWorldPoint(Input.mousePosition);
            uiPos.z = 0;
            ObjectPool.Instance.GetObject(POOL_NAME.FEEDBACK).SetPosition(uiPos, IngameUIManager.Instance._hudParent);
            GetAim(_destPoint);
            SoundManager.Instance.PlayLoop(AUDIOMIXERGROUP.EFFECT_MASTER, _aim._audioSource, AUDIOCLIP.CHARGING);
        }
        else if (Input.GetMouseButton(0))
        {
            //충전 (돼지 충전 시간, 충전 속도 아이템, 스페셜 카드)
            if (_powerGuage < 1)
            {
                // Adds deltaTime / chargeTime, scaled by the stage multiplier and by 1 + upgrade /
                // 100; e.g. chargeTime 2, multiplier 1 and upgrade 50 give 0.5 * 1.5 = 0.75 per
                // second, so the gauge is full after about 1.33 s.
                _powerGuage += Time.deltaTime / StageManager.Instance._chargeTime * StageManager.Instance._chargingSpeedPercent * (1 + GameManager.Instance._playData._chargingSpeedUp * 0.01f);
                _aim.DecreaseObj(_powerGuage);
                if (_powerGuage >= 1)
                {
                    // Clamping to exactly 1 makes the full-charge effects run once, because later
                    // held frames skip this block.
                    _powerGuage = 1;
                    _aim.FullCharging();
                    SoundManager.Instance.StopLoop(_aim._audioSource);
                    SoundManager.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _aim._audioSource, AUDIOCLIP.FULLCHARGE);
                    StageManager.Instance._player.OnFullChargeParticle();
                }
            }
        }
        else
        {
            //발사 대기 시간이 지났으면 발사
            if (!canShot || _shotTimeCheck < _canShotTime)
            {
                // Releasing before the cooldown ends, or after play has stopped, cancels the aim
                // instead of firing.
                DeleteAim();
                return;
            }
            // _aim and _powerGuage are left set here for ReleaseAim.
            _isTouch = false;
            _shotTimeCheck = 0;
            StartPoint = StageManager.Instance._firePosTr.position;
            SlingForward = (_destPoint.position - StartPoint).normalized;
            SoundManager.Instance.StopLoop(_aim._audioSource);
            StageManager.Instance.ShotBall(_destPoint.position);
        }
    }

    private void GetAim(Transform parent)
    {
        _aim = ObjectPool.Instance.GetObject(POOL_NAME.AIM) as Aim;
        _aim.Init(parent, _destScale);
    }

    public void SetCanTouch(bool canTouch)
    {
        _canTouch = canTouch;
        // Disabling touch during a hold cancels the aim; when idle, nothing is cleared.
        if (!canTouch && _isTouch)
        {
            DeleteAim();
        }
    }

    //플레이어(발사) 위치
    public void SetPlayerScreenPos()
    {
        StartPoint = StageManager.Instance._firePosTr.position;
    }

    public void SetDestPointScale(float range)
    {
        _destScale = range;
    }

    //튜토리얼 : 조준점 연출
    public void SwitchDestPoint()
    {
        GetAim(_tutorialDestPoint);
    }

    //조준 취소
    public void DeleteAim()
    {
        _isTouch = false;
        _powerGuage = 0;
        // _aim can already be null after ReleaseAim or an earlier cancel, and the full-charge
        // particle is turned off in every case.
        if (null != _aim)
        {
            SoundManager.Instance.StopLoop(_aim._audioSource);
            _aim.ObjectOff();
            _aim = null;
        }
        StageManager.Instance._player.OffFullChargeParticle();
    }

    //발사 후 조준점은 무기가 가져감
    public void ReleaseAim()
    {
        _aim.ReleaseAim();
        _aim = null;
        _powerGuage = 0;
    }
}
