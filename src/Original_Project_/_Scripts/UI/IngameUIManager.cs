using System;
using System.Collections;
using System.Text;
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

    #region Private
    [SerializeField] private UILabel    _waveLabel;         //상단 웨이브
    [SerializeField] private UILabel    _remainWolfLabel;   //남은 늑대 수
    [SerializeField] private UILabel    _coinLabel;         //획득 코인
    [SerializeField] private UILabel    _hpLabel;           //집 HP
    [SerializeField] private Animation  _waveInfo;          //웨이브 배너
    [SerializeField] private UILabel    _waveInfoLabel;
    [SerializeField] private UISprite   _screenBlood;       //화면 피
    [SerializeField] private GameObject _pauseBtn;          //일시정지 버튼

    private StringBuilder _sb = new StringBuilder();
    #endregion

    protected override void Awake()
    {
        base.Awake();
        _canComboCountAdd = true;
    }

    //UI 초기화
    public void Init()
    {
        SwitchPauseBtn(false);
        RefreshCoin(0);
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
        _hpGuage.SetValue(hpPercent);
        _sb.Length = 0;
        _hpLabel.text = _sb.Append(Mathf.CeilToInt(hp)).ToString();
    }

    public void SetAddHp(float hp)
    {
        // TODO: J40 field items (heal number)
    }

    //맞을 때 화면에 피, HP가 적을수록 진하게
    public void ScreenBlood(float hpPercent)
    {
        StopCoroutine("ScreenBloodProc");
        StartCoroutine("ScreenBloodProc", 1f - hpPercent);
    }

    private IEnumerator ScreenBloodProc(float alpha)
    {
        _screenBlood.gameObject.SetActive(true);
        for (float fs = 0f; fs < 1f; fs += Time.unscaledDeltaTime)
        {
            _screenBlood.alpha = alpha * (1f - fs);
            yield return null;
        }
        _screenBlood.gameObject.SetActive(false);
    }
    #endregion

    #region 코인
    public void RefreshCoin(int coin, bool isOriginal = true)
    {
        _sb.Length = 0;
        _coinLabel.text = _sb.AppendFormat("{0:#,##0}", coin).ToString();
    }

    public void SetRemainEndCoinMinus()
    {
        // TODO: J43 wave-end coins
    }
    #endregion

    #region 웨이브
    public void SetRemainWolf(uint count)
    {
        _sb.Length = 0;
        _remainWolfLabel.text = _sb.Append(count).ToString();
    }

    public void PlayWaveInfo(int wave, bool isTutorial)
    {
        _isWaveShowComplete = false;
        _sb.Length = 0;
        _waveLabel.text = _waveInfoLabel.text = _sb.AppendFormat(MessageManager.Instance.GetMessage(40), wave).ToString();
        StartCoroutine("WaveInfoProc");
    }

    //배너 연출이 끝나면 웨이브 시작
    private IEnumerator WaveInfoProc()
    {
        _waveInfo.gameObject.SetActive(true);
        _waveInfo.Play();
        while (_waveInfo.isPlaying)
        {
            yield return null;
        }
        _waveInfo.gameObject.SetActive(false);
        _isWaveShowComplete = true;
    }

    public void PlayBossWarning(int index, Action<bool> onEnd)
    {
        // TODO: J41 boss warning
        onEnd(true);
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
        _pauseBtn.SetActive(on);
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
