// Jobs J31, J32, J34, J37, J38: start a stage from the lobby, the stage's set-up, wolves from the wave table, soldiers, the house.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
    /// <summary>
    /// The lobby start button. Tapping it spends a heart and loads the stage, or opens a popup when
    /// there is no heart.
    /// </summary>
    const string Start = "click Lobby Root/BottomPanel/Button/StartButton";


    // From the lobby to the first frames of the wave (the banner over, wolves about to come).
    static StageManager Playing(GamePlayer player)
    {
        player.Run(Start);
        // The null check comes first because no StageManager exists until the stage has loaded.
        player.WaitFor(() => Play.The<StageManager>() != null && Play.The<StageManager>()._gameStatus == GAME_STATUS.PLAY);
        return Play.The<StageManager>();
    }

    static CWolf[] Wolves(StageManager stage)
    {
        // Snapshots the live wolf dictionary into an array, with dead entries not filtered out.
        return stage._currentWolf.Values.ToArray();
    }

    [Fact]
    public void StartSpendsAHeartShowsATipThenTheStage()
    {
        GamePlayer player = Play.Veteran();
        player.Run(Start, "wait 1");
        // Starting a stage leaves the heart label at 4. The refill timer then reads 19:5 followed
        // by seconds, and _heartTime becomes positive.
        Assert.Contains("\"4\"", player.Run("show Lobby Root/TopPanel/Heart/Back/HeartSpr"));
        Assert.Contains("\"19:5", player.Run("show Lobby Root/TopPanel/Heart/Back/Time"));
        Assert.True(Play.The<GameManager>()._playData._heartTime > 0L);

        string loading = player.Run("wait 1.5", "show UI Root/Tip");
        // The pattern needs at least one character between the quotes, so an empty tip fails.
        Assert.Matches("Tip  \"[^\"]+\"", loading);

        // INTRO is the banner phase: the wave banner and a full HP gauge are shown, and Pause is
        // not.
        player.WaitFor(() => Play.The<StageManager>() != null && Play.The<StageManager>()._gameStatus == GAME_STATUS.INTRO);
        string stage = player.Run("show Ingame Root");
        StageManager manager = Play.The<StageManager>();
        Assert.Contains("Wave  \"" + string.Format(Play.The<MessageManager>().GetMessage(40), 1) + "\"", stage);
        Assert.Contains("WaveInfo  sprite=waveBanner", stage);
        Assert.Contains("HpGuage  value=1", stage);
        Assert.Contains("Label  \"" + manager._player._fullHp + "\"", stage);
        // The remaining-wolf label starts at 9 for wave 1.
        Assert.Contains("Label  \"9\"", player.Run("show Ingame Root/TopPanel/Wolf"));
        Assert.DoesNotContain("Pause", stage);
        // Only five soldier slots are filled at the start, one per lane.
        Assert.Equal(5, manager._soldiers.Count(s => s != null));
        Assert.NotNull(GameObject.Find("ObjectPosition/PigBase/HomePos/house01(Clone)"));
        Assert.NotNull(GameObject.Find("ObjectPosition/FirePos/pig01(Clone)"));

        // Entering PLAY removes the wave banner and shows Pause, bound to StageManager.ClickPause.
        player.WaitFor(() => manager._gameStatus == GAME_STATUS.PLAY);
        string playing = player.Run("show Ingame Root");
        Assert.DoesNotContain("WaveInfo", playing);
        Assert.Contains("Pause  -> StageManager.ClickPause()", playing);
        Play.NoErrors();
    }

    [Fact]
    public void WithNoHeartStartOffersTheShopsHearts()
    {
        GamePlayer player = Play.Veteran();
        // Leaves the player with no heart, as the later check that the count is 0 confirms.
        Play.The<FireBaseDatabaseManager>().SetHeart(-5);
        string popup = player.Run(Start, "wait 1", "show SystemUIRoot/MessagePanel");
        Assert.Contains(Play.The<MessageManager>().GetMessage(4), popup);

        // Yes opens the shop at the heart section. No heart is spent and no StageManager is
        // created.
        string shop = player.Run("click SystemUIRoot/MessagePanel/Yes", "wait 1", "show UIShop");
        Assert.Contains("Heart1", shop);
        Assert.Equal(0, Play.The<GameManager>()._playData._heart);
        Assert.Null(Play.The<StageManager>());
        Play.NoErrors();
    }

    [Fact]
    public void AWaveSpawnsItsWolvesFromItsTable()
    {
        GamePlayer player = Play.Veteran();
        StageManager stage = Playing(player);
        var rows = Play.The<GameData>().GetGameData("select * from wave_1");
        string[] lines = { "line1", "line2", "line3", "line4", "line5" };
        // Each filled lane cell in a wave_1 row is one wolf. A row with line1 and line4 filled
        // counts 2, and the sum of all rows is the remaining-wolf label.
        Func<System.Collections.Hashtable, int> count = r => lines.Count(l => r[l] != null && r[l].ToString() != "");
        Assert.Contains("Label  \"" + rows.Sum(count) + "\"", player.Run("show Ingame Root/TopPanel/Wolf"));

        // the first section's rows come at their times (s after the wave starts), each wolf from a lane's start toward its soldier
        player.Run("wait 9.5");
        // Counts the first section's wolves whose row time is at most 8 s. The equality holds only
        // while no such row falls between 8 s and the 9.5 s wait.
        int due = rows.Where(r => r["section"].ToString() == "1" && float.Parse(r["time"].ToString()) <= 8f).Sum(count);
        CWolf[] wolves = Wolves(stage);
        Assert.Equal(due, wolves.Length);
        foreach (CWolf wolf in wolves)
        {
            Assert.Equal("WOLF01(Clone)", wolf.name);
            // Each wolf keeps its lane's start x to two decimals and has moved at least 1 unit
            // from the wolf start toward the pig start.
            Assert.Equal(stage._wolfStartPos[wolf._lineNumber].x, wolf._transform.position.x, 2);
            Assert.InRange(wolf._transform.position.z, stage._pigStartPos[0].z, stage._wolfStartPos[0].z - 1f);
            Assert.Contains(wolf, stage._wolfPerLine[wolf._lineNumber]);
        }
        Play.NoErrors();
    }

    [Fact]
    public void ASoldierKillsAWolfInItsLaneWithBloodOn()
    {
        GamePlayer player = Play.Veteran();
        // isBlood enables the blood element, which appears at the dead wolf's z to one decimal.
        Play.The<GameManager>().isBlood = true;
        StageManager stage = Playing(player);
        player.WaitFor(() => stage._currentWolf.Count > 0, 5f);
        CWolf first = Wolves(stage)[0];
        CSoldier soldier = stage._soldiers[first._lineNumber];

        player.WaitFor(() => first._isDeath);
        player.WaitFor(() => GameObject.Find("BLOODELEMENT(Clone)") != null, 2f);
        Assert.Equal(first._transform.position.z, GameObject.Find("BLOODELEMENT(Clone)").transform.position.z, 1);
        // The house side has lower z, so the wolf died in front of its soldier.
        Assert.True(first._transform.position.z > soldier._transform.position.z);
        Assert.Equal(1, stage._wolfKillCount);
        Assert.DoesNotContain(first, stage._wolfPerLine[first._lineNumber]);
        Assert.Contains("Label  \"8\"", player.Run("show Ingame Root/TopPanel/Wolf"));
        // Coins arrive after the kill. The wait lasts until the stage total reaches the wolf's
        // coin value, and the house HP stays full.
        player.WaitFor(() => stage._coin >= first._property._coin, 5f);
        Assert.Contains("Label  \"" + stage._coin + "\"", player.Run("show Ingame Root/CoinPanel"));
        Assert.Equal(stage._player._fullHp, stage._player._hp);
        Play.NoErrors();
    }

    [Fact]
    public void ASlowFrameWithTheLanesWolfPastItsSoldierDoesNotHangTheGame()
    {
        GamePlayer player = Play.Veteran();
        StageManager stage = Playing(player);
        player.WaitFor(() => stage._currentWolf.Count > 0, 5f);
        CWolf wolf = Wolves(stage)[0];
        Vector3 behind = wolf._transform.position;
        // Puts the lane's wolf 3 units on the house side of its soldier.
        behind.z = stage._soldiers[wolf._lineNumber]._transform.position.z - 3f;
        wolf._transform.position = behind;                                  // the lane's only wolf got past its soldier

        Time.timeScale = 10f;                                               // a slow frame: a third of a second
        // Running the wait on a task with a 10 s limit makes a frame loop that never ends fail the
        // assertion instead of hanging the test. timeScale is restored before the assert.
        bool ran = System.Threading.Tasks.Task.Run(() => player.Run("wait 0.1")).Wait(10000);
        Time.timeScale = 1f;
        Assert.True(ran);
        Play.NoErrors();
    }

    [Fact]
    public void WithItsSoldiersDeadAWolfAtTheHouseLineLowersTheHouseHp()
    {
        GamePlayer player = Play.Veteran();
        StageManager stage = Playing(player);
        // 1000 damage kills each of the five lane soldiers. Their death flags are then all set and
        // five Rip objects are active.
        foreach (CSoldier soldier in stage._soldiers.Take(5).ToArray()) soldier.SetDamage(1000f);
        player.Run("wait 1.5");
        Assert.All(stage._soldiersDeath, Assert.True);
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<Rip>().Count(r => r.gameObject.activeInHierarchy));

        player.WaitFor(() => stage._currentWolf.Count > 0, 5f);
        CWolf first = Wolves(stage)[0];
        // Up to 25 s for a wolf to reach the house line. The first wolf is removed from the live
        // dictionary when it hits.
        player.WaitFor(() => stage._player._hp < stage._player._fullHp, 25f);
        Assert.False(stage._currentWolf.ContainsKey(first._index));
        Assert.Contains("ScreenBlood  sprite=screenBlood", player.Run("show Ingame Root"));
        Assert.True(GameObject.Find("ObjectPosition/PigBase/HomePos").GetComponent<Animation>().isPlaying);

        float hp = stage._player._fullHp - first._atk;
        Assert.Equal(hp, stage._player._hp);
        string screen = player.Run("wait 1.5", "show Ingame Root");
        Assert.Contains("Label  \"" + hp + "\"", screen);
        // The gauge value is hp over full HP, written with "0.##" in invariant culture. For
        // example, 90 of 100 is written "0.9".
        Assert.Contains("HpGuage  value=" + (hp / stage._player._fullHp).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), screen);
        Assert.DoesNotContain("ScreenBlood", screen);
        Assert.Contains("Label  \"8\"", player.Run("show Ingame Root/TopPanel/Wolf"));
        // The remaining label drops to 8, yet no kill is counted.
        Assert.Equal(0, stage._wolfKillCount);
        Play.NoErrors();
    }

    [Fact]
    public void ARockWolfStopsInRangeAndItsStonesLowerTheHouseHp()
    {
        GamePlayer player = Play.Veteran(8);
        player.Run(Start);
        player.WaitFor(() => Play.The<StageManager>() != null && Play.The<StageManager>()._gameStatus == GAME_STATUS.INSTANT_ITEM);
        StageManager stage = Play.The<StageManager>();
        // The stage waits in INSTANT_ITEM status until this is called, and only then moves to
        // PLAY.
        stage.EndInstantItemPopup();        // what the instant-item popup (J33) calls when it closes
        player.WaitFor(() => stage._gameStatus == GAME_STATUS.PLAY);
        player.WaitFor(() => stage._currentWolf.Count > 0, 5f);
        CWolf rock = Wolves(stage)[0];
        Assert.Equal("WOLF03(Clone)", rock.name);

        player.WaitFor(() => stage._player._hp < stage._player._fullHp, 25f);
        Assert.False(rock._isDeath);
        Assert.Equal(STATUS.ATTACK, rock._status);
        // The rock wolf stays alive and attacks from more than 5 units in front of its lane's pig
        // start. The HP lost equals the table's attack, not the wolf's _atk.
        Assert.True(rock._transform.position.z > stage._pigStartPos[rock._lineNumber].z + 5f);
        Assert.Equal(stage._player._fullHp - rock._property._atk, stage._player._hp);      // a stone hits with the table's attack
        Assert.Contains("Label  \"" + stage._player._hp + "\"", player.Run("show Ingame Root/HpPanel"));
        Play.NoErrors();
    }
}
