/*
 * Checks persistence by booting on a fresh data directory, changing state, then booting again from
 * the same directory and comparing. State flattens name, money, items, stage dolls, house levels
 * and timers, and NPC levels into one string, so a field lost on reload changes the comparison.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class SaveTests
{
    static string State()
    {
        GameMain g = GameMain.Inst;
        return string.Join("|", GameMain.saveData.PlayerName, GameMain.saveData.Money,
            string.Join(",", g.ItemPack.Values.Select(i => i.Uid + ":" + i.Id + "x" + i.Amount)),
            string.Join(",", g.StageSaves.Values.Select(s => s.ID + ":" + string.Join(" ", s.dolls))),
            string.Join(",", g.HouseSaves.Values.Select(h => h.ID + ":" + h.Home_Lv + ":" + h.Ticks)),
            string.Join(",", g.NpcLv.Values.Select(n => n.ID + ":" + n.v1)));
    }

    [Fact]
    public void QuitAndRestartKeepNameMoneyItemsStagesHousesAndNpcLevels()
    {
        string dir = TestGame.NewDataDir();
        Player p = TestGame.Town(null, dir);
        GameMain.Inst.AddMoney(5000, false);
        int money = GameMain.saveData.Money;
        AddButton(p, "Scene1");
        Yes(p);
        TestGame.ReadDialogue(p);
        Assert.Equal(1, GameMain.Inst.GetNpcLv(202).v1);
        Assert.True(GameMain.saveData.Money < money);
        Give(1001, 2);
        // At least one stage must hold dolls so the stage part of State has content to compare.
        Assert.Contains(GameMain.Inst.StageSaves.Values, s => s.dolls.Length > 0);
        string before = State();
        // The quit command returns false; EngineHost.Quit then ends the session before Boot
        // reloads from dir.
        Assert.False(p.Do("quit"));
        EngineHost.Quit();
        TestGame.Boot(null, dir);
        Assert.Equal(before, State());
    }

    [Fact]
    public void NewDayResetsBellCountSameDayKeepsIt()
    {
        string dir = TestGame.NewDataDir();
        TestGame.Boot(null, dir, 0);
        GameMain.saveData.BellCount = 3;
        // When DayCheckTicks is today's midnight, BellCount survives a boot. When it is one day
        // earlier, the boot clears BellCount to 0 and stamps today.
        GameMain.saveData.DayCheckTicks = DateTime.Today.Ticks;
        GameMain.Inst.Save();
        TestGame.Boot(null, dir, 0);
        Assert.Equal(3, GameMain.saveData.BellCount);
        GameMain.saveData.DayCheckTicks = DateTime.Today.AddDays(-1).Ticks;
        GameMain.Inst.Save();
        TestGame.Boot(null, dir, 0);
        Assert.Equal(0, GameMain.saveData.BellCount);
        Assert.Equal(DateTime.Today.Ticks, GameMain.saveData.DayCheckTicks);
    }
}
