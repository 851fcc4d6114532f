/*
 * Shows a popup with a message and formatted meat and coin amounts. It registers a close callback
 * with the message popup manager when it opens. The OK button removes that callback and hides the
 * popup, while CloseFunc only hides it.
 */
using UnityEngine;

public class ReturnPrice : SingletonMonoBehaviour<ReturnPrice>
{
    public GameObject _popup;

    public UILabel _msg;
    public UILabel _meatlabel;
    public UILabel _coinLabel;

    public void Open(string msg, int meat, int coin)
    {
        SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);

        _msg.text = msg;
        // Amounts get thousands separators, e.g. 12345 shows as "12,345".
        _meatlabel.text = string.Format("{0:#,##0}", meat);
        _coinLabel.text = string.Format("{0:#,##0}", coin);

        _popup.SetActive(true);
    }

    private void ClickOkBtn(string param)
    {
        Close();
    }

    private void CloseFunc(bool value)
    {
        _popup.SetActive(false);
    }

    private void Close()
    {
        SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
        _popup.SetActive(false);
    }
}
