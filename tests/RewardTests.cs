// Jobs J9, J10, J12, J22: lobby notices, daily reward, free coin and meat with ads, quests.
using System;
using System.IO;
using Xunit;

/// <summary>
/// Rewards are checked three ways: by the message popup text, by the top coin label, and by the
/// save fields in PlayData.
/// </summary>
public class RewardTests
{
    const string Notice = "UINotice/Popup";
    const string Daily = "UIDaily/Popup";
    const string FreeCoin = "UIFreeCoin/Popup";
    /// <summary>
    /// The shared popup that reports each payout; its Ok button closes it, and several tests press
    /// Ok before the next action.
    /// </summary>
    const string Message = "SystemUIRoot/MessagePanel";
    const string Coin = "Lobby Root/TopPanel/Coin";

    static GameManager Game { get { return Play.The<GameManager>(); } }
    /// <summary>
    /// Looked up on every access, so after Play.Start it returns whatever instance the singleton
    /// holds then.
    /// </summary>
    static FireBaseDatabaseManager Db { get { return Play.The<FireBaseDatabaseManager>(); } }

    static string Got(int message, int count)
    {
        // The count fills the message template's placeholder, so Got(30, 500) is the exact text
        // shown for a 500-coin payout.
        return string.Format(Play.The<MessageManager>().GetMessage(message), count);
    }

    // A guest past the tutorials (set through the game's own setter and save), in the lobby of a new session:
    // the notice is up. `beforeTitle` runs before the title asks the info server.
    static GamePlayer PastTutorials(string data = null, Action beforeTitle = null)
    {
        data = data ?? Play.NewDataDir();
        Play.Guest(data);
        // Setting tutorial index 5 and saving lets the restarted session land in the lobby with
        // its notices instead of a tutorial.
        Db.SetTutorialIndex(5);
        Game.SavePlayInfo();
        GamePlayer player = Play.Start(data);
        // This runs after the new process has started but before the login click, so info server
        // settings can still change what the title sees.
        if (beforeTitle != null) beforeTitle();
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 10");
        return player;
    }

    // What the ad stand-ins print (standard error) while the commands run.
    static string AdPrints(GamePlayer player, params string[] lines)
    {
        TextWriter err = Console.Error;
        StringWriter prints = new StringWriter();
        // Standard error is redirected to a buffer and restored in the finally block even if a
        // command throws, so later tests print to the real stream.
        Console.SetError(prints);
        try { player.Run(lines); }
        finally { Console.SetError(err); }
        return prints.ToString();
    }

    [Fact]
    public void NoticesAreShownInTurnWithTheirLinksCachedAndClosingOpensTheDailyReward()
    {
        // The info server settings are shared by every test; the finally block removes the second
        // notice and sets the shown list back to "1", which assumes one notice was configured to
        // begin with.
        InfoServer.Settings.Notices.Add(new InfoServer.Notice { Image = "notice2.png", Link = "https://piggyroyale.example/notice2" });
        InfoServer.Settings.Show = "1,2";
        try
        {
            GamePlayer player = PastTutorials();
            // Each notice's texture is wired to ClickLink with that notice's own link.
            Assert.Contains("Texture  -> UINotice.ClickLink(\"https://piggyroyale.example/notice1\")", player.Run("show " + Notice));
            Assert.Contains("OpenURL https://piggyroyale.example/notice1", player.Run("click " + Notice + "/Texture"));
            // After the click, the notice image has been written into the temporary cache folder.
            Assert.True(File.Exists(Path.Combine(UnityEngine.Application.temporaryCachePath, "otice1.png.png")));

            string screen = player.Run("click " + Notice + "/Close", "wait 2", "show " + Notice);
            Assert.Contains("ClickLink(\"https://piggyroyale.example/notice2\")", screen);
            // While a notice is still open, the daily reward stays hidden.
            Assert.Contains("no active object", player.Run("show " + Daily));

            player.Run("click " + Notice + "/Close", "wait 2");
            Assert.Contains("no active object", player.Run("show " + Notice));
            // The daily reward opens only after the last notice is closed.
            Assert.Contains("Reward  -> UIDaily.ClickReward()", player.Run("show " + Daily));
            Play.NoErrors();
        }
        finally
        {
            InfoServer.Settings.Notices.RemoveAt(1);
            InfoServer.Settings.Show = "1";
        }
    }

