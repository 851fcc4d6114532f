/*
 * Shows the daily reward popup and grants the reward for the current slot. Open decides from the
 * saved daily time and count in GameManager's play data whether the popup may show. If it may, it
 * starts InitProc, which waits for FireBaseDatabaseManager's daily info before drawing each slot.
 * ClickReward grants today's item and advances the count. It then stores the next time and count,
 * saves, refreshes the lobby and closes the popup.
 */
using UnityEngine;
using System.Collections;

public class UIDaily : SingletonMonoBehaviour<UIDaily>
{
	/// <summary>
	/// Index 0 highlights today's slot; index 1 tints a future slot whose item is 1.
	/// </summary>
	Color[] _backColor = new Color[] { new Color(1f, 0.917f, 0f, 1f), new Color(0f, 1f, 0.729f, 1f) };
	/// <summary>
	/// Indexed by a slot's _dailyItem, so item values must stay within 0 to 2.
	/// </summary>
	string[]_iconNames = new string[] { "coin1_img", "beaf", "heart" };
	public GameObject _popup;
	public UISprite[] _backSprs;
	public UISprite[] _loackSprs;
	public UISprite[] _checks;
	public UISprite[] _icons;
	public UILabel[] _counts;
	/// <summary>
	/// Number of slots already claimed, which is also the index of today's slot.
	/// </summary>
	int _dailyCount;
	System.Text.StringBuilder _sb = new System.Text.StringBuilder();

	protected override void Awake()
	{
		base.Awake();
	}

	public bool Open()
	{
		bool isopen = false;

		// A zero stored time opens the popup without reading the saved count.
		if (SingletonMonoBehaviour<GameManager>.Instance._playData._dailyTime == 0)
		{
			isopen = true;
		}
		else
		{
			System.DateTime onlineTime = new System.DateTime(SingletonMonoBehaviour<GameManager>.Instance._playData._dailyTime);
			// The stored time is the claim time plus one day. On the day after a claim the dates
			// match and the saved count is kept.
			if (onlineTime.Date == SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Date)
			{
				_dailyCount = SingletonMonoBehaviour<GameManager>.Instance._playData._dailyCount;
				isopen = true;
			}
			else
			{
				// On the claim day itself the difference is negative, so nothing opens. Two days
				// after a claim more than one day has passed, so the run restarts at 0.
				if (new System.TimeSpan(SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Ticks - onlineTime.Ticks).TotalDays > 1d)
                {
					_dailyCount = 0;
					isopen = true;
				}
			}
		}

		if (isopen)
		{
			StartCoroutine("InitProc");
		}

		return isopen;
	}

	IEnumerator InitProc()
	{
		SingletonMonoBehaviour<GameManager>.Instance._isDailyPopupOn = true;
		SingletonMonoBehaviour<GameManager>.Instance.OnLoading();

		// Slots cannot be drawn until the daily info has arrived, so this polls once per frame.
		while (!SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfoComplete)
		{
			yield return null;
		}

		// Every UI array needs at least as many entries as _dailyInfo.
		for (int i = 0; i < SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo.Length; ++i)
		{
			// Claimed slots show a lock and check, today's slot uses the first colour, and later
			// slots are tinted only for item 1.
			if (i < _dailyCount)
			{
				_backSprs[i].enabled = false;
				_loackSprs[i].enabled = true;
				_checks[i].enabled = true;
			}
			else if (i == _dailyCount)
			{
				_backSprs[i].enabled = true;
				_backSprs[i].color = _backColor[0];
				_loackSprs[i].enabled = false;
				_checks[i].enabled = false;
			}
			else
			{
				_loackSprs[i].enabled = false;
				_checks[i].enabled = false;
				if (SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[i]._dailyItem == 1)
				{
					_backSprs[i].color = _backColor[1];
					_backSprs[i].enabled = true;
				}
                else
                {
					_backSprs[i].enabled = false;
				}
					
			}

			_icons[i].spriteName = _iconNames[SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[i]._dailyItem];
			_icons[i].MakePixelPerfect();
			_counts[i].text = string.Format("{0:#,##0}", SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[i]._dailyCount);
		}

		SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
		_popup.SetActive(true);
	}

	void ClickReward(string param)
	{
		// Uses the slot index fixed by Open. Items outside 0 to 2 grant nothing and leave the
		// message empty.
		switch(SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyItem)
		{
			case 0:
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyCount);
				_sb.Length = 0;
				_sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(30), SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyCount);
				break;
			case 1:
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetMeat(SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyCount);
				_sb.Length = 0;
				_sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(31), SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyCount);
				break;
			case 2:
				SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeart(SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyCount);
				_sb.Length = 0;
				_sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(130), SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance._dailyInfo[_dailyCount]._dailyCount);
				break;
			default:
				break;
		}

		_dailyCount++;
		// After the ninth claim the run wraps back to slot 0.
		if (_dailyCount >= 9)
		{
			_dailyCount = 0;
		}

		// Saving tomorrow's time is what lets Open show the popup again the next day.
		SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetDailyTimenCount(SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().AddDays(1).Ticks, _dailyCount);
		SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo(null);
		SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
		SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK);
		Close();
	}

	void Close()
	{
		// Clears the flag that InitProc set when the popup opened.
		SingletonMonoBehaviour<GameManager>.Instance._isDailyPopupOn = false;
		_popup.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
