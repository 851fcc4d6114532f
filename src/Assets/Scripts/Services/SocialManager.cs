/*
 * Wraps Google Play Games sign-in, achievements and a single leaderboard. The achievement UI, the
 * leaderboard UI and score reporting each check IsLogin first and do nothing for a player who is
 * not authenticated. SignIn passes the caller's callback straight to authentication.
 */
using System;
using GooglePlayGames;

/// <summary>
/// Google Play Games : 로그인, 업적, 리더보드.
/// </summary>
public class SocialManager : SingletonMonoBehaviour<SocialManager>
{
    public bool IsLogin { get { return PlayGamesPlatform.Instance.IsAuthenticated(); } }

    protected override void Awake()
    {
        base.Awake();
    }

    public void SignIn(Action<bool> onComplete)
    {
        PlayGamesPlatform.Instance.Authenticate(onComplete);
    }

    public void ShowAchivement()
    {
        if (IsLogin)
            PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void ShowLeaderBoard()
    {
        if (IsLogin)
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGSIds.leaderboard__);
    }

    public void ReportScore(long score)
    {
        if (IsLogin)
            PlayGamesPlatform.Instance.ReportScore(score, GPGSIds.leaderboard__, (bool success) => { });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
