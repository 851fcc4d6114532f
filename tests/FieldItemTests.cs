// Job J40: field items, unlocked by wave (the fielditem table), come in a running wave; a throw through one applies its
// effect for its time (StageManager.SetFieldItemEffect), shown in the field-item panel; game over stops them.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FieldItemTests
{
    // A guest past the tutorials at `wave` (saved through the game's setters, then started again), in the running wave.
    static GamePlayer InWave(int wave)
    {
        GamePlayer player = Play.Veteran(wave);
        player.EnterWave();
        return player;
    }


    /// <summary>
    /// Pooled items stay in the scene while inactive, so only active ones count; null when none is
    /// out.
    /// </summary>
    static FieldItem ItemOnField()
    {
        return UnityEngine.Object.FindObjectsOfType<FieldItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Matches the kind by its integer value as text; First throws if the table has no row for that
    /// kind.
    /// </summary>
    static Hashtable Row(FILED_ITEM_KIND kind)
    {
        return Play.The<GameData>().GetGameData("select * from fielditem").First(r => r["kind"].ToString() == ((int)kind).ToString());
    }

    /// <summary>
    /// Invariant culture, so a table value such as "0.5" parses the same under any machine locale.
    /// </summary>
    static float Number(Hashtable row, string column)
    {
        return float.Parse(row[column].ToString(), CultureInfo.InvariantCulture);
    }

    // As a player: presses on the item where the screen shows it and releases; again if a wolf in the way took the throw.
    static void ThrowAt(GamePlayer player, string item, Func<bool> applied)
    {
        // At most 5 tries, each polling up to 1.5 s (15 waits of 0.1 s); a throw already taken is
        // never repeated.
        for (int i = 0; i < 5 && !applied(); i++)
        {
            // The screen point is read again on each try rather than once before the loop.
            Match at = Regex.Match(player.Run("show " + item), @"screen=\((\d+), (\d+)\)");
            Assert.True(at.Success, item + " is not on the screen");
            // Press, hold 0.2 s, release: one throw through that point.
            player.Run("press " + at.Groups[1].Value + " " + at.Groups[2].Value, "wait 0.2", "release");
            for (int k = 0; k < 15 && !applied(); k++) player.Run("wait 0.1");
        }
        Assert.True(applied());
    }

    /// <summary>
    /// GetField returns null for a name CSoldier lacks, and GetValue then throws, so a renamed
    /// field fails here.
    /// </summary>
    static float SoldierHp(CSoldier soldier, string field = "_hp")
    {
        return (float)typeof(CSoldier).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(soldier);
    }

    [Fact]
    public void AtWave6ARepairItemComesAndAThrowThroughItMendsTheHouseAndSoldiers()
    {
        GamePlayer player = InWave(6);
        StageManager stage = Play.The<StageManager>();
        // The house is hurt first so that the repair has room to raise its HP.
        stage._player.SetDamage(100f);

        player.WaitFor(() => ItemOnField() != null, 16f);
        FieldItem item = ItemOnField();
        Assert.Equal("FIELD_REPAIR(Clone)", item.name);             // wave 6 unlocks only the repair (table value 6)
        Vector3 p = item.transform.position;
        // Items come on a lane: their x is one of the wolves' start x values.
        Assert.Contains(p.x, stage._wolfStartPos.Select(s => s.x));
        Assert.InRange(p.y, 2f, 4f);
        Assert.InRange(p.z, 15f, 30f);

        // a soldier of a lane no wolf is in, hurt; its HP as it was a poll (0.1 s) before the pick-up
        CSoldier soldier = stage._soldiers.Take(5).First(s => s != null && stage._wolfPerLine[s._lineNumber].Count == 0);
        soldier.SetDamage(30f);
        float hp = stage._player._hp, soldierHp = 0f;
        float repair = Number(Row(FILED_ITEM_KIND.REPAIR), "effect");
        // Each poll before the pick-up also records the soldier's HP, so soldierHp holds the last
        // value before the repair.
        ThrowAt(player, "FIELD_REPAIR(Clone)", () => { if (stage._player._hp > hp) return true; soldierHp = SoldierHp(soldier); return false; });
        // Capped at full HP: e.g. repair 0.2 of a 500 full HP adds 100, but never past 500.
        Assert.Equal(Mathf.Min(hp + stage._player._fullHp * repair, stage._player._fullHp), stage._player._hp);
        float mend = SoldierHp(soldier, "_fullHp") * repair;
        Assert.InRange(SoldierHp(soldier), soldierHp + mend - 6f, soldierHp + mend);   // less a wolf's bite at most
        string hpPanel = player.Run("show Ingame Root/HpPanel");
        // The panel shows HP as whole numbers rounded up.
        Assert.Contains("Label  \"" + Mathf.CeilToInt(stage._player._hp) + "\"", hpPanel);
        Assert.Contains("AddHp  \"+" + Mathf.CeilToInt(stage._player._fullHp * repair) + "\"", hpPanel);
        Assert.Contains("Repair  sprite=field01", player.Run("show Ingame Root/FieldItemPanel"));

        // Two seconds later both the panel icon and the "+HP" label are gone.
        player.Run("wait 2");
        Assert.DoesNotContain("Repair", player.Run("show Ingame Root/FieldItemPanel"));
        Assert.DoesNotContain("AddHp", player.Run("show Ingame Root/HpPanel"));
        Assert.Null(ItemOnField());                                 // picked up: it plays out and goes back to its pool
        Play.NoErrors();
    }

    // Each of the other kinds, placed on a lane as FieldItemManager places them, thrown at, on for the table's time, then off.
    [Theory]
    [InlineData(FILED_ITEM_KIND.ATTACK_INCREASE, POOL_NAME.FIELD_ATTACK, "Attack")]
    [InlineData(FILED_ITEM_KIND.SHIELD, POOL_NAME.FIELD_SHIELD, "Shield")]
    [InlineData(FILED_ITEM_KIND.GOLD_DOUBLE, POOL_NAME.FIELD_COIN, "Gold")]
    public void AThrowThroughAnItemAppliesItsEffectForItsTime(FILED_ITEM_KIND kind, POOL_NAME pool, string icon)
    {
        GamePlayer player = InWave(6);
        StageManager stage = Play.The<StageManager>();
        Hashtable row = Row(kind);
        float value = Number(row, "effect"), time = Number(row, "time");
        // x 0, y 3, z 20 lie within the ranges the first test checks for a placed item.
        Play.The<ObjectPool>().GetObject(pool).InitFieldItem(new Vector3(0f, 3f, 20f), value, time, kind, pool);
        // One check serves all three kinds, since only one item is thrown; off means attack 1, not
        // invincible and coin 1.
        Func<bool> on = () => stage._attackIncrease > 1f || stage._isInvincible || stage._coinDouble > 1f;

        ThrowAt(player, pool + "(Clone)", on);
        // The pick-up time is taken as soon as the effect shows, to time the end check.
        float picked = Time.time;
        Assert.Contains(icon + "  sprite=" + row["picture"], player.Run("show Ingame Root/FieldItemPanel"));
        // At the pick-up the panel's time shows the table's full time.
        Assert.Contains("Time  \"" + time + "\"", player.Run("show Ingame Root/FieldItemPanel/" + icon));
        float hp = stage._player._hp;
        switch (kind)
        {
            case FILED_ITEM_KIND.ATTACK_INCREASE:
                Assert.Equal(1f + value, stage._attackIncrease);
                Assert.Contains("FIELD_ATTACK_EFFECT_LOOP(Clone)", player.Run("show"));
                break;
            case FILED_ITEM_KIND.SHIELD:
                Assert.Contains("FIELD_SHIELD_EFFECT_ON(Clone)", player.Run("show"));
                Assert.False(stage._player.SetDamage(50f));           // the shield takes the hit: no house damage
                Assert.Equal(hp, stage._player._hp);
                Assert.Contains("FIELD_SHIELD_EFFECT_ACTIVE(Clone)", player.Run("show"));
                break;
            case FILED_ITEM_KIND.GOLD_DOUBLE:
                Assert.Equal(value, stage._coinDouble);
                player.WaitFor(() => stage._currentWolf.Values.Any(w => !w._isDeath), 10f);
                CWolf wolf = stage._currentWolf.Values.First(w => !w._isDeath);
                int coin = stage._coin;
                wolf.SetDamage(100000f);
                // The gain is the wolf's coins times the value, truncated to int: e.g. 15 coins at
                // 2 gives 30.
                player.WaitFor(() => stage._coin == coin + (int)(wolf._property._coin * value), 4f);     // its coins fly in
                break;
        }

        // Waits until 0.5 s before the end: e.g. time 10, picked at 3.0, now 3.4 waits 9.1 s, to
        // 12.5.
        player.Run("wait " + (picked + time - 0.5f - Time.time).ToString(CultureInfo.InvariantCulture));
        Assert.True(on());
        // One more second puts it 0.5 s past the end, when everything must be off.
        player.Run("wait 1");
        Assert.False(on());
        Assert.DoesNotContain(icon, player.Run("show Ingame Root/FieldItemPanel"));
        string screen = player.Run("show");
        Assert.DoesNotContain("FIELD_ATTACK_EFFECT_LOOP", screen);
        Assert.DoesNotContain("FIELD_SHIELD_EFFECT_ON", screen);
        // With the shield gone the hit lands again.
        Assert.True(stage._player.SetDamage(50f));
        Play.NoErrors();
    }

    [Fact]
    public void ASecondAttackItemWhileTheFirstIsOnDoesNotStackTheBonus()
    {
        GamePlayer player = InWave(6);
        StageManager stage = Play.The<StageManager>();
        // The bonus does not change on the second throw, so each pick-up is seen through the
        // item's private _canTouch.
        FieldInfo canTouch = typeof(FieldItem).GetField("_canTouch", BindingFlags.NonPublic | BindingFlags.Instance);
        for (int i = 0; i < 2; i++)
        {
            CObject item = Play.The<ObjectPool>().GetObject(POOL_NAME.FIELD_ATTACK);
            item.InitFieldItem(new Vector3(0f, 3f, 20f), 0.5f, 10f, FILED_ITEM_KIND.ATTACK_INCREASE, POOL_NAME.FIELD_ATTACK);
            ThrowAt(player, "FIELD_ATTACK(Clone)", () => !(bool)canTouch.GetValue(item));
            // Still 1.5 after the second throw, not 2.0: a second 0.5 does not add.
            Assert.Equal(1.5f, stage._attackIncrease);
        }
        Play.NoErrors();
    }

    [Fact]
    public void BelowTheTablesFirstUnlockWaveNoItemComes()
    {
        GamePlayer player = InWave(4);
        // 35 s is more than twice the 16 s the first test allows for an item to come.
        player.Run("wait 35");
        // The wave is still running, so no item came because of the wave, not because play ended.
        Assert.Equal(GAME_STATUS.PLAY, Play.The<StageManager>()._gameStatus);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FieldItem>());
        Play.NoErrors();
    }

    [Fact]
    public void GameOverEndsTheEffectsAndNoMoreItemsCome()
    {
        GamePlayer player = InWave(6);
        StageManager stage = Play.The<StageManager>();
        CObject attack = Play.The<ObjectPool>().GetObject(POOL_NAME.FIELD_ATTACK);
        attack.InitFieldItem(new Vector3(0f, 3f, 20f), 2f, 10f, FILED_ITEM_KIND.ATTACK_INCREASE, POOL_NAME.FIELD_ATTACK);
        // Value 2 makes the attack factor 3.
        ThrowAt(player, "FIELD_ATTACK(Clone)", () => stage._attackIncrease > 1f);

        stage._player.SetDamage(100000f);
        // Game over resets the factor at once, with no wait.
        Assert.Equal(1f, stage._attackIncrease);
        player.Run("wait 6");                       // the slow motion, then the stage stands still behind the continue popup
        Assert.Equal(GAME_STATUS.RESULT, stage._gameStatus);
        GameManager.Instance.SetTimeScale(1);       // even with time running on, nothing more comes
        // 50 waits of 0.5 s: 25 s of running time.
        for (int i = 0; i < 50; i++)
        {
            player.Run("wait 0.5");
            // The thrown item may still be playing out, so only other items count.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<FieldItem>(), f => f != attack);
        }
        Play.NoErrors();
    }
}
