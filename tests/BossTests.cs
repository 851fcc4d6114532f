// Job J41: boss waves (the warning, boss BGM and camera, the boss's pattern of stops and lane changes, wolves thrown by
// the boss, its coins) and boss skills (the charge with its cancel gauge, the skill landing and acting, a full-charge
// hit cancelling the charge).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests
{
    static StageManager Stage { get { return Play.The<StageManager>(); } }


    // A guest past the tutorials whose save is at `wave` (the save set through the game's setters, then the game
    // started again on it), in the stage, the wave begun from the boosters popup.
    static GamePlayer AtWave(int wave)
    {
        GamePlayer player = Play.Veteran(wave);
        player.EnterWave();
        return player;
    }

    // Fells the wave's wolves as a weapon's hit does until the boss comes on; returns the boss.
    static CWolf Boss(GamePlayer player)
    {
        // Each poll fells every living wolf that is not the boss, until the boss appears. The
        // limit is 150 s, polled every 0.5 s.
        player.WaitFor(() =>
        {
            // ToArray iterates over a copy, so a wolf that leaves _currentWolf during the loop
            // does not change the collection being enumerated.
            foreach (CWolf w in Stage._currentWolf.Values.Where(w => !w._isBoss && !w._isDeath).ToArray())
            {
                w.SetDamage(1000f, true, false, null, 10f, true);
            }
            return Stage._bossList.Count > 0;
        }, 150f, 0.5f);
        // Single throws if more than one boss came on, so a wave with two bosses fails here.
        return Stage._bossList.Values.Single();
    }

    static Vector3 Grid(int index)
    {
        return Play.The<GridPosManager>().GetGridPos(index).position;
    }

    static void Throw(GamePlayer player, CWolf wolf, bool fullCharge)
    {
        // The press lands on the wolf's screen position, rounded to whole pixels by {0:0}.
        Vector3 at = Stage._mainCamera.WorldToScreenPoint(wolf._transform.position);
        // A 1.4 s hold counts as a full charge and a 0.1 s hold as a weak hit.
        player.Run(string.Format("press {0:0} {1:0}", at.x, at.y), fullCharge ? "wait 1.4" : "wait 0.1", "release");
    }

    [Fact]
    public void ABossWaveWarnsWalksItsPatternThrowsWolvesAndPaysItsCoins()
    {
        GamePlayer player = AtWave(2);      // wave 2: Gray Wolves, then the Gray Wolf boss (pattern 1: one stop, one more)
        CWolf boss = Boss(player);
        Assert.Equal(BGMCLIP.BOSS2, Stage._currentClip);
        player.WaitFor(() => Stage._isBossWarningDelay);
        string warning = player.Run("show Ingame Root/BossWarning");
        Assert.Contains("Label  \"" + Play.The<MessageManager>().GetMessage(43) + "\"", warning);
        Assert.Contains("Wolf  sprite=wolf01", warning);
        Assert.True(GameObject.Find("Main Camera").GetComponent<AnimationExtention>()._isPlaying);    // the boss camera

        uint line = boss._lineNumber;
        player.WaitFor(() => boss._status == STATUS.THROW_LOOP);       // parked at its first stop, howling
        // Stop cells are grid index 20 plus the boss's lane, and the later checks step a row at a
        // time by 5 (20, 15, 10).
        Assert.Equal(Grid(20 + (int)line), boss._transform.position);
        Assert.Contains("BOSSCANCLE(Clone)", player.Run("show Ingame Root/HUD"));
        int wolves = Stage._currentWolf.Count;
        player.WaitFor(() => boss._status == STATUS.MOVE);
        Assert.Contains("no active object", player.Run("show Ingame Root/BossWarning"));
        Assert.Equal(wolves + 2, Stage._currentWolf.Count);             // its throwcount of Gray Wolves, thrown in

        player.WaitFor(() => boss._status == STATUS.IDLE);             // the next stop, a row nearer
        // The z check allows 1.3 units on either side, since the stop is only checked near the
        // row's cell.
        Assert.InRange(boss._transform.position.z, Grid(15).z - 1.3f, Grid(15).z + 1.3f);
        player.WaitFor(() => boss._status == STATUS.THROW_END, 15f);
        player.WaitFor(() => boss._transform.position.z < Grid(10).z, 10f);   // pattern done: on to the house

        int coins = Stage._coin;
        boss.SetDamage(10000f, true, false, null, 10f, true);
        player.Run("wait 6");
        Assert.Equal(coins + 10 * 10, Stage._coin);                     // gold 10 x bosscoinpercent 10
        Assert.Equal(1, Stage._wolfKillBossCount);
        Assert.Empty(Stage._bossList);
        Assert.Equal(Stage._ingameBgm, Stage._currentClip);
        Play.NoErrors();
    }

    [Fact]
    public void ASkillBossChargesItsSkillWhichLandsAndActs()
    {
        GamePlayer player = AtWave(10);     // the Rock Wolf boss: it charges a skill into the stone it throws
        CWolf boss = Boss(player);
        player.WaitFor(() => boss._status == STATUS.THROW_LOOP);
        string charge = player.Run("wait 0.5", "show Ingame Root/HUD");
        // Captures the sprite name on the cancel gauge's Fore, which is the skill being charged.
        string skill = System.Text.RegularExpressions.Regex.Match(charge, "BOSSCANCLE\\(Clone\\)\\s+Fore  sprite=(\\w+)").Groups[1].Value;
        Assert.Contains(skill, new[] { "ice", "pow", "heal", "dmg", "atk" });
        Assert.Contains("Label  \"HIT!\"", charge);
        Assert.Matches("hand\\s+PROP[A-Z]+\\(Clone\\)", player.Run("show"));       // the skill's glow in its hand
        // The skill icon must not show while the skill is still charging. It appears only once the
        // projectile lands.
        Assert.DoesNotContain("BossSkill  sprite=", charge);

        player.WaitFor(() => boss._status == STATUS.THROW_END);
        player.WaitFor(() => player.Run("show Ingame Root/HUD").Contains("BossSkill  sprite=" + skill), 3f);
        Assert.DoesNotContain("BOSSCANCLE", player.Run("show Ingame Root/HUD"));
        Play.NoErrors();
    }

    [Fact]
    public void AFullChargeHitCancelsTheChargeAWeakHitDoesNot()
    {
        GamePlayer player = AtWave(10);
        CWolf boss = Boss(player);
        player.WaitFor(() => boss._status == STATUS.THROW_LOOP);
        float hp = boss._hp;
        Throw(player, boss, false);
        player.WaitFor(() => boss._hp < hp, 1.5f);
        Assert.Equal(STATUS.THROW_LOOP, boss._status);                  // hurt, but still charging
        Assert.Contains("BOSSCANCLE(Clone)", player.Run("show Ingame Root/HUD"));
        player.WaitFor(() => boss._status == STATUS.THROW_END, 3f);    // and it throws

        // The test waits for the next throw and adds 0.6 s, so that the 1.4 s hold is released
        // inside THROW_LOOP.
        player.WaitFor(() => boss._status == STATUS.THROW_START, 20f);
        player.Run("wait 0.6");
        hp = boss._hp;
        Throw(player, boss, true);                                      // held to full charge, let go in the charge
        // The status is unchanged right after the release, because the hit has not landed yet.
        Assert.Equal(STATUS.THROW_LOOP, boss._status);
        player.WaitFor(() => boss._hp < hp, 1.5f);
        Assert.Equal(STATUS.KNOCKBACK, boss._status);
        Assert.DoesNotContain("BOSSCANCLE", player.Run("show Ingame Root/HUD"));
        Assert.DoesNotMatch("PROP[A-Z]+\\(Clone\\)", player.Run("show"));
        player.Run("wait 3");
        // A cancelled charge must leave no active stone behind.
        Assert.False(UnityEngine.Object.FindObjectsOfType<Wolf3Stone>().Any(s => s.gameObject.activeSelf));
        Play.NoErrors();
    }

    // What each skill does when a boss's projectile lands (StartBossSkill), and that it ends after its time.
    [Fact]
    public void EachBossSkillActsForItsTimeThenEnds()
    {
        GamePlayer player = AtWave(1);
        BossSkillManager skills = Play.The<BossSkillManager>();
        player.WaitFor(() => Stage._currentWolf.Count > 0);
        CSoldier[] soldiers = Stage._soldiers.Where(s => s != null).ToArray();
        CWolf wolf = Stage._currentWolf.Values.First();

        skills.StartBossSkill(BOSS_SKILL_TYPE.FIRE);                    // soldiers burn 2 % of their HP a second
        player.Run("wait 2.5");
        skills.StartBossSkill(BOSS_SKILL_TYPE.FIRE);                    // a new landing burns anew
        Assert.Equal(soldiers.Length, CountOf(player.Run("show Ingame Root/HUD"), "BossSkill  sprite=dmg"));
        player.Run("wait 5.1");
        Assert.DoesNotContain("sprite=dmg", player.Run("show Ingame Root/HUD"));
        // The first landing burns twice in 2.5 s and the second five times in 5.1 s, for 7 burns
        // of 2 % of full HP. A soldier with 100 HP ends at 86, compared to 3 decimals.
        foreach (CSoldier soldier in soldiers) Assert.Equal(Field(soldier, "_fullHp") * (1f - 7 * 0.02f), Field(soldier, "_hp"), 3);

        skills.StartBossSkill(BOSS_SKILL_TYPE.ICE);                     // the pig, its soldiers and its weapons slowed
        // Ice halves the pig's, soldiers' and weapons' speed, and 1 means no slow.
        Assert.Equal(0.5f, BossSkillManager._bossIce);
        Assert.Equal(soldiers.Length, CountOf(player.Run("show Ingame Root/HUD"), "BossSkill  sprite=ice"));
        player.Run("wait 5.1");
        Assert.Equal(1f, BossSkillManager._bossIce);
        Assert.DoesNotContain("sprite=ice", player.Run("show Ingame Root/HUD"));

        skills.StartBossSkill(BOSS_SKILL_TYPE.MEAT);                    // wolves run faster
        Assert.Equal(1.5f, wolf._bossMeatSpeed);
        skills.StartBossSkill(BOSS_SKILL_TYPE.MISTIC);                  // and hit harder
        Assert.Equal(1.5f, wolf._bossMisticPower);
        player.Run("wait 5.1");
        Assert.Equal(1f, wolf._bossMeatSpeed);
        Assert.Equal(1f, wolf._bossMisticPower);

        // The wolf is left at 2 HP, so the heal must raise it to half of its table HP.
        wolf.SetDamage(wolf._hp - 2f);
        skills.StartBossSkill(BOSS_SKILL_TYPE.HEAL);                    // wolves healed up to half their HP
        Assert.Equal(wolf._property._hp * 0.5f, wolf._hp);
        Play.NoErrors();
    }

    static float Field(CSoldier soldier, string name)
    {
        // The fields are private. A renamed field makes GetField return null, and the test then
        // fails with an exception.
        return (float)typeof(CSoldier).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(soldier);
    }

    static int CountOf(string text, string part)
    {
        // Counts non-overlapping occurrences. "ab ab" with part "ab" gives (5 - 1) / 2 = 2. The
        // part must not be empty, or this divides by zero.
        return (text.Length - text.Replace(part, "").Length) / part.Length;
    }
}
