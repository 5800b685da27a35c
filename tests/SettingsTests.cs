/*
 * Exercises the settings screen: language, rename, volumes, and uploading to a server with
 * password changes. Upload opens menu 4, sends the upload, and waits until the hint shows the text
 * built by Account; SocialTests reuses it. Each change is checked live and again after a Boot from
 * the persistent data path, so every setting must survive a reload.
 */
using System;
using UnityEngine;
using Xunit;
using static TestGame;

public class SettingsTests
{
    const string Set = "UI Root/UI_Settings";

    internal static void Upload(Player p)
    {
        Menu(p, 4);
        p.Do("click \"" + Set + "\" ClickUpload");
        Yes(p);
        // Until waits in real time because the reply arrives asynchronously; the hint must hold
        // the current Pwd.
        SocialTests.Until(p, () => Hint() == Account(GameMain.saveData.Pwd));
    }

    static string Account(string pwd)
    {
        // The UID is formatted with N0, which adds group separators and no decimals under the
        // current culture, for example 1,234,567.
        return S(2068).Replace("%a", GameMain.saveData.UID.ToString("N0")).Replace("%b", pwd);
    }

    [Fact]
    public void LanguageSwitchChangesTheTownText()
    {
        Player p = TestGame.Town();
        string town = TestGame.Main + "/Status/Info/Town", english = TestGame.Label(town);
        Menu(p, 4);
        // Toggle 0 of the language group is passed as the clicked object. LanguageSet becomes 0,
        // and the town label then shows 2053 with the rate times 100 to two places, for example
        // 0.1234 gives 12.34.
        p.Do("click \"" + Set + "\" SetLanguage \"" + Set + "/Panel/Lan/ToggleGroup/0\"");
        p.Do("click \"" + Set + "\" Close");
        Menu(p, 2);
        Assert.Equal(0, GameMain.saveData.LanguageSet);
        Assert.Equal(S(2171), TestGame.Label(TestGame.Common + "/Menus/Grid/0/Label"));
        Assert.NotEqual(english, TestGame.Label(town));
        Assert.Equal(S(2053).Replace("%v", (GameMain.Inst.GetEvaRateValue() * 100f).ToString("0.00")), TestGame.Label(town));
        // Booting from the same path proves that the choice was saved.
        TestGame.Boot(null, EngineHost.PersistentDataPath);
        Assert.Equal(0, GameMain.saveData.LanguageSet);
    }

    [Fact]
    public void RenameRefusesBadCharactersVolumesApplyAndPasswordNeedsAnUpload()
    {
        Player p = TestGame.Town();
        Menu(p, 4);
        // Before any upload, the password button only shows hint 2069 and leaves ChPwd hidden.
        p.Do("click \"" + Set + "\" ClickPwd");
        Assert.Equal(S(2069), Hint());
        Assert.False(TestGame.Active(Set + "/ChPwd"));
        // A name containing ; is refused with 2015, and the name stays Tester.
        p.Do("type \"" + Set + "/Panel/Name/Input\" a;b");
        p.Do("click \"" + Set + "\" OnChangeName");
        Assert.Equal(S(2015), Hint());
        Assert.Equal("Tester", GameMain.saveData.PlayerName);
        p.Do("type \"" + Set + "/Panel/Name/Input\" Bob");
        p.Do("click \"" + Set + "\" OnChangeName");
        Assert.Equal("Bob", TestGame.Label(TestGame.Main + "/Status/Info/Name"));
        // Slider values are set directly, and each change handler is then clicked with its slider
        // passed as the argument.
        GameObject.Find(Set + "/Panel/Sound/Bgm").GetComponent<UISlider>().value = 0.25f;
        GameObject.Find(Set + "/Panel/Sound/Sound").GetComponent<UISlider>().value = 0.5f;
        p.Do("click \"" + Set + "\" OnBgmChange \"" + Set + "/Panel/Sound/Bgm\"");
        p.Do("click \"" + Set + "\" OnSoundChange \"" + Set + "/Panel/Sound/Sound\"");
        float played = -1;
        // The sound that plays between Close and reopening menu 4 records its volume, which must
        // equal the 0.5 setting.
        Action<AudioClip, float> onSound = (c, v) => played = v;
        EngineHost.SoundPlayed += onSound;
        p.Do("click \"" + Set + "\" Close");
        Menu(p, 4);
        EngineHost.SoundPlayed -= onSound;
        Assert.Equal(0.5f, played);
        Assert.Equal(0.25f, GameObject.Find("MainBGM").GetComponent<AudioSource>().volume);
        TestGame.Boot(null, EngineHost.PersistentDataPath);
        Assert.Equal("Bob", GameMain.saveData.PlayerName);
        Assert.Equal(0.25f, GameMain.saveData.BGM_Volume);
        Assert.Equal(0.5f, GameMain.saveData.Sound_Volume);
    }

    [Fact]
    public void UploadShowsTheAccountAndPasswordChangeChecksOldPasswordAndFormat()
    {
        string url;
        using (TestGame.StartServer(out url))
        {
            Player p = SocialTests.ServerTown(url);
            Upload(p);
            string pwd = GameMain.saveData.Pwd;
            Assert.EndsWith("Pwd:" + pwd, TestGame.Label(Set + "/Panel/Account/Info"));
            p.Do("click \"" + Set + "\" ClickPwd");
            Assert.True(TestGame.Active(Set + "/ChPwd"));
            // wrong always differs from pwd. Each case gives the old password, the second new
            // entry and the expected hint: a letter in the old password gives 2073, mismatched new
            // entries give 2074, and a wrong old password gives 2076, and none of them changes
            // Pwd.
            string wrong = pwd == "111111" ? "222222" : "111111";
            foreach (var c in new[] { Tuple.Create("12a456", "123456", 2073u), Tuple.Create(pwd, "654321", 2074u), Tuple.Create(wrong, "123456", 2076u) })
            {
                p.Do("type \"" + Set + "/ChPwd/Old/Input\" " + c.Item1);
                p.Do("type \"" + Set + "/ChPwd/New1/Input\" 123456");
                p.Do("type \"" + Set + "/ChPwd/New2/Input\" " + c.Item2);
                p.Do("click \"" + Set + "\" ClickPwdUpload");
                string text = S(c.Item3);
                SocialTests.Until(p, () => Hint() == text);
                Assert.Equal(pwd, GameMain.saveData.Pwd);
            }
            // Only the old field is typed again. Both new fields still hold 123456 from the last
            // case, so this upload succeeds.
            p.Do("click \"" + Set + "\" ClickPwd");
            p.Do("type \"" + Set + "/ChPwd/Old/Input\" " + pwd);
            p.Do("click \"" + Set + "\" ClickPwdUpload");
            SocialTests.Until(p, () => GameMain.saveData.Pwd == "123456");
            Assert.Equal(Account("123456"), Hint());
        }
    }
}
