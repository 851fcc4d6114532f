// Jobs J8, J33, J42–J46: the end of a wave (result, next wave, tier clear), losing (continue, give up), pause,
// restart, the pre-wave boosters, the custom wave, and the lobby after a stage.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays whole waves from a guest save that is past the tutorials and checks what the end of a
/// wave, a loss, pause, restart, the boosters and the custom wave leave on screen, in
/// Time.timeScale and in PlayData. Veteran builds the save and sets the coin balance, and Enter
/// takes the player from the lobby into the running wave. The stage moves on by itself, so the
/// tests wait on Shown or on Stage._gameStatus instead of fixed times. Wins come from the soldiers
/// or from the stage's AllKillWolf message, and losses come from wave 40 left to run.
/// </summary>
public class WaveEndTests
{
    const string Root = "Ingame Root/";
    static GameManager Game { get { return Play.The<GameManager>(); } }
    static StageManager Stage { get { return Play.The<StageManager>(); } }
    /// <summary>
    /// Returns the raw message text; the tests quote it or pass it to string.Format themselves.
    /// </summary>
    static string Msg(int i) { return Play.The<MessageManager>().GetMessage(i); }

    // A guest past the tutorials at `wave` with `coin` coins (the save set through the game's setters), started again, in the
    // lobby with the notice closed and the daily reward taken (its coins taken back).
    static GamePlayer Veteran(int wave, int coin = 0, string data = null)
    {
        GamePlayer player = Play.Veteran(wave, data);
        // The message panel that follows the daily reward is closed here, so the lobby is free for
        // the next click.
        player.Run("click UINotice/Popup/Close", "wait 1", "click UIDaily/Popup/Reward", "wait 2", "click SystemUIRoot/MessagePanel/Ok");
        // The difference from the balance after the reward is passed, and the balance ends at
        // coin. For example, with 130 coins and coin 100, -30 is passed; the first test checks the
        // 100.
        Play.The<FireBaseDatabaseManager>().SetCoin(coin - Game._playData._coin);
        return player;
    }


    /// <summary>
    /// All paths are under Ingame Root, so this is false in the lobby.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find(Root + path) != null; }

    // From the lobby into the stage: to the boosters popup (wave 2 on), or with `take` past it into the running wave.
    static GamePlayer Enter(GamePlayer player, bool take = true)
    {
        player.Run("click Lobby Root/BottomPanel/Button/StartButton");
        // For up to 30 seconds, waits until either the boosters panel is up or the wave is already
        // playing, since wave 1 has no boosters panel.
        player.WaitFor(() => Stage != null && (Shown("InstantItemPanel") || Stage._gameStatus == GAME_STATUS.PLAY), 30f);
        // Start on the panel takes whatever boosters are selected; with take false the caller
        // stays on the panel to choose.
        if (take && Shown("InstantItemPanel")) player.Run("click " + Root + "InstantItemPanel/Start");
        if (take) player.WaitFor(() => Stage._gameStatus == GAME_STATUS.PLAY, 10f);
        return player;
    }

    [Fact]
    public void AWonWaveShowsItsResultAndItsOkSavesTheCoinsAndTheNextWaveAndStartsIt()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Enter(Veteran(1, 100, data));
        player.WaitFor(() => Shown("WaveEndPopup"), 150f);          // the soldiers kill wave 1's wolves
        // Read before OK, because the popup shows this wave's coins and OK adds them to the save.
        int coins = Stage._waveCoin;
        string popup = player.Run("show " + Root + "WaveEndPopup");
        Assert.Contains("Label  \"+" + coins + "\"", popup);
        Assert.Contains("Star1  sprite=star", popup);
        Assert.Equal(GAME_STATUS.INTERIM_RESULT, Stage._gameStatus);
        Assert.Equal(100, Game._playData._coin);                       // nothing saved before OK

        player.Run("click " + Root + "WaveEndPopup/Ok", "wait 0.2");
        Assert.Contains("COIN(Clone)", player.Run("show " + Root + "WaveEndPanel"));
        // After OK the coin animation plays on WaveEndPanel; the stage reaches wave 2 within 5
        // seconds and the panel closes.
        player.WaitFor(() => Stage._currentWave == 2, 5f);
        Assert.False(Shown("WaveEndPanel"));
        Assert.Equal(100 + coins, Game._playData._coin);
        Assert.Equal(2, Game._playData._currentWave);
        Assert.Equal(1, Game._playData._tier);
        player.WaitFor(() => Stage._gameStatus == GAME_STATUS.PLAY, 10f);
        Assert.Contains("Wave  \"" + string.Format(Msg(40), 2) + "\"", player.Run("show " + Root + "TopPanel"));
        Play.NoErrors();

