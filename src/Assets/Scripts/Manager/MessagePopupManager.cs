/*
 * Shows one modal message panel at a time from a queue, and handles the Escape key through a stack
 * of close callbacks. PopupMessage queues a request and starts MessagePopupProc only when the
 * queue was empty. That coroutine shows the front request, pushes its own close callback, waits
 * until a button or Escape clears _isMessagePopup, then moves on to the next request. Other panels
 * share the same stack through AddCloseFunc and DeleteCloseFunc. In Update, Escape pops the top
 * entry, or, when the stack is empty, opens the exit UI in the lobby or pauses the game in play.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// One queued popup request: its text, a bit set of buttons to show, and a callback for each
/// button.
/// </summary>
public struct MESSAGE_POPUP_INFO
{
    public string _msg;
    public BUTTON_KIND _kind;
    public Action<bool> _yesAction;
    public Action<bool> _noAction;
    public Action<bool> _okAction;

    public MESSAGE_POPUP_INFO(string msg, BUTTON_KIND kind, Action<bool> yes, Action<bool> no, Action<bool> ok)
    {
        _msg = msg;
        _kind = kind;
        _yesAction = yes;
        _noAction = no;
        _okAction = ok;
    }
}

public class MessagePopupManager : SingletonMonoBehaviour<MessagePopupManager>
{
    private StringBuilder _sb = new StringBuilder();

    private GameObject _gameObject;
    private UILabel _messageLabel;
    private GameObject _yes;
    private GameObject _no;
    private GameObject _ok;

    private Action<bool> _yesAction;
    private Action<bool> _noAction;
    private Action<bool> _okAction;
    private bool _isMessagePopup;

    private Stack<Action<bool>> _popupOnStack = new Stack<Action<bool>>();

    private Queue<MESSAGE_POPUP_INFO> _messageQueue = new Queue<MESSAGE_POPUP_INFO>();

    /// <summary>
    /// Looks up SystemUIRoot/MessagePanel and its Message, Yes, No and Ok children by name. These
    /// objects must exist when Awake runs, then the panel is hidden.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Transform trans = GameObject.Find(_sb.Append("SystemUIRoot/MessagePanel").ToString()).transform;
        _gameObject = trans.gameObject;

        _sb.Length = 0;
        _messageLabel = trans.FindChild(_sb.Append("Message").ToString()).GetComponent<UILabel>();

        _sb.Length = 0;
        _yes = trans.FindChild(_sb.Append("Yes").ToString()).gameObject;

        _sb.Length = 0;
        _no = trans.FindChild(_sb.Append("No").ToString()).gameObject;

        _sb.Length = 0;
        _ok = trans.FindChild(_sb.Append("Ok").ToString()).gameObject;

        _gameObject.SetActive(false);
    }

    /// <summary>
    /// The coroutine starts only when this request is the sole entry in the queue. A request made
    /// while a popup is showing leaves Count at 2 or more, so it waits its turn.
    /// </summary>
    public void PopupMessage(string msg, BUTTON_KIND kind, Action<bool> yesAction = null, Action<bool> noAction = null, Action<bool> okAction = null)
    {
        _messageQueue.Enqueue(new MESSAGE_POPUP_INFO(msg, kind, yesAction, noAction, okAction));
        if (_messageQueue.Count == 1)
        {
            StartCoroutine("MessagePopupProc");
        }
    }

    private System.Collections.IEnumerator MessagePopupProc()
    {
        // Peek instead of Dequeue keeps the shown request in the queue until it closes. That keeps
        // PopupMessage from starting a second coroutine meanwhile.
        MESSAGE_POPUP_INFO info = _messageQueue.Peek();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);

        // Each button is shown when its flag is present. For example, YES | NO shows Yes and No
        // and hides Ok.
        _yes.SetActive((info._kind & BUTTON_KIND.YES) != BUTTON_KIND.NONE);
        _no.SetActive((info._kind & BUTTON_KIND.NO) != BUTTON_KIND.NONE);
        _ok.SetActive((info._kind & BUTTON_KIND.OK) != BUTTON_KIND.NONE);

        _messageLabel.text = info._msg;
        _yesAction = info._yesAction;
        _noAction = info._noAction;
        _okAction = info._okAction;
        _gameObject.SetActive(true);

        // Escape pops and runs this entry, so Escape closes the popup without calling any of its
        // callbacks.
        AddCloseFunc(CloseMessagePopup);
        _isMessagePopup = true;

        while (_isMessagePopup)
            yield return null;
        // The request is removed only after the popup closes. Any request queued meanwhile then
        // starts on a new coroutine.
        _messageQueue.Dequeue();

        if (_messageQueue.Count > 0)
        {
            StartCoroutine("MessagePopupProc");
        }
    }

    /// <summary>
    /// Pops the top close entry, which is taken to be this popup's own. Each button handler ends
    /// the wait before its callback runs, and passes true whichever button was pressed.
    /// </summary>
    private void ClickYes(string param)
    {
        DeleteCloseFunc();
        _gameObject.SetActive(false);
        _isMessagePopup = false;
        if (_yesAction != null)
            _yesAction(true);
    }

    private void ClickNo(string param)
    {
        DeleteCloseFunc();
        _gameObject.SetActive(false);
        _isMessagePopup = false;
        if (_noAction != null)
            _noAction(true);
    }

    private void ClickOk(string param)
    {
        DeleteCloseFunc();
        _gameObject.SetActive(false);
        _isMessagePopup = false;
        if (_okAction != null)
            _okAction(true);
    }

    /// <summary>
    /// Used only from the close stack. The stack entry has already been popped, so this method only
    /// hides the panel and ends the wait.
    /// </summary>
    private void CloseMessagePopup(bool value)
    {
        _gameObject.SetActive(false);
        _isMessagePopup = false;
    }

    public void AddCloseFunc(Action<bool> action)
    {
        _popupOnStack.Push(action);
    }

    /// <summary>
    /// Does nothing on an empty stack.
    /// </summary>
    public void DeleteCloseFunc()
    {
        if (_popupOnStack.Count > 0)
            _popupOnStack.Pop();
    }

    public void AllClearCloseFunc()
    {
        _popupOnStack.Clear();
    }

    /// <summary>
    /// Escape is ignored while loading, fading, during the daily popup, or when clicks or Escape
    /// are disabled. In the lobby it pops the top close entry, or opens the exit UI if the stack is
    /// empty. In game it does the same, but with an empty stack it pauses during play when combo
    /// processing is allowed, and pushes ClosePause so the next Escape resumes. Other scenes ignore
    /// the key.
    /// </summary>
    private void Update()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance._isLoading)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.CAN_CLICK == false)
            {
                return;
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.CAN_ESC == false)
            {
                return;
            }

            if (SingletonMonoBehaviour<GameManager>.Instance._isLoading == true)
                return;

            if (SingletonMonoBehaviour<GameManager>.Instance._isFade == true)
                return;

            if (SingletonMonoBehaviour<GameManager>.Instance._isDailyPopupOn == true)
                return;

            switch(SingletonMonoBehaviour<GameManager>.Instance._currentScene)
            {
                case CURRENT_SCENE.LOBBY:
                    {
                        if (_popupOnStack.Count <= 0)
                        {
                            SingletonMonoBehaviour<UIExit>.Instance.Open();
                        }
                        else
                            _popupOnStack.Pop()(true);
                    }
                    break;
                case CURRENT_SCENE.INGAME:
                    {
                        if (_popupOnStack.Count > 0)
                        {
                            _popupOnStack.Pop()(true);
                        }
                        else
                        {
                            if(SingletonMonoBehaviour<StageManager>.Instance._gameStatus == GAME_STATUS.PLAY &&
                                SingletonMonoBehaviour<StageManager>.Instance._canComboProc == true)
                            {
                                SingletonMonoBehaviour<StageManager>.Instance.SetPause(true);
                                AddCloseFunc(SingletonMonoBehaviour<StageManager>.Instance.ClosePause);
                            }
                            
                        }
                    }
                    break;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
