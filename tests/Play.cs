// Starts the game's player in-process, as the README's start command does, on a fresh data folder.
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Shared helpers that start the game and drive it through text commands.
/// </summary>
static class Play
{
    public static string NewDataDir()
    {
        // A GUID in "N" form (32 hex digits) gives each call its own folder, so no two tests share
        // a save.
        return Path.Combine(Path.GetTempPath(), "piggy-tests", Guid.NewGuid().ToString("N"));
    }

    // Random is seeded, so that a test plays the same game each run.
    public static GamePlayer Start(string dataDir = null, bool offline = false, string scene = "Init")
    {
        if (dataDir != null && Directory.Exists(dataDir)) NoErrors();   // a restart clears the errors of the run before it
        // Seeded with 7 on every start, so a restart in the middle of a test replays the same way
        // too.
        UnityEngine.Random.InitState(7);
        return new GamePlayer(dataDir ?? NewDataDir(), offline, scene);
    }

    // Runs the commands, one a line, and returns what the last one printed.
    public static string Run(this GamePlayer player, params string[] lines)
    {
        string printed = "";
        // Each command's output replaces the last, so only the final one is returned.
        foreach (string line in lines) printed = player.Run(line);
        return printed;
    }

    // A new player who logged in as a guest and sat through the synopsis: the lobby, ready.
    public static GamePlayer Guest(string dataDir = null)
    {
        GamePlayer player = Start(dataDir);
        // 20 s covers the guest login and the synopsis.
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 20");
        return player;
    }

    // A guest past the tutorials whose save is at `wave` (set through the game's own setters, then saved), started
    // again on that save: the lobby.
    public static GamePlayer Veteran(int wave = 1, string dataDir = null)
    {
        string data = dataDir ?? NewDataDir();
        Guest(data);
        // Set before the save so that the next start reads them.
        The<FireBaseDatabaseManager>().SetTutorialIndex(5);
        The<FireBaseDatabaseManager>().SetCurrentWave(wave);
        The<GameManager>().SavePlayInfo();
        // A second start on the same folder, which loads what was just saved.
        return Guest(data);
    }

    // From the lobby's start button into the running wave (past the boosters popup, which comes from wave 2 on).
    public static StageManager EnterWave(this GamePlayer player)
    {
        player.Run("click Lobby Root/BottomPanel/Button/StartButton");
        // Either state is accepted: wave 1 goes straight to play, later waves stop at the boosters
        // popup.
        player.WaitFor(() => The<StageManager>() != null && (The<StageManager>()._gameStatus == GAME_STATUS.INSTANT_ITEM
            || The<StageManager>()._gameStatus == GAME_STATUS.PLAY));
        if (The<StageManager>()._gameStatus == GAME_STATUS.INSTANT_ITEM) player.Run("click Ingame Root/InstantItemPanel/Start");
        player.WaitFor(() => The<StageManager>()._gameStatus == GAME_STATUS.PLAY);
        return The<StageManager>();
    }

    // Runs frames until the condition holds, `seconds` at most.
    public static void WaitFor(this GamePlayer player, Func<bool> done, float seconds = 60f, float step = 0.25f)
    {
        // The condition is checked before each 0.25 s wait, so no frame runs once it holds; 16 s
        // is at most 64 waits.
        for (float t = 0f; t < seconds && !done(); t += step) player.Run("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // A timeout fails here instead of letting the test go on.
        Assert.True(done());
    }

    public static void NoErrors()
    {
        Assert.Empty(UnityEngine.EngineHost.Errors);
    }

    public static T The<T>() where T : UnityEngine.MonoBehaviour
    {
        // May be null before the object exists, which is why EnterWave checks for null.
        return SingletonMonoBehaviour<T>.Instance;
    }
}
