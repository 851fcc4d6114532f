using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BossTests
{
    readonly ITestOutputHelper _out;
    public BossTests(ITestOutputHelper o) { _out = o; }

    static GamePlayer Veteran(int wave)
    {
        string data = Play.NewDataDir();
        Play.Guest(data);
        Play.The<FireBaseDatabaseManager>().SetTutorialIndex(5);
        Play.The<FireBaseDatabaseManager>().SetCurrentWave(wave);
        Play.The<GameManager>().SavePlayInfo();
        return Play.Guest(data);
    }

    [Fact]
    public void Scratch()
    {
        GamePlayer player = Veteran(int.Parse(Environment.GetEnvironmentVariable("BOSSWAVE") ?? "2"));
        player.Run("click Lobby Root/BottomPanel/Button/StartButton");
        for (int i = 0; i < 40; i++)
        {
            player.Run("wait 0.5");
            StageManager s = Play.The<StageManager>();
            if (s != null && s._gameStatus == GAME_STATUS.INSTANT_ITEM) { s.EndInstantItemPopup(); break; }
        }
        for (int i = 0; i < int.Parse(Environment.GetEnvironmentVariable("BOSSN") ?? "120"); i++)
        {
            player.Run("wait 0.5");
            StageManager s = Play.The<StageManager>();
            if (Environment.GetEnvironmentVariable("BOSSKILL") != null)
                foreach (CWolf x in s._currentWolf.Values.ToArray()) if (!x._isBoss && !x._isDeath && x._status != STATUS.THROW_BOSS) x.SetDamage(1000, true, false, null, 10f, true);
            string w = string.Join(" | ", UnityEngine.Object.FindObjectsOfType<CWolf>().Where(x => x.gameObject.activeSelf).Select(x => x.name + (x._isBoss ? "B" : "") + " " + x._status + " hp" + x._hp + " z" + x.transform.position.z.ToString("0.0") + " x" + x.transform.position.x.ToString("0.0")));
            _out.WriteLine(i * 0.5 + " " + s._gameStatus + " warn=" + s._isBossWarningDelay + " " + w + " house=" + s._player._hp + " ice=" + BossSkillManager._bossIce + " coin=" + s._coin + " bosskill=" + s._wolfKillBossCount);
            if (Environment.GetEnvironmentVariable("BOSSSHOW") != null && i % 4 == 0) _out.WriteLine(player.Run("show Ingame Root"));
        }
        _out.WriteLine(string.Join("\n", EngineHost.Errors));
    }
}
