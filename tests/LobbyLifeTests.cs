// Jobs J11, J13, J25-J28, J30, J53: hearts over time, focus and local notifications, settings, review popup,
// exit popup and back key, toggle menu and badges, dev reset.
using System;
using Xunit;

/// <summary>
/// Every test drives a running game through GamePlayer commands such as show, click, wait, focus
/// and key. It checks the printed screen text together with fields read straight from the
/// singletons, so a change to a widget path or to a printed label breaks these assertions.
/// </summary>
public class LobbyLifeTests
{
    /// <summary>
    /// The heart widget prints a Label holding the heart count and a Time holding either an mm:ss
    /// countdown or MAX; the tests read both from one show.
    /// </summary>
    const string Heart = "Lobby Root/TopPanel/Heart/Back";
    /// <summary>
    /// Setting, Achieve, Mail, New and Arrow are reached as children of this button path.
    /// </summary>
    const string Toggle = "Lobby Root/TopPanel/Toggle/ToggleBtn";

    /// <summary>
    /// Looked up through Play.The on every access instead of being cached, so after a restart it
    /// returns whatever instance the singleton holds then.
    /// </summary>
    static GameManager Game { get { return Play.The<GameManager>(); } }

    // A guest save changed through GameManager's own save path, then a new start of the game on it, back in the lobby.
    static GamePlayer Returning(Action<PlayData> change, string data = null)
    {
        // A caller may pass its own folder so that it can start the game again on the same save
        // afterwards.
        data = data ?? Play.NewDataDir();
        // The first session creates the guest save; the change is applied to the live PlayData and
        // written by SavePlayInfo, so the restart below loads it as the game's own saved state.
        Play.Guest(data);
        change(Game._playData);
        Game.SavePlayInfo();
        GamePlayer player = Play.Start(data);
        // This waits 8 seconds after login, against the 20 that Play.Guest waits for a brand-new
        // player.
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 8");
        return player;
    }

    // The heart countdown "mm:ss" in seconds.
    static int SecondsLeft(string screen)
    {
        // The pattern needs exactly two digits on each side of the colon, so "MAX" fails the
        // assert, which then prints the whole screen; "19:42" yields 19*60+42 = 1182.
        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(screen, "Time  \"(\\d\\d):(\\d\\d)\"");
        Assert.True(m.Success, screen);
        return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
    }

    [Fact]
    public void AHeartComesBackAfterTheChargingTimeAndTheSaveKeepsIt()
    {
        // The folder is kept so that the last start reads the save this session wrote.
        string data = Play.NewDataDir();
        // With 3 hearts, below the cap of five, the countdown is running.
        GamePlayer player = Returning(p => p._heart = 3, data);
        string screen = player.Run("show " + Heart);
        Assert.Contains("Label  \"3\"", screen);
        int left = SecondsLeft(screen);
        // A fresh countdown reads between 19 and 20 minutes, which matches one heart per 20
        // minutes.
        Assert.InRange(left, 19 * 60, 20 * 60);
        // After 5 simulated seconds the countdown must have dropped by 4 to 6 seconds, one second
        // of rounding either way.
        Assert.InRange(SecondsLeft(player.Run("wait 5", "show " + Heart)), left - 6, left - 4);

        // 1200 seconds is one full charge, so a heart arrives, and since 4 is still below five a
        // new countdown starts.
        screen = player.Run("wait 1200", "show " + Heart);
        Assert.Contains("Label  \"4\"", screen);
        Assert.InRange(SecondsLeft(screen), 18 * 60, 20 * 60);
        // The saved count must agree with the label, not just the screen.
        Assert.Equal(4, Game._playData._heart);
        Play.NoErrors();

        // the next start reads 4 hearts and the running end time from the save
        long end = Game._playData._heartTime;
        // An equal _heartTime after the restart shows the stored end time was loaded, not
        // recomputed from the moment of login.
        Play.Start(data).Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 8");
        Assert.Equal(4, Game._playData._heart);
        Assert.Equal(end, Game._playData._heartTime);
    }