        // the next start of the game reads them from the save
        player = Play.Guest(data);
        // The start button of a new session shows the saved wave, so the coins and wave were
        // written at OK and not only kept in memory.
        Assert.Contains("\"WAVE 2\"", player.Run("show Lobby Root/BottomPanel/Button/StartButton"));
        Assert.Equal(100 + coins, Game._playData._coin);
    }

    [Fact]
    public void AFifthWaveClearRaisesTheTierOnceShowsTheResultAndTheLobbyHandsOnToTheTierScreen()
    {
        GamePlayer player = Enter(Veteran(5));
        // Sends AllKillWolf and waits half a second, up to 240 times (120 seconds), until the
        // wave-end popup appears.
        for (float t = 0f; t < 120f && !Shown("WaveEndPopup"); t += 0.5f)
        {
            Stage.SendMessage("AllKillWolf");                     // the stage's own test hook: every wolf out now dies
            player.Run("wait 0.5");
        }
        player.Run("click " + Root + "WaveEndPopup/Ok");
        player.WaitFor(() => Shown("ContinuePopup"), 10f);
        string result = player.Run("show " + Root + "ContinuePopup");
        Assert.Contains("Title  \"" + Msg(100) + "\"", result);
        // A tier clear shows a result with no Continue button.
        Assert.DoesNotContain("Continue  ->", result);
        Assert.Equal(GAME_RESULT_STATUS.CLEAR, Game._gameResultStatus);
        Assert.Equal(6, Game._playData._currentWave);
        Assert.Equal(2, Game._playData._tier);
        // Both the saved flag and GameManager's own flag are set, so the lobby then plays the
        // tier-up ceremony.
        Assert.True(Game._playData._existTierUp);
        Assert.True(Game._isTiearUp);

        // Opening the popup a second time must not raise the tier again; it stays 2.
        IngameUIManager.Instance.OpenContinuePopup();                  // shown again, the tier stays
        Assert.Equal(2, Game._playData._tier);

        player.Run("click " + Root + "ContinuePopup/Lobby", "wait 3");
        // After the lobby the tier screen is open and already lists tier 2.
        Assert.Contains("TIER 2", player.Run("show UILevel/Level/Scroll"));
        Assert.Equal(CURRENT_SCENE.LOBBY, Game._currentScene);
    }

    [Fact]
    public void ALostStageOffersToContinueByAnAdOnceAndContinuingRestoresTheHouse()
    {
        GamePlayer player = Enter(Veteran(40));
        player.WaitFor(() => Shown("ContinuePopup"), 90f);
        string popup = player.Run("show " + Root + "ContinuePopup");
        Assert.Contains("Title  \"" + Msg(42) + "\"", popup);
        Assert.Contains("Message  \"" + Msg(45) + "\"", popup);
        Assert.Contains("Continue  -> Ingame Root.ClickContinue()", popup);
        Assert.Equal(GAME_RESULT_STATUS.FAIL, Game._gameResultStatus);
        // The lost stage is stopped, with a time scale of 0, while the popup waits.
        Assert.Equal(0f, Time.timeScale);

        player.Run("click " + Root + "ContinuePopup/Continue");
        CPlayer house = Stage._player;
        Assert.False(house._isDeath);
        // Continuing brings the house back with 30% of its full hp and shows that value on the HP
        // label.
        Assert.Equal(house._fullHp * 0.3f, house._hp);
        Assert.Contains("Label  \"" + house._hp + "\"", player.Run("show " + Root + "HpPanel"));
        Assert.False(Shown("ContinuePopup"));
        Assert.Equal(GAME_STATUS.PLAY, Stage._gameStatus);
        Assert.Equal(1f, Time.timeScale);

        // The second loss offers only the lobby, through ClickGiveUp.
        player.WaitFor(() => Shown("ContinuePopup"), 90f);               // lost again: no second continue
        popup = player.Run("show " + Root + "ContinuePopup");
        Assert.DoesNotContain("Continue  ->", popup);
        Assert.Contains("Lobby  -> Ingame Root.ClickGiveUp()", popup);
        Play.NoErrors();
    }

    [Fact]
    public void GivingUpSavesTheWaveCoinsAndTheLobbyOffersTheDeck()
    {
        GamePlayer player = Enter(Veteran(40, 50));
        player.WaitFor(() => Stage._currentWolf.Count > 0, 10f);
        // Kills the first wolves so the wave has earned coins before the stage is lost.
        Stage.SendMessage("AllKillWolf");
        player.WaitFor(() => Stage._waveCoin > 0, 5f);
        player.WaitFor(() => Shown("ContinuePopup"), 90f);
        // Read after the loss, so the check below covers every coin the wave earned up to the
        // give-up.
        int coins = Stage._waveCoin;

        player.Run("click " + Root + "ContinuePopup/Lobby", "wait 8");
        Assert.Equal(CURRENT_SCENE.LOBBY, Game._currentScene);
        Assert.Equal(50 + coins, Game._playData._coin);
        // Giving up keeps the saved wave at 40; only the coins are added.
        Assert.Equal(40, Game._playData._currentWave);
        // In the lobby message 96 is shown, and Yes opens the deck on the owned characters.
        Assert.Contains(Msg(96), player.Run("show SystemUIRoot/MessagePanel"));
        Assert.Contains("\"" + (50 + coins) + "\"", player.Run("show Lobby Root/TopPanel/Coin"));
        player.Run("click SystemUIRoot/MessagePanel/Yes", "wait 1");
        Assert.Contains("\"Character Owned\"", player.Run("show UIDeck/Popup/SubTitle"));
    }

    [Fact]
    public void ABoosterBoughtWithCoinsTakesEffectAloneAndOneTooDearSaysHowManyCoinsAreMissing()
    {
        // Wave 3 with 400 coins stops on the boosters panel. The checks below need the panel to
        // offer exactly three items and at least two of them for coins.
        GamePlayer player = Enter(Veteran(3, 400), false);
        string screen = player.Run("show " + Root + "InstantItemPanel");
        // Group 1 is the item's node name, such as Item2; group 2 is the text of its Name label;
        // group 3 is Coin or Ads, whichever buy button the item has. The lazy skips pass over the
        // item's other indented lines.
        var offered = Regex.Matches(screen, "  (Item\\d)\n(?:    .*\n)*?    Name  \"([^\"]+)\"\n(?:    .*\n)*?    (Coin|Ads)  -> ");
        Assert.Equal(3, offered.Count);
        var bought = offered.Cast<Match>().First(m => m.Groups[3].Value == "Coin");
        var rows = Play.The<GameData>().GetGameData("select * from instant");
        var row = rows.First(r => r["name"].ToString() == bought.Groups[2].Value);
        // The price, effect_kind and effect of the booster come from the game's instant table,
        // matched by the name shown; effect is parsed in the invariant culture so a dot decimal
        // always reads the same.
        int price = Convert.ToInt32(row["base"].ToString());
        int kind = Convert.ToInt32(row["effect_kind"].ToString());
        float effect = float.Parse(row["effect"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
        string item = Root + "InstantItemPanel/" + bought.Groups[1].Value;

        // taken, given back, taken again
        player.Run("click " + item + "/Coin");
        Assert.Contains("Selected  sprite=instantSelected", player.Run("show " + item));
        // Ok on a selected item gives it back, and its Coin button shows again; the next click
        // selects it once more.
        player.Run("click " + item + "/Ok");
        Assert.Contains("Coin  -> ", player.Run("show " + item));
        player.Run("click " + item + "/Coin");

        // a second one with coins is more than the 400 can pay
        var other = offered.Cast<Match>().First(m => m.Groups[3].Value == "Coin" && m != bought);
        int otherPrice = Convert.ToInt32(rows.First(r => r["name"].ToString() == other.Groups[2].Value)["base"].ToString());
        player.Run("click " + Root + "InstantItemPanel/" + other.Groups[1].Value + "/Coin");
        // The message gives the shortfall against the 400. For example, with prices of 250 and
        // 200, message 1 is formatted with 50.
        Assert.Contains(string.Format(Msg(1), price + otherPrice - 400), player.Run("show SystemUIRoot/MessagePanel"));
        player.Run("click SystemUIRoot/MessagePanel/Ok");

        // The order of the array has to match effect_kind: 0 attack, 1 full hp, 2 charging speed,
        // 3 soldier attack, 4 the HUD's hp, 5 the coin multiplier, since the loop below compares
        // index i with kind.
        Func<float[]> values = () => new[] { Stage._player.GetBallProperty._atk, Stage._player._fullHp, Stage._chargingSpeedPercent,
            Stage._soldierAttackPercent, float.Parse(player.Run("show " + Root + "HUD").Split("hp  \"")[1].Split('"')[0]), 1f + Stage._coinPercent };
        float[] before = values();
        player.Run("click " + Root + "InstantItemPanel/Start", "wait 1");
        float[] after = values();
        for (int i = 0; i < before.Length; i++)
            Assert.Equal(i == kind ? 1f + effect : 1f, after[i] / before[i], 2);
        // Only the booster that was kept is paid for, and only at Start.
        Assert.Equal(400 - price, Game._playData._coin);
        Assert.False(Shown("InstantItemPanel"));
        player.WaitFor(() => Stage._gameStatus == GAME_STATUS.PLAY, 10f);
        Play.NoErrors();
    }

    [Fact]
    public void PauseStopsTheWaveAndResumesByButtonBackKeyOrFocusAndItsLobbyLeavesTheStage()
    {
        GamePlayer player = Enter(Veteran(1));
        player.Run("click " + Root + "TopPanel/Pause");
        Assert.Contains("Resume  -> Ingame Root.ClickResume()", player.Run("show " + Root + "PausePopup"));
        Assert.Equal(GAME_STATUS.PAUSE, Stage._gameStatus);
        Assert.Equal(0f, Time.timeScale);

        player.Run("click " + Root + "PausePopup/Resume");
        Assert.False(Shown("PausePopup"));
        Assert.Equal(GAME_STATUS.PLAY, Stage._gameStatus);
        Assert.Equal(1f, Time.timeScale);

        // Escape and a focus loss and regain each open the pause popup; Escape closes it again.
        player.Run("key Escape");                                         // the back key pauses, and again resumes
        Assert.True(Shown("PausePopup"));
        player.Run("key Escape");
        Assert.False(Shown("PausePopup"));
        player.Run("focus off", "focus on");
        Assert.True(Shown("PausePopup"));

        player.Run("click " + Root + "PausePopup/Lobby", "wait 8");
        Assert.Equal(CURRENT_SCENE.LOBBY, Game._currentScene);
        // Leaving through pause counts as USER_QUIT and brings no message panel in the lobby.
        Assert.Equal(GAME_RESULT_STATUS.USER_QUIT, Game._gameResultStatus);
        Assert.StartsWith("no active object", player.Run("show SystemUIRoot/MessagePanel"));
        string heart = player.Run("show Lobby Root/TopPanel/Heart/Back/Time");
        Assert.NotEqual(heart, player.Run("wait 2", "show Lobby Root/TopPanel/Heart/Back/Time"));   // the heart timer runs on
        // In the lobby Escape opens the exit popup, so the stage's pause handling for the back key
        // is gone.
        player.Run("key Escape", "wait 1");                             // no close function left from the stage
        Assert.Contains("Quit  -> UIExit.YesQuit()", player.Run("show UIExit"));
    }

    [Fact]
    public void RestartPlaysTheSameWaveAgainWithoutAHeart()
    {
        GamePlayer player = Enter(Veteran(2));
        int hearts = Game._playData._heart;
        player.Run("key Escape");
        Assert.True(Shown("PausePopup"));
        player.Run("click " + Root + "PausePopup/Restart");
        player.WaitFor(() => Stage != null && Shown("InstantItemPanel"), 30f);
        Assert.Equal(2, Stage._currentWave);
        // Restart reloads the stage at the same wave and goes back to the boosters panel, and the
        // heart count stays the same.
        Assert.Equal(hearts, Game._playData._heart);
        player.Run("click " + Root + "InstantItemPanel/Start");
        player.WaitFor(() => Stage._gameStatus == GAME_STATUS.PLAY, 10f);
        // Escape pauses the restarted stage, so the back key still reaches the stage's pause after
        // the reload.
        player.Run("key Escape");                                         // no close function left from the last stage
        Assert.True(Shown("PausePopup"));
        Play.NoErrors();
    }

    [Fact]
    public void TheCustomWavePlaysTheTypedWaveWithTheTypedWeapon()
    {
        GamePlayer player = Enter(Veteran(1));
        player.Run("click " + Root + "TopPanel/Pause");
        // The two input fields under the pause popup's Dev group take the wave and the weapon id;
        // Go reloads the stage with them.
        IngameUIManager.Instance._input.value = "7";
        IngameUIManager.Instance._weapon.value = "3";
        player.Run("click " + Root + "PausePopup/Dev/Go");
        player.WaitFor(() => Stage != null && Shown("InstantItemPanel"), 30f);
        Assert.Equal(7, Stage._currentWave);
        // The typed weapon is made owned and selected, even though the veteran save may not have
        // had it.
        Assert.True(Game._playData.CheckOwnWeapon(3));
        Assert.Equal(3, Game._playData._weaponId);
    }
}