    [Fact]
    public void WithTheInfoServerDownTheLobbySkipsTheNoticeAndOffersTheDailyReward()
    {
        // With the server stopped before the title asks, no notice arrives and the daily reward
        // comes up at once.
        GamePlayer player = PastTutorials(beforeTitle: InfoServer.Stop);
        Assert.Contains("no active object", player.Run("show " + Notice));
        Assert.Contains("Reward  -> UIDaily.ClickReward()", player.Run("show " + Daily));
        Play.NoErrors();
    }

    [Fact]
    public void DailyRewardPaysDayOneOnceAndIsNotDueAgainTheSameDay()
    {
        string data = Play.NewDataDir();
        GamePlayer player = PastTutorials(data);
        string screen = player.Run("click " + Notice + "/Close", "wait 2", "show " + Daily + "/Day1");
        Assert.Contains("Icon  sprite=coin1_img", screen);
        // Day 1 pays 500 coins.
        Assert.Contains("Count  \"500\"", screen);

        player.Run("click " + Daily + "/Reward", "wait 1");
        Assert.Contains(Got(30, 500), player.Run("show " + Message));
        Assert.Contains("\"500\"", player.Run("show " + Coin));
        Assert.Contains("no active object", player.Run("show " + Daily));
        // The streak count is saved as 1 after the first claim.
        Assert.Equal(1, Game._playData._dailyCount);

        // the next start the same day: the notice again, then no daily reward
        player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 10", "click " + Notice + "/Close", "wait 2");
        Assert.Contains("no active object", player.Run("show " + Daily));
        // Open reports false when the reward is not due, which is why the popup stays hidden.
        Assert.False(Play.The<UIDaily>().Open());
        Assert.Contains("\"500\"", player.Run("show " + Coin));
        Play.NoErrors();
    }

    [Fact]
    public void TheDailyStreakGoesOnTheNextDayAndStartsOverAfterAMissedDay()
    {
        GamePlayer player = PastTutorials();
        // Day 1 is claimed first, which leaves 500 coins.
        player.Run("click " + Notice + "/Close", "wait 2", "click " + Daily + "/Reward", "click " + Message + "/Ok");
        long now = Game.GetUtcTime().Ticks;

        Db.SetDailyTimenCount(now, 1);                      // claimed yesterday: day 2 is due today
        Assert.True(Play.The<UIDaily>().Open());
        player.Run("wait 1", "click " + Daily + "/Reward");
        // Day 2 pays 1000 coins: 500 + 1000 = 1500, and the streak reaches 2.
        Assert.Contains(Got(30, 1000), player.Run("show " + Message));
        Assert.Equal(1500, Game._playData._coin);
        Assert.Equal(2, Game._playData._dailyCount);

        player.Run("click " + Message + "/Ok");
        Db.SetDailyTimenCount(new DateTime(now).AddDays(-2).Ticks, 5);   // a day missed: back to day 1
        Assert.True(Play.The<UIDaily>().Open());
        player.Run("wait 1", "click " + Daily + "/Reward");
        // Only day 1's 500 is paid: 1500 + 500 = 2000, and the streak goes back to 1 even though
        // it stood at 5.
        Assert.Equal(2000, Game._playData._coin);
        Assert.Equal(1, Game._playData._dailyCount);
    }

