/*
 * Runs the ingame tutorial as one long coroutine built from a repeating step: show the backdrop
 * and pig, play the bubble, set a message, wait one unscaled second, then enable the next arrow
 * and wait for ClickOne. It spawns three tutorial wolves in turn by passing 2, 1 and 3 to
 * GetTutorialWolf. Each time it hands touch back to the player and waits until that wolf's
 * _isDeath is set. The second wolf comes with an aim animation and the third with AimChargingProc,
 * which cycles the TouchManager aim through charge, full charge and release. SkipProc runs beside
 * it from the start and ends everything early through the same completion callback.
 */
using System.Collections;
using UnityEngine;

public class Tutorial02 : TutorialBase {
    public GameObject _backSpr;
    public GameObject _finger;
    public Animation _fingerAni;
    public GameObject _feedObj;
    public GameObject _bubble;
    public UILabel _bubbleText;
    public UISprite _tutorialPig;
    public GameObject _nextArrow;
    public UIButtonClick _pauseBtn;
    public AnimationExtention _pigAni;
    public AnimationExtention _bubbleAni;
    public AnimationExtention _aimAni;
    public GameObject _skipBtn;

    private string[] _fingerAniName = new string[] { "FingerAlpha", "FingerMove", "FingerCharging" };
    private Transform _fingerTr;
    private UIButtonClick _click;
    private UIButtonClick _skipBtnClick;
    private bool _isStartBtnClick;
    /// <summary>
    /// The wolf of the current phase; each spawn replaces it and SkipProc damages whichever one is
    /// current.
    /// </summary>
    private CWolf _tutorialWolf;
    /// <summary>
    /// The callback and index are stored so SkipProc can finish the tutorial with the same
    /// arguments.
    /// </summary>
    private System.Action<int> _action;
    private int _index;
    /// <summary>
    /// Loop flag for AimChargingProc; clearing it ends that coroutine on its next frame.
    /// </summary>
    private bool _isAimCharging;

    private void Awake() {
        _fingerTr = _finger.transform;
        _click = _bubble.GetComponent<UIButtonClick>();
        _skipBtnClick = _skipBtn.GetComponent<UIButtonClick>();
    }

