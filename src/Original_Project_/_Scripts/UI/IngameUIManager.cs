using System;
using UnityEngine;

/// <summary>
/// 인게임 UI : HP 게이지, 코인, 콤보, 웨이브 정보, 보스 경고, 일시정지/계승/웨이브 종료 팝업
/// </summary>
public class IngameUIManager : SingletonMonoBehaviour<IngameUIManager>
{
    #region Public
    public Camera       _uiCamera;              //UI 카메라
    public Transform    _hudParent;             //캐릭터 HUD 부모
    public Transform    _comboTransform;        //콤보 부모
    public GameObject   _topBackPanel;
    public GameObject   _topPanel;
    public GameObject   _coinPanel;
    public GameObject   _waveEndPanel;
    public GameObject   _hpGuagePanel;
    public GameObject   _fieldItemPanel;
    public GameObject   _instantItemPanel;
    public GameObject   _topParticlePos;
    public GameObject   _waveEndCoinParticle;
    public UISprite     _coinSprite;
    public UISprite     _waveEndCoinSprite;
    public UISprite     _topbackLeft;
    public UISprite     _topbackRight;
    public UISprite     _topbackAlphaBack;
    public HpGuage      _hpGuage;               //HP 게이지
    public UIInput      _input;                 //개발용 웨이브 입력
    public UIInput      _weapon;                //개발용 무기 입력

    public bool _isWaveShowComplete { get; private set; }  //웨이브 정보 연출 끝
    public bool _isSkillReady { get; private set; }        //스킬 충전 완료
    public bool _canComboCountAdd { get; private set; }    //콤보 카운트 가능
    #endregion

    protected override void Awake()
    {
        base.Awake();
        _canComboCountAdd = true;
    }

    //UI 초기화
    public void Init()
    {
        // TODO: J32 stage set-up (HUD reset)
    }

    //메인카메라 월드 좌표 -> UI카메라 월드 좌표
    public Vector3 GetMainToUiPos(Vector3 worldPos)
    {
        Vector3 pos = StageManager.Instance._mainCamera.WorldToViewportPoint(worldPos);
        pos.z = 0f;
        return _uiCamera.ViewportToWorldPoint(pos);
    }

    #region HP
    public void SetHp(float hp, float hpPercent)
    {
        // TODO: J37 wolves attack (HP gauge)
    }

    public void SetAddHp(float hp)
    {
        // TODO: J40 field items (heal number)
    }

    public void ScreenBlood(float hpPercent)
    {
        // TODO: J37 wolves attack (screen blood)
    }
    #endregion

    #region 코인
    public void RefreshCoin(int coin, bool isOriginal = true)
    {
        // TODO: J36 coins (coin label)
    }

    public void SetRemainEndCoinMinus()
    {
        // TODO: J43 wave-end coins
    }
    #endregion

    #region 웨이브
    public void SetRemainWolf(uint count)
    {
        // TODO: J34 wave intro (remaining wolves label)
    }

    public void PlayWaveInfo(int wave, bool isTutorial)
    {
        // TODO: J34 wave intro (wave banner animation)
        _isWaveShowComplete = true;
    }

    public void PlayBossWarning(int index, Action<bool> onEnd)
    {
        // TODO: J41 boss warning
    }

    public void OnWaveEndPopup(int starCount, Action<bool> onClose)
    {
        // TODO: J43 wave-end popup
    }

    public void SetIsViewAd()
    {
        // TODO: J43 continue popup wording
    }

    public void OpenContinuePopup()
    {
        // TODO: J44 continue popup
    }

    public void OffContinuePopup()
    {
        // TODO: J44 continue popup
    }
    #endregion

    #region 아이템
    public void OnInstantItem()
    {
        // TODO: J33 instant items
    }

    public void OnFieldItemSpr(FILED_ITEM_KIND kind, float time)
    {
        // TODO: J40 field items
    }
    #endregion

    #region 일시정지
    public void SwitchPausePopup(bool on)
    {
        // TODO: J42 pause
    }

    public void SwitchPauseBtn(bool on)
    {
        // TODO: J42 pause
    }
    #endregion

    #region 콤보
    public void ChargningValue(float value)
    {
        // TODO: J39 combo gauge
    }

    public void StartComboProc()
    {
        // TODO: J39 combo -> skill ready
    }
    #endregion
}
