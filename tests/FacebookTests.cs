// Jobs J5, J6, J23, J24, J54 (cloud): Facebook log in and out, the cloud save and the data choice, friends' hearts,
// achievements and leaderboard. Each test has a cloud (the database folder) of its own.
using System;
using System.IO;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor and Dispose wrap every test with
/// its own database folder.
/// </summary>
public class FacebookTests : IDisposable
{
    const string Toggle = "Lobby Root/TopPanel/Toggle/ToggleBtn";
    const string Friends = "UIFacebookFriends/Popup/LoggedIn";
    const string Uid = "LocalFirebaseUser01";                  // the Firebase Auth stand-in's user (stubs/Firebase/auth.json)

    /// <summary>
    /// Field initializers run before the constructor body, so this captures the machine's folder
    /// before it is replaced, and Dispose puts it back.
    /// </summary>
    readonly string _machineCloud = FirebaseDatabase.Folder;

    public FacebookTests()
    {
        // An empty folder gives each test a cloud with no records.
        FirebaseDatabase.Folder = Play.NewDataDir();
    }

    public void Dispose()
    {
        FirebaseDatabase.Folder = _machineCloud;
    }

    static GameManager Game { get { return Play.The<GameManager>(); } }

    // A new device (data folder) whose player taps Facebook on the login panel.
    static GamePlayer FacebookLogin(string data = null)
    {
        // The three-second wait lets the login panel appear before the Facebook button is clicked.
        GamePlayer player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Facebook", "wait 2");
        return player;
    }

    // The player's record in the database file.
    static JObject CloudRecord()
    {
        // The file is read anew on each call, so assertions see what was written at that moment; a
        // missing Users node throws rather than returning null.
        JObject root = JObject.Parse(File.ReadAllText(Path.Combine(FirebaseDatabase.Folder, "firebase_database.json")));
        return (JObject)root["Users"][Uid];
    }

    [Fact]
    public void TheFirstLoginWritesTheRecordAndLaterChangesWriteThrough()
    {
        GamePlayer player = FacebookLogin();
        // On an empty cloud there is nothing to choose between, so the data choice popup stays
        // hidden.
        Assert.Contains("no active object", player.Run("show DataSyncManager/Popup"));
        player.Run("wait 20");
        Assert.Contains("\"WAVE 1\"", player.Run("show Lobby Root/Tutorial01/StartButton"));      // a new player: Tutorial 1 holds the start button
        Assert.Equal(Uid, Game._playData._userId);
        Assert.Equal(Uid, (string)CloudRecord()["_userId"]);
        Assert.Equal(5, (int)CloudRecord()["_heart"]);

        Play.The<FireBaseDatabaseManager>().SetCoin(700);
        // SetCoin reaches the cloud record at once, with no SavePlayInfo call.
        Assert.Equal(700, (int)CloudRecord()["_coin"]);
        Play.NoErrors();
    }

    [Fact]
    public void ALaterLoginOnANewDeviceLoadsTheCloudValues()
    {
        FacebookLogin().Run("wait 20");
        Play.The<FireBaseDatabaseManager>().SetCoin(1234);

        // A second fresh device logs in with coin 0 while the cloud holds 1234, so the popup lists
        // both saves.
        GamePlayer player = FacebookLogin();
        string popup = player.Run("show DataSyncManager/Popup");
        Assert.Contains("Info  \"Wave 1\\nCoin 0\\nMeat 0\\nHeart 5\"", popup);
        Assert.Contains("Info  \"Wave 1\\nCoin 1,234\\nMeat 0\\nHeart 5\"", popup);
        // Choosing Server loads the cloud's values onto the device.
        player.Run("click DataSyncManager/Popup/Server", "wait 20");
        Assert.Contains("\"1,234\"", player.Run("show Lobby Root/TopPanel/Coin"));
        Assert.Equal(Uid, Game._playData._userId);
        Play.NoErrors();
    }

    [Fact]
    public void KeepingTheDeviceDataWritesItOverTheCloud()
    {
        FacebookLogin().Run("wait 20");
        Play.The<FireBaseDatabaseManager>().SetCoin(1234);

        // a guest with progress of its own on another device
        string data = Play.NewDataDir();
        // The guest's coins and save stay on the device; the cloud record still reads 1234.
        Play.Guest(data);
        Play.The<FireBaseDatabaseManager>().SetCoin(50);
        Game.SavePlayInfo();
        Assert.Equal(1234, (int)CloudRecord()["_coin"]);

        GamePlayer player = FacebookLogin(data);
        // Choosing Local keeps the device's 50 coins and writes them over the cloud's 1234.
        player.Run("click DataSyncManager/Popup/Local", "wait 10");
        Assert.Contains("\"50\"", player.Run("show Lobby Root/TopPanel/Coin"));
        Assert.Equal(50, (int)CloudRecord()["_coin"]);
        Play.NoErrors();
    }

