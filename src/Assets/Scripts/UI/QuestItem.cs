/*
 * Fills one quest row with its title, a star progress row, a clamped progress bar, and a reward
 * button whose look depends on the quest's state. ClickReward asks the play data to grant the
 * reward. Only when that returns true does it pay out gold or meat, save, and refresh the quest
 * list and the lobby top info.
 */
using UnityEngine;

public class QuestItem : MonoBehaviour
{
    /// <summary>
    /// Index 0 is meat and index 1 is gold; the dimension array below uses the same order.
    /// </summary>
    private static string[] _rewardTypeSprNames = { "beaf", "coin1_img" };

    private static Vector2[] _rewardTypeSprDimenstion = new[]
    {
        new Vector2(40, 30),
        new Vector2(30, 34)
    };

    /// <summary>
    /// Index 0 is a reached star and index 1 an unreached one.
    /// </summary>
    private static string[] _starSprNames = { "achiev_star1", "achiev_star2" };
    /// <summary>
    /// Index 0 is the active claim button and index 1 the inactive or finished look.
    /// </summary>
    private static string[] _btnSprNames = { "bt_2", "bt_3" };

    public UILabel _title;
    public UILabel _content;

    public UISprite[] stars;

    public UISlider _slider;
    public UILabel _percentLabel;
    public UISprite _btnSpr;
    public UISprite _rewardTypeSpr;
    public UILabel _price;
    public UILabel _completeLabel;
    public UIButtonClick _uiBtn;

    private QUEST_INFO _info;

    public void Init(QUEST_INFO info)
    {
        _info = info;

        _title.text = _info._title;
        _content.text = _info._content;


        for (int i = 0; i < stars.Length; ++i)
        {
            // Stars beyond the quest's total count are hidden. The first _id stars are filled:
            // with _id 2 and a total of 3, stars 0 and 1 are filled and star 2 is not.
            if (i < _info._wholeCount)
            {
                stars[i].enabled = true;
                if (i <= _info._id - 1)
                    stars[i].spriteName = _starSprNames[0];
                else
                    stars[i].spriteName = _starSprNames[1];
            }
            else
                stars[i].enabled = false;
        }

        // Progress is capped at the target, so 7 of 5 shows "5 / 5" with the slider full.
        int currentStep = Mathf.Min(_info._currentStep, _info._descStep);
        _slider.value = currentStep / (float)_info._descStep;
        _percentLabel.text = string.Format("{0} / {1}",
                                           Mathf.Min(currentStep, _info._descStep),
                                           _info._descStep);

        bool showReward = false;

        // Three states: claimable and complete shows the done label with the button off; claimable
        // and not complete turns the claim button on; not claimable shows the reward with the
        // button off.
        if (_info._canRewarded)
        {
            if (_info._isComplete)
            {
                _uiBtn.SetActive(false);

                _btnSpr.spriteName = _btnSprNames[1];
                _rewardTypeSpr.enabled = false;
                _price.enabled = false;

                _completeLabel.enabled = true;
            }
            else
            {
                _uiBtn.SetActive(true);

                _btnSpr.spriteName = _btnSprNames[0];
                _rewardTypeSpr.enabled = true;
                _price.enabled = true;

                _completeLabel.enabled = false;
                showReward = true;
            }
        }
        else
        {
            _uiBtn.SetActive(false);

            _btnSpr.spriteName = _btnSprNames[1];
            _rewardTypeSpr.enabled = true;
            _price.enabled = true;

            _completeLabel.enabled = false;
            showReward = true;
        }

        if (showReward)
        {
            //쓰는것은 같음
            switch (_info._rewardType)
            {
                case PRICE_TYPE.GOLD:
                    _rewardTypeSpr.spriteName = _rewardTypeSprNames[1];
                    _rewardTypeSpr.SetDimensions((int)_rewardTypeSprDimenstion[1].x, (int)_rewardTypeSprDimenstion[1].y);
                    break;
                case PRICE_TYPE.MEAT:
                    _rewardTypeSpr.spriteName = _rewardTypeSprNames[0];
                    _rewardTypeSpr.SetDimensions((int)_rewardTypeSprDimenstion[0].x, (int)_rewardTypeSprDimenstion[0].y);
                    break;
            }
            _price.text = string.Format("{0:#,##0}", _info._rewardCount);
        }
    }

    private void ClickReward(string param)
    {
        // Nothing is paid unless RewardQuest returns true.
        if (SingletonMonoBehaviour<GameManager>.Instance._playData.RewardQuest(_info._category, _info._id))
        {
            switch (_info._rewardType)
            {
                case PRICE_TYPE.GOLD:
                    SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(_info._rewardCount);
                    break;
                case PRICE_TYPE.MEAT:
                    SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetMeat(_info._rewardCount);
                    break;
            }
            // Saves after the currency is granted, then rebuilds the quest list at this quest's
            // index and refreshes the top info and the reward and ad checks.
            SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
            SingletonMonoBehaviour<UIQuest>.Instance.Init(_info._index);
            SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
            SingletonMonoBehaviour<UIQuest>.Instance.CheckNewAllReward();
            SingletonMonoBehaviour<UIQuest>.Instance.SetPopFullAd();
        }
    }
}
