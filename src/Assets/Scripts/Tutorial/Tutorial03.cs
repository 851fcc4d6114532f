/*
 * Runs a scripted in-game tutorial step as a coroutine that pauses game time and points a finger
 * at the skill button. It shows the pig and speech-bubble intro, then two messages, each dismissed
 * by tapping the bubble. The bubble's UIButtonClick is pointed at this object's ClickOne, which
 * raises _isStartBtnClick, the flag each wait loop polls. SkipProc runs alongside from the start;
 * when ClickSkip sets the skip flag, it stops TutorialProc and performs the same teardown. Both
 * the normal end and the skip restore time scale 1, touch input and the pause and skill buttons,
 * then call the stored action with the stored index.
 */
using UnityEngine;
using System.Collections;

public class Tutorial03 : TutorialBase
{
    public GameObject _backSpr;

    public GameObject _finger;
    public AnimationExtention _fingerAni;
    public GameObject _feedObj;

    public GameObject _bubble;
    public UILabel _bubbleText;

    public UISprite _tutorialPig;

    public GameObject _nextArrow;

    public UIButtonClick _pauseBtn;
    public UIButtonClick _skillBtn;

    public AnimationExtention _pigAni;
    public AnimationExtention _bubbleAni;

    public GameObject _skipBtn;

    UIButtonClick _skipBtnClick;

    Transform _fingerTr;
    UIButtonClick _click;

    bool _isStartBtnClick;

    /// <summary>
    /// Saved by TutorialProc so SkipProc, which takes no parameters, can report completion with the
    /// same callback and index.
    /// </summary>
    System.Action<int> _action;
    int _index;

    /// <summary>
    /// Only entry 0 is played in this class.
    /// </summary>
    string[] _fingerAniName = new string[] { "FingerAlpha", "FingerMove", "FingerCharging" };

    void Awake()
    {
        _fingerTr = _finger.transform;
        _click = _bubble.GetComponent<UIButtonClick>();
        _skipBtnClick = _skipBtn.GetComponent<UIButtonClick>();
    }

    void ClickSkip(string param)
    {
        _isSkipBtnClick = true;
    }

    IEnumerator SkipProc()
    {
        _skipBtn.SetActive(false);
        // Routes the skip button's click to this object; the button itself stays hidden until the
        // intro animations finish.
        _skipBtnClick._target = gameObject;

        while (!_isSkipBtnClick)
            yield return null;

        // Halts the running tutorial sequence by name so none of its remaining steps run after
        // this teardown.
        StopCoroutine("TutorialProc");

        _skipBtn.SetActive(false);
        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _finger.SetActive(false);
        _feedObj.SetActive(false);

        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(true);

        _action(_index);
        _pauseBtn.SetActive(true);
        SingletonMonoBehaviour<GameManager>.Instance.SetTimeScale(1);
        _skillBtn.SetActive(true);
    }

    public override IEnumerator TutorialProc(int index, System.Action<int> action)
    {
        _action = action;
        _index = index;

        StartCoroutine("SkipProc");

        _pauseBtn.SetActive(false);
        _skillBtn.SetActive(false);
        float fs = 0;

        _click._target = gameObject;
        _click._functionName = "ClickOne";

        // Waits one second on unscaled time; all later waits use the same loop because time scale
        // is 0 from the next step on, and scaled deltas would never add up.
        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
        SingletonMonoBehaviour<GameManager>.Instance.SetTimeScale(0);

        _backSpr.SetActive(true);
        _tutorialPig.enabled = true;

        _pigAni.Play();
        while (_pigAni._isPlaying)
            yield return null;

        _skipBtn.SetActive(true);
        _bubbleText.text = string.Empty;
        _bubble.SetActive(true);
        _bubbleAni.Play();

        while (_bubbleAni._isPlaying)
            yield return null;

        _fingerTr.position = _skillBtn.transform.position;

        _finger.SetActive(true);
        _fingerAni.Play(_fingerAniName[0]);
        _feedObj.SetActive(true);

        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        // Each message follows one pattern: hide the arrow, clear the flag and disable the bubble
        // click, show the text, wait one second, then enable the click, so a tap cannot dismiss a
        // message before it has been on screen for a second.
        _click.SetActive(false);

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(71);

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _nextArrow.SetActive(true);
        _click.SetActive(true);

        while (!_isStartBtnClick)
            yield return null;

        fs = 0;
        _nextArrow.SetActive(false);
        _isStartBtnClick = false;
        _click.SetActive(false);

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(72);

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _nextArrow.SetActive(true);
        _click.SetActive(true);

        while (!_isStartBtnClick)
            yield return null;

        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _skipBtn.SetActive(false);
        _feedObj.SetActive(false);
        _finger.SetActive(false);

        SingletonMonoBehaviour<GameManager>.Instance.SetTimeScale(1);
        _skillBtn.SetActive(true);
        SingletonMonoBehaviour<TouchManager>.Instance.SetCanTouch(true);

        action(index);

        _pauseBtn.SetActive(true);
    }

    void ClickOne(string param)
    {
        _isStartBtnClick = true;
    }
}