    [Fact]
    public void HeartsMissedWhileAwayAreCountedUpToFiveAndTheRestCarriesOn()
    {
        // away 50 minutes past the end time: 1 + 50/20 = 3 hearts, 10 minutes already into the next one
        GamePlayer player = Returning(p => { p._heart = 1; p._heartTime = Game.GetUtcTime().AddMinutes(-50).Ticks; });
        string screen = player.Run("show " + Heart);
        // Of the 50 minutes past the end time, 50 mod 20 = 10 have run into the next heart,
        // leaving about 20 − 10 = 10 minutes, hence the 9 to 11 minute range.
        Assert.Contains("Label  \"4\"", screen);
        Assert.InRange(SecondsLeft(screen), 9 * 60, 11 * 60);

        // away long enough for 6 hearts: capped at five, the timer stops
        player = Returning(p => { p._heart = 3; p._heartTime = Game.GetUtcTime().AddMinutes(-100).Ticks; });
        screen = player.Run("show " + Heart);
        Assert.Contains("Label  \"5\"", screen);
        Assert.Contains("Time  \"MAX\"", screen);
        // At the cap the stored end time is zero, which the widget prints as MAX.
        Assert.Equal(0L, Game._playData._heartTime);
    }

    [Fact]
    public void LosingFocusSchedulesTheFreeCoinAndMeatNotificationsAndFocusClearsThem()
    {
        GamePlayer player = Play.Guest();
        FireBaseDatabaseManager db = Play.The<FireBaseDatabaseManager>();
        // Both end times are set through the database manager so that focus-off finds one timer 60
        // and one 240 minutes ahead.
        db.SetFreeCoinTime(Game.GetUtcTime().AddMinutes(60).Ticks);
        db.SetFreeMeatTime(Game.GetUtcTime().AddMinutes(240).Ticks);
        // Clearing first makes the device call list hold only what the focus change produces.
        UnityEngine.EngineHost.DeviceCalls.Clear();

        player.Run("focus off");
        string[] calls = UnityEngine.EngineHost.DeviceCalls.ToArray();
        // Exactly two calls are expected: one per pending timer and nothing else.
        Assert.Equal(2, calls.Length);
        // Delays are in milliseconds: 60 minutes is 3600000, and 3599000 is accepted in case a
        // second passed before scheduling; 240 minutes gives 14400000 or 14399000.
        Assert.Matches("SetNotification\\(100, 3(599|600)000, \"[^\"]+\", \"" + Play.The<MessageManager>().GetMessage(51), calls[0]);
        Assert.Matches("SetNotification\\(200, 14(399|400)000, ", calls[1]);

        UnityEngine.EngineHost.DeviceCalls.Clear();
        player.Run("focus on", "wait 1");
        // Regaining focus cancels both ids in the same order they were scheduled: 100, then 200.
        Assert.Contains("CancelNotification(100)", UnityEngine.EngineHost.DeviceCalls[0]);
        Assert.Contains("CancelNotification(200)", UnityEngine.EngineHost.DeviceCalls[1]);

        // notifications switched off in the settings: nothing is scheduled
        player.Run("click " + Toggle + "/Setting", "click Configuration/Popup/Noti");
        // The Noti switch writes straight into the save field checked here.
        Assert.False(Game._playData._isNotification);
        UnityEngine.EngineHost.DeviceCalls.Clear();
        player.Run("focus off", "focus on", "wait 1");
        // With the switch off, neither a schedule nor a cancel call is made.
        Assert.Empty(UnityEngine.EngineHost.DeviceCalls);
    }

