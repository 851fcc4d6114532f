// Jobs J1–J4, J29, J52, J54 (local): boot, title, info server, guest login, lobby, save.
using System.Collections;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Each test starts the game again through Play, so no state carries over between them except the
/// static settings and the data folders they create.
/// </summary>
public class BootTests
{
    [Fact]
    public void GameDataAnswersAQueryFromItsTable()
    {
        Play.Start().Run("wait 1");
        // The query is expected to match at least one row, since rows[0] would throw on an empty
        // list, and its value column must read "100".
        List<Hashtable> rows = Play.The<GameData>().GetGameData("select * from system where name = wavecount");
        Assert.Equal("100", rows[0]["value"].ToString());
    }

    [Fact]
    public void NewPlayerSeesTheLoginPanel()
    {
        GamePlayer player = Play.Start();
        string screen = player.Run("wait 3", "show Lobby Root/LoginPanel");
        Assert.Contains("Guest  -> LoginManager.ClickGuest()", screen);
        Play.NoErrors();
    }

    [Fact]
    public void GuestLoginReachesTheLobbyAndTheNextStartKeepsTheSave()
    {
        // A fresh folder makes the guest a new player, and the second Play.Start reads this same
        // folder back.
        string data = Play.NewDataDir();
        GamePlayer player = Play.Guest(data);
        Assert.Contains("\"WAVE 1\"", player.Run("show Lobby Root/Tutorial01/StartButton"));      // a new player: Tutorial 1 holds the start button
        Assert.Contains("\"5\"", player.Run("show Lobby Root/TopPanel/Heart"));
        Assert.NotNull(UnityEngine.GameObject.Find("BackGround/PlayerPos/pig01(Clone)"));
        Play.NoErrors();

        GameManager game = Play.The<GameManager>();
        // The coins are set directly and then saved, so the restarted game must show 1234 read
        // from disk, formatted with a thousands separator as "1,234".
        game._playData._coin = 1234;
        game.SavePlayInfo();

        player = Play.Start(data);
        string screen = player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 8", "show Lobby Root/TopPanel/Coin");
        Assert.Contains("\"1,234\"", screen);
        Assert.Null(UnityEngine.GameObject.Find("UI Root/Skip"));
    }

    [Fact]
    public void OfflineStartAsksToRetryOrQuit()
    {
        GamePlayer player = Play.Start(offline: true);
        string screen = player.Run("wait 3", "show SystemUIRoot/MessagePanel");
        Assert.Contains(Play.The<MessageManager>().GetMessage(2), screen);
        Assert.Contains("Yes", screen);
        Assert.Contains("No", screen);
        // The No answer of the retry-or-quit message is expected to end the game.
        player.Run("click SystemUIRoot/MessagePanel/No", "wait 1");
        Assert.True(player.Quitted);
    }

    [Fact]
    public void ANewerVersionOnTheServerSendsThePlayerToTheMarket()
    {
        // These settings are static and shared by every test, so the finally block restores Update
        // 0 and Version "1.0.0" even when an assertion fails; left changed, later starts would
        // also be sent to the market.
        InfoServer.Settings.Update = 1;
        InfoServer.Settings.Version = "9.9.9";
        try
        {
            GamePlayer player = Play.Start();
            string screen = player.Run("wait 3", "show SystemUIRoot/MessagePanel");
            Assert.Contains(Play.The<MessageManager>().GetMessage(3), screen);
            string printed = player.Run("click SystemUIRoot/MessagePanel/Ok");
            Assert.Contains("OpenURL " + Play.The<GameManager>().MARKET_URL_ANDROID, printed);
        }
        finally
        {
            InfoServer.Settings.Update = 0;
            InfoServer.Settings.Version = "1.0.0";
        }
    }
}
