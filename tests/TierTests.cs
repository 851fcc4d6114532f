// Jobs J20, J21: the tier screen, the tier-up ceremony with its special card, the special bonuses in the stage.
using System;
using System.Linq;
using Xunit;

public class TierTests
{
    const string Scroll = "UILevel/Level/Scroll";
    const string Tab = "Lobby Root/BottomPanel/Button/";

    /// <summary>
    /// Looked up through Play.The on each use, not kept, so after a new start they name that
    /// session's objects.
    /// </summary>
    static GameManager Game { get { return Play.The<GameManager>(); } }
    static FireBaseDatabaseManager Db { get { return Play.The<FireBaseDatabaseManager>(); } }

    // A guest save changed through the game's own setters and saved, then a new start of the game on it, in the lobby.
    static GamePlayer Returning(Action<FireBaseDatabaseManager> change, string data = null)
    {
        // A caller passes its own directory to start again on the same save later.
        data = data ?? Play.NewDataDir();
        Play.Guest(data);
        Db.SetTutorialIndex(5);
        change(Db);
        Game.SavePlayInfo();
        GamePlayer player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 20");
        return player;
    }

    [Fact]
    public void TheTierTabListsTwentyTiersFocusedOnTheCurrentOneWithTheLockedBadgesGray()
    {
        GamePlayer player = Play.Guest();
        string screen = player.Run("click " + Tab + "TierButton", "wait 1", "show " + Scroll);
        Assert.Contains("Level  \"TIER 1\"", screen);
        // The newline right after the sprite name rules out a following "gray". The \r is removed
        // so the check holds with either line ending.
        Assert.Contains("Badge  sprite=tier01\n", screen.Replace("\r", ""));
        Assert.Contains("Badge  sprite=tier02  gray", screen);
        Assert.Contains("Photo  sprite=pig01", screen);
        Assert.DoesNotContain("TIER 3", screen);                              // off the screen below
        // Each tier covers five waves: tier n is waves 5n−4 to 5n, so row 19 (tier 20) reads 96 to
        // 100.
        Assert.Equal("TIER 20", UnityEngine.GameObject.Find(Scroll + "/19/Level").GetComponent<UILabel>().text);
        Assert.Equal("WAVE 96 ~ WAVE 100", UnityEngine.GameObject.Find(Scroll + "/19/Wave").GetComponent<UILabel>().text);

        // leaving the tab closes the screen and, with no tier-up shown, asks for no review
        Game._reviewIndex = 2;
        Assert.Equal("no active object UILevel/Level\n", player.Run("click " + Tab + "LobbyButton", "wait 1", "show UILevel/Level").Replace("\r", ""));
        Assert.DoesNotContain("Later", player.Run("show ReviewPopup"));

        // The notice and the daily reward popups must be closed before the tab button can be
        // clicked.
        screen = Returning(db => db.SetTier(5)).Run("click UINotice/Popup/Close", "wait 1", "click UIDaily/Popup/Reward", "wait 1",
            "click " + Tab + "TierButton", "wait 1", "show " + Scroll);
        Assert.Contains("Badge  sprite=tier04\n", screen.Replace("\r", ""));
        Assert.Contains("Badge  sprite=tier05\n", screen.Replace("\r", ""));
        // Tiers up to the current one are in color and the next is gray.
        Assert.Contains("Badge  sprite=tier06  gray", screen);
        Assert.DoesNotContain("TIER 3", screen);
        Assert.DoesNotContain("TIER 7", screen);
        Play.NoErrors();
    }

