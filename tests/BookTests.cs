/*
 * Each test starts the game through TestGame, drives it with Player commands and frame steps, then
 * reads labels, active flags and save data. The dialogue checks depend on typing over frames: a
 * first tap completes the shown line, the next empties the box for the following line, and a tap
 * on the last line closes the box and runs its finish. The book is opened from the claw machine
 * right after one doll has gone into the hole, so a single cell is coloured.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// The dialogue box (DialogueProcess) and the collection book (UI_Illas, Illas_items), as the player drives them.
public class BookTests
{
    const string Common = TestGame.Common, Dialog = TestGame.Common + "/Dialog", SP = TestGame.Main + "/StagePanel", Book = "UI Root/UI_Illas";

    /// <summary>
    /// Reads the text label as drawn now, so while a line is still being typed it holds only a
    /// leading part of that line.
    /// </summary>
    static string Text() { return TestGame.Label(Dialog + "/_TextContent"); }

    /// <summary>
    /// A dialogue tap is sent as a click to the box's OnBackClicked handler, not as a pointer
    /// press.
    /// </summary>
    static void Tap(Player p) { p.Do("click \"" + Dialog + "\" OnBackClicked"); }

    // A cell is tapped by pressing on it, the book's panel click, then the release.
    static void Tap(Player p, Illas_items cell) { TapAt(p, cell.transform.position, Book); }

    [Fact]
    public void DialogueTypesTheLineATapShowsItAllTheNextGoesOnAndTheEndFinishes()
    {
        Player p = TestGame.Boot();
        // Creating a player named Alice and confirming it opens the first dialogue.
        p.Do("type \"" + TestGame.Login + "/CreateUser/Input\" Alice");
        p.Do("click \"" + TestGame.Login + "\" ClickConfirmName");
        Yes(p);
        p.Step(0.2f);
        string line = S(40041);
        Assert.Equal(S(19532), TestGame.Label(Dialog + "/_Name"));
        // Between 1 and one less than the full length: after 0.2 s typing has started but not
        // finished.
        Assert.InRange(Text().Length, 1, line.Length - 1);
        Assert.StartsWith(Text(), line);
        Tap(p);
        // The first tap shows the whole line at once, followed by one space.
        Assert.Equal(line + " ", Text());
        Tap(p);
        // The second tap empties the box; the next line is then typed in over the following 3 s.
        Assert.Equal("", Text());
        p.Step(3);
        Assert.Equal(S(40042), Text());
        Tap(p);
        Assert.False(TestGame.Active(Dialog));
        p.Step(1.5f); // the finish played the logo in, then started its fade-out
        Assert.Equal(0f, GameObject.Find(TestGame.Login + "/Logo").GetComponent<TweenAlpha>().to);
    }

    [Fact]
    public void DialogueFillsInItsReplaceStrAndRunsTheFinishOnce()
    {
        Player p = TestGame.Boot();
        int done = 0;
        DialogueProcess.Inst.ReplaceStr = "[FFFF00]Bear[-]";
        DialogueProcess.Inst.ShowDialogue(25, () => done++);
        // The regex matches a '[' with no ']' after it; it is checked after each of 40 zero-length
        // frames, the step running as the loop's increment.
        for (int i = 0; i < 40; i++, p.Step(0)) Assert.DoesNotMatch(@"\[[^\]]*$", Text()); // colour tags appear whole
        Assert.Equal(S(40251).Replace("%v", "[FFFF00]Bear[-]"), Text());
        Tap(p);
        Tap(p);
        Assert.Equal(1, done);
        // Shown again without setting ReplaceStr, %v is filled with nothing, so the earlier value
        // does not carry over.
        DialogueProcess.Inst.ShowDialogue(25);
        p.Step(3);
        Assert.Equal(S(40251).Replace("%v", ""), Text());
    }

    [Fact]
    public void BookShowsTheCaughtDollInColourPaysTenCoinsOnceAndReturnsToTheMachine()
    {
        Player p = TestGame.Town();
        p.Do("click \"" + TestGame.Main + "\" ClickGo");
        TapAt(p, SP + "/_Grid/Stage", SP);
        p.Do("click \"" + SP + "\" EnterStageInfo");
        Transform doll = MachineMain.Inst._DollsPool.GetChild(0);
        ushort id = doll.GetComponent<DollInst>().ID;
        // The contact is between the hole and the doll's copy, found by the name of the doll's
        // first child.
        p.Do("contact \"MachineMain(Clone)/Hole\" \"MachineMain(Clone)/Dolls/_DollCopy(Clone)/" + doll.GetChild(0).name + "\"");
        p.Do("click \"" + Common + "\" CloseDollHint");
        p.Do("click \"UI Root/UI_Stage\" ShowIllas");
        Assert.True(TestGame.Active(Book));
        Assert.False(MachineMain.Inst.gameObject.activeSelf);
        Illas_items[] cells = GameObject.Find(Book + "/Scroll View/Grid").transform.GetComponentsInChildren<Illas_items>();
        Illas_items got = cells.Single(c => c.ID == id), other = cells.First(c => c.ID != id);
        Assert.Equal(6, cells.Length);
        Assert.Equal(Color.white, got._Pic.color);
        Assert.True(got._New.activeSelf);
        // Every other cell is black with no New mark.
        Assert.All(cells.Where(c => c != got), c => { Assert.Equal(Color.black, c._Pic.color); Assert.False(c._New.activeSelf); });
        Assert.Contains("[color 000000FF]", Player.Show(Book + "/Scroll View/Grid/" + other.name));
        Assert.DoesNotContain("[color", Player.Show(Book + "/Scroll View/Grid/" + got.name));
        int money = GameMain.saveData.Money;
        Tap(p, got);
        Tap(p, got);
        // Two taps on the caught cell add 10 coins in all.
        Assert.Equal(money + 10, GameMain.saveData.Money);
        Assert.Equal("[FFFF00]" + S(2019) + " 10", FloatHint());
        Tap(p, other);
        Assert.Equal(S(2092), Hint());
        p.Do("click \"" + Book + "\" Close");
        Assert.False(TestGame.Active(Book));
        Assert.True(MachineMain.Inst.gameObject.activeSelf);
        p.Do("click \"UI Root/UI_Stage\" ShowIllas");
        // After closing and reopening, the New mark stays off and no further coins are paid.
        Assert.False(got._New.activeSelf);
        Assert.Equal(money + 10, GameMain.saveData.Money);
    }
}
