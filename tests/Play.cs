// Starts the game's player in-process, as the README's start command does, on a fresh data folder.
using System;
using System.IO;
using System.Linq;
using Xunit;

static class Play
{
    public static string NewDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "piggy-tests", Guid.NewGuid().ToString("N"));
    }

    public static GamePlayer Start(string dataDir = null, bool offline = false, string scene = "Init")
    {
        return new GamePlayer(dataDir ?? NewDataDir(), offline, scene);
    }

    // Runs the commands, one a line, and returns what the last one printed.
    public static string Run(this GamePlayer player, params string[] lines)
    {
        string printed = "";
        foreach (string line in lines) printed = player.Run(line);
        return printed;
    }

    // A new player who logged in as a guest and sat through the synopsis: the lobby, ready.
    public static GamePlayer Guest(string dataDir = null)
    {
        GamePlayer player = Start(dataDir);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 20");
        return player;
    }

    public static void NoErrors()
    {
        Assert.Empty(UnityEngine.EngineHost.Errors);
    }

    public static T The<T>() where T : UnityEngine.MonoBehaviour
    {
        return SingletonMonoBehaviour<T>.Instance;
    }
}