    [Fact]
    public void BackFromTheBackgroundTheClockIsTheServerTime()
    {
        GamePlayer player = Play.Guest();
        // The clock is read once before going to the background so there is a time value to
        // compare against.
        Game.GetUtcTime();
        player.Run("focus off", "wait 300", "focus on", "wait 2");
        // A 300-second simulated absence would leave a clock that just kept counting minutes away
        // from the real UTC time; staying within −5 to +10 seconds of DateTime.UtcNow shows the
        // time was fetched again on return.
        Assert.InRange(Game.GetUtcTime() - DateTime.UtcNow, TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void SettingsSwitchesAreKeptAndTheLinksOpen()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Play.Guest(data);
        // These are the default sprites and labels of a fresh save, used as the baseline before
        // each switch is flipped.
        string screen = player.Run("click " + Toggle + "/Setting", "show Configuration/Popup");
        Assert.Contains("Bgm  sprite=bt_4", screen);
        Assert.Contains("Blood  sprite=bt_2", screen);
        Assert.Contains("Check  sprite=check", screen);
        Assert.Contains("Label  \"ENGLISH\"", screen);
        Assert.Contains("Version  \"Ver 1.0.0\"", screen);

        // Each of the four clicks toggles one switch once; the sprites below are their flipped
        // states.
        screen = player.Run("click Configuration/Popup/Bgm", "click Configuration/Popup/Effect", "click Configuration/Popup/Blood",
            "click Configuration/Popup/Noti", "show Configuration/Popup");
        Assert.Contains("Bgm  sprite=bt_3", screen);
        Assert.Contains("Effect  sprite=bt_3", screen);
        Assert.Contains("Blood  sprite=bt_5", screen);
        Assert.Contains("Icon  sprite=blood", screen);
        Assert.DoesNotContain("sprite=check", screen);
        Assert.False(Game._playData._isNotification);

        // Only the start of the mail link is compared, because the body that follows is built at
        // runtime.
        Assert.StartsWith("OpenURL mailto:support@mail.example?subject=Piggy%20Royale&body=", player.Run("click Configuration/Popup/Support"));
        Assert.Contains("OpenURL " + Game.CALTETEC_FACEBOOK_URL, player.Run("click Configuration/Popup/StickyFacebook"));
        // Opening the review link also sets _isReview, the same flag the review popup test relies
        // on to stop asking.
        Assert.Contains("OpenURL " + Game.MARKET_URL_ANDROID, player.Run("click Configuration/Popup/Review"));
        Assert.True(Game._playData._isReview);
        Assert.Contains("Popup", player.Run("show Configuration"));
        // After Close only the Configuration root remains and prints as its name; carriage returns
        // are stripped so the comparison holds with either line ending.
        Assert.Equal("Configuration\n", player.Run("click Configuration/Popup/Close", "show Configuration").Replace("\r", ""));
        Play.NoErrors();

        // a new start keeps the switches (prefs) and the notification choice (save)
        player = Play.Start(data);
        screen = player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 8", "click " + Toggle + "/Setting", "show Configuration/Popup");
        Assert.Contains("Bgm  sprite=bt_3", screen);
        Assert.Contains("Blood  sprite=bt_5", screen);
        Assert.DoesNotContain("sprite=check", screen);
        Assert.False(Game._playData._isNotification);
    }

    [Fact]
    public void LanguageArrowsChangeTheLanguageAndRelabel()
    {
        GamePlayer player = Play.Guest();
        MessageManager messages = Play.The<MessageManager>();
        // One Left click from the default English lands on Korean; labels 114 and 24 are fetched
        // from MessageManager in the new language instead of being hard-coded.
        string screen = player.Run("click " + Toggle + "/Setting", "click Configuration/Popup/Language/Left", "show Configuration/Popup");
        Assert.Equal(LANGUAGE.KOR, messages._language);
        Assert.Contains("Label  \"한국어\"", screen);
        Assert.Contains("Label  \"" + messages.GetMessage(114) + "\"", screen);
        Assert.Contains("Label  \"" + messages.GetMessage(24) + "\"", screen);
        Assert.DoesNotContain("Label  \"Notifications\"", screen);

        // left from Korean wraps to Italian, right comes back round to Korean
        player.Run("click Configuration/Popup/Language/Left");
        // A second Left click wraps round: the order going left is ENG, KOR, ITA, and Right walks
        // it back.
        Assert.Equal(LANGUAGE.ITA, messages._language);
        screen = player.Run("click Configuration/Popup/Language/Right", "show Configuration/Popup/Language");
        Assert.Equal(LANGUAGE.KOR, messages._language);
        Assert.Contains("\"한국어\"", screen);
        player.Run("click Configuration/Popup/Language/Right");
        Assert.Equal(LANGUAGE.ENG, messages._language);
        // Back in English, the Noti label shows its English text again.
        Assert.Contains("Label  \"Notifications\"", player.Run("show Configuration/Popup/Noti"));
        Play.NoErrors();
    }

    [Fact]
    public void AChineseDeviceGetsChineseAndKeepsIt()
    {
        // The device language is process-wide, so the finally block restores English for the tests
        // that run after this one.
        UnityEngine.EngineHost.Language = UnityEngine.SystemLanguage.ChineseSimplified;
        try
        {
            string data = Play.NewDataDir();
            // The first session on a new folder takes its language from the device.
            Play.Guest(data);
            Assert.Equal(LANGUAGE.CHN, Play.The<MessageManager>()._language);
            // The second start on the same folder must still show the Chinese choice in the
            // settings.
            GamePlayer player = Play.Guest(data);
            Assert.Contains("Label  \"繁體中文\"", player.Run("click " + Toggle + "/Setting", "show Configuration/Popup/Language"));
        }
        finally
        {
            UnityEngine.EngineHost.Language = UnityEngine.SystemLanguage.English;
        }
    }

    // The lobby entered from a stage, as the stage's exit does.
    static string BackFromStage(GamePlayer player)
    {
        // Marking the current scene as INGAME before loading the lobby makes the load count as a
        // return from a stage.
        Game.SetCurrentScene(CURRENT_SCENE.INGAME);
        Game.LoadLevel("lobby");
        return player.Run("wait 4", "show ReviewPopup");
    }

    [Fact]
    public void TheReviewPopupAsksEveryThirdReturnUntilReviewed()
    {
        GamePlayer player = Play.Guest();
        // The first two returns show no popup; the third asks.
        Assert.DoesNotContain("Later", BackFromStage(player));
        Assert.DoesNotContain("Later", BackFromStage(player));
        Assert.Contains("Review  -> ReviewPopup.ClickReview()", BackFromStage(player));
        // Choosing Later closes the popup and starts the count again: returns four and five stay
        // quiet and the sixth asks.
        Assert.DoesNotContain("Later", player.Run("click ReviewPopup/Popup/Later", "show ReviewPopup"));

        BackFromStage(player);
        BackFromStage(player);
        Assert.Contains("Later", BackFromStage(player));
        // Review opens the market link, sets the saved flag and closes the popup.
        Assert.Contains("OpenURL " + Game.MARKET_URL_ANDROID, player.Run("click ReviewPopup/Popup/Review"));
        Assert.True(Game._playData._isReview);
        Assert.DoesNotContain("Later", player.Run("show ReviewPopup"));

        BackFromStage(player);
        BackFromStage(player);
        // Once reviewed, even the third return no longer asks.
        Assert.DoesNotContain("Later", BackFromStage(player));
        Play.NoErrors();
    }

    [Fact]
    public void TheExitPopupOpensItsLinksAndQuits()
    {
        GamePlayer player = Play.Guest();
        // In the lobby with no popup open, Escape opens the exit popup, whose Quit button is wired
        // to YesQuit.
        Assert.Contains("Quit  -> UIExit.YesQuit()", player.Run("key Escape", "show UIExit"));
        UIExit exit = Play.The<UIExit>();
        // Each recommended-game button opens the link held in the matching field of UIExit.
        Assert.Contains("OpenURL " + exit._pickmeupLink, player.Run("click UIExit/Popup/BestGame0"));
        Assert.Contains("OpenURL " + exit._monodipLink, player.Run("click UIExit/Popup/BestGame1"));
        Assert.Contains("OpenURL " + exit._jumpLink, player.Run("click UIExit/Popup/BestGame2"));
        Assert.Contains("OpenURL " + exit._stickyLink, player.Run("click UIExit/Popup/MoreGame"));
        Assert.DoesNotContain("Popup", player.Run("click UIExit/Popup/Close", "show UIExit"));
        // Closing the popup must not quit.
        Assert.False(player.Quitted);

        player.Run("key Escape", "click UIExit/Popup/Quit");
        Assert.True(player.Quitted);
    }

    [Fact]
    public void TheBackKeyClosesTheTopPopupFirstThenAsksToExit()
    {
        GamePlayer player = Play.Guest();
        player.Run("click " + Toggle + "/Setting");
        Assert.Contains("Popup", player.Run("show Configuration"));
        // The first Escape closes only the settings popup; the exit popup does not appear in the
        // same press.
        string screen = player.Run("key Escape", "show");
        Assert.DoesNotContain("ClickBgm", screen);
        Assert.DoesNotContain("YesQuit", screen);

        Assert.Contains("YesQuit", player.Run("key Escape", "show UIExit"));
        // With the exit popup on top, Escape closes it again instead of quitting.
        Assert.DoesNotContain("Popup", player.Run("key Escape", "show UIExit"));

        // a popup closed with its own button leaves the stack as it was
        player.Run("click " + Toggle + "/Setting", "click Configuration/Popup/Close");
        // Escape reaching the exit popup here shows the settings popup left nothing behind on the
        // stack when it closed through its own button.
        Assert.Contains("YesQuit", player.Run("key Escape", "show UIExit"));

        // no back key while clicks are blocked
        player.Run("key Escape");
        Game.SetCanClick(false);
        // With clicks blocked, Escape opens nothing; clicks are restored straight after so the end
        // checks run normally.
        Assert.DoesNotContain("Popup", player.Run("key Escape", "show UIExit"));
        Game.SetCanClick(true);
        Assert.False(player.Quitted);
        Play.NoErrors();
    }

    [Fact]
    public void TheToggleFlipsItsArrowOncePerAnimation()
    {
        GamePlayer player = Play.Guest();
        // The arrow starts with no flip.
        Assert.DoesNotContain("flip=", player.Run("show " + Toggle + "/Arrow"));
        // a second tap while the menu moves is ignored
        string screen = player.Run("click " + Toggle, "click " + Toggle, "wait 2", "show " + Toggle + "/Arrow");
        // Two quick taps leave the arrow flipped once, not flipped and back.
        Assert.Contains("sprite=arrow  flip=Horizontally", screen);
        // A tap after the animation has finished flips it back.
        Assert.DoesNotContain("flip=", player.Run("click " + Toggle, "wait 2", "show " + Toggle + "/Arrow"));
        Play.NoErrors();
    }

    [Fact]
    public void TheNewBadgesShowForQuestsMailAndUnits()
    {
        // a finished quest and a unit unlocked by the wave, kept in the save
        GamePlayer player = Returning(p => { p.UpdateQuest((int)QUEST_TYPE.PLAY_WITHOUT_RESTART, 1); p._currentWave = 6; });
        Assert.Contains("sprite=new", player.Run("show " + Toggle + "/New"));
        Assert.Contains("sprite=new", player.Run("show " + Toggle + "/Achieve/New"));
        // No mail was sent, so the mail badge stays off.
        Assert.DoesNotContain("sprite=new", player.Run("show " + Toggle + "/Mail/New"));
        // The unit button's badge comes from the wave 6 unlock written into the save.
        Assert.Contains("sprite=new", player.Run("show Lobby Root/BottomPanel/Button/PigButton/New"));

        // the toggle's own badge stays while either the quest or the mail badge is on
        LobbyManager lobby = Play.The<LobbyManager>();
        lobby.SwitchHeartMsgNew(true);
        lobby.SwitchQuestNew(false);
        // Mail on with the quest off still keeps the toggle's badge lit.
        Assert.Contains("sprite=new", player.Run("show " + Toggle + "/New"));
        Assert.DoesNotContain("sprite=new", player.Run("show " + Toggle + "/Achieve/New"));
        lobby.SwitchHeartMsgNew(false);
        // With both off, no new sprite is left anywhere under the toggle.
        Assert.DoesNotContain("sprite=new", player.Run("show " + Toggle));
    }

    [Fact]
    public void TheDevResetStartsTheSaveAgain()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Play.Guest(data);
        // These values are changed in memory only, so the reset below must override state that was
        // never saved.
        Game._playData._coin = 1234;
        Game._playData._heart = 2;
        player.Run("wait 1");
        // After the reset the top panel shows 0 coins and 5 full hearts with no countdown.
        string screen = player.Run("click Lobby Root/TopPanel/ResetData", "wait 4", "show Lobby Root/TopPanel");
        Assert.Contains("Label  \"0\"", screen);
        Assert.Contains("Label  \"5\"", screen);
        Assert.Contains("Time  \"MAX\"", screen);
        Play.NoErrors();

        // The restart reads the reset values, which shows the reset was written to the save and
        // not only drawn on the screen.
        Play.Start(data).Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 8");
        Assert.Equal(0, Game._playData._coin);
        Assert.Equal(5, Game._playData._heart);
    }
}