    [Fact]
    public void AReceivedHeartIsAddedOnceAndClearsTheMailBadge()
    {
        string data = Play.NewDataDir();
        GamePlayer player = FacebookLogin(data);
        player.Run("wait 20");
        // Before any heart is received, the mail button carries the new badge.
        Assert.Contains("New  sprite=new", player.Run("show " + Toggle + "/Mail"));

        player.Run("click " + Toggle, "wait 1", "click " + Toggle + "/Mail", "wait 1");
        string screen = player.Run("show " + Friends);
        Assert.Contains("Name  \"Pinky Pig\"", screen);
        Assert.DoesNotContain("Bacon Bro", screen);            // his request asks for a heart: not a heart received
        // Ok takes the listed heart, raising 5 to 6 on the device and in the cloud.
        player.Run("click " + Friends + "/Ok", "wait 1");

        Assert.Contains("No hearts received yet.", player.Run("show " + Friends));
        Assert.Contains("Label  \"6\"", player.Run("show Lobby Root/TopPanel/Heart"));
        Assert.DoesNotContain("sprite=new", player.Run("show " + Toggle + "/Mail"));
        Assert.Equal(6, (int)CloudRecord()["_heart"]);
        Play.NoErrors();

        // the request is gone: the next start has no heart to receive
        player = Play.Start(data);
        player.Run("wait 25", "click " + Toggle, "wait 1", "click " + Toggle + "/Mail", "wait 1");
        Assert.Contains("No hearts received yet.", player.Run("show " + Friends));
    }

    [Fact]
    public void AFriendSentAHeartLeavesTheSendListForADay()
    {
        GamePlayer player = FacebookLogin();
        player.Run("wait 20", "click " + Toggle, "wait 1", "click " + Toggle + "/Mail", "wait 1", "click UIFacebookFriends/Popup/Send", "wait 1");
        // all three are checked: uncheck two, send to Pinky Pig only
        player.Run("click " + Friends + "/List/1", "click " + Friends + "/List/2", "click " + Friends + "/Ok", "wait 1");

        string screen = player.Run("show " + Friends + "/List");
        Assert.DoesNotContain("Pinky Pig", screen);
        Assert.Contains("Bacon Bro", screen);
        Assert.Contains("Hamlet", screen);
        // The send time is keyed by the friend's id and holds the end of the wait as ticks, about
        // 24 hours after the send.
        long end = Game._playData._heartSendTime["100002"];
        Assert.InRange(new DateTime(end) - Game.GetUtcTime(), TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
        // The cloud keeps _heartSendTime as a string that contains the friend's id.
        Assert.Contains("100002", (string)CloudRecord()["_heartSendTime"]);
        Play.NoErrors();
    }

    [Fact]
    public void ACancelledHeartDialogKeepsTheFriendsListed()
    {
        GamePlayer player = FacebookLogin();
        player.Run("wait 20", "click " + Toggle, "wait 1", "click " + Toggle + "/Mail", "wait 1");
        // The flag is static, so finally clears it even when an assertion fails.
        Facebook.Unity.FB.CancelRequests = true;           // the user closes the request dialog without sending
        try
        {
            player.Run("click UIFacebookFriends/Popup/Send", "wait 1", "click " + Friends + "/Ok", "wait 1");
            Assert.Contains("Pinky Pig", player.Run("show " + Friends + "/List"));
            player.Run("click UIFacebookFriends/Popup/Request", "wait 1", "click " + Friends + "/Ok", "wait 1");
            Assert.Contains("Pinky Pig", player.Run("show " + Friends + "/List"));
            // A cancelled dialog records neither a send time nor a request time.
            Assert.Empty(Game._playData._heartSendTime);
            Assert.Empty(Game._playData._heartRequestTime);
        }
        finally
        {
            Facebook.Unity.FB.CancelRequests = false;
        }
    }

    [Fact]
    public void LoggingOutInSettingsStopsTheCloudWrites()
    {
        GamePlayer player = FacebookLogin();
        player.Run("wait 20", "click " + Toggle, "wait 1", "click " + Toggle + "/Setting", "wait 1");
        // While logged in, settings offers logout and shows the Firebase user id.
        Assert.Contains("\"Facebook Logout\"", player.Run("show Configuration/Popup/Facebook"));
        Assert.Contains("\"" + Uid + "\"", player.Run("show Configuration/Popup/UserId"));

        player.Run("click Configuration/Popup/Facebook", "wait 1");
        Assert.Contains("\"Facebook Login\"", player.Run("show Configuration/Popup/Facebook"));
        Assert.Contains("UserId  \"\"", player.Run("show Configuration/Popup/UserId"));
        Assert.False(Play.The<FaceBookManager>().IsLoggedIn);
        // After logout, coin changes stay on the device, and the cloud record keeps 0.
        Play.The<FireBaseDatabaseManager>().SetCoin(300);
        Assert.Equal(0, (int)CloudRecord()["_coin"]);

        // logging in again from settings: the device's coins differ from the cloud's, the player keeps the device's
        player.Run("click Configuration/Popup/Facebook", "wait 2", "click DataSyncManager/Popup/Local", "wait 1");
        Assert.Contains("\"Facebook Logout\"", player.Run("show Configuration/Popup/Facebook"));
        Assert.True(Play.The<FaceBookManager>().IsLoggedIn);
        Assert.Equal(300, (int)CloudRecord()["_coin"]);
        Play.NoErrors();
    }

    [Fact]
    public void AchievementsAndLeaderboardOpenThePlayGamesScreens()
    {
        TextWriter error = Console.Error;
        StringWriter printed = new StringWriter();
        // The Play Games screens report through standard error, captured here and restored in
        // finally.
        Console.SetError(printed);
        try
        {
            GamePlayer player = Play.Guest();
            // A guest with no Facebook login can still open both screens.
            player.Run("click " + Toggle, "wait 1", "click " + Toggle + "/Achievement", "click " + Toggle + "/Rank");
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("[PlayGames] achievements shown", printed.ToString());
        // The leaderboard message carries the id taken from GPGSIds.
        Assert.Contains("[PlayGames] leaderboard shown " + GPGSIds.leaderboard__, printed.ToString());
    }
}
