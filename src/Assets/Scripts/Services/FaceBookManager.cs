/*
 * Wraps the Facebook SDK for login, profile, friends and hearts sent as app requests.
 * CallAppRequestsInfo chains two Graph API calls: it fills _friends first, then fills
 * _recieveHeart with the requests of the gift kind. DownloadPictures then fills
 * _friendsPictureData from those two dictionaries. Sending or requesting a heart posts an app
 * request and, on success, stores for each friend a cooldown end one day ahead in
 * FireBaseDatabaseManager. Receiving deletes each request, passes the heart count on and stores a
 * cooldown measured from each request's creation time. Each of the three heart calls, when it goes
 * through, saves play info and re-inits the friends UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// 페이스북 : 로그인, 프로필, 친구, 하트 (앱 리퀘스트).
/// 앱 리퀘스트 data : "0" 하트 요청 (HEART_KIND.REQUEST), "1" 하트 선물 (HEART_KIND.RECIEVE).
/// </summary>
public class FaceBookManager : SingletonMonoBehaviour<FaceBookManager>
{
    /// <summary>
    /// Read permissions asked for at login; user_friends is the permission that lets /me/friends
    /// return friends.
    /// </summary>
    private readonly List<string> _permissions = new List<string>() { "public_profile", "user_friends" };
    /// <summary>
    /// One day, added to the current UTC time for sent and requested hearts and to the request's
    /// creation time for received ones.
    /// </summary>
    private readonly TimeSpan _heartDelay = TimeSpan.FromDays(1);          // 같은 친구에게 다시 보내기/요청/받기까지

    public bool IsLoggedIn { get { return FB.IsInitialized && FB.IsLoggedIn; } }

    public string _userId { get; private set; }
    public string _userName { get; private set; }
    public Dictionary<string, FACEBOOK_FRIEND_INFO> _friends { get; private set; }
    public Dictionary<string, FACEBOOK_PICTURE_DATA> _friendsPictureData { get; private set; }
    public Dictionary<string, APP_REQUEST_INFO> _recieveHeart { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        _userId = string.Empty;
        _userName = string.Empty;
        _friends = new Dictionary<string, FACEBOOK_FRIEND_INFO>();
        _friendsPictureData = new Dictionary<string, FACEBOOK_PICTURE_DATA>();
        _recieveHeart = new Dictionary<string, APP_REQUEST_INFO>();
        // FB.Init is given no completion callback, so IsLoggedIn stays false until the SDK has
        // finished initializing.
        FB.Init(null);
    }

    #region Login
    public void Login(Action<bool> onComplete)
    {
        FB.LogInWithReadPermissions(_permissions, (FBResult result) =>
        {
            // Success needs no error, no cancel and a logged-in state after the dialog closes; the
            // profile is loaded separately by GetUserProfile.
            onComplete(string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn);
        });
    }

    public void LogOut()
    {
        FB.LogOut();
        _userId = string.Empty;
        _userName = string.Empty;
        _friends.Clear();
        // _friendsPictureData is not cleared, so downloaded pictures stay cached across a logout.
        _recieveHeart.Clear();
    }

    public void GetUserProfile(Action<bool> onComplete)
    {
        FB.API("/me?fields=id,name", HttpMethod.GET, (FBResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                onComplete(false);
                return;
            }
            _userId = result.ResultDictionary["id"].ToString();
            _userName = result.ResultDictionary["name"].ToString();
            onComplete(true);
        });
    }
    #endregion

    #region Friends, AppRequests
    /// <summary>
    /// 친구 목록과 받은 하트를 불러온다.
    /// </summary>
    public void CallAppRequestsInfo(Action<bool> onComplete = null)
    {
        if (!IsLoggedIn)
        {
            if (onComplete != null) onComplete(false);
            return;
        }

        // Each friend's picture comes nested as picture.data with url and is_silhouette, which the
        // loop below unwraps.
        FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, (FBResult friendsResult) =>
        {
            if (!string.IsNullOrEmpty(friendsResult.Error))
            {
                if (onComplete != null) onComplete(false);
                return;
            }

            // The friend list is rebuilt on every call and keyed by id, so a repeated id keeps its
            // last entry.
            _friends.Clear();
            foreach (object item in (List<object>)friendsResult.ResultDictionary["data"])
            {
                Dictionary<string, object> friend = (Dictionary<string, object>)item;
                Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)friend["picture"])["data"];
                FACEBOOK_FRIEND_INFO info = new FACEBOOK_FRIEND_INFO();
                info._id = friend["id"].ToString();
                info._name = friend["name"].ToString();
                info._pictureUrl = picture["url"].ToString();
                info._isSilhouette = (bool)picture["is_silhouette"];
                _friends[info._id] = info;
            }

            // Requests are fetched only after the friends call succeeds; if this call fails,
            // _friends has already been replaced but _recieveHeart is left as it was.
            FB.API("/me/apprequests", HttpMethod.GET, (FBResult requestResult) =>
            {
                if (!string.IsNullOrEmpty(requestResult.Error))
                {
                    if (onComplete != null) onComplete(false);
                    return;
                }

                _recieveHeart.Clear();
                foreach (object item in (List<object>)requestResult.ResultDictionary["data"])
                {
                    Dictionary<string, object> request = (Dictionary<string, object>)item;
                    Dictionary<string, object> from = (Dictionary<string, object>)request["from"];
                    APP_REQUEST_INFO info = new APP_REQUEST_INFO();
                    info._requestId = request["id"].ToString();
                    info._senderId = from["id"].ToString();
                    info._senderName = from["name"].ToString();
                    // The request's data string is turned back into the number that HeartSend or
                    // HeartRequestSend put there.
                    info._heartKind = (HEART_KIND)Convert.ToInt32(request["data"]);
                    // created_time is read as UTC and kept as ticks, which HeartRecieve receives
                    // back as times to start the receive cooldown.
                    info._sendTime = DateTime.Parse(request["created_time"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).Ticks;
                    // Heart requests from friends are parsed but not kept; only gifts go into
                    // _recieveHeart.
                    if (info._heartKind == HEART_KIND.RECIEVE)
                        _recieveHeart[info._requestId] = info;
                }

                // The check lets this run while no LobbyManager instance exists.
                if (SingletonMonoBehaviour<LobbyManager>.Instance != null)
                    SingletonMonoBehaviour<LobbyManager>.Instance.SwitchHeartMsgNew(_recieveHeart.Count > 0);
                if (onComplete != null) onComplete(true);
            });
        });
    }

    public void DownloadPictures()
    {
        if (IsLoggedIn)
            StartCoroutine(DownloadPicturesProc());
    }

    private IEnumerator DownloadPicturesProc()
    {
        bool isDownloaded = false;
        // The friends are copied to a list because the loop yields during downloads, and
        // CallAppRequestsInfo can clear _friends in the meantime.
        List<FACEBOOK_FRIEND_INFO> friends = new List<FACEBOOK_FRIEND_INFO>(_friends.Values);
        for (int i = 0; i < friends.Count; ++i)
        {
            FACEBOOK_PICTURE_DATA data = new FACEBOOK_PICTURE_DATA();
            // Friends whose picture is already loaded are skipped, so repeated calls download only
            // what is still missing.
            if (_friendsPictureData.TryGetValue(friends[i]._id, out data) && data._isPictureLoaded)
                continue;

            // Silhouette pictures and empty URLs are not downloaded, but the friend still gets an
            // entry that is not marked loaded.
            if (!friends[i]._isSilhouette && !string.IsNullOrEmpty(friends[i]._pictureUrl))
            {
                using (WWW www = new WWW(friends[i]._pictureUrl))
                {
                    yield return www;
                    // A failed download leaves the entry unloaded, so a later DownloadPictures
                    // call tries it again.
                    if (www.error == null)
                    {
                        data._picture = www.texture;
                        data._isPictureLoaded = true;
                        isDownloaded = true;
                    }
                }
            }
            _friendsPictureData[friends[i]._id] = data;
        }

        // 받은 하트 목록에는 친구 아닌 사람이 있을 수 있다.
        foreach (APP_REQUEST_INFO info in _recieveHeart.Values)
        {
            // Senders of received hearts who are not friends get an empty entry, so a lookup by
            // any sender id finds one.
            if (!_friendsPictureData.ContainsKey(info._senderId))
                _friendsPictureData[info._senderId] = new FACEBOOK_PICTURE_DATA();
        }

        // The friends UI is told only when at least one picture arrived in this pass.
        if (isDownloaded && SingletonMonoBehaviour<UIFacebookFriends>.Instance != null)
            SingletonMonoBehaviour<UIFacebookFriends>.Instance.CompletePictureDownload();
    }
    #endregion

    #region Heart
    /// <summary>
    /// 하트 대기 시간은 고정 (_heartDelay) 이고 끝나는 시각은 PlayData 에 저장되어 읽는 곳에서 비교한다 : 미리 맞출 것이 없다.
    /// </summary>
    public void SetHeartDelayTime()
    {
    }

    /// <summary>
    /// 하트 선물 보내기.
    /// </summary>
    public void HeartSend(List<string> friendIds)
    {
        // The ids are copied so the callback writes cooldowns for exactly the friends this request
        // went to, even if the caller's list changes before the dialog closes.
        List<string> ids = new List<string>(friendIds);
        FB.AppRequest("A heart for you!", ids, ((int)HEART_KIND.RECIEVE).ToString(), "Piggy Royale", (FBResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
                return;
            // The cooldown end is now in UTC plus 24 hours, stored as ticks for each friend.
            long endTime = SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Add(_heartDelay).Ticks;
            for (int i = 0; i < ids.Count; ++i)
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartSendTime(ids[i], endTime);
            SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
            SingletonMonoBehaviour<UIFacebookFriends>.Instance.Init();
        });
    }

    /// <summary>
    /// 하트 요청 보내기.
    /// </summary>
    public void HeartRequestSend(List<string> friendIds)
    {
        List<string> ids = new List<string>(friendIds);
        FB.AppRequest("Send me a heart!", ids, ((int)HEART_KIND.REQUEST).ToString(), "Piggy Royale", (FBResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
                return;
            // Same one-day cooldown as a gift, but written as the request time for each friend.
            long endTime = SingletonMonoBehaviour<GameManager>.Instance.GetUtcTime().Add(_heartDelay).Ticks;
            for (int i = 0; i < ids.Count; ++i)
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartRequestTime(ids[i], endTime);
            SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
            SingletonMonoBehaviour<UIFacebookFriends>.Instance.Init();
        });
    }

    /// <summary>
    /// 받은 하트 받기 : 하트 추가, 리퀘스트 삭제, 보낸 시간부터 다시 받기까지 대기.
    /// </summary>
    public void HeartRecieve(List<string> friendIds, List<string> requestIds, List<long> times)
    {
        // requestIds, friendIds and times are read by the same index, so friendIds and times need
        // at least requestIds.Count items in matching order.
        for (int i = 0; i < requestIds.Count; ++i)
        {
            // The delete is sent without waiting for its result; the heart is removed locally and
            // counted either way.
            FB.API("/" + requestIds[i], HttpMethod.DELETE, (FBResult result) => { });
            _recieveHeart.Remove(requestIds[i]);
            // times[i] is read as ticks; with a request's _sendTime, hearts from that sender can
            // be received again one day after the request was created.
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeartRecieveTime(friendIds[i], new DateTime(times[i]).Add(_heartDelay).Ticks);
        }
        // SetHeart is given the number of requests and is skipped for an empty list, while saving
        // and the UI refresh still run.
        if (requestIds.Count > 0)
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHeart(requestIds.Count);
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.SwitchHeartMsgNew(_recieveHeart.Count > 0);
        SingletonMonoBehaviour<UIFacebookFriends>.Instance.Init();
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
