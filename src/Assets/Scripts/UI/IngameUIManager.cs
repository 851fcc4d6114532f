/*
 * Drives the in-game HUD and popups from calls made by the stage code. Labels share one
 * StringBuilder, _sb, which each method empties before building its text. Timed effects run as
 * coroutines, and several are started by name so that a repeat call can stop the running one
 * first. A wave end runs as a chain: OnWaveEndPopup waits until StageManager allows popups,
 * ClickWaveEndOk launches five coins, and each SetRemainEndCoinMinus call counts one down until
 * the last closes the panel and runs the stored callback.
 */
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
    [SerializeField] private Animation  _bossWarning;       //보스 경고
    [SerializeField] private UILabel    _bossWarningLabel;
    [SerializeField] private UISprite   _bossWarningWolf;   //나타난 보스 늑대
    [SerializeField] private UILabel    _addHpLabel;        //회복량
    [SerializeField] private UISprite[] _fieldItemSprs;     //필드 아이템 (FILED_ITEM_KIND 순)
    [SerializeField] private UILabel[]  _fieldItemLabels;   //필드 아이템 남은 시간

    [SerializeField] private GameObject _pausePopup;        //일시정지 팝업
    [SerializeField] private GameObject _waveEndPopup;      //라운드 종료 팝업
    [SerializeField] private GameObject[] _stars;           //라운드 별
    [SerializeField] private UILabel    _waveEndCoinLabel;  //라운드 획득 코인
    [SerializeField] private GameObject _continuePopup;     //계승(실패) / 결과(티어 클리어) 팝업
    [SerializeField] private UILabel    _continueTitle;
    [SerializeField] private UILabel    _continueMessage;
    [SerializeField] private UILabel    _resultLabel;       //웨이브, 물리친 늑대
    [SerializeField] private GameObject _continueBtn;

    private const int _maxTier = 20;            //티어 화면(UILevel) 20단계
    private const int _waveEndCoinCount = 5;    //라운드 종료 때 날아가는 코인 수
    private int _remainEndCoin;
    private Action<bool> _onWaveEnd;
    private bool _isViewAd;                     //광고 계승을 썼거나 클리어 : 계승 불가

    [SerializeField] private UISlider   _comboGuage;        //콤보 게이지
    [SerializeField] private GameObject _skillBtn;          //스킬 버튼

    private StringBuilder _sb = new StringBuilder();
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // Combo counting starts on; StartComboProc turns it off and EndSkill turns it back on.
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
        // Goes through viewport space: the main camera maps the world point to 0..1, z is dropped,
        // and the UI camera maps it back out, so a HUD element lands over the 3D object.
        Vector3 pos = StageManager.Instance._mainCamera.WorldToViewportPoint(worldPos);
        pos.z = 0f;
        return _uiCamera.ViewportToWorldPoint(pos);
    }

    #region HP
    public void SetHp(float hp, float hpPercent)
    {
        _hpGuage.SetValue(hpPercent);
        _sb.Length = 0;
        // HP is rounded up for display, e.g. 12.1 shows as 13, so any HP above zero never reads 0.
        _hpLabel.text = _sb.Append(Mathf.CeilToInt(hp)).ToString();
    }

    public void SetAddHp(float hp)
    {
        _sb.Length = 0;
        _addHpLabel.text = _sb.Append('+').Append(Mathf.CeilToInt(hp)).ToString();
        // Stopping by name before restarting gives each heal a fresh 1.5-second display, even when
        // heals come in quick succession.
        StopCoroutine("AddHpProc");
        StartCoroutine("AddHpProc");
    }

    private IEnumerator AddHpProc()
    {
        _addHpLabel.gameObject.SetActive(true);
        // Scaled deltaTime is used, so the label does not count down while Time.timeScale is 0.
        for (float fs = 0f; fs < 1.5f; fs += Time.deltaTime)
        {
            yield return null;
        }
        _addHpLabel.gameObject.SetActive(false);
    }

    //맞을 때 화면에 피, HP가 적을수록 진하게
    public void ScreenBlood(float hpPercent)
    {
        StopCoroutine("ScreenBloodProc");
        // The starting alpha is 1 - hpPercent, e.g. 30% HP gives 0.7, and it fades to 0 over one
        // second.
        StartCoroutine("ScreenBloodProc", 1f - hpPercent);
    }

    private IEnumerator ScreenBloodProc(float alpha)
    {
        _screenBlood.gameObject.SetActive(true);
        // Unscaled time lets the fade finish even while the game is paused.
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
        // Shown with group separators, e.g. 1234567 as 1,234,567.
        _coinLabel.text = _sb.AppendFormat("{0:#,##0}", coin).ToString();
    }

    //라운드 종료 코인이 다 날아오면 다음 웨이브 (늑대 코인은 세지 않음)
    public void SetRemainEndCoinMinus()
    {
        // Calls made once the count is at zero do nothing, so extra coins cannot run the callback
        // a second time.
        if (_remainEndCoin <= 0)
        {
            return;
        }
        _waveEndCoinParticle.GetComponent<ParticleSystem>().Play();
        // Each counted coin plays the particle; only the call that brings the count to zero closes
        // the panel and runs _onWaveEnd.
        if (--_remainEndCoin > 0)
        {
            return;
        }
        _waveEndPanel.SetActive(false);
        _onWaveEnd(true);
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
        // Message 40 is used as a format string for the wave number, and the same text goes to
        // both the top label and the banner.
        _waveLabel.text = _waveInfoLabel.text = _sb.AppendFormat(MessageManager.Instance.GetMessage(40), wave).ToString();
        // _isWaveShowComplete stays false until WaveInfoProc sees the banner animation stop.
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

    //보스 경고 : 보스 카메라, 경고음, 연출이 끝나면 onEnd
    public void PlayBossWarning(int index, Action<bool> onEnd)
    {
        _sb.Length = 0;
        // Boss sprite names are zero-padded to two digits, e.g. index 3 gives wolf03.
        _bossWarningWolf.spriteName = _sb.AppendFormat("wolf{0:00}", index).ToString();
        _bossWarningLabel.text = MessageManager.Instance.GetMessage(43);
        StageManager.Instance.PlayMainCameraBoss();
        SoundManager.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.BOSS_ALRAM);
        StartCoroutine(BossWarningProc(onEnd));
    }

    private IEnumerator BossWarningProc(Action<bool> onEnd)
    {
        _bossWarning.gameObject.SetActive(true);
        _bossWarning.Play();
        while (_bossWarning.isPlaying)
        {
            yield return null;
        }
        _bossWarning.gameObject.SetActive(false);
        // onEnd runs only after the warning animation has stopped playing.
        onEnd(true);
    }

    //라운드 종료 : 코인/눈 연출이 끝나면 별과 획득 코인, 확인을 누르면 onClose
    public void OnWaveEndPopup(int starCount, Action<bool> onClose)
    {
        _onWaveEnd = onClose;
        StartCoroutine("WaveEndPopupProc", starCount);
    }

    private IEnumerator WaveEndPopupProc(int starCount)
    {
        while (!StageManager.Instance._canOpenPopup)
        {
            yield return null;
        }
        for (int i = 0; i < _stars.Length; i++)
        {
            // Stars whose index is below starCount are shown, e.g. 2 lights the first two.
            _stars[i].SetActive(i < starCount);
        }
        StageManager stage = StageManager.Instance;
        _sb.Length = 0;
        // Shows the base wave coins plus the bonus rounded up, e.g. 100 coins at 0.15 gives +115,
        // and 101 gives 101 + ceil(15.15) = +117.
        _waveEndCoinLabel.text = _sb.AppendFormat("+{0:#,##0}", stage._waveCoin + Mathf.CeilToInt(stage._waveCoin * stage._coinPercent)).ToString();
        _waveEndPanel.SetActive(true);
        _waveEndPopup.SetActive(true);
    }

    private void ClickWaveEndOk(string param)
    {
        _waveEndPopup.SetActive(false);
        StartCoroutine("WaveEndCoinProc");
    }

    private IEnumerator WaveEndCoinProc()
    {
        // The counter is reset to five before the first coin spawns, so SetRemainEndCoinMinus
        // counts down exactly this batch.
        _remainEndCoin = _waveEndCoinCount;
        for (int i = 0; i < _waveEndCoinCount; i++)
        {
            ObjectPool.Instance.GetObject(POOL_NAME.COIN).InitCoin(_waveEndCoinLabel.transform, false, StageManager.Instance._coin);
            // Coins launch 0.1 s apart in real time regardless of time scale, so all five are out
            // after about 0.4 s.
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    //티어 클리어 : 계승 대신 결과
    public void SetIsViewAd()
    {
        // Once set, OpenContinuePopup hides the continue button and its message.
        _isViewAd = true;
    }

    //게임 오버(실패) : 광고 보고 계승 / 포기, 티어 클리어 : 결과와 로비
    public void OpenContinuePopup()
    {
        StageManager stage = StageManager.Instance;
        // A death picks message 42 first; otherwise TierUp chooses between 100 and 41. TierUp
        // saves the new tier as a side effect, so it runs only when the player is not dead.
        _continueTitle.text = MessageManager.Instance.GetMessage(stage._isDeath ? 42 : (TierUp() ? 100 : 41));
        _continueMessage.text = _isViewAd ? string.Empty : MessageManager.Instance.GetMessage(45);
        _sb.Length = 0;
        // The result line is the wave text, two spaces, message 109 and the wolf kill count.
        _resultLabel.text = _sb.AppendFormat(MessageManager.Instance.GetMessage(40), stage._currentWave).Append("  ")
            .Append(MessageManager.Instance.GetMessage(109)).Append(' ').Append(stage._wolfKillCount).ToString();
        _continueBtn.SetActive(!_isViewAd);
        _continuePopup.SetActive(true);
    }

    public void OffContinuePopup()
    {
        _continuePopup.SetActive(false);
    }

    //5웨이브마다 (저장된 다음 웨이브의 티어) 티어 업, 로비에서 티어 화면 연출
    private bool TierUp()
    {
        // The tier comes from the saved current wave through GetUnlockTier, capped at 20, and
        // counts as a tier up only if it is above the saved tier, e.g. saved 3 and computed 4.
        int tier = Mathf.Min(GameManager.Instance.GetUnlockTier(GameManager.Instance._playData._currentWave), _maxTier);
        if (tier <= GameManager.Instance._playData._tier)
        {
            return false;
        }
        // The new tier and the tier-up flag are saved at once, before the popup is shown.
        FireBaseDatabaseManager.Instance.SetTier(tier);
        FireBaseDatabaseManager.Instance.SetExistTierup(true);
        GameManager.Instance.IsTearUp(true);
        GameManager.Instance.SavePlayInfo();
        return true;
    }

    private void ClickContinue(string param)
    {
        // _isViewAd is set only when the ad reports success, so after one revive, later
        // OpenContinuePopup calls hide the continue button.
        AdsManager.Instance.ShowAds(delegate (bool value) {
            if (value)
            {
                _isViewAd = true;
                StageManager.Instance.Rebirth();
            }
        });
    }

    //포기 : 이번 웨이브 코인 저장 후 로비 (클리어 뒤엔 저장할 코인 없음)
    private void ClickGiveUp(string param)
    {
        StageManager.Instance.FailCoinSave();
        GameManager.Instance.SavePlayInfo();
        GoLobby();
    }

    private void GoLobby()
    {
        MessagePopupManager.Instance.AllClearCloseFunc();
        // The lobby loads only in the fade-out's completion callback.
        GameManager.Instance.FadeOutCircle(1f, false, delegate {
            GameManager.Instance.LoadLevel("lobby");
        });
    }
    #endregion

    #region 아이템
    public void OnInstantItem()
    {
        _instantItemPanel.SetActive(true);
        _instantItemPanel.GetComponent<InstantItem>().Init();
    }

    //고른 아이템 적용 후 웨이브 시작
    private void ClickInstantItemStart(string param)
    {
        InstantItemData[] items = _instantItemPanel.GetComponent<InstantItem>().GetSelectedInstantItem();
        // A null selection skips the loop. Each effect is applied as a 1 + effect multiplier, e.g.
        // 0.2 becomes 1.2, except COIN_UP, which takes the raw effect.
        for (int i = 0; null != items && i < items.Length; i++)
        {
            float percent = 1f + items[i]._effect;
            switch (items[i]._itemKind)
            {
                case INSTANT_ITEM_KIND.WEAPON_ATK:      StageManager.Instance._player.SetInstantItemAtk(percent); break;
                case INSTANT_ITEM_KIND.HOME_HP:         StageManager.Instance._player.SetInstantItemHp(percent); break;
                case INSTANT_ITEM_KIND.CHARGING_SPEED:  StageManager.Instance.SetInstantItemChargingSpeed(percent); break;
                case INSTANT_ITEM_KIND.SOLDIER_ATK:     StageManager.Instance.SetInstantItemSoldierAtk(percent); break;
                case INSTANT_ITEM_KIND.SOLDIER_HP:      StageManager.Instance.SetInstantItemSoldierHp(percent); break;
                case INSTANT_ITEM_KIND.COIN_UP:         StageManager.Instance.SetInstantItemCoin(items[i]._effect); break;
            }
        }
        _instantItemPanel.SetActive(false);
        // StageManager is told the popup is done only after every selected item has been applied.
        StageManager.Instance.EndInstantItemPopup();
    }

    //필드 아이템 효과 시간 동안 아이콘과 남은 시간 표시 (다시 먹으면 시간 갱신)
    private float[] _fieldItemTimes = new float[4];
    public void OnFieldItemSpr(FILED_ITEM_KIND kind, float time)
    {
        // kind.ToInt() indexes the four time slots, and _fieldItemSprs and _fieldItemLabels in the
        // same order.
        int i = kind.ToInt();
        // If this kind is already showing, only its time is reset and the running coroutine keeps
        // counting it down, so each kind has at most one coroutine.
        bool isOn = _fieldItemTimes[i] > 0f;
        _fieldItemTimes[i] = time;
        if (!isOn)
        {
            StartCoroutine(FieldItemProc(i));
        }
    }

    private IEnumerator FieldItemProc(int i)
    {
        _fieldItemSprs[i].gameObject.SetActive(true);
        while (_fieldItemTimes[i] > 0f)
        {
            // The seconds shown round up, e.g. 2.3 left shows 3.
            _fieldItemLabels[i].text = Mathf.CeilToInt(_fieldItemTimes[i]).ToString();
            // Scaled deltaTime is used, so the countdown halts while the time scale is 0.
            _fieldItemTimes[i] -= Time.deltaTime;
            yield return null;
        }
        _fieldItemSprs[i].gameObject.SetActive(false);
    }
    #endregion

    #region 일시정지
    public void SwitchPausePopup(bool on)
    {
        _pausePopup.SetActive(on);
    }

    private void ClickResume(string param)
    {
        MessagePopupManager.Instance.DeleteCloseFunc();
        StageManager.Instance.SetPause(false);
    }

    private void ClickExit(string param)
    {
        // The game is marked as a user quit before going to the lobby; unlike ClickGiveUp, no
        // coins are saved here.
        GameManager.Instance._gameResultStatus = GAME_RESULT_STATUS.USER_QUIT;
        GoLobby();
    }

    public void SwitchPauseBtn(bool on)
    {
        _pauseBtn.SetActive(on);
    }
    #endregion

    #region 콤보
    public void ChargningValue(float value)
    {
        _comboGuage.value = value;
    }

    //게이지가 차면 콤보 연출과 스킬 버튼, 스킬이 끝날 때까지 콤보 카운트 멈춤
    public void StartComboProc()
    {
        // Counting stays off from the moment the gauge fills until EndSkill.
        _canComboCountAdd = false;
        _isSkillReady = true;
        ((Combo)ObjectPool.Instance.GetObject(POOL_NAME.COMBO)).Init(StageManager.Instance._maxCombo, _uiCamera.WorldToViewportPoint(_skillBtn.transform.position));
        _skillBtn.SetActive(true);
    }

    //스킬 버튼
    private void ClickSkill(string param)
    {
        // If SkillManager does not start the skill, the button stays up and the skill stays ready.
        if (!SkillManager.Instance.StartSkill())
        {
            return;
        }
        _isSkillReady = false;
        _skillBtn.SetActive(false);
        // The gauge is emptied when the skill starts, but counting stays off until EndSkill.
        ChargningValue(0f);
    }

    //스킬 종료 : 게이지 다시 충전
    public void EndSkill()
    {
        _canComboCountAdd = true;
    }
    #endregion
}
