/*
 * Builds and shows the quest list popup and decides whether the lobby's new-quest marker is on.
 * Quest definitions come from GameData queries on the quest table, category by category from 1 to
 * _maxCategory. Player progress comes from GameManager's _questInfo, keyed "category,id" with a
 * "currentStep,flag" value. Init merges both into QUEST_INFO entries, keeps only the unlocked part
 * of each category's chain, sorts them with QuestItemCompare and feeds them to the list view
 * through OnUpdateItem and OnGetItemCount. CheckNewReward and CheckNewAllReward read the same
 * progress data to call LobbyManager.SwitchQuestNew.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class UIQuest : SingletonMonoBehaviour<UIQuest>
{
	public GameObject _popup;
	public CUIListView _listView;
    public UILabel _title;

    /// <summary>
    /// Highest quest category number, read once in Awake from the system table; the category loops
    /// run from 1 through this value inclusive.
    /// </summary>
    int _maxCategory = 0;

    /// <summary>
    /// Shared builder for queries and column names; every use sets Length to 0 first, so uses must
    /// not interleave.
    /// </summary>
    StringBuilder _sb = new StringBuilder();
    List<Hashtable> _data = null;

    /// <summary>
    /// Entries currently displayed, in sorted order; OnUpdateItem indexes into this list.
    /// </summary>
    private List<QUEST_INFO> _info = new List<QUEST_INFO>();
    private List<QUEST_INFO> _showInfo = new List<QUEST_INFO>();
    protected override void Awake()
	{
		base.Awake();

		_listView.OnUpdateItem = OnUpdateItem;
		_listView.OnGetItemCount = OnGetItemCount;
		_listView.Init();

        _sb.Length = 0;
        // Expects a row named questmaxcategory whose value column parses as an integer, or Awake
        // throws.
        _maxCategory = Convert.ToInt32(SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from system where name = 'questmaxcategory'").ToString())[0]["value"].ToString());
    }

	private void Open(string param)
	{
        _title.MarkAsChanged();

		// The full-screen ad flag is reset on each open, so SetPopFullAd must be called after Open
		// for closing to show the ad.
		_isPopFullAd = false;

		SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton, new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind, "achieve"));
		_popup.SetActive(true);
		// Registers CloseFunc with MessagePopupManager; Close removes it again with
		// DeleteCloseFunc.
		SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);
        Init();

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);
	}

	/// <summary>
	/// keys and steps are parallel lists: keys[i] is "category,id" and steps[i] is the progress to
	/// test for it. A key missing from the saved data, or already flagged complete, is skipped. The
	/// first remaining quest whose step requirement is met turns the marker on; otherwise the
	/// marker is turned off.
	/// </summary>
	public void CheckNewReward(List<string> keys, List<int> steps)
	{
		Dictionary<string, string> questData = SingletonMonoBehaviour<GameManager>.Instance._playData._questInfo;
		string[] parts = null;

		int stepValue = 0;

		string compareComp = "1";

		for (int loop = 0; loop < keys.Count; loop++ )
		{
			if (!questData.ContainsKey(keys[loop]))
                continue;

			// The saved value is "currentStep,flag", and flag "1" marks the quest complete.
			parts = questData[keys[loop]].Split(',');
            if(parts[1].Equals(compareComp))
				continue;

			parts = keys[loop].Split(',');

			_sb.Length = 0;
			// Single quotes are doubled so the key parts cannot end the SQL string literal.
			_data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from quest WHERE category = '{0}' AND id = '{1}'", new object[] { parts[0].Replace("'", "''"), parts[1].Replace("'", "''") }).ToString());

			_sb.Length = 0;

			stepValue = Convert.ToInt32(_data[0][_sb.Append("step").ToString()]);

			// For example, steps[i] of 5 against a quest step of 5 counts as reached.
			if (steps[loop] >= stepValue)
            {
				SingletonMonoBehaviour<LobbyManager>.Instance.SwitchQuestNew(true);
				return;
            }
		}

        SingletonMonoBehaviour<LobbyManager>.Instance.SwitchQuestNew(false);
    }

	private bool _isPopFullAd = false;
	public void SetPopFullAd()
    {
		_isPopFullAd = true;
    }

	/// <summary>
	/// Scans every category's quests against the stored progress and turns the marker on at the
	/// first quest with flag "0" whose current step has reached its required step; quests with no
	/// saved entry never count.
	/// </summary>
	public void CheckNewAllReward()
	{
		Dictionary<string, string> questData = SingletonMonoBehaviour<GameManager>.Instance._playData._questInfo;
		int _step = 0;
		string compareComp = "0";
		string[] _value = null;
		int currentStep = 0;

		for (int _category = 1; _category <= _maxCategory; _category++)
		{
			_sb.Length = 0;
			List<Hashtable> data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from quest WHERE category = '{0}'", _category).ToString());

			for (int loop = 0; loop < data.Count; loop++)
			{
				_sb.Length = 0;
				_sb.AppendFormat("{0},{1}", data[loop]["category"].ToString(), data[loop]["id"].ToString());

				_step = Convert.ToInt32(data[loop]["step"].ToString());

				if (!questData.ContainsKey(_sb.ToString()))
					continue;

				_value = questData[_sb.ToString()].Split(',');

				if (_value[1].Equals(compareComp))
				{
					currentStep = Convert.ToInt32(_value[0]);
					if (currentStep >= _step)
					{
						SingletonMonoBehaviour<LobbyManager>.Instance.SwitchQuestNew(true);
						return;
					}
				}
			}
		}

		SingletonMonoBehaviour<LobbyManager>.Instance.SwitchQuestNew(false);
	}

	/// <summary>
	/// Rebuilds _info from the quest table and saved progress. Within a category the first quest is
	/// always listed, and each later quest only if the one before it is complete; the first hidden
	/// quest ends that category. With quests 1 to 3 where only quest 1 is complete, quests 1 and 2
	/// are listed and quest 3 is not.
	/// </summary>
	public void Init(int focusIndex = 0)
	{
		string[] _value = null;

		bool _shown = false;

		_info.Clear();

		Dictionary<string, string> questData = SingletonMonoBehaviour<GameManager>.Instance._playData._questInfo;

		for (int _category = 1; _category <= _maxCategory; _category++)
		{
			_sb.Length = 0;
			List<Hashtable> _questdata = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from quest WHERE category = '{0}'", _category).ToString());

			_shown = false;

			for (int loop = 0; loop < _questdata.Count; loop++)
			{
				QUEST_INFO questInfo;
				questInfo = new QUEST_INFO();

				_sb.Length = 0;
				questInfo._category = _category;

			
				_sb.Length = 0;
				questInfo._id = Convert.ToInt32(_questdata[loop][_sb.Append("id").ToString()].ToString());


				_sb.Length = 0;
				questInfo._wholeCount = Convert.ToInt32(_questdata[loop][_sb.Append("wholecount").ToString()].ToString());


				// Title and description come from language-specific columns; any language without
				// its own case falls back to the English columns.
				switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
                {
					case LANGUAGE.KOR:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info").ToString()].ToString();
                        break;

					case LANGUAGE.ENG:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_eng").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_eng").ToString()].ToString();
						break;

					case LANGUAGE.ESP:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_esp").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_esp").ToString()].ToString();
						break;

					case LANGUAGE.FRE:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_fre").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_fre").ToString()].ToString();
						break;

					case LANGUAGE.DEA:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_dea").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_dea").ToString()].ToString();
						break;

					case LANGUAGE.POR:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_por").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_por").ToString()].ToString();
						break;

					case LANGUAGE.RUS:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_rus").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_rus").ToString()].ToString();
						break;

					case LANGUAGE.JAP:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_jap").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_jap").ToString()].ToString();
						break;

					case LANGUAGE.CHN:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_chn").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_chn").ToString()].ToString();
						break;

					case LANGUAGE.THA:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_tha").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_tha").ToString()].ToString();
						break;

					case LANGUAGE.IDS:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_ids").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_ids").ToString()].ToString();
						break;

					case LANGUAGE.VIT:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_vit").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_vit").ToString()].ToString();
						break;

					case LANGUAGE.ITA:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_ita").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_ita").ToString()].ToString();
						break;

					default:
						_sb.Length = 0;
						questInfo._title = _questdata[loop][_sb.Append("name_eng").ToString()].ToString();

						_sb.Length = 0;
						questInfo._content = _questdata[loop][_sb.Append("info_eng").ToString()].ToString();
						break;
				}

				_sb.Length = 0;
				questInfo._descStep = Convert.ToInt32(_questdata[loop][_sb.Append("step").ToString()].ToString());

				_sb.Length = 0;
				questInfo._rewardType = (PRICE_TYPE)Convert.ToInt32(_questdata[loop][_sb.Append("rewardtype").ToString()].ToString());

				_sb.Length = 0;
				questInfo._rewardCount = Convert.ToInt32(_questdata[loop][_sb.Append("reward").ToString()].ToString());

				_sb.Length = 0;

				_sb.Append("gpgsid");
				// The gpgsid column is optional: _gameCenterId is set only for a non-null,
				// non-empty value.
				if (_questdata[loop][_sb.ToString()] != null && (!string.IsNullOrEmpty(_questdata[loop][_sb.ToString()].ToString())))
                {
					questInfo._gameCenterId = _questdata[loop][_sb.ToString()].ToString();
				}
				_sb.Length = 0;
				_sb.AppendFormat("{0},{1}", questInfo._category, questInfo._id);
				
				// Without a saved entry, _currentStep and _isComplete stay as the new QUEST_INFO
				// has them.
				if (questData.ContainsKey(_sb.ToString()))
				{
					_value = questData[_sb.ToString()].Split(',');
					questInfo._currentStep = Convert.ToInt32(_value[0]);
					questInfo._isComplete = Convert.ToInt32(_value[1]) == 1;
				}

				// A quest is claimable when its progress has reached the required step and it is
				// not yet complete, for example step 3 of 3 with flag 0.
				if (questInfo._currentStep >= questInfo._descStep && !questInfo._isComplete)
				{
					questInfo._canRewarded = true;
				}

				// _index is the position before sorting, so after the Sort below it no longer
				// matches the list position.
				questInfo._index = _info.Count;

				if (loop == 0)
				{
					questInfo._isShow = true;
					_shown = questInfo._isComplete;
				}
				else
				{
					questInfo._isShow = _shown;
					_shown = questInfo._isComplete;
				}

				if (questInfo._isShow)
				{
					_info.Add(questInfo);
				}
				else
				{
					break;
				}
			}
		}

		// Sorting is done before Refresh so the refreshed list shows the final order.
		_info.Sort(new QuestItemCompare());
		_listView.Refresh();

		// SetFocus is called only for the default focusIndex of 0; any other value skips it.
		if (focusIndex == 0)
		{
			_listView.SetFocus(focusIndex);
		}
	}

	private void OnUpdateItem(int index, GameObject go)
	{
		// QuestItem renders one entry; index must be below the count that OnGetItemCount returns.
		go.GetComponent<QuestItem>().Init(_info[index]);
	}

	private int OnGetItemCount()
	{
		return _info.Count;
	}

	/// <summary>
	/// Registered with MessagePopupManager in Open; hides the popup and, if requested, shows the
	/// full-screen ad, like Close but without the DeleteCloseFunc call.
	/// </summary>
	private void CloseFunc(bool value)
	{
		_popup.SetActive(false);

		if (_isPopFullAd)
		{
			SingletonMonoBehaviour<AdmobManager>.Instance.SetFullBanner();
		}
	}

	private void Close(string param)
	{
        SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
		_popup.SetActive(false);

		if (_isPopFullAd)
		{
			SingletonMonoBehaviour<AdmobManager>.Instance.SetFullBanner();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}

/// <summary>
/// Orders quests so claimable ones come first, then unfinished before complete, then by category
/// and then by id ascending; two entries with equal flags, category and id compare as 0.
/// </summary>
public class QuestItemCompare : IComparer<QUEST_INFO>
{
	public int Compare(QUEST_INFO a, QUEST_INFO b)
	{
		// With equal _canRewarded, completion decides first: a complete a against an incomplete b
		// returns 1 whatever the categories or ids. For example, a (category 1, complete) against
		// b (category 2, incomplete) returns 1, which puts b first.
		if (a._canRewarded == b._canRewarded)
		{
			if (a._category > b._category)
			{
				if (a._isComplete && b._isComplete)
				{
					return 1;
				}
				else if (a._isComplete && !b._isComplete)
				{
					return 1;
				}
				else if (!a._isComplete && b._isComplete)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			else if (a._category < b._category)
			{
				if (a._isComplete && b._isComplete)
				{
					return -1;
				}
				else if (a._isComplete && !b._isComplete)
				{
					return 1;
				}
				else if (!a._isComplete && b._isComplete)
				{
					return -1;
				}
				else
				{
					return -1;
				}
			}
			else if (a._category == b._category)
			{
				if (a._id > b._id)
				{
					if (a._isComplete && b._isComplete)
					{
						return 1;
					}
					else if (a._isComplete && !b._isComplete)
					{
						return 1;
					}
					else if (!a._isComplete && b._isComplete)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
				else if (a._id < b._id)
				{
					if (a._isComplete && b._isComplete)
					{
						return -1;
					}
					else if (a._isComplete && !b._isComplete)
					{
						return 1;
					}
					else if (!a._isComplete && b._isComplete)
					{
						return -1;
					}
					else
					{
						return -1;
					}
				}
			}
		}

		// Reached when _canRewarded differs, or when the flags, category and id all match.
		if (a._canRewarded && !b._canRewarded)
		{
			return -1;
		}
		else if (!a._canRewarded && b._canRewarded)
		{
			return 1;
		}

		return 0;
	}
}
