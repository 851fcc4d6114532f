/*
 * One row of a friend list. Init shows the friend's name, check state and photo; RefreshPicture
 * stores and shows a photo loaded later; a click toggles the friend's check flag and reports the
 * friend to UIFacebookFriends.
 */
using UnityEngine;


public class FacebookFriendItem : MonoBehaviour
{
    public UILabel _title;
    public UITexture _photo;
    public UISprite _check;

    private FACEBOOK_FREIND _info;
    private FACEBOOK_PICTURE_DATA _pictureData;
    private System.Text.StringBuilder _sb = new System.Text.StringBuilder();

    public string GetID
    {
        get { return _info._id; }
    }

    public void Init(FACEBOOK_FREIND info)
    {
        _info = info;
        _title.text = _info._name;
        _check.enabled = _info._isCheck;
        // The photo is only set if it was already fetched; otherwise the row waits for
        // RefreshPicture.
        if (_info._isGetTexture)
        {
            _photo.mainTexture = info._textrue;
        }
    }

    public void RefreshPicture(Texture2D texture)
    {
        _info._isGetTexture = true;
        _info._textrue = texture;
        _photo.mainTexture = _info._textrue;
    }

    private void ClickItem(string param)
    {
        // The flag is flipped and the checkmark updated before UIFacebookFriends is called, so the
        // list receives the new state.
        _info._isCheck ^= true;
        _check.enabled = _info._isCheck;
        SingletonMonoBehaviour<UIFacebookFriends>.Instance.ClickItem(_info);
    }
}
