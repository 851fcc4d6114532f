/*
 * Walks the player through lobby screens in one coroutine: intro messages on the bubble, then
 * three steps that each borrow a real button. A step reparents its button under this object and
 * redirects its UIButtonClick to a handler here. The borrowed buttons are the unit button, the
 * weapon button and the upgrade button of the first deck list item. Each step saves the button's
 * parent, target and function name in the original fields and restores them after the tap.
 * _currentTutorialIndex records which button is borrowed, so SkipProc can restore that one before
 * hiding the tutorial UI and calling the completion action.
 */
using UnityEngine;
using System.Collections;

public class Tutorial05 : TutorialBase
{
    public UISprite _unitBtn;
    public UIButtonClick _unitBtnClick;

    public GameObject _backSpr;

    public Transform _weaponTr;
    public UIButtonClick _weaponBtnClick;

    public GameObject _bubble;
    public UILabel _bubbleText;

    public Transform _tutorialPigParent;
    public UISprite _tutorialPig;

    public GameObject _nextArrow;

    public AnimationExtention _pigAni;
    public AnimationExtention _bubbleAni;

    public UISprite _fingerSpr;

    public GameObject _finger;
    public Animation _fingerAni;

    public GameObject _feedObj;

    public GameObject _skipBtn;

    UIButtonClick _skipBtnClick;

    Transform _fingerTr;
    UIButtonClick _click;

    /// <summary>
    /// Deck list item 0, looked up once the deck is open; UpgradeClick forwards the tap to its
    /// UnitItem.
    /// </summary>
    Transform _unitObj;

    bool _isUnitBtnClick;

    System.Action<int> _action;
    int _index;

    /// <summary>
    /// One shared slot for whichever button is currently borrowed; each step overwrites it, so a
    /// step restores its button before the next step saves another.
    /// </summary>
    Transform originalParent;
    GameObject originalTarget;
    string originalFunc;
    UIButtonClick upgradeClick;

    /// <summary>
    /// 0 means the unit button is borrowed, 1 the weapon button, 2 the upgrade button, -1 none;
    /// SkipProc's switch restores only for 0 to 2.
    /// </summary>
    int _currentTutorialIndex;

    string[] _fingerAniName = new string[] { "FingerAlpha", "FingerMove", "FingerCharging" };

    /// <summary>
    /// Index 0 places the bubble, pig and skip button for the opening message; index 1 is applied
    /// after the unit button step.
    /// </summary>
    Vector3[] _bubblePos = new Vector3[] { new Vector3(0, 396, 0), new Vector3(0, -25, 0) };
    Vector3[] _tutorialPigPos = new Vector3[] { new Vector3(-156, 22, 0), new Vector3(-156, -400, 0) };
    Vector3[] _skipPos = new Vector3[] { new Vector3(160, 176, 0), new Vector3(-162, 142, 0) };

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
        _skipBtnClick._target = gameObject;

        while (!_isSkipBtnClick)
            yield return null;
        

        // Restores whichever button is borrowed; the off/on toggle makes it run OnDisable and
        // OnEnable again under the restored parent. With -1 nothing is restored.
        switch (_currentTutorialIndex)
        {
            case 0:
                _unitBtn.transform.parent = originalParent;
                _unitBtnClick._target = originalTarget;
                _unitBtnClick._functionName = originalFunc;
                _unitBtnClick.gameObject.SetActive(false);
                _unitBtnClick.gameObject.SetActive(true);
                break;
            case 1:
                _weaponTr.parent = originalParent;
                _weaponTr.gameObject.SetActive(false);
                _weaponTr.gameObject.SetActive(true);
                _weaponBtnClick._target = originalTarget;
                _weaponBtnClick._functionName = originalFunc;
                break;
            case 2:
                upgradeClick.transform.parent = originalParent;
                upgradeClick._target = originalTarget;
                upgradeClick._functionName = originalFunc;
                upgradeClick.gameObject.SetActive(false);
                upgradeClick.gameObject.SetActive(true);
                break;
        }

