/*
 * Shows each page in _pages in turn for _pageTime seconds, then marks the synopsis as seen, saves
 * and loads the lobby. ClickSkip stops the page coroutine and ends the same way.
 */
using UnityEngine;
using System.Collections;

//시놉시스(처음 한번 보여주는 이야기) 씬 관리
public class SynopsisManager : MonoBehaviour
{
	public GameObject[] _pages;
	public float _pageTime = 3F;

	private bool _isEnd = false;

	void Start()
	{
		SingletonMonoBehaviour<GameManager>.Instance.FadeInCircle(1F);
		StartCoroutine("StoryProc");
	}

	IEnumerator StoryProc()
	{
		for(int i = 0; i < _pages.Length; i++)
		{
			_pages[i].SetActive(true);
			float fs = 0F;
			while(fs < _pageTime)
			{
				fs += Time.deltaTime;
				yield return null;
			}
			_pages[i].SetActive(false);
		}
		EndSynopsis();
	}

	void ClickSkip(string param)
	{
		StopCoroutine("StoryProc");
		EndSynopsis();
	}

	//다 본 것으로 저장하고 로비로
	void EndSynopsis()
	{
		// _isEnd lets the save and scene load run only once, even if a skip and the coroutine's
		// end both arrive here.
		if(_isEnd)
		{ return; }
		_isEnd = true;
		SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetViewSynopsis(true);
		SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
		SingletonMonoBehaviour<GameManager>.Instance.SetCurrentScene(CURRENT_SCENE.SYNOPSIS);
		SingletonMonoBehaviour<GameManager>.Instance.LoadLevel("lobby");
	}
}
