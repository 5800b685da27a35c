/*
 * Checks the event CG flow in town, through the event view, the neighbour list, the album and the
 * ending. Each test sets NPC progress values on GameMain directly, then clicks and taps the views
 * as a player would. Row reads a grid child by index, and TapRow turns a list row into a tap at
 * its world position.
 */
using System;
using UnityEngine;
using Xunit;
using static TestGame;

public class AlbumTests
{
    const string Events = "UI Root/UI_Events", List = "UI Root/UI_CharacterList", Album = "UI Root/UI_Album", Ending = "UI Root/UI_Ending";

    /// <summary>
    /// The date is built without zero padding, matching the text expected in the album cell and in
    /// NPC 202's v4.
    /// </summary>
    static string Today() { DateTime now = DateTime.Now; return now.Year + "/" + now.Month + "/" + now.Day; }

    static Transform Row(string view, string grid, int i) { return GameObject.Find(view + "/" + grid).transform.GetChild(i); }

    // Taps the character list on row i.
    static void TapRow(Player p, int i) { TapAt(p, Row(List, "_Grid", i).position, List); }

    [Fact]
    public void SeenEventCgShowsInTheNeighborListAndAlbum()
    {
        Player p = NpcTests.Town();
        // Setting v2 to 1 makes the event icon below active, and viewing the event raises it to 2.
        GameMain.Inst.GetNpcLv(205).v2 = 1;
        for (int i = 0; i < 5; i++) p.Do("key RightArrow");
        string ev = TestGame.Main + "/Scroll View/Grid/Scene5/House/Bell_1/Event";
        Assert.True(TestGame.Active(ev));
        p.Do("click \"" + ev + "\" ClickEvent");
        Assert.False(TestGame.Active(ev));
        Assert.True(NpcTests.Open("UI_Events"));
        Assert.Same(Resources.Load("Texture/cg_205"), GameObject.Find(Events + "/Panel/Out/Texture").GetComponent<UITexture>().mainTexture);
        Assert.Equal(S(19205), TestGame.Label(Events + "/Panel/Label"));
        Assert.Equal(2, GameMain.Inst.GetNpcLv(205).v2);
        p.Do("click \"" + Events + "\" Close");
        p.Do("click \"" + TestGame.Main + "\" ClickNpc");
        Assert.Equal(S(19522), Row(List, "_Grid", 3).Find("Content").GetComponent<UILabel>().text);
        Assert.False(Row(List, "_Grid", 3).Find("Lock").gameObject.activeSelf);
        Assert.True(Row(List, "_Grid", 2).Find("Lock").gameObject.activeSelf);
        p.Do("click \"" + List + "\" Close");
        p.Do("click \"" + TestGame.Main + "\" CkickAlbum");
        Transform cell = Row(Album, "_grid", 3);
        Assert.Same(Resources.Load("Texture/cg_205"), cell.Find("Texture").GetComponent<UITexture>().mainTexture);
        Assert.Equal(Today(), cell.Find("Content").GetComponent<UILabel>().text);
        // Cells for CGs not yet seen show ? ? ? with their texture hidden, and the ending cell
        // stays hidden here.
        Assert.Equal("? ? ?", Row(Album, "_grid", 0).Find("Content").GetComponent<UILabel>().text);
        Assert.False(Row(Album, "_grid", 0).Find("Texture").gameObject.activeSelf);
        Assert.False(TestGame.Active(Album + "/Panel/Scroll View/Grid/Ending"));
    }

    [Fact]
    public void ListShowsLockedNpcsDarkAndOnlySeenCgsAndAganiEventUnlocksAtani()
    {
        Player p = NpcTests.Town();
        GameMain.Inst.GetNpcLv(207).v2 = 1;
        for (int i = 0; i < 7; i++) p.Do("key RightArrow");
        p.Do("click \"" + TestGame.Main + "/Scroll View/Grid/Scene7/House/Agani/Event\" ClickEvent");
        // Viewing the Agani event, set pending on NPC 207, marks NPC 208's v2 as 2.
        Assert.Equal(2, GameMain.Inst.GetNpcLv(208).v2);
        p.Do("click \"" + Events + "\" Close");
        // Zeroing NPC 211's v1 is what turns row 9 black, while row 0 stays white.
        GameMain.Inst.GetNpcLv(211).v1 = 0;
        p.Do("click \"" + TestGame.Main + "\" ClickNpc");
        Assert.Equal(Color.black, Row(List, "_Grid", 9).Find("Pic").GetComponent<UISprite>().color);
        Assert.Equal(Color.white, Row(List, "_Grid", 0).Find("Pic").GetComponent<UISprite>().color);
        Assert.False(Row(List, "_Grid", 6).Find("Lock").gameObject.activeSelf);
        // Row 0 must give hint 2161 instead of an event, while row 6, unlocked by the Agani event,
        // opens text 19208.
        TapRow(p, 0);
        Assert.False(NpcTests.Open("UI_Events"));
        Assert.Equal(S(2161), FloatHint());
        TapRow(p, 6);
        Assert.True(NpcTests.Open("UI_Events"));
        Assert.Equal(S(19208), TestGame.Label(Events + "/Panel/Label"));
    }

    [Fact]
    public void EndingIsRefusedWhileACgIsUnseenAndPlaysThroughOnceAllAre()
    {
        Player p = NpcTests.Town();
        UI_Album album = GameMain.Inst.LoadUIPrefab(UIMember.UI_Album).GetComponent<UI_Album>();
        // cha_def is read from a freshly loaded album prefab. Every NPC in it is marked 2 except
        // 211, so the first ending click is refused with hint 2191.
        foreach (ushort id in album.cha_def) GameMain.Inst.GetNpcLv(id).v2 = 2;
        GameMain.Inst.GetNpcLv(211).v2 = 1;
        p.Do("click \"" + TestGame.Main + "\" CkickAlbum");
        p.Do("click \"" + Album + "\" ClickEnding");
        Assert.Equal(S(2191), FloatHint());
        Assert.False(GameMain.Inst.UIInst.ContainsKey("UI_Ending"));
        GameMain.Inst.GetNpcLv(211).v2 = 2;
        p.Do("click \"" + TestGame.Main + "\" CkickAlbum");
        Assert.True(TestGame.Active(Album + "/Panel/Scroll View/Grid/Ending"));
        // Reopening the album once every CG is at 2 stores today's date in NPC 202's v4.
        Assert.Equal(Today(), GameMain.Inst.GetNpcLv(202).v4);
        p.Do("click \"" + Album + "\" ClickEnding");
        Assert.True(TestGame.Active(Ending + "/Op"));
        Assert.Equal(S(2190), TestGame.Label(Ending + "/Op/Scroll View/Staring"));
        Assert.Equal("e_011_body", GameObject.Find(Ending + "/moveplayer/playerInst/Root/Body").GetComponent<UISprite>().spriteName);
        p.Do("click \"" + Ending + "\" ChangeToEd");
        Assert.False(TestGame.Active(Ending + "/Op"));
        Assert.True(TestGame.Active(Ending + "/Ed"));
        Assert.False(TestGame.Active(Ending + "/Ed/Text"));
        // AfterEdMask reveals Ed/Text, and AfterWriter followed by a click on Col removes
        // UI_Ending from UIInst.
        p.Do("click \"" + Ending + "\" AfterEdMask");
        Assert.True(TestGame.Active(Ending + "/Ed/Text"));
        p.Do("click \"" + Ending + "\" AfterWriter");
        p.Do("click \"" + Ending + "/Col\"");
        Assert.False(GameMain.Inst.UIInst.ContainsKey("UI_Ending"));
    }
}
