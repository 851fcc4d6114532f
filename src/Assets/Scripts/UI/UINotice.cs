/*
 * Shows notice images in a popup, either the selected ones in order or a single random one, and
 * calls the caller's callback with true when done. Open decides whether anything is shown. The
 * GetInfomation coroutine then loads each image from a PNG cached under the temporary cache path,
 * or else from its URL. It waits on _isClose, which CloseFunc or Close sets, before moving to the
 * next notice.
 */
using UnityEngine;
using System.Collections;
using System;

public class UINotice : SingletonMonoBehaviour<UINotice>
{
	public GameObject _popup;
	public UITexture _texture;
	public UIButtonClick _click;
	public GameObject _closeButton;
	public Animation _animation;

	/// <summary>
	/// Set by CloseFunc or Close; the coroutine polls it to leave the current notice.
	/// </summary>
	private bool _isClose = false;
	private bool _isLoadComplete = false;
	/// <summary>
	/// Copied from GameManager in Open; holds 1-based indexes into the notice URL list, or -1 as
	/// the first entry for random mode.
	/// </summary>
	private int[] _popupIndex = null;

	private Action<bool> _action = null;

	protected override void Awake()
	{
		base.Awake();

		_closeButton.SetActive(false);
	}

	public void Open(Action<bool> action)
	{
		_action = action;

		// Notices run once per session: later calls just report completion.
		if (SingletonMonoBehaviour<GameManager>.Instance._isNoticeShow)
		{
			_action(true);
			return;
		}

		SingletonMonoBehaviour<GameManager>.Instance.SetNoticeView(true);

		_popupIndex = SingletonMonoBehaviour<GameManager>.Instance._noticeIndex;

		// A null list or the single entry 0 means there is no notice to show.
		if (_popupIndex == null || (_popupIndex.Length == 1 && _popupIndex[0] == 0))
		{
            _action(true);
			return;
		}

		_popup.SetActive(true);
		_closeButton.SetActive(false);
		StartCoroutine("GetInfomation");
	}

	private IEnumerator GetInfomation()
	{
		int destindex = SingletonMonoBehaviour<GameManager>.Instance._noticeUrl.Length;
		int curIndex = 0;
		bool _isActive = false;
		// Random mode shows a single notice, because after it closes curIndex is pushed past
		// destindex.
		bool _isRandom = _popupIndex[0] == -1;

		while(curIndex < destindex)
		{
			if (_isRandom)
			{
				curIndex = UnityEngine.Random.Range(0, destindex);
			}
			else
			{
				_isActive = false;
				// Stored indexes are 1-based, so with _popupIndex {2,3} and four URLs, curIndex 1
				// and 2 are shown and 0 and 3 are skipped.
				for (int loop = 0; loop < _popupIndex.Length; ++loop)
				{
					if (_popupIndex[loop] == curIndex + 1)
					{
						_isActive = true;
						break;
					}
				}

				if (!_isActive)
				{
					curIndex++;
					continue;
				}
			}
			
			//인터넷에서 불러올때까지 화면 터치를 막기위해서 call
			SingletonMonoBehaviour<GameManager>.Instance.OnLoading();

			while (!GameManager._isOnLoading)
            {
                yield return null;
            }

			while (!Caching.ready)
			{
				yield return null;
			}

			SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);

			_isClose = false;
			bool _isLocalLoad = false;

			string url = SingletonMonoBehaviour<GameManager>.Instance._noticeUrl[curIndex];

			// The cache file name is the URL's last 10 characters plus .png, so URLs need at least
			// 10 characters, and URLs sharing that tail share one file.
			string localUrl = string.Format("file://{0}/{1}.png", new object[] { Application.temporaryCachePath, url.Substring(url.Length - 10, 10) });

			using (WWW asset = new WWW(localUrl))
			{
				yield return asset;

				if (asset.error == null)
				{
                    _texture.mainTexture = asset.texture;


                    _closeButton.SetActive(true);


                    _isLocalLoad = true;

					_click._param = SingletonMonoBehaviour<GameManager>.Instance._noticeLink[curIndex];
				}
				else
				{
					_isLocalLoad = false;
				}
			}

			if (!_isLocalLoad)
			{
				WWW www = new WWW(url);
				yield return www;


				_click._param = SingletonMonoBehaviour<GameManager>.Instance._noticeLink[curIndex];

				if (www.error == null)
				{
					Texture2D downloaded = www.texture;
					// The pixels are copied into a new ARGB32 texture before the downloaded
					// texture is destroyed; this copy is displayed and saved as the cache PNG.
					Texture2D tex = new Texture2D(downloaded.width, downloaded.height, TextureFormat.ARGB32, false);
					tex.SetPixels(0, 0, downloaded.width, downloaded.height, downloaded.GetPixels());
					Destroy(downloaded);
					tex.Apply();

					_texture.mainTexture = tex;

					_closeButton.SetActive(true);

					byte[] _encode = tex.EncodeToPNG();

					System.IO.File.WriteAllBytes(string.Format("{0}/{1}.png", new object[] { Application.temporaryCachePath, url.Substring(url.Length - 10, 10) }), _encode);


				}
				else
				{
					// On download failure the callback fires at once and is cleared, so the check
					// at the end of the coroutine does not call it again.
					if (_action != null)
					{
						_action(true);
						_action = null;
					}
					Close(string.Empty);
				}
			}

			_animation.Play();

			yield return null;

			SingletonMonoBehaviour<GameManager>.Instance.OffLoading();

			while (!_isClose)
			{
				yield return null;
			}

			if (_isRandom)
			{
				curIndex = destindex;
			}
			
			curIndex++;
		}

		_popup.SetActive(false);

		if (_action != null)
		{
			_action(true);
			_action = null;
		}
	}

	private void CloseFunc(bool value)
	{
		_isClose = true;
	}

	private bool Close(string param)
	{
        SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
        _isClose = true;

        return true;
	}

	private void ClickLink(string param)
	{
		if (string.IsNullOrEmpty(param)) return;

		Application.OpenURL(param);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

}
