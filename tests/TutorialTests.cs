// Jobs J7, J47-J51: a new player's synopsis and tutorials 1 to 5; each end (or skip) saves the next index.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a guest through the synopsis and each of tutorials 1 to 5 in the running game. It checks
/// the printed scene tree, PlayData fields and the index that a new session reads back. The helpers
/// build on one another: At writes an index through the save and reopens the game, and InWave2 goes
/// on from there with EnterWave and Fell through wave 1 into wave 2. Next, Throw and Hit stand in
/// for the player's taps, and Shows and Msg compare on-screen text with MessageManager messages.
/// Each test gets its own directory from Play.NewDataDir, and SavedIndex opens a new session on
/// that directory, so the checks after it see that new session.
/// </summary>
public class TutorialTests
{
    const string T2 = "TutorialManager/Tutorial02";
    const string T3 = "TutorialManager/Tutorial03";
    const string T4 = "TutorialManager/Tutorial04";
    const string T5 = "Lobby Root/Tutorial05";
    const string SkillBtn = "Ingame Root/ComboPanel/ComboGuage/SkillBtn";

    /// <summary>
    /// Read through GameManager each time, so after a new session starts it gives that session's
    /// PlayData, not the one from before.
    /// </summary>
    static PlayData Data { get { return Play.The<GameManager>()._playData; } }

    static void WaitFor(GamePlayer player, Func<bool> done, float seconds = 30f)
    {
        // Every wait in this class passes the same 0.5 as GamePlayer.WaitFor's third argument, and
        // the limit is 30 seconds unless a caller sets it.
        player.WaitFor(done, seconds, 0.5f);
    }

    // The index a new session of the game reads back from the save.
    static int SavedIndex(string data)
    {
        // Opening a guest session on the same directory loads the save from scratch, so the value
        // shows what was written and not what is still in memory.
        Play.Guest(data);
        return Data._tutorialIndex;
    }

    // A guest whose save is at the given tutorial index, in the lobby of a new session.
    static GamePlayer At(int index, string data)
    {
        // The first session is used only to write the index and save it; the second Guest call on
        // the same directory reads the save back, so the player it returns starts from that index.
        Play.Guest(data);
        Play.The<FireBaseDatabaseManager>().SetTutorialIndex(index);
        Play.The<GameManager>().SavePlayInfo();
        return Play.Guest(data);
    }

    // A new player through Tutorial 1's start button, in the stage with Tutorial 2's first bubble up.
    static GamePlayer InTutorial2(string data)
    {
        GamePlayer player = Play.Guest(data);
        player.Run("click Lobby Root/Tutorial01/StartButton");
        // The bubble appears only once the stage has loaded and Tutorial 2 has begun, so its
        // presence shows that both have happened.
        WaitFor(player, () => GameObject.Find(T2 + "/Bubble") != null);
        return player;
    }

    // Taps the tutorial's bubble after its one second, returns the next bubble.
    static string Next(GamePlayer player, string tutorial)
    {
        // The first 1.2-second wait gets past the bubble's one second. The second gives the next
        // bubble time to appear before it is printed, so the returned text holds the next message,
        // not the one just tapped.
        return player.Run("wait 1.2", "click " + tutorial + "/Bubble", "wait 1.2", "show " + tutorial + "/Bubble");
    }

    // Throws at the living tutorial wolf (where the screen shows it) and waits for it to fall.
    static void Throw(GamePlayer player)
    {
        // Single throws unless exactly one wolf is alive, so the test fails here if the tutorial
        // ever has more than one living wolf at once.
        CWolf wolf = UnityEngine.Object.FindObjectsOfType<CWolf>().Single(w => !w._isDeath);
        // The wolf's world position goes through the stage's camera to screen pixels. The "0"
        // format rounds, so a point at (312.6, 540.2) is sent as "press 313 540".
        Vector3 at = Play.The<StageManager>()._mainCamera.WorldToScreenPoint(wolf._transform.position);
        player.Run("wait 1", string.Format("press {0:0} {1:0}", at.x, at.y), "wait 0.3", "release");
        // Waits on this wolf object rather than on any death, so a wolf spawned later cannot end
        // the wait.
        WaitFor(player, () => wolf._isDeath);
    }

    // Fells the stage's wolves (not the boss) as a weapon's hit does, each dropping an eye for the combo gauge, until done.
    static void Fell(GamePlayer player, Func<bool> done)
    {
        WaitFor(player, () =>
        {
            // ToArray takes a snapshot of the living non-boss wolves, so the dictionary can change
            // while the loop deals damage. Each poll fells the wolves that are out at that moment,
            // then checks done, for up to 150 seconds.
            foreach (CWolf w in Play.The<StageManager>()._currentWolf.Values.Where(w => !w._isBoss && !w._isDeath).ToArray())
                w.SetDamage(1000f, true, false, null, 10f, true);
            return done();
        }, 150f);
    }

