/*
 * Runs the first lobby tutorial step. It shows the backdrop, moves the start button under
 * _startParent and sends its click to OnClickStart. After one second it shows a pulsing finger
 * over the button, waits until a click is accepted, then hides the overlay and reports completion
 * through action(index).
 */
using System.Collections;
using UnityEngine;

public class Tutorial01 : TutorialBase {
    public Transform _startParent;
    public UISprite _startBtn;
    public UIButtonClick _startBtnClick;
    public GameObject _backSpr;
    public GameObject _finger;
    public Animation _fingerAni;
    public GameObject _feedObj;

    private string[] _fingerAniName = new string[] { "FingerAlpha", "FingerMove", "FingerCharging" };
    private bool _isStartBtnClick;
    private Transform _fingerTr;

    private void Awake() {
        _fingerTr = _finger.transform;
    }

    public override IEnumerator TutorialProc(int index, System.Action<int> action) {
        _isStartBtnClick = false;
        _backSpr.SetActive(true);
        _startBtn.transform.parent = _startParent;
        _startBtnClick._target = gameObject;
        _startBtnClick._functionName = "OnClickStart";

        _startBtn.gameObject.SetActive(false);
        _startBtn.gameObject.SetActive(true);
        // The finger is placed over the button before it appears one second later.
        _fingerTr.position = _startBtn.transform.position;
        yield return new WaitForSeconds(1f);
        _finger.SetActive(true);
        _feedObj.SetActive(true);
        _fingerAni.Play(_fingerAniName[0]);
        while (!_isStartBtnClick) {
            yield return null;
        }
        _backSpr.SetActive(false);
        _finger.SetActive(false);
        action(index);
    }

    private void OnClickStart(string param) {
        // Progress only when LobbyManager accepts the start; otherwise the tutorial keeps waiting.
        if (SingletonMonoBehaviour<LobbyManager>.Instance.TutorialStart()) {
            _isStartBtnClick = true;
        } 
    }
}
