using UnityEngine;

/// <summary>
/// 타이틀 씬: 네트워크/서버 정보 확인 후 로비로 이동.
/// </summary>
public class TitleManager : SingletonMonoBehaviour<TitleManager>
{
    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        // 네트워크 확인 -> 서버 시간, 버전, 공지 -> GameManager.GameRun -> LoadLobby
        SingletonMonoBehaviour<GameManager>.Instance.CheckNetworkForTitle();
    }

    public void LoadLobby()
    {
        // Recorded before leaving, as the synopsis scene does with its own value.
        SingletonMonoBehaviour<GameManager>.Instance.SetCurrentScene(CURRENT_SCENE.TITLE);

        // 로비는 흰색 페이드 인으로 시작한다 (LobbyManager.Start).
        if (!SingletonMonoBehaviour<GameManager>.Instance.FadeOut(1.0f, Color.white, GoLobby))
            GoLobby();
    }

    private void GoLobby()
    {
        SingletonMonoBehaviour<GameManager>.Instance.LoadLevel("lobby");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