    [Fact]
    public void FreeCoinPaysOnceStartsItsTimerAndTheAdDoublesIt()
    {
        GamePlayer player = Play.Guest();
        // Before the first claim, the Time label shows message 28 instead of a countdown.
        Assert.Contains("Time  \"" + Play.The<MessageManager>().GetMessage(28) + "\"", player.Run("click Lobby Root/TopPanel/FreeCoin", "wait 1", "show " + FreeCoin + "/FreeCoin"));

        // The button is clicked twice, yet the payout is 300, not 600: the second click finds the
        // timer already running.
        player.Run("click " + FreeCoin + "/FreeCoin/Button", "click " + FreeCoin + "/FreeCoin/Button", "wait 1");
        Assert.Contains(Got(30, 300), player.Run("show " + Message));
        Assert.Equal(300, Game._playData._coin);
        // The timer ends 59 to 60 minutes ahead of the game clock.
        Assert.InRange(new TimeSpan(Game._playData._freeCoinTime - Game.GetUtcTime().Ticks).TotalMinutes, 59, 60);

        player.Run("click " + Message + "/Ok", "wait 1");
        // The ad offer is double the 300 just paid.
        Assert.Contains("Count  \"600\"", player.Run("show " + FreeCoin + "/CoinDouble"));
        string prints = AdPrints(player, "click " + FreeCoin + "/CoinDouble/Button", "wait 3");
        Assert.Contains("rewarded video shown and completed", prints);
        Assert.Contains(Got(30, 600), player.Run("show " + Message));
        // The ad pays its 600 on top of the first claim: 300 + 600 = 900.
        Assert.Equal(900, Game._playData._coin);

        // the timer runs in the lobby; the coin button refuses until it is done
        player.Run("click " + Message + "/Ok", "wait 1");
        Assert.Contains("no active object", player.Run("show " + FreeCoin));
        // When reopened, the popup shows the running countdown.
        Assert.Matches("Time  \"59:\\d\\d\"", player.Run("click Lobby Root/TopPanel/FreeCoin", "wait 2", "show " + FreeCoin + "/FreeCoin"));
        player.Run("click " + FreeCoin + "/FreeCoin/Button", "wait 1");
        // The click during the countdown leaves the coins at 900.
        Assert.Equal(900, Game._playData._coin);
        Play.NoErrors();
    }

    [Fact]
    public void TheFreeCoinTimerIsKeptInTheSaveAndWhenDoneTheCoinIsFreeAgain()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Play.Guest(data);
        // Claims the free coin once, then closes both popups.
        player.Run("click Lobby Root/TopPanel/FreeCoin", "click " + FreeCoin + "/FreeCoin/Button", "click " + Message + "/Ok", "click " + FreeCoin + "/Close");
        long end = Game._playData._freeCoinTime;

        player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 8", "click Lobby Root/TopPanel/FreeCoin", "wait 2");
        // The restart loads the saved end time unchanged.
        Assert.Equal(end, Game._playData._freeCoinTime);
        Assert.Matches("Time  \"(59|01):\\d\\d\"", player.Run("show " + FreeCoin + "/FreeCoin"));   // simulated time ran ahead of the clock
        player.Run("click " + FreeCoin + "/FreeCoin/Button", "wait 1");
        // The 300 is the first session's claim, loaded from the save; the click during the
        // countdown adds nothing.
        Assert.Equal(300, Game._playData._coin);

