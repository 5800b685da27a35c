/*
 * Follows a new player through tutorial missions 1 to 5 by tapping the teaching masks and
 * dialogues, and checks after each step the mission states, money, scroll position and the items
 * granted. The second test checks the order rule: CheckHasMissions names the next mission once the
 * previous one's state is set, and gives 0 after the fifth.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class TutorialTests
{
    const string T = "UI Root/UI_Teaching(Clone)", C = TestGame.Common;

    /// <summary>
    /// Returns the states of missions 1 to 5 in order, for comparing with arrays such as
    /// {1,1,0,0,0}.
    /// </summary>
    static byte[] States() { return Enumerable.Range(1, 5).Select(m => GameMain.Inst.GetMissionSaveData((ushort)m).State).ToArray(); }

    static MissionData M(ushort id) { return DataTableManager.GetMissionData(id); }

    // Lets the line finish typing, notes it, then taps the dialogue through.
    static string Says(Player p)
    {
        // Three seconds let the typed line finish, so the label holds the whole line.
        p.Step(3f);
        string line = TestGame.Label(C + "/Dialog/_TextContent");
        TestGame.ReadDialogue(p);
        return line;
    }

    /// <summary>
    /// Clicks the Event of mask number mask in teaching step step.
    /// </summary>
    static void Mask(Player p, int step, int mask) { p.Do("click \"" + T + "/Step_" + step + "/Mask" + mask + "/Event\""); }

    [Fact]
    public void TutorialWalksMissionsOneToFiveInOrder()
    {
        Player p = TestGame.NewPlayer();
        int money = GameMain.saveData.Money;
        Assert.StartsWith(First(M(1).Dialog1), Says(p));
        // Mission 1 pays 50 coins.
        Assert.Equal(money + 50, GameMain.saveData.Money);
        Assert.Equal(new byte[] { 1, 0, 0, 0, 0 }, States());

        p.Do("click \"" + C + "\" CloseItemHint \"" + C + "/GetItemHint\"");
        Assert.StartsWith(First(M(2).Dialog1), Says(p));
        for (int i = 1; i <= 3; i++) Mask(p, 2, i);
        Assert.StartsWith(First(M(2).Dialog2), Says(p));
        Mask(p, 2, 4);
        Assert.True(UI_Stage.Inst.IsStart);
        // Starting the stage from the last mask spends the first stage's price.
        Assert.Equal(money + 50 - UI_Stage.Inst.sDataList[0].Price, GameMain.saveData.Money);
        Assert.Equal(new byte[] { 1, 1, 0, 0, 0 }, States());

        p.Do("click \"UI Root/UI_Stage\" ExitCatch \"UI Root/UI_Stage/Exit\"");
        Yes(p);
        p.Do("click \"" + TestGame.Main + "\" CloseStagePanel \"" + TestGame.Main + "/StagePanel/Close\"");
        Menu(p, 2);
        Assert.StartsWith(First(M(3).Dialog1), Says(p));
        Mask(p, 3, 1);
        Assert.True(UI_Items.Inst.gameObject.activeSelf);
        Mask(p, 3, 2);
        Yes(p);
        Assert.Equal(new byte[] { 1, 1, 1, 0, 0 }, States());
        Assert.StartsWith(First(M(3).Dialog2), Says(p));

        p.Do("click \"UI Root/UI_Items\" Close");
        Assert.StartsWith(First(M(4).Dialog1), Says(p));
        p.Step(1f);
        // Mission 4 scrolls the town to x -2437 before its mask is tapped.
        Assert.Equal(new Vector3(-2437, -164, 0), UI_Main.Inst._scrollView.transform.localPosition);
        Mask(p, 4, 1);
        Assert.Equal(new byte[] { 1, 1, 1, 1, 0 }, States());
        TestGame.ReadDialogue(p);
        Yes(p);
        // Accepting mission 4 unlocks NPC 202 at level 1.
        Assert.Equal(1, GameMain.Inst.GetNpcLv(202).v1);

        TestGame.ReadDialogue(p);
        Assert.StartsWith(First(M(5).Dialog2), Says(p));
        // Mission 5 scrolls back to x 3 and grants item 4001.
        Assert.Equal(new Vector3(3, -164, 0), UI_Main.Inst._scrollView.transform.localPosition);
        Assert.True(ItemManager.CheckHasItem(4001));
        p.Do("click \"" + C + "\" CloseItemHint \"" + C + "/GetItemHint\"");
        Assert.StartsWith(First(M(5).Dialog3), Says(p));
        // After the last dialogue the teaching screen is gone, and the saved states of all five
        // missions read 1.
        Assert.Null(UI_Teaching.Inst);
        Assert.All(SaveLoadData.LoadDataJ().missionSaves.Where(m => m.ID <= 5), m => Assert.Equal(1, m.State));
    }

    [Fact]
    public void EachMissionStartsOnlyAfterThePreviousIsAccepted()
    {
        TestGame.Boot();
        // A fresh boot with no missions done offers mission 1, and mission 3 is not active.
        Assert.Equal(1, UI_Teaching.CheckHasMissions());
        Assert.False(GameMain.Inst.GetMissionSaveData(3).CheckActive());
        for (ushort m = 1; m <= 5; m++)
        {
            GameMain.Inst.GetMissionSaveData(m).SetState(1);
            Assert.False(GameMain.Inst.GetMissionSaveData(m).CheckActive());
            // Setting mission m leaves it inactive and makes m+1 the next mission, or 0 after
            // mission 5.
            Assert.Equal(m < 5 ? m + 1 : 0, UI_Teaching.CheckHasMissions());
        }
    }
}
