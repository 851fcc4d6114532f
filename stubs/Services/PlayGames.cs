// Stands in for Google Play Games services (GooglePlayGames): sign-in always succeeds; the achievements and
// leaderboard screens and score reports are printed.
using System;

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        bool _authenticated;

        static PlayGamesPlatform() => UnityEngine.EngineHost.Resetting += () => Instance._authenticated = false;

        public void Authenticate(Action<bool> callback)
        {
            _authenticated = true;
            Console.Error.WriteLine("[PlayGames] signed in");
            callback(true);
        }

        public bool IsAuthenticated() => _authenticated;

        public void ShowAchievementsUI() => Console.Error.WriteLine("[PlayGames] achievements shown");

        public void ShowLeaderboardUI(string leaderboardId) => Console.Error.WriteLine("[PlayGames] leaderboard shown " + leaderboardId);

        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            Console.Error.WriteLine("[PlayGames] score " + score + " reported to " + leaderboardId);
            // Nothing is sent anywhere: the callback only says whether Authenticate was called
            // since the last reset.
            callback(_authenticated);
        }
    }
}
