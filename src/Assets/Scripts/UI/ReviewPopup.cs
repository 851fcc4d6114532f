/*
 * Shows the review request on every third Open call unless the player has already reviewed.
 * Accepting marks the review, saves, and opens the market link; either button removes the close
 * callback it registered.
 */
using UnityEngine;

public class ReviewPopup : SingletonMonoBehaviour<ReviewPopup>
{
    public GameObject _popup;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Open()
    {
        // The counter rises on every call before any check, so calls 1 and 2 return and call 3
        // opens the popup, even for players who have already reviewed.
        ++SingletonMonoBehaviour<GameManager>.Instance._reviewIndex;
        if (SingletonMonoBehaviour<GameManager>.Instance._reviewIndex % 3 != 0)
            return;

        if (SingletonMonoBehaviour<GameManager>.Instance._playData._isReview)
            return;

        SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);
        _popup.SetActive(true);
    }

    private void ClickReview(string param)
    {
        Close();
        // The review flag is set and saved before the store page opens.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetReview(true);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        Application.OpenURL(SingletonMonoBehaviour<GameManager>.Instance._marketUrl);
    }

    private void ClickLater(string param)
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

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
