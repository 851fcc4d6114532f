// Jobs J35, J36: aim, charge and throw the equipped weapon (TouchManager); hits, damage and kills (coins, counts).
using System.Linq;
using UnityEngine;
using Xunit;

public class ThrowTests
{
    // A guest past the tutorials with weapon `weaponId` equipped (the save set through the game's setters, then the game
    // started again on it), in the running wave 1; `wolfHp` > 0 gives its wolves that HP (in the stage's wolf table).
    static GamePlayer InWave(int weaponId, float wolfHp = 0)
    {
        string data = Play.NewDataDir();
        Play.Guest(data);
        FireBaseDatabaseManager db = Play.The<FireBaseDatabaseManager>();
        // Index 5 is what the end or skip of Tutorial 5 saves, so no tutorial holds back the wave.
        db.SetTutorialIndex(5);
        // The weapon is made owned before it is equipped.
        db.SetPurchaseWeapon(weaponId);
        db.SetWeaponId(weaponId);
        // Writes the changed save before the new start below reads it; without this the new
        // session would start from the old save.
        Play.The<GameManager>().SavePlayInfo();
        GamePlayer player = Play.Start(data);
        player.Run("wait 3", "click Lobby Root/BottomPanel/Button/StartButton");
        // The HP must reach the wolf table after the StageManager has loaded it but before the
        // wave spawns wolves, hence the poll here and the long wait only after it.
        if (wolfHp > 0)
        {
            while (Play.The<StageManager>() == null || Play.The<StageManager>()._wolfProperty == null) player.Run("wait 0.1");
            WOLF_PROPERTY wolf01 = Play.The<StageManager>()._wolfProperty["wolf01"];
            // The entry is read out, changed and stored back, so the table holds the new HP
            // whether WOLF_PROPERTY is a value or a reference type.
            wolf01._hp = wolfHp;
            Play.The<StageManager>()._wolfProperty["wolf01"] = wolf01;
        }
        player.Run("wait 16");
        return player;
    }

    // The wolf nearest the house, and a press on the ground `ahead` units in front of it (where it walks to meanwhile).
    static CWolf NearestWolf()
    {
        // The house lies towards lower z, so the smallest z is the nearest wolf. Dead ones are
        // left out, and First throws if none is alive.
        return Object.FindObjectsOfType<CWolf>().Where(w => !w._isDeath).OrderBy(w => w.transform.position.z).First();
    }

    static string PressOn(CWolf wolf, float ahead)
    {
        // Subtracting on z moves the press towards the house, in front of the wolf.
        Vector3 s = Play.The<StageManager>()._mainCamera.WorldToScreenPoint(wolf.transform.position - new Vector3(0, 0, ahead));
        // InvariantCulture keeps the command free of local number formats; {0:0} rounds to whole
        // pixels.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "press {0:0} {1:0}", s.x, s.y);
    }