    /// <summary>
    /// Cycles about every two seconds. fs rises 1 per second while DecreaseObj shrinks the gauge,
    /// and at fs &gt;= 1 FullCharging fires and 1 is subtracted, keeping any overshoot such as 1.02
    /// -&gt; 0.02. The next second only counts time, then DeleteAim and SwitchDestPoint run and the
    /// charge starts again.
    /// </summary>
    private IEnumerator AimChargingProc() {
        _isAimCharging = true;
        float fs = 0;
        bool isFullCharging = false;
        while (_isAimCharging) {
            if (!isFullCharging && fs < 1) {
                fs += Time.deltaTime;
                SingletonMonoBehaviour<TouchManager>.Instance._aim.DecreaseObj(fs);
            }
            else if (isFullCharging && fs < 1) {
                fs += Time.deltaTime;
            }
            if (!isFullCharging && fs >= 1) {
                SingletonMonoBehaviour<TouchManager>.Instance._aim.FullCharging();
                isFullCharging = true;
                fs -= 1;
            }
            else if (isFullCharging && fs >= 1) {
                SingletonMonoBehaviour<TouchManager>.Instance.DeleteAim();
                SingletonMonoBehaviour<TouchManager>.Instance.SwitchDestPoint();
                isFullCharging = false;
                fs -= 1;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Sets the flag that SkipProc polls.
    /// </summary>
    private void ClickSkip(string param) {
        _isSkipBtnClick = true;
    }

    private IEnumerator SkipProc() {
        // The skip button stays hidden until TutorialProc shows it after the first message.
        _skipBtn.SetActive(false);
        _skipBtnClick._target = gameObject;
        while (!_isSkipBtnClick) {
            yield return null;
        }
        // Halts the main tutorial steps before everything they may have left on screen or running
        // is cleaned up below.
        StopCoroutine("TutorialProc");
        _skipBtn.SetActive(false);
        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _finger.SetActive(false);
        _feedObj.SetActive(false);

        // Stops AimChargingProc if it is running, and the aim animation if it is playing.
        _isAimCharging = false;
        if (_aimAni._isPlaying) {
            _aimAni.Stop();
        }
        SingletonMonoBehaviour<TouchManager>.Instance.DeleteAim();
        if (null != _tutorialWolf) {
            // Deals 10000 damage to the current tutorial wolf, if one has been spawned.
            _tutorialWolf.SetDamage(10000, false, false, null);
        }
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(true);
        // Skipping reports completion with the same callback and index as a full run.
        _action(_index);
        _pauseBtn.SetActive(true);
    }

    public override IEnumerator TutorialProc(int index, System.Action<int> action) {
        _action = action;
        _index = index;
        // The skip watcher runs in parallel from the first frame of the tutorial.
        StartCoroutine("SkipProc");
        _pauseBtn.SetActive(false);
        // Clicks and touches are blocked until the first wolf is in position.
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(false);
        // Cleared before the spawn so a flag left from earlier cannot pass the wait below.
        _isTutorialPosOn = false;
        _tutorialWolf = GetTutorialWolf(2);
        while (!_isTutorialPosOn) {
            yield return null;
        }

        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
        float fs = 0;
        _click._target = gameObject;
        _click._functionName = "ClickOne";
        _backSpr.SetActive(true);
        _tutorialPig.enabled = true;
        _pigAni.Play();
        while (_pigAni._isPlaying) {
            yield return null;
        }
        _bubbleText.text = string.Empty;
        _bubble.SetActive(true);
        _bubbleAni.Play();
        while (_bubbleAni._isPlaying) {
            yield return null;
        }
        // The finger is placed over the first wolf by converting its world position into UI space.
        _fingerTr.position = SingletonMonoBehaviour<IngameUIManager>.Instance.GetMainToUiPos(_tutorialWolf._transform.position);
        _finger.SetActive(true);
        _fingerAni.Play(_fingerAniName[0]);
        _feedObj.SetActive(true);
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        // The bubble click is disabled for one second of unscaled time, so the wait still runs
        // when Time.timeScale is 0 and a click during that second is ignored.
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(61);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        // The skip button appears only after the first message has been up for a second.
        _skipBtn.SetActive(true);
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(62);
        while(fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(63);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }
        // The overlay is removed and touch returned so the player can attack the first wolf; the
        // next phase starts only after it dies.
        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _skipBtn.SetActive(false);

        _feedObj.SetActive(false);
        _finger.SetActive(false);
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(true);
        while (!_tutorialWolf._isDeath) {
            yield return null;
        }

        // Touch is blocked again while the second wolf is introduced.
        _tutorialWolf = GetTutorialWolf(1);
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(false);
        _backSpr.SetActive(true);
        _tutorialPig.enabled = true;
        _pigAni.Play();
        while (_pigAni._isPlaying) {
            yield return null;
        }
        _bubbleText.text = string.Empty;
        _bubble.SetActive(true);
        _bubbleAni.Play();
        while (_bubbleAni._isPlaying) {
            yield return null;
        }
        _isTutorialPosOn = false;
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        // This message shows while the code waits for the second wolf to reach position, before
        // the arrow is enabled.
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(64);
        while (!_isTutorialPosOn) {
            yield return null;
        }
        _skipBtn.SetActive(true);
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }
        // The finger uses a fixed local position here instead of following the wolf.
        _fingerTr.localPosition = new Vector3(-17, 152, 0);
        _finger.SetActive(true);
        _fingerAni.Play(_fingerAniName[1]);
        // Starts the aim demonstration together with the aim animation.
        SingletonMonoBehaviour<TouchManager>.Instance.SwitchDestPoint();
        _aimAni.Play();
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(65);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(66);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }

        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _skipBtn.SetActive(false);

        _finger.SetActive(false);

        // The aim demonstration is stopped and removed before the player gets control for the
        // second wolf.
        _aimAni.Stop();
        SingletonMonoBehaviour<TouchManager>.Instance.DeleteAim();
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(true);
        while (!_tutorialWolf._isDeath) {
            yield return null;
        }

        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(false);

        // The third wolf is spawned after touch is blocked, and its phase follows the same pattern
        // as the second.
        _tutorialWolf = GetTutorialWolf(3);

        _backSpr.SetActive(true);
        _tutorialPig.enabled = true;
        _pigAni.Play();
        while (_pigAni._isPlaying) {
            yield return null;
        }
        _bubbleText.text = string.Empty;
        _bubble.SetActive(true);
        _bubbleAni.Play();
        while (_bubbleAni._isPlaying) {
            yield return null;
        }

        _isTutorialPosOn = false;
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(67);
        while (!_isTutorialPosOn) {
            yield return null;
        }
        _skipBtn.SetActive(true);
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }

        _finger.SetActive(true);
        _fingerAni.Play(_fingerAniName[2]);
        _fingerTr.localPosition = new Vector3(-17, 152, 0);
        // Moves the aim animation object before the charging demo starts.
        _aimAni.transform.localPosition = new Vector3(0, 0, 1);
        SingletonMonoBehaviour<TouchManager>.Instance.SwitchDestPoint();
        // Starts the looping charge demo; it runs until _isAimCharging is cleared after the last
        // message of this phase.
        StartCoroutine("AimChargingProc");

        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(68);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }
        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(69);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }

        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _skipBtn.SetActive(false);

        _finger.SetActive(false);
        // Ends the charge demo and removes its aim before the player fights the third wolf.
        _isAimCharging = false;
        SingletonMonoBehaviour<TouchManager>.Instance.DeleteAim();
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(true);
        while (!_tutorialWolf._isDeath) {
            yield return null;
        }

        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);
        // The closing message shows without the pig or bubble animations.
        _bubble.SetActive(true);
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(70);
        _tutorialPig.enabled = true;
        _backSpr.SetActive(true);
        while (fs < 1) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _nextArrow.SetActive(true);
        _click.SetActive(true);
        while (!_isStartBtnClick) {
            yield return null;
        }

        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);

        // The callback runs before the pause button comes back, matching the order used by
        // SkipProc.
        action(index);
        _pauseBtn.SetActive(true);
    }


    /// <summary>
    /// Takes a pooled WOLF01 and initialises it with the "wolf01" property and the start position
    /// and forward stored at index line, marked as a tutorial wolf.
    /// </summary>
    private CWolf GetTutorialWolf(uint line) {
        return SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(POOL_NAME.WOLF01).InitWolf(SingletonMonoBehaviour<StageManager>.Instance._wolfProperty["wolf01"],
            SingletonMonoBehaviour<StageManager>.Instance._wolfStartPos[line],
            SingletonMonoBehaviour<StageManager>.Instance._wolfForward[line],
            line, false, false, 0.5f, isTutorial: true);
    }

    /// <summary>
    /// Bubble click target set in TutorialProc; it marks the current message as read.
    /// </summary>
    private void ClickOne(string param) {
        _isStartBtnClick = true;
    }
}