        // the end time passes while the popup is open: the lobby clears the timer and the coin pays again
        Db.SetFreeCoinTime(Game.GetUtcTime().AddSeconds(2).Ticks);
        // The check is started again so the lobby picks up the new end time, only 2 seconds away.
        Play.The<LobbyManager>().CheckFreeCoinCharge();
        player.Run("wait 4");
        // After 4 seconds, more than the 2 left, the timer is cleared to zero, meaning none is
        // running.
        Assert.Equal(0L, Game._playData._freeCoinTime);
        player.Run("click " + FreeCoin + "/FreeCoin/Button", "wait 1");
        // The coin pays again: 300 + 300 = 600.
        Assert.Equal(600, Game._playData._coin);
    }

    [Fact]
    public void FreeMeatPaysAfterTheAdAndStartsItsTimer()
    {
        GamePlayer player = Play.Guest();
        player.Run("click Lobby Root/TopPanel/FreeCoin", "wait 1");
        string prints = AdPrints(player, "click " + FreeCoin + "/FreeMeat/Button", "wait 3");
        Assert.Contains("rewarded video shown and completed", prints);
        Assert.Contains(Got(31, 5), player.Run("show " + Message));
        Assert.Equal(5, Game._playData._meat);
        // The meat timer runs 239 to 240 minutes.
        Assert.InRange(new TimeSpan(Game._playData._freeMeatTime - Game.GetUtcTime().Ticks).TotalMinutes, 239, 240);

        player.Run("click " + Message + "/Ok", "click Lobby Root/TopPanel/FreeCoin", "wait 2", "click " + FreeCoin + "/FreeMeat/Button", "wait 3");
        // A second try during the countdown leaves the meat at 5.
        Assert.Equal(5, Game._playData._meat);
        Play.NoErrors();
    }

    [Fact]
    public void TheMeatMessageWaitsForTheCoinMessageShownBeforeIt()
    {
        GamePlayer player = Play.Guest();
        // the coin is taken while the meat's ad is still to come
        player.Run("click Lobby Root/TopPanel/FreeCoin", "wait 1", "click " + FreeCoin + "/FreeMeat/Button", "click " + FreeCoin + "/FreeCoin/Button", "wait 3");
        // The coin message comes up first even though the meat button was pressed before the coin
        // button.
        Assert.Contains(Got(30, 300), player.Run("show " + Message));
        // Only after the coin message's Ok does the meat message appear.
        Assert.Contains(Got(31, 5), player.Run("click " + Message + "/Ok", "wait 1", "show " + Message));
        // The coin-double offer is still there once both messages are gone.
        Assert.Contains("Count  \"600\"", player.Run("show " + FreeCoin + "/CoinDouble"));
        Play.NoErrors();
    }

    [Fact]
    public void AQuestFinishedInAStageIsClaimedOnceThenTheNextStepShowsAndClosingShowsAnInterstitial()
    {
        GamePlayer player = Play.Guest();
        Game._playData.UpdateQuest(3, 1);           // wave 1 cleared, as the stage reports it
        // The finished quest lights the badge on the quest button.
        Assert.Contains("New  sprite=new", player.Run("show Lobby Root/TopPanel/Toggle/ToggleBtn/Achieve"));

        string row = player.Run("click Lobby Root/TopPanel/Toggle/ToggleBtn/Achieve", "wait 1", "show UIQuest/Popup/List/0");
        Assert.Contains("Content  \"Clear wave 1 (1x)\"", row);
        Assert.Contains("Label  \"1 / 1\"", row);
        // The first row is the one-clear step, with progress 1 of 1 and a 500-coin reward.
        Assert.Contains("Price  \"500\"", row);

        player.Run("click UIQuest/Popup/List/0/Reward", "wait 1");
        Assert.Equal(500, Game._playData._coin);
        string list = player.Run("show UIQuest/Popup/List");
        // After the claim, the five-clear step takes the list's top, already counting the single
        // clear.
        Assert.Contains("Content  \"Clear wave 1 (5x)\"", list);
        Assert.Contains("Label  \"1 / 5\"", list);
        Assert.Contains("Content  \"Clear wave 1 (1x)\"", player.Run("show UIQuest/Popup/List/5"));
        player.Run("click UIQuest/Popup/List/5/Reward", "wait 1");
        // Clicking the claimed row's Reward again leaves the coins at 500.
        Assert.Equal(500, Game._playData._coin);
        Assert.DoesNotContain("New  sprite=new", player.Run("show Lobby Root/TopPanel/Toggle/ToggleBtn/Achieve"));

        Assert.Contains("[AdMob] interstitial shown", AdPrints(player, "click UIQuest/Popup/Close", "wait 1"));
        Assert.Contains("no active object", player.Run("show UIQuest/Popup"));
        Play.NoErrors();
    }

    [Fact]
    public void AfterAnInterstitialTheNextWaitsThePublicAdmobDelay()
    {
        GamePlayer player = Play.Guest();
        // A progress of 5 lets both the one-clear and the five-clear steps be claimed.
        Game._playData.UpdateQuest(3, 5);
        string claimAndClose = "click Lobby Root/TopPanel/Toggle/ToggleBtn/Achieve|wait 1|click UIQuest/Popup/List/0/Reward|wait 1|click UIQuest/Popup/Close|wait 1";
        Assert.Contains("[AdMob] interstitial shown", AdPrints(player, claimAndClose.Split('|')));
        // The first pass claims the one-clear step for 500 coins.
        Assert.Equal(500, Game._playData._coin);

        // the free coin taken and the popup closed within admobdelay (3) minutes: no interstitial
        Assert.DoesNotContain("interstitial", AdPrints(player, "click Lobby Root/TopPanel/FreeCoin", "click " + FreeCoin + "/FreeCoin/Button", "click " + Message + "/Ok", "click " + FreeCoin + "/Close"));
        // The free coin still pays during the delay: 500 + 300 = 800.
        Assert.Equal(800, Game._playData._coin);

        // Waiting 180 seconds runs out the 3-minute admob delay.
        player.Run("wait 180");
        Assert.Contains("[AdMob] interstitial shown", AdPrints(player, claimAndClose.Split('|')));
        // The second pass claims the five-clear step: 2800 − 800 = 2000 coins, and the
        // interstitial shows again.
        Assert.Equal(2800, Game._playData._coin);
    }
}