    static int ThrownWeapons()
    {
        // Only active weapons count, so ones no longer in flight drop out.
        return Object.FindObjectsOfType<CWeapon>().Count(w => w.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AThrowAtAWolfKillsItAndPaysItsCoins()
    {
        GamePlayer player = InWave(11);     // the plunger: one throw kills a wave-1 wolf, and it sticks in it
        CWolf wolf = NearestWolf();
        string remain = player.Run("show Ingame Root/TopPanel/Wolf/Label");
        player.Run(PressOn(wolf, 0));
        Assert.Contains("FEEDBACK(Clone)  sprite=touch", player.Run("show Ingame Root/HUD"));
        Assert.Contains("guage  screen=", player.Run("show DestPoint/AIM(Clone)"));

        player.Run("wait 0.2", "release");
        DeathMesh mesh = null;
        // The assignment inside the lambda keeps the first active DeathMesh for the checks below;
        // it is polled every 0.05 s for up to 1 s.
        player.WaitFor(() => (mesh = Object.FindObjectsOfType<DeathMesh>().FirstOrDefault(d => d.gameObject.activeInHierarchy)) != null, 1f, 0.05f);
        Assert.All(mesh._rigidBody, p => Assert.InRange(p.velocity.z, -1f, 1f));    // its pieces burst up where it fell
        player.Run("wait 0.7");
        Assert.True(wolf._isDeath);
        Assert.Contains("EYE(Clone)", player.Run("show"));
        player.Run("wait 3");
        StageManager stage = Play.The<StageManager>();
        Assert.Equal(1, stage._wolfKillCount);
        Assert.Equal(10, stage._coin);                 // the Gray Wolf's gold
        Assert.Contains("\"10\"", player.Run("show Ingame Root/CoinPanel/Label"));
        Assert.NotEqual(remain, player.Run("show Ingame Root/TopPanel/Wolf/Label"));
        Play.NoErrors();
    }

    [Fact]
    public void AThrownLogRollsOnThenBreaksIntoBitsThatBurstUpWhereItBroke()
    {
        GamePlayer player = InWave(3);
        player.Run("press 640 450", "wait 0.2", "release");
        Log log = Object.FindObjectsOfType<Log>().Single(l => l.gameObject.activeInHierarchy);
        player.WaitFor(() => log._bits[0].activeSelf, 5f, 0.05f);
        Assert.All(log._throwMeshs, b => Assert.InRange(b.velocity.z, -3f, 3f));
        Play.NoErrors();
    }

    [Fact]
    public void FullChargeDealsTheExtraDamage()
    {
        GamePlayer player = InWave(1);      // the stone: atk 10, a wave-1 wolf has 20 HP
        StageManager stage = Play.The<StageManager>();
        float atk = stage._player.GetBallProperty._atk;

        CWolf wolf = NearestWolf();
        player.Run(PressOn(wolf, 5), "wait 1.4");      // held past the pig's charging time
        Assert.Equal(1f, Play.The<TouchManager>()._powerGuage);
        Assert.Contains("completeLoop", player.Run("show DestPoint/AIM(Clone)"));
        Assert.Contains("fullCharge", player.Run("show ObjectPosition/FirePos"));
        player.Run("release", "wait 1");
        // 20 is a wave-1 wolf's HP, so this is the damage dealt.
        float full = 20 - wolf._hp;
        // Damage is atk times a factor from 0.95 to 1.06 plus _addDamage, rounded up. For example,
        // atk 10 with an _addDamage of 1 gives 20 to 21.
        Assert.InRange(full, Mathf.Ceil(atk * (0.95f + stage._addDamage)), Mathf.Ceil(atk * (1.06f + stage._addDamage)));
        Assert.Contains("\"" + full + "\"", player.Run("show Ingame Root/HUD"));
        Assert.True(wolf._isDeath);

        wolf = NearestWolf();
        // The wait first lets the stone's shot delay pass.
        player.Run("wait 1", PressOn(wolf, 2), "wait 0.2", "release", "wait 1");
        float normal = 20 - wolf._hp;         // a plain hit, or now and then a critical one (x5)
        // A critical is five times a plain hit, so its lower bound is 0.95 × 5 = 4.75 × atk, which
        // is 48 for atk 10.
        Assert.True(normal >= Mathf.Ceil(atk * 0.95f) && normal <= Mathf.Ceil(atk * 1.06f) || normal >= Mathf.Ceil(atk * 4.75f), "normal hit " + normal);
        Play.NoErrors();
    }

    [Fact]
    public void AFullChargeKnocksAWolfThatLivesThroughItBackAndAPlainHitDoesNot()
    {
        // 100 HP lets the wolf live through both hits.
        GamePlayer player = InWave(1, 100);
        CWolf wolf = NearestWolf();
        player.Run(PressOn(wolf, 2), "wait 0.2", "release");
        // A plain hit must give no backward step at all.
        Assert.Equal(0f, Backward(player, wolf));
        Assert.True(wolf._hp < 100);

        wolf = NearestWolf();
        player.Run(PressOn(wolf, 5), "wait 1.4", "release");
        Assert.True(Backward(player, wolf) > 0.2f);
        Assert.False(wolf._isDeath);
        Play.NoErrors();
    }

    // How far the wolf moves away from the house over the next 2 s.
    static float Backward(GamePlayer player, CWolf wolf)
    {
        float back = 0;
        // 20 steps of 0.1 s make the 2 s.
        for (int i = 0; i < 20; i++)
        {
            float z = wolf.transform.position.z;
            player.Run("wait 0.1");
            // Only steps away from the house count, so walking towards it does not cancel the
            // knockback.
            back += Mathf.Max(0, wolf.transform.position.z - z);
        }
        return back;
    }

    [Fact]
    public void ReleaseThrowsOnlyAfterTheShotDelayAndOnlyWhileTouchIsOn()
    {
        GamePlayer player = InWave(1);
        TouchManager touch = Play.The<TouchManager>();
        player.Run("press 640 450", "wait 0.1", "release");
        Assert.Equal(1, ThrownWeapons());

        // This press follows the last throw at once, inside the delay.
        player.Run("press 640 450", "release");         // within the stone's 0.5 s delay: the aim goes, nothing flies
        Assert.Equal(1, ThrownWeapons());
        Assert.Null(touch._aim);
        Assert.Null(GameObject.Find("DestPoint/AIM(Clone)"));

        touch.SetCanTouch(false);
        // The wait clears the shot delay, so only the touch flag can stop this throw.
        player.Run("wait 1", "press 640 450");
        Assert.Null(GameObject.Find("DestPoint/AIM(Clone)"));
        // Counted after the press, since the earlier weapon may land and drop out of the count in
        // between.
        int flying = ThrownWeapons();
        player.Run("release");
        Assert.Equal(flying, ThrownWeapons());
        Play.NoErrors();
    }
}
