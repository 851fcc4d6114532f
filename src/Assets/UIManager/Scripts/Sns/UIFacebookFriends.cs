/*
 * Runs the heart popup, which lists friends under RECIEVE, REQUEST and SEND tabs, lets the player
 * check friends, and submits the checked set. Open or a completed login picks which panel shows.
 * Init rebuilds _heartFriendsInfo from FaceBookManager data and saved play-data times, preselects
 * every row through AllCheck, and refreshes _listView, which reads rows back through
 * OnGetItemCount and OnUpdateItem. ClickItem and AllCheck keep the checked ids in _checkId (plus
 * _requestId and _checkTime on RECIEVE), and ClickOkBtn hands those lists to FaceBookManager.
 * Switching tabs while logged in refetches app requests before rebuilding.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFacebookFriends : SingletonMonoBehaviour<UIFacebookFriends>
{
  	public GameObject _popup;
  	public UILabel _title;
  	public GameObject _loginObj;
  	public GameObject _loggedinObj;
  	public UISprite _okBtnSpr;
  	public UIButtonClick _okBtn;
  	public UISprite[] _tabBtns;
  	public UILabel[] _tabLabels;
  	public UILabel _noActionLabel;
  	public UISprite _check;

  	/// <summary>
  	/// Sprite names for the OK button, indexed by casting a FACEBOOK_HEART_TAB value; the SEND slot
  	/// is used while anything is checked and the REQUEST slot while nothing is.
  	/// </summary>
  	string[] _btnSprnames = {"bt_4", "bt_3", "bt_2"};
  	/// <summary>
  	/// Index 0 colours the selected tab and index 1 the others; ColorCheck applies these to
  	/// _tabBtns and the label colours below to _tabLabels.
  	/// </summary>
  	Color[] _btnColor = {new Color(0.486f, 0.823f, 0f, 1f), new Color(0.435f, 0.435f, 0.435f, 1f)};
  	Color[] _btnLabelColors = {new Color(1f, 1f, 1f, 1f), new Color(0.77f, 0.77f, 0.77f, 1f)};
    public CUIListView _listView;
  	/// <summary>
  	/// Selected tab; Open resets it to RECIEVE, and it decides both how Init builds rows and which
  	/// lists a check fills.
  	/// </summary>
  	FACEBOOK_HEART_TAB _currentTab;
  	/// <summary>
  	/// Rows shown by _listView; each entry's _index equals its position when Init added it, which
  	/// ClickItem relies on to find the row to replace.
  	/// </summary>
  	List<FACEBOOK_FREIND> _heartFriendsInfo = new List<FACEBOOK_FREIND>();
  	/// <summary>
  	/// _checkId, _requestId and _checkTime are parallel: on RECIEVE the same position in each
  	/// belongs to one friend, so removals must hit all three at one index. On REQUEST and SEND only
  	/// _checkId is filled.
  	/// </summary>
  	List<string> _checkId = new List<string>();
  	List<string> _requestId = new List<string>();
  	List<long> _checkTime = new List<long>();
  	/// <summary>
  	/// Select-all state flipped by AllCheck; Init sets it false just before calling AllCheck, so a
  	/// freshly built list starts fully checked.
  	/// </summary>
  	bool _isAllCheck;
	
	protected override void Awake()
	{	
		base.Awake();
		// The list view pulls its row count and row data through these callbacks, so
		// _heartFriendsInfo must be filled before _listView.Init runs.
		_listView.OnUpdateItem = OnUpdateItem;
        _listView.OnGetItemCount = OnGetItemCount;
	}

    void OnUpdateItem(int index, GameObject go)
    {
        go.GetComponent<FacebookFriendItem>().Init(_heartFriendsInfo[index]);
    }
    
    int OnGetItemCount()
    {
        return _heartFriendsInfo.Count;
    }
  	void Open(string param)
	{
		_noActionLabel.text = string.Empty;
		SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton, new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind, "heartmessage"));
		// Every open starts on RECIEVE, whatever tab was shown last.
		_currentTab = FACEBOOK_HEART_TAB.RECIEVE;
		ColorCheck();
		_popup.SetActive(true);
		// Registers CloseFunc with the popup manager; Close later removes it with DeleteCloseFunc.
		SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);
		if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
		{
			_loggedinObj.SetActive(true);
			_loginObj.SetActive(false);
			// Rows are rebuilt from data FaceBookManager already holds; no app-request fetch
			// happens here, unlike ClickTab and FacebookLoginComplete.
			Init();
			
		}
		else
		{
			// Logged out: every row and check list is emptied and the view reinitialised, so it
			// shows zero rows behind the login panel.
			_checkId.Clear();
			_requestId.Clear();
			_checkTime.Clear();
			_heartFriendsInfo.Clear();
			_listView.Init();
			_loginObj.SetActive(true);
			_loggedinObj.SetActive(false);
		}	
     	
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);
	}
	/// <summary>
	/// Colours the selected tab's button and label with entry 0 and the other two with entry 1;
	/// _tabBtns and _tabLabels are indexed by the enum's integer values, so each needs a slot for
	/// every tab.
	/// </summary>
	void ColorCheck()
  	{
  		switch (_currentTab)
    	{
			case FACEBOOK_HEART_TAB.RECIEVE:
				_tabBtns[(int)FACEBOOK_HEART_TAB.RECIEVE].color = _btnColor[0];
				_tabBtns[(int)FACEBOOK_HEART_TAB.REQUEST].color = _btnColor[1];
      			_tabBtns[(int)FACEBOOK_HEART_TAB.SEND].color = _btnColor[1];
				_tabLabels[(int)FACEBOOK_HEART_TAB.RECIEVE].color = _btnLabelColors[0];
				_tabLabels[(int)FACEBOOK_HEART_TAB.REQUEST].color = _btnLabelColors[1];
      			_tabLabels[(int)FACEBOOK_HEART_TAB.SEND].color = _btnLabelColors[1];
				break;
			case FACEBOOK_HEART_TAB.REQUEST:
				_tabBtns[(int)FACEBOOK_HEART_TAB.RECIEVE].color = _btnColor[1];
				_tabBtns[(int)FACEBOOK_HEART_TAB.REQUEST].color = _btnColor[0];
      			_tabBtns[(int)FACEBOOK_HEART_TAB.SEND].color = _btnColor[1];
				_tabLabels[(int)FACEBOOK_HEART_TAB.RECIEVE].color = _btnLabelColors[1];
				_tabLabels[(int)FACEBOOK_HEART_TAB.REQUEST].color = _btnLabelColors[0];
      			_tabLabels[(int)FACEBOOK_HEART_TAB.SEND].color = _btnLabelColors[1];
				break;
			case FACEBOOK_HEART_TAB.SEND:
				_tabBtns[(int)FACEBOOK_HEART_TAB.RECIEVE].color = _btnColor[1];
				_tabBtns[(int)FACEBOOK_HEART_TAB.REQUEST].color = _btnColor[1];
      			_tabBtns[(int)FACEBOOK_HEART_TAB.SEND].color = _btnColor[0];
				_tabLabels[(int)FACEBOOK_HEART_TAB.RECIEVE].color = _btnLabelColors[1];
				_tabLabels[(int)FACEBOOK_HEART_TAB.REQUEST].color = _btnLabelColors[1];
      			_tabLabels[(int)FACEBOOK_HEART_TAB.SEND].color = _btnLabelColors[0];
				break;
		}
  	}
	
	void ClickTab(string param)
	{
		// The param string holds the tab's integer value, e.g. "2" becomes the member whose value
		// is 2; a non-numeric string makes Convert.ToInt32 throw.
		FACEBOOK_HEART_TAB clickTab = (FACEBOOK_HEART_TAB)System.Convert.ToInt32(param);
		// Clicking the selected tab again does nothing, so no refetch happens.
		if (clickTab == _currentTab)
			return;
		_currentTab = clickTab;
		ColorCheck();
		// When logged out only the tab colours change; the rows are not rebuilt.
		if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
     	{
      		_loggedinObj.SetActive(true);
			_loginObj.SetActive(false);
			SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
			// The loading indicator stays up until the callback; success rebuilds rows for the new
			// tab, failure closes the popup.
			SingletonMonoBehaviour<FaceBookManager>.Instance.CallAppRequestsInfo((bool result) =>
      		{
        		SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
        		if (result == true)
       			 	Init();
     			else
					Close(string.Empty);
       			return;
      		});
     	}
	}
	#region FaceBook
	/// <summary>
	/// Called after a login attempt; does nothing unless FaceBookManager now reports a login, then
	/// swaps panels and fetches app requests the same way ClickTab does.
	/// </summary>
	public void FacebookLoginComplete()
  {
    if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
    {
      _loggedinObj.SetActive(true);
	  _loginObj.SetActive(false);
      SingletonMonoBehaviour<GameManager>.Instance.OnLoading();
      SingletonMonoBehaviour<FaceBookManager>.Instance.CallAppRequestsInfo((bool result) =>
      {
        SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
        if (result == true)
			Init();
        else
          Close(string.Empty);
        return;
      });
    }
  }

  /// <summary>
  /// Rebuilds the rows for _currentTab from scratch: resets the OK button and check mark, empties
  /// every list, fills _heartFriendsInfo, sets the empty-tab message and, when any row exists,
  /// calls AllCheck to check them all. Does nothing when logged out.
  /// </summary>
  public void Init()
  {
    if (SingletonMonoBehaviour<FaceBookManager>.Instance.IsLoggedIn)
     {
      _okBtnSpr.spriteName = _btnSprnames[(int)FACEBOOK_HEART_TAB.REQUEST];
      _okBtn.SetActive(false);
      _check.enabled = false;
      _isAllCheck = false;
      _checkId.Clear();
      _requestId.Clear();
      _checkTime.Clear();
      _heartFriendsInfo.Clear();
      Dictionary<string, FACEBOOK_PICTURE_DATA> alreadyLoad = SingletonMonoBehaviour<FaceBookManager>.Instance._friendsPictureData;
      // Reused holder for cached picture data; a row takes the cached picture only when that entry
      // is marked loaded.
      FACEBOOK_PICTURE_DATA loadData = new FACEBOOK_PICTURE_DATA();
      switch (_currentTab)
      {
        	case FACEBOOK_HEART_TAB.RECIEVE:
          		// One row per entry in _recieveHeart, keeping the request id and send time that
          		// ClickOkBtn later passes on.
          		foreach (APP_REQUEST_INFO info in SingletonMonoBehaviour<FaceBookManager>.Instance._recieveHeart.Values)
         	 	{
            		FACEBOOK_FREIND fi = new FACEBOOK_FREIND();
            		fi._id = info._senderId;
            		fi._name = info._senderName;
            		fi._requestId = info._requestId;
					fi._sendTime = info._sendTime;
            		// Taken before Add, so it equals the position the row will occupy.
            		fi._index = _heartFriendsInfo.Count;
            		if (alreadyLoad.ContainsKey(fi._id))
            		{
              			loadData = alreadyLoad[fi._id];
              			if (loadData._isPictureLoaded)
             			 {
                			fi._isGetTexture = true;
                			fi._textrue = loadData._picture;
              			}
            		}
            		_heartFriendsInfo.Add(fi);
          		}
          		// With no rows, MessageManager text 118 is shown in place of the list.
          		if (_heartFriendsInfo.Count <= 0)
					_noActionLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(118);
        		else
					_noActionLabel.text = string.Empty;
        		break;
        	case FACEBOOK_HEART_TAB.REQUEST:
          		// Both dictionaries map a friend id to a tick value compared against the current
          		// UTC ticks.
          		Dictionary<string,long> sendRequestTimes = SingletonMonoBehaviour<GameManager>.Instance._playData._heartRequestTime;
          		Dictionary<string,long> recieveHearts = SingletonMonoBehaviour<GameManager>.Instance._playData._heartRecieveTime;
          		long currentTime = SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Ticks;
          		// A friend is listed only when each of the two stored ticks is absent or earlier
          		// than now; e.g. with now 500, request 400 and receive 600, the friend stays
          		// hidden until the clock passes 600.
          		foreach (FACEBOOK_FRIEND_INFO info in SingletonMonoBehaviour<FaceBookManager>.Instance._friends.Values)
         		{
           			bool isIn = false;
           			if (!sendRequestTimes.ContainsKey(info._id))
           			{
              			if (!recieveHearts.ContainsKey(info._id))
              			{
                			isIn = true;
              			}
              			else if (recieveHearts[info._id] < currentTime)
              			{
                			isIn = true;
              			}
            		}
            		else if (sendRequestTimes[info._id] < currentTime)
            		{
              			if (!recieveHearts.ContainsKey(info._id))
              			{
                			isIn = true;
              			}
              			else if (recieveHearts[info._id] < currentTime)
              			{
                			isIn = true;
              			}
            		}
            		if (isIn == true)
            		{
              			FACEBOOK_FREIND fi = new FACEBOOK_FREIND();
              			fi._id = info._id;
              			fi._name = info._name;
              			// REQUEST and SEND rows carry no pending request, so request id and send
              			// time stay empty.
              			fi._requestId = string.Empty;
						fi._sendTime = 0;
              			fi._index = _heartFriendsInfo.Count;
              			if (alreadyLoad.ContainsKey(fi._id))
              			{
                			loadData = alreadyLoad[fi._id];
                			if (loadData._isPictureLoaded)
                			{
                  				fi._isGetTexture = true;
                  				fi._textrue = loadData._picture;
                			}
              			}
              			_heartFriendsInfo.Add(fi);
            		}
          		}
          		if (_heartFriendsInfo.Count <= 0)
					_noActionLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(119);
       			else
					_noActionLabel.text = string.Empty;
        		break;
        	case FACEBOOK_HEART_TAB.SEND:
          		// A friend is listed when no send tick is stored or now is past it; a stored 900
          		// with now 900 still hides the friend, as the comparison is strict.
          		Dictionary<string,long> checkTimes = SingletonMonoBehaviour<GameManager>.Instance._playData._heartSendTime;
          		long currentT = SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Ticks;
          		foreach (FACEBOOK_FRIEND_INFO info in SingletonMonoBehaviour<FaceBookManager>.Instance._friends.Values)
          		{
            		bool isIn = false;
            		if (!checkTimes.ContainsKey(info._id))
            		{
              			isIn = true;
            		}
            		else if (currentT > checkTimes[info._id])
            		{
              			isIn = true;
            		}
            		if (isIn == true)
            		{
              			FACEBOOK_FREIND fi = new FACEBOOK_FREIND();
              			fi._id = info._id;
              			fi._name = info._name;
              			fi._requestId = string.Empty;
						fi._sendTime = 0;
              			fi._index = _heartFriendsInfo.Count;
              			if (alreadyLoad.ContainsKey(fi._id))
              			{
                			loadData = alreadyLoad[fi._id];
                			if (loadData._isPictureLoaded)
                			{
                  				fi._isGetTexture = true;
                  				fi._textrue = loadData._picture;
                			}
              			}
              			_heartFriendsInfo.Add(fi);
            		}
          		}
          		if (_heartFriendsInfo.Count <= 0)
					_noActionLabel.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(120);
        		else
					_noActionLabel.text = string.Empty;
        		break;
      }
      	// Checks every row; AllCheck flips _isAllCheck from the false set above to true.
      	if (_heartFriendsInfo.Count > 0)
			AllCheck(string.Empty);
		// Needed for an empty list, where AllCheck is skipped and would not refresh the view.
		_listView.Init();
     }
  }

  /// <summary>
  /// Toggles select-all: turning on checks every unchecked row and appends its data to the check
  /// lists; turning off unchecks every checked row and removes the last matching entry. Then
  /// refreshes the view and shows the OK button and check mark only while _checkId is non-empty. An
  /// empty list returns at once, leaving _isAllCheck unchanged.
  /// </summary>
  void AllCheck(string param)
  {
    if (_heartFriendsInfo.Count <= 0)
      		return;
    _isAllCheck = !_isAllCheck;
    for (int index = 0; index < _heartFriendsInfo.Count; index++)
    {
      if (_isAllCheck == true)
      {
        if (_heartFriendsInfo[index]._isCheck == false)
        {
          // The row is read out, changed, and written back at the same index below.
          FACEBOOK_FREIND changeData = _heartFriendsInfo[index];
          changeData._isCheck = true;
          switch (_currentTab)
          {
              case FACEBOOK_HEART_TAB.RECIEVE:
                  _checkId.Add(changeData._id);
                  _requestId.Add(changeData._requestId);
				  _checkTime.Add(changeData._sendTime);
                  break;
              case FACEBOOK_HEART_TAB.REQUEST:
                  _checkId.Add(changeData._id);
                  break;
              case FACEBOOK_HEART_TAB.SEND:
                  _checkId.Add(changeData._id);
                  break;
          }
          _heartFriendsInfo[index] = changeData;
        }
      }
      else
      {
        if (_heartFriendsInfo[index]._isCheck == true)
        {
          FACEBOOK_FREIND changeData = _heartFriendsInfo[index];
          changeData._isCheck = false;
          switch (_currentTab)
          {
            	case FACEBOOK_HEART_TAB.RECIEVE:
              		// Searching from the end, removes the last entry with this id at the same
              		// position in all three parallel lists.
              		for (int ch = _checkId.Count - 1; ch >= 0; ch--)
              		{
                		if (_checkId[ch].Equals(changeData._id))
                		{
                  			_checkId.RemoveAt(ch);
                  			_requestId.RemoveAt(ch);
							_checkTime.RemoveAt(ch);
                  			break;
                		}
              		}
              		break;
            	case FACEBOOK_HEART_TAB.REQUEST:
              		for (int ch = _checkId.Count - 1; ch >= 0; ch--)
              		{
                		if (_checkId[ch].Equals(changeData._id))
                		{
                  			_checkId.RemoveAt(ch);
                  			break;
                		}
              		}
              		break;
            	case FACEBOOK_HEART_TAB.SEND:
              		for (int ch = _checkId.Count - 1; ch >= 0; ch--)
              		{
                		if (_checkId[ch].Equals(changeData._id))
                		{
                  			_checkId.RemoveAt(ch);
                  			break;
                		}
              		}
              		break;
          }
          _heartFriendsInfo[index] = changeData;
        }
      }
    }
    _listView.Init();
    if (_checkId.Count > 0)
    {
      _okBtnSpr.spriteName = _btnSprnames[(int)FACEBOOK_HEART_TAB.SEND];
      _okBtn.SetActive(true);
      _check.enabled = true;
    }
    else
    {
      _okBtnSpr.spriteName = _btnSprnames[(int)FACEBOOK_HEART_TAB.REQUEST];
      _okBtn.SetActive(false);
      _check.enabled = false;
    }
  }

  /// <summary>
  /// Receives a row whose _isCheck already holds its new state: checking appends the row's data to
  /// the check lists, unchecking removes every entry with its id and clears select-all so the next
  /// AllCheck checks everything again. The updated row then replaces the one with the same _index.
  /// </summary>
  public void ClickItem(FACEBOOK_FREIND info)
  {
    if (info._isCheck)
    {
      switch (_currentTab)
      {
          case FACEBOOK_HEART_TAB.RECIEVE:
              _checkId.Add(info._id);
              _requestId.Add(info._requestId);
			  _checkTime.Add(info._sendTime);
              break;
          case FACEBOOK_HEART_TAB.REQUEST:
              _checkId.Add(info._id);
              break;
          case FACEBOOK_HEART_TAB.SEND:
              _checkId.Add(info._id);
              break;
      }
    }
    else
    {
      // Walks backwards so RemoveAt does not shift unvisited entries; the break statements only
      // leave the switch, so the scan goes on and removes every matching id.
      for (int ch = _checkId.Count - 1; ch >= 0; ch--)
      {
        switch (_currentTab)
        {
          case FACEBOOK_HEART_TAB.RECIEVE:
            if (_checkId[ch].Equals(info._id))
            {
              _checkId.RemoveAt(ch);
              _requestId.RemoveAt(ch);
			  _checkTime.RemoveAt(ch);
              continue;
            }
            break;
          case FACEBOOK_HEART_TAB.REQUEST:
            if (_checkId[ch].Equals(info._id))
            {
              _checkId.RemoveAt(ch);
              continue;
            }
            break;
          case FACEBOOK_HEART_TAB.SEND:
            if (_checkId[ch].Equals(info._id))
            {
              _checkId.RemoveAt(ch);
              continue;
            }
            break;
        }
      }
   	  _check.enabled = false;
  	  _isAllCheck = false;
	 }
    for (int index = 0; index < _heartFriendsInfo.Count; index++)
    {
      if (_heartFriendsInfo[index]._index == info._index)
      {
       _heartFriendsInfo[index] = info;
       break;
     }
   }
   // Unlike AllCheck, this leaves the check mark as it is when something is checked.
   if (_checkId.Count > 0)
   {
     _okBtnSpr.spriteName = _btnSprnames[(int)FACEBOOK_HEART_TAB.SEND];
     _okBtn.SetActive(true);
   }
   else
   {
     _okBtnSpr.spriteName = _btnSprnames[(int)FACEBOOK_HEART_TAB.REQUEST];
     _okBtn.SetActive(false);
   }
 }
  /// <summary>
  /// Called when friend pictures finish downloading; ignored while the popup is hidden. Copies the
  /// cached picture into every row whose id has an entry in _friendsPictureData, then pushes it to
  /// each list item the view holds, matched by GetID.
  /// </summary>
  public void CompletePictureDownload()
  {
      if (_popup.activeSelf == false)
          return ;
      for (int i = 0; i < _heartFriendsInfo.Count; i++)
      {
          FACEBOOK_FREIND data = _heartFriendsInfo[i];
          if (!SingletonMonoBehaviour<FaceBookManager>.Instance._friendsPictureData.ContainsKey(data._id)) continue;
          data._isGetTexture = true;
          data._textrue = SingletonMonoBehaviour<FaceBookManager>.Instance._friendsPictureData[data._id]._picture;
          _heartFriendsInfo[i] = data;
      }
      LinkedList<CListViewItem> items = _listView.GetList();
      foreach( CListViewItem item in items)
      {
          FacebookFriendItem refresh = item.m_GameObject.GetComponent<FacebookFriendItem>();
          if (!SingletonMonoBehaviour<FaceBookManager>.Instance._friendsPictureData.ContainsKey(refresh.GetID)) continue;
          refresh.RefreshPicture(SingletonMonoBehaviour<FaceBookManager>.Instance._friendsPictureData[refresh.GetID]._picture);
      }
  }
  #endregion
		
  	void ClickOkBtn(string param)
	{
	    // Hands the checked ids to FaceBookManager for the current tab and logs the button kind;
	    // the RECIEVE call also needs the parallel request ids and send times.
	    switch (_currentTab)
	    {
	      case FACEBOOK_HEART_TAB.RECIEVE:
	        SingletonMonoBehaviour<FaceBookManager>.Instance.HeartRecieve(_checkId, _requestId, _checkTime);
	        SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton, 
				new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind, "receive"));
	        break;
	      case FACEBOOK_HEART_TAB.REQUEST:
	        SingletonMonoBehaviour<FaceBookManager>.Instance.HeartRequestSend(_checkId);
	        SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton, 
				new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind, "request"));
	        break;
	      case FACEBOOK_HEART_TAB.SEND:
	        SingletonMonoBehaviour<FaceBookManager>.Instance.HeartSend(_checkId);
	        SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance.SendLog(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._eventButton, 
				new Firebase.Analytics.Parameter(SingletonMonoBehaviour<FireBaseAnalyticsManager>.Instance._parameterButtonKind, "send"));
	        break;
	    }
  	}
  
  	/// <summary>
  	/// Handler given to MessagePopupManager in Open; it only hides the popup, without the
  	/// DeleteCloseFunc call Close makes.
  	/// </summary>
  	void CloseFunc(bool value)
	{
		_popup.SetActive(false);
	}
	
	
  	/// <summary>
  	/// Used by failed fetches in ClickTab and FacebookLoginComplete: unregisters the handler from
  	/// MessagePopupManager, then hides the popup.
  	/// </summary>
  	void Close(string param)
  	{
    	SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
    	_popup.SetActive(false);
  	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
