/*
 * Runs a loading screen: Start resets time scale, clears the bar and shows a tip, then a coroutine
 * fills the bar to half over two seconds before loading GameManager's named scene asynchronously,
 * using its progress for the second half.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class LoadingManager : MonoBehaviour
{
    public UILabel _tip;
    public UISlider _slider;

    private void Awake()
    {
        SingletonMonoBehaviour<GameManager>.Instance.LoadingSceneOnFadeCircle(false);
    }

    void Start()
    {
        // Time.deltaTime is scaled, so a zero time scale would stall the timed loop below forever.
        SingletonMonoBehaviour<GameManager>.Instance.SetTimeScale(1f);
        _slider.value = 0f;
        _tip.text = SingletonMonoBehaviour<MessageManager>.Instance.GetLoadingMsg();
        StartCoroutine("Loading");
    }

    IEnumerator Loading()
    {
        System.GC.Collect();
        float fs = 0f;
        while ( fs < 2.0f)
        {
            fs += Time.deltaTime;
            // Two seconds divided by four caps this at 0.5; at one second it reads 0.25.
            _slider.value = fs / 4f;
            yield return null;
        }
        AsyncOperation op = SceneManager.LoadSceneAsync(SingletonMonoBehaviour<GameManager>.Instance._loadingSceneName);
        while(!op.isDone)
        {
            // Progress 0.5 maps to 0.75 on the bar.
            _slider.value = Mathf.Lerp(0.5f, 1f, op.progress);
            yield return null;
        }
    }
}
