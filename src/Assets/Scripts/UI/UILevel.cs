/*
 * Drives a tier screen that has a 20-entry scrolling list and four special-ability cards. Init
 * scrolls to the current tier. When GameManager reports a tier-up, a chain of callbacks and
 * coroutines runs instead: scroll from the previous tier, fly the badge and play an effect, then
 * run a card pick. In the pick, the player taps one of four face-down cards, but the ability that
 * gets upgraded is chosen at random and does not depend on the slot tapped. The choice is stored
 * through FireBaseDatabaseManager and saved. Close opens the review popup only when this sequence
 * has finished since the last Init.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILevel : SingletonMonoBehaviour<UILevel>
{
    private bool _isTierupBgmPlay;
    /// <summary>
    /// Cleared in Init and set only on the last line of SpecialChoiceProc. Close reads it to decide
    /// whether to open the review popup.
    /// </summary>
    private bool _isProcessTierUp;
    /// <summary>
    /// Maps list rows to wave numbers 0 to 19. Its size must match the 20 returned by
    /// OnGetItemCount, or OnUpdateItem will index past its end.
    /// </summary>
    private List<int> _waveIndex = new List<int>();
    private List<LevelItem> _levelItems = new List<LevelItem>();
    private StringBuilder _sb = new StringBuilder();
    /// <summary>
    /// Icon names in ability order 0 to 3, the same order used by the switches on
    /// _upgradeSpecialIndex.
    /// </summary>
    private string[] _specialSprNames = {
        "icon_scu", "icon_bai", "icon_wsd", "icon_pau",
    };
    private Animation[] _spcialCardAni;
    private Animation[] _percentAni;
    /// <summary>
    /// Handshake between ClickSpecialCard, which sets it, and SpecialChoiceProc, which polls it
    /// every frame while the buttons are live.
    /// </summary>
    private bool _isChoice;
    /// <summary>
    /// _choiceCardIndex is the slot the player tapped. _upgradeSpecialIndex is the ability picked
    /// at random, and the two need not match.
    /// </summary>
    private int _choiceCardIndex;
    private int _upgradeSpecialIndex;
    private List<int> _specialCardIndex = new List<int>();
    /// <summary>
    /// Home positions of the four cards, 160 units apart, centred on x = 0 at the same height as
    /// the gather point used in SpecialChoiceProc.
    /// </summary>
    private Vector3[] _specialCardPos = {
        new Vector3(-240.0f, 8.0f, 0.0f),
        new Vector3(-80.0f, 8.0f, 0.0f),
        new Vector3(80.0f, 8.0f, 0.0f),
        new Vector3(240.0f, 8.0f, 0.0f),
    };

    protected override void Awake()
    {
        base.Awake();

        // wave 정보 만들기
        for (int i = 0; i < 20; ++i)
        {
            _waveIndex.Add(i);
        }

        // Sets the list view's callbacks before Init so it can ask for the count and fill rows.
        _viewItem.OnUpdateItem = OnUpdateItem;
        _viewItem.OnGetItemCount = OnGetItemCount;
        _viewItem.Init();

        // The inspector arrays _specialSprs, _specialPercent, _specialBtn, _specialBackSprs,
        // _specialInfo and _cardClickParticles all need at least four entries, because every loop
        // here runs to 4.
        _spcialCardAni = new Animation[4];
        _percentAni = new Animation[4];
        for (int i = 0; i < 4; ++i)
        {
            _spcialCardAni[i] = _specialSprs[i].GetComponent<Animation>();
            _percentAni[i] = _specialPercent[i].GetComponent<Animation>();
            // The card buttons stay off until SpecialChoiceProc enables them for the pick.
            _specialBtn[i].SetActive(false);
        }

        _object.SetActive(false);
    }

    /// <summary>
    /// The list reuses row objects, so each row is re-initialised with the wave number for its
    /// index.
    /// </summary>
    private void OnUpdateItem(
        int index,
        GameObject go)
    {
        go.GetComponent<LevelItem>().Init(_waveIndex[index]);
    }

    private int OnGetItemCount()
    {
        return 20;
    }

    /// <summary>
    /// Puts each slot back to its own ability: slot i gets icon i, its home position, its percent
    /// and its message. After this reset, the slot matching _upgradeSpecialIndex holds the upgraded
    /// ability.
    /// </summary>
    private void SetSpecialAbility(
        bool isParticle)
    {
        int messageIndex = 0;
        
        for (int i = 0; i < 4; ++i)
        {
            _specialSprs[i].spriteName = _specialSprNames[i];
            _specialSprs[i].transform.localPosition = _specialCardPos[i];
            _sb.Length = 0;
            switch (i)
            {
                case 0:
                    _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._chargingSpeedUp);
                    messageIndex = 92;
                    break;
    
                case 1:
                    _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._bossChargingIncrease);
                    messageIndex = 93;
                    break;
    
                case 2:
                    _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._wolfSpeedDown);
                    messageIndex = 94;
                    break;
        
                case 3:
                    _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._soldierAttackSpeedUp);
                    messageIndex = 95;
                    break;
            }
            // Turns off every card's background, so only the card re-lit below ends up
            // highlighted.
            _specialBackSprs[i].enabled = false;
            _specialInfo[i].text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(messageIndex);
            _specialPercent[i].text = _sb.ToString();
        }

        if (isParticle)
        {
            // The card is drawn by the UI camera and the particle by the particle camera. Going
            // through viewport coordinates places the particle on the same screen spot, and z is
            // zeroed to keep it on the particle plane.
            var pos = SingletonMonoBehaviour<LobbyManager>.Instance._uiCamera.WorldToViewportPoint(_specialSprs[_upgradeSpecialIndex].transform.position);
            pos = SingletonMonoBehaviour<LobbyManager>.Instance._particleCam.ViewportToWorldPoint(pos);
            pos.z = 0.0f;
            _cardSelectedParticle.transform.position = pos;
            _cardSelectedParticle.Play();
            _specialBackSprs[_upgradeSpecialIndex].enabled = true;
        }
    }

    /// <summary>
    /// Both branches pass a zero-based row index. For example, at tier 5 a tier-up first centres
    /// row 3 and then animates to row 4, while a normal open centres row 4 directly.
    /// </summary>
    public void Init()
    {
        _isProcessTierUp = false;
        _object.SetActive(true);
        _isTierupBgmPlay = false;
        if (SingletonMonoBehaviour<GameManager>.Instance._isTiearUp)
        {
            _isTierupBgmPlay = true;
            // Clears the tier-up flag straight away, so reopening the screen does not replay the
            // sequence.
            SingletonMonoBehaviour<GameManager>.Instance.IsTearUp(false);
            _viewItem.SetFocusOnCenter(SingletonMonoBehaviour<GameManager>.Instance._playData._tier - 2, OnMoveFinished);
        }
        else
        {
            _viewItem.SetFocusOnCenter(SingletonMonoBehaviour<GameManager>.Instance._playData._tier - 1);
        }
        // Shows all four cards in their resting state without the highlight particle.
        SetSpecialAbility(false);
    }

    private void OnMoveFinished()
    {
        StartCoroutine("MoveNextLevel");
    }

    /// <summary>
    /// Pauses half a second on the previous tier, then scrolls to the current one. Arrival
    /// continues the chain in OnMoveLevelupFinished.
    /// </summary>
    private IEnumerator MoveNextLevel()
    {
        float fs = 0.0f;
        while (fs < 0.5f)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        _viewItem.SetFocusOnCenter(SingletonMonoBehaviour<GameManager>.Instance._playData._tier-1, OnMoveLevelupFinished);
    }

    private void OnMoveLevelupFinished()
    {
        // Fetches the row object for the current tier so the effect can be placed over its badge
        // using the same camera conversion as the cards.
        var item = _viewItem.GetItem(SingletonMonoBehaviour<GameManager>.Instance._playData._tier-1).GetComponent<LevelItem>();
        var pos = SingletonMonoBehaviour<LobbyManager>.Instance._uiCamera.WorldToViewportPoint(item._badge.transform.position);
        pos = SingletonMonoBehaviour<LobbyManager>.Instance._particleCam.ViewportToWorldPoint(pos);
        pos.z = 0.0f;
        _levelUpEffect.transform.position = pos;

        // The effect coroutine starts only once the badge's flying animation reports completion.
        item.FlyingAnimation(value =>
        {
            StartCoroutine("LevelupEffectProc");
        });
    }

    /// <summary>
    /// Polls the particle every frame until it stops, then refreshes the lobby badge and starts the
    /// card pick.
    /// </summary>
    private IEnumerator LevelupEffectProc()
    {
        _levelUpEffect.Play();
        while (_levelUpEffect.isPlaying)
        {
            yield return null;
        }
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshLevelBadge();
        StartCoroutine("SpecialChoiceProc");
    }

    /// <summary>
    /// Clicks are blocked through each animated stretch and allowed only while the player is
    /// choosing and after the sequence ends. The loops advance by frame time, so each step lasts
    /// roughly the stated seconds, or 1/_moveSpeed seconds for the card moves.
    /// </summary>
    private IEnumerator SpecialChoiceProc()
    {
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);

        // 백그라운드 그림자 효과
        _choiceBackSpr.alpha = 0.0f;
        _choicePanel.gameObject.SetActive(true);
        // 스페셜 카드 객체 이동
        _specialObj.transform.parent = _choicePanel.transform;
        // The card group is reparented under the choice panel and then toggled off and on, so its
        // components run their disable and enable handling under the new parent.
        _specialObj.SetActive(false);
        _specialObj.SetActive(true);
        // UI 투명도 조정
        float min = 0.0f;
        float max = 0.8f;
        float fs = 0.0f;
        // Fades the shade towards 0.8. The last frame sets it from an fs just below 1, so it ends
        // slightly under 0.8.
        while (fs < 1.0f)
        {
            _choiceBackSpr.alpha = Mathf.Lerp(min, max, fs);
            fs += Time.deltaTime;
            yield return null;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.SPECIALCARD, true);
        
        // Percent and info labels are hidden so the cards read as face-down.
        for (int i = 0; i < 4; ++i)
        {
            _specialPercent[i].enabled = false;
            _specialInfo[i].enabled = false;
        }
        Vector3 center = new Vector3(0.0f, 8.0f, 0.0f);
        
        // 카드 가운데로 모이기
        fs = 0.0f;
        // Cards converge on the centre while fading out. With the default _moveSpeed of 3 this
        // takes about a third of a second.
        while (fs < 1.0f)
        {
            for (int i = 0; i < 4; ++i)
            {
                _specialSprs[i].transform.localPosition = Vector3.Lerp(_specialCardPos[i], center, fs);
                _specialSprs[i].alpha = Mathf.Lerp(1.0f, 0.0f, fs);
            }
            fs += Time.deltaTime * _moveSpeed;
            yield return null;
        }
        // Snaps every card exactly to the centre, because the lerp loop exits with fs short of 1.
        // All four then show the same back sprite at full alpha.
        _sb.Length = 0;
        _sb.Append("goldcard");
        for (int i = 0; i < 4; ++i)
        {
            _specialSprs[i].transform.localPosition = center;
            _specialSprs[i].spriteName = _sb.ToString();
            _specialSprs[i].alpha = 1.0f;
        }

        fs = 0.0f;
        while (fs < 0.5f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // 다시 제자리로
        fs = 0.0f;
        while (fs < 1.0f)
        {
            for (int i = 0; i < 4; ++i)
            {
                _specialSprs[i].transform.localPosition = Vector3.Lerp(center, _specialCardPos[i], fs);
            }
            fs += Time.deltaTime * _moveSpeed;
            yield return null;
        }
        Vector3 pos = Vector3.zero;
        
        _specialCardIndex.Clear();
        for (int i = 0; i < 4; ++i)
        {
            _specialSprs[i].transform.localPosition = _specialCardPos[i];
            _specialCardIndex.Add(i);
            
            // 파티클 위치 잡기
            pos = SingletonMonoBehaviour<LobbyManager>.Instance._uiCamera.WorldToViewportPoint(_specialSprs[i].transform.position);
            pos = SingletonMonoBehaviour<LobbyManager>.Instance._particleCam.ViewportToWorldPoint(pos);
            pos.z = 0.0f;
            _cardClickParticles[i].transform.position = pos;
            _cardClickParticles[i].Play();
        }

        // The buttons are enabled only after the cards are back in place and their particles are
        // playing.
        for (int i = 0; i < 4; ++i)
        {
            _specialBtn[i].SetActive(true);
        }

        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);

        _isChoice = false;
        // Yields until ClickSpecialCard sets _isChoice. The flag was reset just above, so an
        // earlier click cannot skip the wait.
        while (!_isChoice)
        {
            yield return null;
        }
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
        
        for (int i = 0; i < 4; ++i)
        {
            _specialBtn[i].SetActive(false);
            _cardClickParticles[i].Stop();
        }
        
        fs = 0.0f;
        while (fs < 0.5f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0.0f;
        // The tapped card moves to the centre while the others fade out; the loop after it snaps
        // them to their exact end values.
        while (fs < 1.0f)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (_choiceCardIndex == i)
                {
                    _specialSprs[i].transform.localPosition = Vector3.Lerp(_specialCardPos[i], center, fs);
                }
                else
                {
                    _specialSprs[i].alpha = Mathf.Lerp(1.0f, 0.0f, fs);
                }
            }
            fs += Time.deltaTime * _moveSpeed;
            yield return null;
        }

        for (int i = 0; i < 4; ++i)
        {
            if (_choiceCardIndex == i)
            {
                _specialSprs[i].transform.localPosition = center;
            }
            else
            {
                _specialSprs[i].alpha = 0.0f;
            }
        }

        fs = 0.0f;
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        
        // 카드 윗면 이동
        pos = SingletonMonoBehaviour<LobbyManager>.Instance._uiCamera.WorldToViewportPoint(_specialSprs[_choiceCardIndex].transform.position);
        // Uses the same camera conversion to put the selection particle over the tapped card,
        // which now shows the icon of the randomly chosen ability.
        pos = SingletonMonoBehaviour<LobbyManager>.Instance._particleCam.ViewportToWorldPoint(pos);
        pos.z = 0.0f;
        _cardSelectedParticle.transform.position = pos;
        _cardSelectedParticle.Play();
        _specialSprs[_choiceCardIndex].spriteName = _specialSprNames[_upgradeSpecialIndex];
        _specialPercent[_choiceCardIndex].enabled = true;

        // 카드 빛 빠지기
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CARDRESULT);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMCLIP.LOBBY, true);
        
        _sb.Length = 0;
        int messageIndex = 0;
        // The percent label is written here from _playData before the store call below, and
        // written again afterwards. The later write shows whatever the value is after SetSpecial
        // and SavePlayInfo.
        switch (_upgradeSpecialIndex)
        {
            case 0:
                messageIndex = 92;
                _specialPercent[_choiceCardIndex].text = _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._chargingSpeedUp).ToString();
                break;
            
            case 1:
                messageIndex = 93;
                _specialPercent[_choiceCardIndex].text = _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._bossChargingIncrease).ToString();
                break;

            case 2:
                messageIndex = 94;
                _specialPercent[_choiceCardIndex].text = _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._wolfSpeedDown).ToString();
                break;
        
            case 3:
                messageIndex = 95;
                _specialPercent[_choiceCardIndex].text = _sb.AppendFormat("{0}%", SingletonMonoBehaviour<GameManager>.Instance._playData._soldierAttackSpeedUp).ToString();
                break;
        }
        _specialInfo[_choiceCardIndex].text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(messageIndex);
        _specialInfo[_choiceCardIndex].enabled = true;
        _spcialCardAni[_choiceCardIndex].Play();
        while (_spcialCardAni[_choiceCardIndex].isPlaying)
        {
            yield return null;
        }
        
        fs = 0.0f;
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // Only the chosen ability's store call runs, each with the argument 2. The tier-up marker
        // is cleared, and all of it is saved.
        int percent = 0;
        switch (_upgradeSpecialIndex)
        {
            case 0:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSpecialOne(2);
                percent = SingletonMonoBehaviour<GameManager>.Instance._playData._chargingSpeedUp;
                break;
            
            case 1:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSpecialTwo(2);
                percent = SingletonMonoBehaviour<GameManager>.Instance._playData._bossChargingIncrease;
                break;

            case 2:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSpecialThree(2);
                percent = SingletonMonoBehaviour<GameManager>.Instance._playData._wolfSpeedDown;
                break;
        
            case 3:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSpecialFour(2);
                percent = SingletonMonoBehaviour<GameManager>.Instance._playData._soldierAttackSpeedUp;
                break;
        }
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetExistTierup(false);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        
        // 퍼센트 업데이트
        _sb.Length = 0;
        // Rewrites the tapped card's label from the value read after the store call, then waits
        // for its percent animation.
        _specialPercent[_choiceCardIndex].text = _sb.AppendFormat("{0}%", percent).ToString();
        
        _percentAni[_choiceCardIndex].Play();
        while (_percentAni[_choiceCardIndex].isPlaying)
        {
            yield return null;
        }
        
        fs = 0.0f;
        while (fs < 0.5f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // Returns the card group to the main object and toggles it off and on, mirroring the move
        // into the choice panel.
        _choicePanel.gameObject.SetActive(false);
        _specialObj.transform.parent = _object.transform;
        _specialObj.SetActive(false);
        _specialObj.SetActive(true);
        for (int i = 0; i < 4; ++i)
        {
            // The tapped card is skipped because its labels and alpha were already restored during
            // the reveal.
            if (i != _choiceCardIndex)
            {
                _specialPercent[i].enabled = true;
                _specialInfo[i].enabled = true;
                _specialSprs[i].alpha = 1.0f;
            }
        }
        // Rebuilds all four cards in slot order. The highlight lands on the slot of the upgraded
        // ability, which can differ from the slot the player tapped.
        SetSpecialAbility(true);

        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);

        _isProcessTierUp = true;
    }

    /// <summary>
    /// The string param is the tapped slot. It is parsed with Convert.ToInt32 and must be "0" to
    /// "3", because it indexes the four-entry arrays.
    /// </summary>
    private void ClickSpecialCard(
        string param)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CARDSELECT);
        
        // Random.Range with int bounds excludes the upper bound, so the ability index is 0, 1, 2
        // or 3.
        _upgradeSpecialIndex = Random.Range(0, 4);
        _choiceCardIndex = System.Convert.ToInt32(param);
        _spcialCardAni[_choiceCardIndex].Play();
        _isChoice = true;
    }

    /// <summary>
    /// Hides the screen if it is visible. The review popup opens only if a tier-up pick finished
    /// since the last Init.
    /// </summary>
    public void Close()
    {
        if (_object.activeSelf)
        {    
            _object.SetActive(false);
        }

        if (_isProcessTierUp)
        {
            SingletonMonoBehaviour<ReviewPopup>.Instance.Open();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // 레벨 계급 패널
    public UIPanel _panel;
    // 레벨 계급 게임 오브젝트
    public GameObject _object;
    // 터치 방지 콜라이더
    public Collider _noTouchCollider;
    // 아이템 뷰
    public CUIListView _viewItem;
    // 레벨업 이펙트
    public ParticleSystem _levelUpEffect;
    // 스페셜 카드 선택 패널
    public UIPanel _choicePanel;
    // 백그라운드 그림자
    public UISprite _choiceBackSpr;
    // 스페셜 카드 오브젝트
    public GameObject _specialObj;
    // 스페셜 카드 버튼들
    public UIButtonClick[] _specialBtn;
    // 스페셜 카드 이미지
    public UISprite[] _specialSprs;
    // 스페셜 카드 이미지의 백그라운드
    public UISprite[] _specialBackSprs;
    // 스페셜 카드 퍼센트
    public UILabel[] _specialPercent;
    // 스페셜 카드 정보
    public UILabel[] _specialInfo;
    // 카드 선택 파티클
    public ParticleSystem _cardSelectedParticle;
    // 카드 터치 파티클
    public ParticleSystem[] _cardClickParticles;
    // 애니메이션 속도
    public float _moveSpeed = 3.0f;
}