    [Fact]
    public void APendingTierUpPlaysTheCeremonyOnEnteringTheLobbyAndTheChosenCardSavesOneBonus()
    {
        string data = Play.NewDataDir();
        GamePlayer player = Returning(db =>
        {
            // This runs in the session opened by Returning, before the save is changed, so the
            // badge is still tier 1.
            Assert.Equal("tier01", UnityEngine.GameObject.Find("Lobby Root/CenterPanel/levelBadge").GetComponent<UISprite>().spriteName);
            db.SetTier(2);                                                  // as a fifth-wave clear leaves the save
            // This flag is what makes the next lobby play the ceremony.
            db.SetExistTierup(true);
        }, data);
        Assert.Contains("levelBadge  sprite=tier02", player.Run("show Lobby Root/CenterPanel"));

        // the list shows the old tier, then moves on to the new one and its badge flies
        Assert.DoesNotContain("TIER 3", player.Run("click UINotice/Popup/Close", "show " + Scroll));
        // The list moves on after about half a second.
        string screen = player.Run("wait 0.6", "show " + Scroll);
        Assert.Contains("TIER 3", screen);
        Assert.Contains("Flying  sprite=tier02", screen);

        screen = player.Run("wait 6", "show UILevel/Choice");
        // n matches split a string into n + 1 parts, so this is four gold cards.
        Assert.Equal(4, screen.Split("sprite=goldcard").Length - 1);
        player.Run("click UILevel/Choice/Special/Card2", "wait 10");
        PlayData d = Game._playData;
        int[] bonus = { d._chargingSpeedUp, d._bossChargingIncrease, d._wolfSpeedDown, d._soldierAttackSpeedUp };
        // Which bonus a card gives is not fixed here, so only the sorted values are checked:
        // exactly one bonus is 2.
        Assert.Equal(new[] { 0, 0, 0, 2 }, bonus.OrderBy(b => b).ToArray());
        Assert.False(d._existTierUp);
        // The chosen bonus shows once as 2 percent.
        Assert.Equal(1, player.Run("show UILevel/Level/Special").Split("\"2%\"").Length - 1);

        // back in the lobby the badge shows the new tier; closing the screen after the ceremony asks for a review
        Game._reviewIndex = 2;
        screen = player.Run("click " + Tab + "LobbyButton", "wait 1", "show Lobby Root/CenterPanel");
        Assert.Contains("levelBadge  sprite=tier02", screen);
        Assert.Contains("Later", player.Run("show ReviewPopup"));
        Play.NoErrors();

        // the next start reads the bonus from the save and plays no ceremony
        player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/LoginPanel/Guest", "wait 20", "click UINotice/Popup/Close", "wait 8");
        // The order is the same as in `bonus`, so each field must come back from the save
        // unchanged.
        Assert.Equal(bonus, new[] { Game._playData._chargingSpeedUp, Game._playData._bossChargingIncrease, Game._playData._wolfSpeedDown, Game._playData._soldierAttackSpeedUp });
        Assert.StartsWith("no active object", player.Run("show UILevel/Level"));
        // With no ceremony, the daily reward popup comes up instead.
        Assert.Contains("Reward", player.Run("show UIDaily"));
    }

    [Fact]
    public void TheWolfSpeedAndBossChargingBonusesActInTheStage()
    {
        // The two calls to the same setter count as two cards.
        GamePlayer player = Returning(db => { db.SetSpecialTwo(2); db.SetSpecialThree(2); db.SetSpecialThree(2); });   // two wolf cards
        player.Run("click UINotice/Popup/Close", "wait 1", "click UIDaily/Popup/Reward", "wait 1",
            "click GameManager/SystemUIRoot/MessagePanel/Ok", "click " + Tab + "StartButton", "wait 10");
        WOLF_PROPERTY wolf = Play.The<StageManager>()._wolfProperty["wolf01"];      // Gray Wolf: speed 250, cancel time 3
        // 2.5 × 0.96 = 2.4 is 2 percent slower per card for two cards; 3 × 1.02 = 3.06. Both are
        // compared to 4 decimals.
        Assert.Equal(2.5f * 0.96f, wolf._speed, 4);
        Assert.Equal(3f * 1.02f, wolf._cancleTime, 4);
    }
}