    // A guest whose save is at the given index, from the start button through wave 1 (its eyes fill the gauge) into wave 2.
    static GamePlayer InWave2(int index, string data)
    {
        GamePlayer player = At(index, data);
        player.EnterWave();
        // Wave 1 has ended once its popup appears; the eyes the felled wolves drop have filled the
        // combo gauge that Tutorial 3 needs in wave 2.
        Fell(player, () => GameObject.Find("Ingame Root/WaveEndPopup") != null);
        player.Run("click Ingame Root/WaveEndPopup/Ok");
        return player;
    }

    /// <summary>
    /// Presses on the wolf's screen point and holds it for 1.4 seconds for a full charge or 0.1
    /// seconds for a plain hit; Tutorial 4 needs both kinds.
    /// </summary>
    static void Hit(GamePlayer player, CWolf wolf, bool fullCharge)
    {
        Vector3 at = Play.The<StageManager>()._mainCamera.WorldToScreenPoint(wolf._transform.position);
        player.Run(string.Format("press {0:0} {1:0}", at.x, at.y), fullCharge ? "wait 1.4" : "wait 0.1", "release");
    }

    static bool Shows(string bubble, int msg)
    {
        // A missing Text object counts as not shown, so this can be polled before the bubble
        // exists without throwing.
        GameObject text = GameObject.Find(bubble + "/Text");
        return text != null && text.GetComponent<UILabel>().text == Play.The<MessageManager>().GetMessage(msg);
    }

    // Waits for Tutorial 4's first bubble and taps through its three (the boss, cancel it with a full charge, its coins).
    static void Tutorial4Bubbles(GamePlayer player)
    {
        WaitFor(player, () => Shows(T4 + "/Bubble", 73));
        Assert.Contains(Msg(74), Next(player, T4));
        Assert.NotNull(GameObject.Find(T4 + "/Finger"));
        Assert.Contains(Msg(75), Next(player, T4));
        player.Run("wait 1.2", "click " + T4 + "/Bubble", "wait 0.5");
        Assert.Null(GameObject.Find(T4 + "/Bubble"));
    }

    static string Msg(int index)
    {
        // Wraps the message in double quotes, as the printed tree shows label text, for example
        // Level  "TIER 1".
        return "\"" + Play.The<MessageManager>().GetMessage(index) + "\"";
    }

    [Fact]
    public void ANewPlayerSeesTheSynopsisOnceThenTheLobby()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Play.Start(data);
        // The synopsis comes only after the guest login. Three seconds later its first page and
        // Skip button are in UI Root.
        string story = player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 3", "show UI Root");
        Assert.Contains("Page1  \"", story);
        Assert.Contains("Skip  -> SynopsisManager.ClickSkip()", story);
        // Three more seconds move the synopsis on to its second page without any input.
        Assert.Contains("Page2  \"", player.Run("wait 3", "show UI Root"));

        player.Run("click UI Root/Skip", "wait 10");
        // Skipping sets the flag that keeps the synopsis from showing again; the lobby then opens
        // with Tutorial 1's start button.
        Assert.True(Data._isSynopsisShow);
        Assert.NotNull(GameObject.Find("Lobby Root/Tutorial01/StartButton"));

