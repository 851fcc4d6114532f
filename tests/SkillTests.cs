// Job J39: eyes of killed wolves fill the combo gauge, a full gauge arms the skill button, the button starts a combo
// skill that hits the wolves and ends with its event, and the gauge fills again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SkillTests
{
    const string Gauge = "show Ingame Root/ComboPanel";
    const string SkillButton = "click Ingame Root/ComboPanel/ComboGuage/SkillBtn";

    // A guest past the tutorials (the game's setters, then its save), started again and in the running wave 1.
    static GamePlayer InWave()
    {
        GamePlayer player = Play.Veteran();
        player.EnterWave();
        return player;
    }


    static CWolf[] Wolves()
    {
        // Dead wolves can still sit in _currentWolf, so only living ones count as targets.
        return Play.The<StageManager>()._currentWolf.Values.Where(w => !w._isDeath).ToArray();
    }

    // The next wolf on the field killed as a thrown weapon kills it (it drops an eye).
    static void KillOne(GamePlayer player)
    {
        player.WaitFor(() => Wolves().Length > 0);
        Wolves()[0].SetDamage(1000f, false, false, null, 10f, true);
    }

    [Fact]
    public void FiveEyesFillTheGaugeAndArmTheSkillButton()
    {
        GamePlayer player = InWave();
        StageManager stage = Play.The<StageManager>();
        Assert.Contains("ComboGuage  value=0", player.Run(Gauge));
        // Each eye adds 1/_maxCombo to the gauge. One short of the maximum, with five eyes, gives
        // 4/5 = 0.8.
        for (int i = 0; i < stage._maxCombo - 1; i++) KillOne(player);
        // The gauge fills some time after the kill, so poll for it instead of asserting at once.
        player.WaitFor(() => player.Run(Gauge).Contains("ComboGuage  value=0.8"), 6f);
        Assert.DoesNotContain("SkillBtn", player.Run(Gauge));
        Assert.False(Play.The<IngameUIManager>()._isSkillReady);

        KillOne(player);
        player.WaitFor(() => Play.The<IngameUIManager>()._isSkillReady, 6f);
        Assert.Contains("SkillBtn  sprite=skillBtn  -> Ingame Root.ClickSkill()", player.Run(Gauge));
        string combo = player.Run("show Ingame Root/Combo");
        Assert.Contains("10  sprite=c0", combo);
        Assert.Contains("1  sprite=c5", combo);

        // while the skill waits, eyes do not count
        KillOne(player);
        // Give the extra eye time to arrive. The gauge must stay at 1 because counting is off.
        player.Run("wait 4");
        Assert.False(Play.The<IngameUIManager>()._canComboCountAdd);
        Assert.Contains("ComboGuage  value=1", player.Run(Gauge));
        Play.NoErrors();
    }

    [Fact]
    public void TheSkillButtonRainsArrowsOnTheWolvesThenTheGaugeFillsAgain()
    {
        GamePlayer player = InWave();
        StageManager stage = Play.The<StageManager>();
        // Filling the gauge directly skips killing wolves and keeps the field's wolves alive as
        // targets.
        for (int i = 0; i < stage._maxCombo; i++) stage.SetCombo();       // what five collected eyes call
        player.WaitFor(() => Wolves().Length >= 2);
        CWolf[] wolves = Wolves();

        player.Run(SkillButton);                                           // wave 1: only the arrows (comboskill) are unlocked
        string gauge = player.Run(Gauge);
        Assert.DoesNotContain("SkillBtn", gauge);
        Assert.Contains("ComboGuage  value=0", gauge);
        string hud = "";
        // Damage labels are short-lived, so every poll's HUD text is kept, to catch the arrows'
        // hit.
        player.WaitFor(() => (hud += player.Run("show Ingame Root/HUD")).Length > 0 && wolves.All(w => w._isDeath), 5f);
        Assert.Contains("Label  \"30\"", hud);                            // the arrows' atk in comboskill
        Assert.False(Play.The<IngameUIManager>()._canComboCountAdd);

        // Counting resumes only after the skill's end event. One kill then gives 1/5 = 0.2.
        player.WaitFor(() => Play.The<IngameUIManager>()._canComboCountAdd, 4f);
        KillOne(player);
        player.WaitFor(() => player.Run(Gauge).Contains("ComboGuage  value=0.2"), 6f);
        Play.NoErrors();
    }

    // The missiles need a target: with no wolf on the field the button stays armed, and fires once one comes.
    [Fact]
    public void WithNoWolfOnTheFieldTheMissileButtonStaysArmed()
    {
        GamePlayer player = InWave();
        StageManager stage = Play.The<StageManager>();
        Unlock(SKILL_TYPE.MISSILE);
        for (int i = 0; i < stage._maxCombo; i++) stage.SetCombo();
        player.WaitFor(() => Wolves().Length > 0);
        // Kill every wolf and wait until all are removed, so the missiles have no target.
        foreach (CWolf w in Wolves()) w.SetDamage(1000f);
        player.WaitFor(() => stage._currentWolf.Count == 0, 2f);

        player.Run(SkillButton);
        // Pressing with no target keeps the button armed and the gauge full.
        Assert.True(Play.The<IngameUIManager>()._isSkillReady);
        Assert.Contains("SkillBtn", player.Run(Gauge));

        player.WaitFor(() => Wolves().Length > 0);
        CWolf wolf = Wolves()[0];
        player.Run(SkillButton);
        Assert.DoesNotContain("SkillBtn", player.Run(Gauge));
        player.WaitFor(() => wolf._isDeath, 5f);
        player.WaitFor(() => Play.The<IngameUIManager>()._canComboCountAdd, 5f);
        Play.NoErrors();
    }

    // Only `type` unlocked, as comboskill would at some wave (which of several the button starts is random).
    static void Unlock(SKILL_TYPE type)
    {
        // This edits the private list in place, so SkillManager's own reference sees the change.
        // Renaming the field breaks this with a null reference.
        var unlocked = (List<SKILL_TYPE>)typeof(SkillManager).GetField("_unlockSkills", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Play.The<SkillManager>());
        unlocked.Clear();
        unlocked.Add(type);
    }

    // Each skill, when it is the one unlocked, from the button: the wolves it reaches die (wave-1 wolves have 20 HP,
    // less than each skill's atk in comboskill), then it ends and the gauge counts again.
    [Theory]
    [InlineData(SKILL_TYPE.LOG)]            // lanes 2-4
    [InlineData(SKILL_TYPE.THUNDER)]        // the whole field
    [InlineData(SKILL_TYPE.MISSILE)]        // up to five wolves
    [InlineData(SKILL_TYPE.SOLDIER_GO)]     // five soldiers charge up the lanes, hitting the wolves they meet
    public void EachSkillHitsWolvesAndEnds(SKILL_TYPE type)
    {
        GamePlayer player = InWave();
        StageManager stage = Play.The<StageManager>();
        Unlock(type);
        for (int i = 0; i < stage._maxCombo; i++) stage.SetCombo();
        // LOG reaches only lanes 2-4, which are _lineNumber 1 to 3. Every other skill may reach
        // any wolf.
        Func<CWolf, bool> reached = w => type != SKILL_TYPE.LOG || (w._lineNumber >= 1 && w._lineNumber <= 3);
        player.WaitFor(() => Wolves().Count(reached) >= 1);
        CWolf[] wolves = Wolves().Where(reached).ToArray();

        player.Run(SkillButton);
        if (type == SKILL_TYPE.SOLDIER_GO)
        {
            // Slots after the five lane soldiers hold the charging ones, and each is sent off on
            // the press.
            Assert.All(stage._soldiers.Skip(5), s => Assert.True(s._isGo));
            // beyond the reach of the soldiers at the house (z 7, range under 9) only the charging ones hit wolves
            player.WaitFor(() => Wolves().Any(w => w._hp < w._property._hp && w._transform.position.z > 17f), 10f);
        }
        else player.WaitFor(() => wolves.All(w => w._isDeath), 8f);
        player.WaitFor(() => Play.The<IngameUIManager>()._canComboCountAdd, 40f);      // the charging soldiers fight on the way
        // When the skill ends, the charging soldiers' slots are cleared.
        Assert.All(stage._soldiers.Skip(5), Assert.Null);
        Assert.DoesNotContain("SkillBtn", player.Run(Gauge));
        Play.NoErrors();
    }
}
