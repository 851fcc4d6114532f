using UnityEngine;
#if UNITY_IOS
#endif

public class UIExit : SingletonMonoBehaviour<UIExit>
{
	public GameObject _popup1;
	public GameObject _popup2;
	public string _stickyLink;
	public string _pickmeupLink;
	public string _monodipLink;
	public string _jumpLink;
	
	protected override void Awake()
	{	
		base.Awake();
	}
	
	public void Open()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.CHOICE_FAIL);
		_popup1.SetActive(true);
		SingletonMonoBehaviour<MessagePopupManager>.Instance.AddCloseFunc(CloseFunc);
	}

	void ClickBestGame(string param)
	{
		switch (param)
		{
			case "0":
				Application.OpenURL(_pickmeupLink);
				break;
			case "1":
				Application.OpenURL(_monodipLink);
				break;
			case "2":
				Application.OpenURL(_jumpLink);
				break;

		}
	}
	void ClickMoreGame(string param)
	{
		Application.OpenURL(_stickyLink);
	}

	void CloseFunc(bool value)
	{
		_popup1.SetActive(false);
	}
	
	
  	void Close(string param)
  	{
		SingletonMonoBehaviour<MessagePopupManager>.Instance.DeleteCloseFunc();
		_popup1.SetActive(false);
  	}

    void YesQuit(string param)
    {
        SingletonMonoBehaviour<GameManager>.Instance.GameQuit(true);
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