        _skipBtn.SetActive(false);
        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);
        _finger.SetActive(false);
        _feedObj.SetActive(false);

        // Reports completion with the callback and index saved by TutorialProc.
        _action(_index);


    }

    public override IEnumerator TutorialProc(int index, System.Action<int> action)
    {
        // Reset before SkipProc starts, so a skip during the opening message restores no button.
        _currentTutorialIndex = -1;
        _action = action;
        _index = index;

        StartCoroutine("SkipProc");

        _backSpr.SetActive(true);
        float fs = 0;

        _click._target = gameObject;
        _click._functionName = "ClickOne";

        _bubble.transform.localPosition = _bubblePos[0];
        _tutorialPigParent.localPosition = _tutorialPigPos[0];
        _skipBtn.transform.localPosition = _skipPos[0];

        _tutorialPig.enabled = true;

        _pigAni.Play();
        while (_pigAni._isPlaying)
            yield return null;

        _bubbleText.text = string.Empty;
        _bubble.SetActive(true);
        _bubbleAni.Play();

        while (_bubbleAni._isPlaying)
            yield return null;

        _nextArrow.SetActive(false);
        _isUnitBtnClick = false;
        _click.SetActive(false);

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(76);
        _skipBtn.SetActive(true);
        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _nextArrow.SetActive(true);
        _click.SetActive(true);

        while (!_isUnitBtnClick)
            yield return null;

        _skipBtn.SetActive(false);
        // Saved before reparenting so both the normal path and SkipProc can put the button back.
        originalParent = _unitBtn.transform.parent;
        originalTarget = _unitBtnClick._target;
        originalFunc = _unitBtnClick._functionName;

        // Moved under this object and toggled off and on so it runs OnDisable and OnEnable again
        // under the new parent.
        _unitBtn.transform.parent = transform;
        _unitBtn.gameObject.SetActive(false);
        _unitBtn.gameObject.SetActive(true);

        _unitBtnClick._target = gameObject;
        _unitBtnClick._functionName = "ClickUnit";
        // The click stays disabled through the one-second wait below, so the button cannot be
        // tapped before the message has been seen.
        _unitBtnClick.SetActive(false);


        // The finger is put at the button, raised 200 local units and flipped vertically so it
        // points down at it; a finger landing at local y -300 ends at -100.
        _fingerTr.position = _unitBtn.transform.position;
        Vector3 localPos = _fingerTr.localPosition;
        localPos.y += 200f;
        _fingerTr.localPosition = localPos;
        _fingerSpr.flip = UIBasicSprite.Flip.Vertically;

        _finger.SetActive(true);
        _fingerAni.Play(_fingerAniName[0]);

        _feedObj.transform.position = _unitBtn.transform.position;
        _feedObj.SetActive(true);

        // Set only after the button is redirected, so a skip from here on puts it back.
        _currentTutorialIndex = 0;

        _nextArrow.SetActive(false);
        _isUnitBtnClick = false;
        _click.SetActive(false);

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(77);
        _skipBtn.SetActive(true);
        fs = 0;

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _unitBtnClick.SetActive(true);

        while (!_isUnitBtnClick)
            yield return null;

        // The tap ran ClickUnit, which also opened the deck through LobbyManager.GoDeck(true); the
        // unit button is restored here and the index reset.
        _skipBtn.SetActive(false);
        _tutorialPig.enabled = false;
        _nextArrow.SetActive(false);
        _bubble.SetActive(false);
        _finger.SetActive(false);
        _feedObj.SetActive(false);
        _feedObj.transform.localPosition = Vector3.zero;
        _unitBtn.transform.parent = originalParent;
        _unitBtnClick._target = originalTarget;
        _unitBtnClick._functionName = originalFunc;
        _unitBtnClick.gameObject.SetActive(false);
        _unitBtnClick.gameObject.SetActive(true);
        _currentTutorialIndex = -1;

        _bubble.transform.localPosition = _bubblePos[1];
        _tutorialPigParent.localPosition = _tutorialPigPos[1];
        _skipBtn.transform.localPosition = _skipPos[1];

        _tutorialPig.enabled = true;

        _pigAni.Play();
        while (_pigAni._isPlaying)
            yield return null;

        _bubbleText.text = string.Empty;
        _bubble.SetActive(true);
        _bubbleAni.Play();

        while (_bubbleAni._isPlaying)
            yield return null;

        _nextArrow.SetActive(false);
        _isUnitBtnClick = false;

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(78);
        originalParent = _weaponTr.parent;
        originalTarget = _weaponBtnClick._target;
        originalFunc = _weaponBtnClick._functionName;

        _weaponTr.parent = transform;
        _weaponTr.gameObject.SetActive(false);
        _weaponTr.gameObject.SetActive(true);
        _weaponBtnClick.SetActive(false);
        _weaponBtnClick._target = gameObject;

        _weaponBtnClick._functionName = "ClickWeapon";
        _currentTutorialIndex = 1;
        _skipBtn.SetActive(true);
        // The finger goes to the weapon button's saved original parent, not to the button itself.
        _fingerTr.position = originalParent.transform.position;
        _fingerSpr.flip = UIBasicSprite.Flip.Nothing;
        _finger.SetActive(true);
        _fingerAni.Play(_fingerAniName[0]);

        _feedObj.SetActive(true);

        _skipBtn.SetActive(true);

        fs = 0;

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        // Same guard as the unit step: the weapon click is enabled only after one second.
        _weaponBtnClick.SetActive(true);

        while (!_isUnitBtnClick)
            yield return null;

        _skipBtn.SetActive(false);
        _weaponTr.parent = originalParent;
        _weaponTr.gameObject.SetActive(false);
        _weaponTr.gameObject.SetActive(true);
        _weaponBtnClick._target = originalTarget;
        _weaponBtnClick._functionName = originalFunc;
        _currentTutorialIndex = -1;
        _finger.SetActive(false);

        _nextArrow.SetActive(false);
        _isUnitBtnClick = false;
        _click.SetActive(false);

        fs = 0;
        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(79);

        // SetCoin is called with 70, then RefreshTopInfo so the lobby's top display reflects the
        // change.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(70);

        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        // Relies on the deck list having an item 0 by now, after ClickUnit opened the deck; its
        // Upgrade/Btn child is the button borrowed next.
        _unitObj = SingletonMonoBehaviour<UIDeck>.Instance._listView.GetItem(0).transform;
        upgradeClick = _unitObj.FindChild("Upgrade/Btn").GetComponent<UIButtonClick>();
        originalParent = upgradeClick.transform.parent;
        originalTarget = upgradeClick._target;
        originalFunc = upgradeClick._functionName;
        upgradeClick.transform.parent = transform;
        upgradeClick._target = gameObject;
        upgradeClick._functionName = "UpgradeClick";
        upgradeClick.gameObject.SetActive(false);
        upgradeClick.gameObject.SetActive(true);

        _currentTutorialIndex = 2;
        _skipBtn.SetActive(true);

        _fingerTr.position = upgradeClick.transform.position;
        _fingerAni.Play(_fingerAniName[0]);
        _finger.SetActive(true);
        _feedObj.SetActive(true);
        // Unlike the earlier steps, there is no one-second delay before the upgrade button can be
        // tapped.
        while (!_isUnitBtnClick)
            yield return null;

        _finger.SetActive(false);
        _feedObj.SetActive(false);

        upgradeClick.transform.parent = originalParent;
        upgradeClick._target = originalTarget;
        upgradeClick._functionName = originalFunc;
        upgradeClick.gameObject.SetActive(false);
        upgradeClick.gameObject.SetActive(true);

        _currentTutorialIndex = -1;

        _nextArrow.SetActive(false);
        _isUnitBtnClick = false;
        _click.SetActive(false);

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(80);

        fs = 0;

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _nextArrow.SetActive(true);
        _click.SetActive(true);

        while (!_isUnitBtnClick)
            yield return null;

        // The last two messages are dismissed through the bubble's ClickOne, reusing the same
        // flag.
        _nextArrow.SetActive(false);
        _isUnitBtnClick = false;
        _click.SetActive(false);

        _bubbleText.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(81);

        fs = 0;

        while (fs < 1f)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        _nextArrow.SetActive(true);
        _click.SetActive(true);

        while (!_isUnitBtnClick)
            yield return null;

        // Finger and feed object were hidden after the upgrade tap, so only the remaining UI is
        // hidden before completion is reported.
        _skipBtn.SetActive(false);
        _backSpr.SetActive(false);
        _tutorialPig.enabled = false;
        _bubble.SetActive(false);

        action(index);
    }

    /// <summary>
    /// Every handler sets the one _isUnitBtnClick flag; only one wait loop polls it at a time, and
    /// each step clears it first.
    /// </summary>
    void ClickUnit(string param)
    {
        _isUnitBtnClick = true;
        SingletonMonoBehaviour<LobbyManager>.Instance.GoDeck(true);
    }

    /// <summary>
    /// Besides ending the weapon step, forwards the tap to UIDeck.ClickUnit with the argument "1".
    /// </summary>
    void ClickWeapon(string param)
    {
        _isUnitBtnClick = true;
        SingletonMonoBehaviour<UIDeck>.Instance.ClickUnit("1");
    }

    void UpgradeClick(string param)
    {
        _isUnitBtnClick = true;
        _unitObj.GetComponent<UnitItem>().TutorialUpgradeClick();
    }

    void ClickOne(string param)
    {
        _isUnitBtnClick = true;
    }
}