        player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 3");
        // On the next start the saved flag means UI Root never appears and the login goes straight
        // to the lobby.
        Assert.Null(GameObject.Find("UI Root"));
        Assert.NotNull(GameObject.Find("Lobby Root"));
        Play.NoErrors();
    }

    [Fact]
    public void Tutorial1LiftsTheStartButtonForAFreeFirstBattleAndSavesIndex1()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Play.Guest(data);
        string lobby = player.Run("show Lobby Root/Tutorial01");
        Assert.Contains("Dim  sprite=tutorialDim", lobby);
        Assert.Contains("Finger  sprite=finger", lobby);
        Assert.Contains("StartButton  -> Tutorial01.OnClickStart()", lobby);

        player.Run("click Lobby Root/Tutorial01/StartButton", "wait 1");
        // The click alone sets index 1 and leaves the hearts at 5, before the stage has loaded.
        Assert.Equal(1, Data._tutorialIndex);
        Assert.Equal(5, Data._heart);
        WaitFor(player, () => Play.The<StageManager>() != null);

        // Opening a new session here shows that index 1 was saved when the stage was entered. In
        // the lobby Tutorial 1's button is gone and the start button goes back to
        // LobbyManager.ClickBattle.
        Assert.Equal(1, SavedIndex(data));
        Assert.Null(GameObject.Find("Lobby Root/Tutorial01/StartButton"));
        Assert.Contains("StartButton  -> LobbyManager.ClickBattle()", player.Run("show Lobby Root/BottomPanel/Button"));
    }

    [Fact]
    public void Tutorial2TeachesThrowAimAndFullChargeOnThreeWolvesThenWave1()
    {
        string data = Play.NewDataDir();
        GamePlayer player = InTutorial2(data);
        // Message 40 is a format string for the wave number; with 0 it is the label shown during
        // Tutorial 2, and with 1 it is the label for the wave that follows.
        Assert.Contains("Wave  \"" + string.Format(Play.The<MessageManager>().GetMessage(40), 0) + "\"", player.Run("show Ingame Root/TopPanel"));
        Assert.Contains(Msg(61), player.Run("show " + T2 + "/Bubble"));
        Assert.Contains(Msg(62), Next(player, T2));
        Assert.Contains(Msg(63), Next(player, T2));
        // The last bubble of each round is tapped without a check; after that tap no bubble is
        // left, and the wolf can be thrown at.
        Next(player, T2);
        Assert.Null(GameObject.Find(T2 + "/Bubble"));
        Throw(player);

        // The round after a throw opens once its bubble has a Next child and the expected first
        // message; the check runs the show command on each poll.
        WaitFor(player, () => GameObject.Find(T2 + "/Bubble/Next") != null && player.Run("show " + T2 + "/Bubble").Contains(Msg(64)));
        Assert.Contains(Msg(65), Next(player, T2));
        // The aim round shows a TutorialAim object while its bubbles are up.
        Assert.NotNull(GameObject.Find("TutorialAim/Aim/AIM(Clone)"));
        Assert.Contains(Msg(66), Next(player, T2));
        Next(player, T2);
        Throw(player);

        WaitFor(player, () => GameObject.Find(T2 + "/Bubble/Next") != null && player.Run("show " + T2 + "/Bubble").Contains(Msg(67)));
        Assert.Contains(Msg(68), Next(player, T2));
        Assert.Contains(Msg(69), Next(player, T2));
        Next(player, T2);
        Throw(player);

        WaitFor(player, () => GameObject.Find(T2 + "/Bubble") != null);
        Assert.Contains(Msg(70), player.Run("show " + T2 + "/Bubble"));
        // Tapping the closing bubble ends Tutorial 2. Index 2 is set at once and the stage moves
        // on to wave 1.
        player.Run("wait 1.2", "click " + T2 + "/Bubble", "wait 1");
        Assert.Null(GameObject.Find(T2 + "/Bubble"));
        Assert.Equal(2, Data._tutorialIndex);
        Assert.Contains("Wave  \"" + string.Format(Play.The<MessageManager>().GetMessage(40), 1) + "\"", player.Run("show Ingame Root/TopPanel"));
        Play.NoErrors();

        Assert.Equal(2, SavedIndex(data));
    }

    [Fact]
    public void SkippingTutorial2ClearsItsWolfAndStartsWave1WithIndex2Saved()
    {
        string data = Play.NewDataDir();
        GamePlayer player = InTutorial2(data);
        // Skip is tapped after the same 1.2 seconds the bubbles need. Skipping kills the wolves
        // that are out, removes bubble and dim, and puts the stage in INTRO for wave 1.
        player.Run("wait 1.2", "click " + T2 + "/Skip", "wait 1");
        Assert.Null(GameObject.Find(T2 + "/Bubble"));
        Assert.Null(GameObject.Find(T2 + "/Dim"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<CWolf>(), w => Assert.True(w._isDeath));
        Assert.Equal(GAME_STATUS.INTRO, Play.The<StageManager>()._gameStatus);
        Assert.Contains("Wave  \"" + string.Format(Play.The<MessageManager>().GetMessage(40), 1) + "\"", player.Run("show Ingame Root/TopPanel"));
        // Eight seconds later, in wave 1, Tutorial 2 has still shown no bubble again.
        player.Run("wait 8");
        Assert.Null(GameObject.Find(T2 + "/Bubble"));
        Assert.Equal(2, SavedIndex(data));
    }

    [Fact]
    public void Tutorial3StopsWave2WhenTheGaugeIsFullAndPointsAtTheSkillButtonThenSavesIndex3()
    {
        string data = Play.NewDataDir();
        // Index 2 is where Tutorial 3 starts, once wave 2's gauge is full.
        GamePlayer player = InWave2(2, data);
        WaitFor(player, () => Shows(T3 + "/Bubble", 71));
        // A time scale of 0 stops the wave while the lesson is up.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(GameObject.Find(T3 + "/Finger"));
        // While the lesson is running, a click on the skill button is ignored, so the skill is
        // still ready afterward.
        player.Run("click " + SkillBtn);                             // held back until the lesson ends
        Assert.True(Play.The<IngameUIManager>()._isSkillReady);
        Assert.Contains(Msg(72), Next(player, T3));
        player.Run("wait 1.2", "click " + T3 + "/Bubble", "wait 0.5");
        Assert.Null(GameObject.Find(T3 + "/Bubble"));
        // Once the last bubble is tapped, time runs again and index 3 is set.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, Data._tutorialIndex);

        // Now the same click uses the skill, so _isSkillReady becomes false.
        player.Run("click " + SkillBtn, "wait 0.5");
        Assert.False(Play.The<IngameUIManager>()._isSkillReady);
        Play.NoErrors();
        Assert.Equal(3, SavedIndex(data));
    }

    [Fact]
    public void SkippingTutorial3GivesBackTheSkillButtonAndTimeAndSavesIndex3()
    {
        string data = Play.NewDataDir();
        GamePlayer player = InWave2(2, data);
        // Waits for the Skip button itself, since Tutorial 3 starts only when the gauge fills
        // during wave 2.
        WaitFor(player, () => GameObject.Find(T3 + "/Skip") != null);
        player.Run("click " + T3 + "/Skip", "wait 0.5");
        Assert.Null(GameObject.Find(T3 + "/Bubble"));
        Assert.Null(GameObject.Find(T3 + "/Dim"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, Data._tutorialIndex);
        // After skipping, the skill button works again, so the click uses the skill at once.
        player.Run("click " + SkillBtn, "wait 0.5");
        Assert.False(Play.The<IngameUIManager>()._isSkillReady);
        Assert.Equal(3, SavedIndex(data));
    }

    [Fact]
    public void Tutorial4HoldsTheBossChargeUntilAFullChargeHitThenTheStageClearsToTutorial5()
    {
        string data = Play.NewDataDir();
        // Index 3 skips Tutorial 3, so wave 2 goes on until the boss's charge brings up Tutorial
        // 4.
        GamePlayer player = InWave2(3, data);
        Fell(player, () => GameObject.Find(T4 + "/Bubble") != null);
        Assert.Null(GameObject.Find(T3 + "/Bubble"));
        // Single requires exactly one boss in wave 2.
        CWolf boss = Play.The<StageManager>()._bossList.Values.Single();
        Tutorial4Bubbles(player);
        Assert.Equal(4, Data._tutorialIndex);
        // The boss stays stopped, with _isWaitForTutorial set, until a full-charge hit cancels its
        // charge.
        Assert.True(boss._isWaitForTutorial);

        Hit(player, boss, false);                                   // a plain hit does not cancel: the lesson again
        Tutorial4Bubbles(player);
        Assert.True(boss._isWaitForTutorial);
        Hit(player, boss, true);
        // The wait ends only when the boss clears its flag after the full-charge hit.
        WaitFor(player, () => !boss._isWaitForTutorial);
        Assert.Null(GameObject.Find(T4 + "/Bubble"));

        // Each poll also hits the boss with SetDamage, whose third argument here is true and not
        // false as for the wolves, until wave 2 ends.
        Fell(player, () => { boss.SetDamage(1000f, true, true, null, 10f, true); return GameObject.Find("Ingame Root/WaveEndPopup") != null; });
        player.Run("click Ingame Root/WaveEndPopup/Ok");
        WaitFor(player, () => GameObject.Find("Ingame Root/ContinuePopup/Lobby") != null);     // the first stage is a clear
        player.Run("click Ingame Root/ContinuePopup/Lobby");
        // Going to the lobby after the first stage starts Tutorial 5, and no review popup comes
        // with it.
        WaitFor(player, () => GameObject.Find(T5 + "/Bubble") != null);
        Assert.Null(GameObject.Find("ReviewPopup/Popup"));
        Play.NoErrors();
        // Index 4 is what is saved when Tutorial 5 begins; 5 is saved only when Tutorial 5 ends.
        Assert.Equal(4, SavedIndex(data));
    }

    [Fact]
    public void SkippingTutorial4LetsTheBossGoOnAndSavesIndex4()
    {
        string data = Play.NewDataDir();
        GamePlayer player = InWave2(3, data);
        // Waits for the Skip button, since Tutorial 4 starts only when the boss's charge comes.
        Fell(player, () => GameObject.Find(T4 + "/Skip") != null);
        CWolf boss = Play.The<StageManager>()._bossList.Values.Single();
        player.Run("click " + T4 + "/Skip", "wait 0.5");
        Assert.Null(GameObject.Find(T4 + "/Bubble"));
        // Skipping clears the boss's wait flag, so its charge goes on without a cancel.
        Assert.False(boss._isWaitForTutorial);
        Assert.Equal(4, Data._tutorialIndex);
        Play.NoErrors();
        Assert.Equal(4, SavedIndex(data));
    }

    [Fact]
    public void Tutorial5OpensTheDeckGivesSeventyCoinsForTheFirstWeaponUpgrade()
    {
        string data = Play.NewDataDir();
        // Index 4 opens the lobby with Tutorial 5, whose buttons call Tutorial05 methods instead
        // of the lobby's and deck's own handlers.
        GamePlayer player = At(4, data);
        Assert.Contains(Msg(76), player.Run("show " + T5 + "/Bubble"));
        Assert.Contains(Msg(77), Next(player, T5));
        Assert.Contains("PigButton  -> Tutorial05.ClickUnit(\"1\")", player.Run("show " + T5));

        player.Run("click " + T5 + "/PigButton", "wait 2");
        Assert.NotNull(GameObject.Find("UIDeck/Popup"));
        Assert.Contains(Msg(78), player.Run("show " + T5 + "/Bubble"));
        Assert.Contains("Back  -> Tutorial05.ClickWeapon(\"1\")", player.Run("show " + T5));

        player.Run("click " + T5 + "/Back", "wait 2");
        Assert.Contains(Msg(79), player.Run("show " + T5 + "/Bubble"));
        // The bubble after Back comes with 70 coins, exactly the first upgrade's price, so the
        // upgrade leaves 0.
        Assert.Equal(70, Data._coin);
        string upgrade = player.Run("show " + T5 + "/Btn");
        Assert.Contains("Btn  -> Tutorial05.UpgradeClick()", upgrade);
        Assert.Contains("\"Upgrade 70\"", upgrade);

        player.Run("click " + T5 + "/Btn", "wait 2");
        Assert.Equal(0, Data._coin);
        // The upgrade raises weapon 1 from level 1 to 2.
        Assert.Equal(2, Data.GetSelectedWeaponLevel(1));
        Assert.Contains(Msg(80), player.Run("show " + T5 + "/Bubble"));
        Assert.Contains(Msg(81), Next(player, T5));
        player.Run("wait 1.2", "click " + T5 + "/Bubble", "wait 1");
        Assert.Null(GameObject.Find(T5 + "/Bubble"));
        // Once Tutorial 5 ends, the pig button, the deck's Back and the upgrade button call their
        // normal handlers again.
        Assert.Contains("PigButton  -> LobbyManager.ClickBottomButton(\"1\")", player.Run("show Lobby Root/BottomPanel/Button"));
        Assert.Contains("Back  -> UIDeck.ClickUnit(\"1\")", player.Run("show UIDeck/Popup/Units/Weapon"));
        Assert.Contains("Btn  -> 0.ClickUpgrade()", player.Run("show UIDeck/Popup/Scroll/0/Upgrade"));
        Play.NoErrors();

        // A new session reads index 5 and upgrade level 2 from the save and shows no Tutorial 5
        // bubble.
        Assert.Equal(5, SavedIndex(data));
        Assert.Equal(2, Data.GetSelectedWeaponLevel(1));
        Assert.Null(GameObject.Find(T5 + "/Bubble"));
    }

    [Fact]
    public void SkippingTutorial5PutsTheButtonsItHeldBackAndSavesIndex5()
    {
        string data = Play.NewDataDir();
        GamePlayer player = At(4, data);
        Next(player, T5);
        // Skip is tapped while the deck is open, after the pig button; the Back button that
        // Tutorial 5 put in is removed.
        player.Run("click " + T5 + "/PigButton", "wait 2", "click " + T5 + "/Skip", "wait 1");
        Assert.Null(GameObject.Find(T5 + "/Bubble"));
        Assert.Null(GameObject.Find(T5 + "/Back"));
        Assert.Contains("Back  -> UIDeck.ClickUnit(\"1\")", player.Run("show UIDeck/Popup/Units/Weapon"));
        Assert.Contains("PigButton  -> LobbyManager.ClickBottomButton(\"1\")", player.Run("show Lobby Root/BottomPanel/Button"));
        Assert.Equal(5, Data._tutorialIndex);
        Play.NoErrors();
        Assert.Equal(5, SavedIndex(data));
    }
}
