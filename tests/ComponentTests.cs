/*
 * Tests single components in small scenes built from text descriptions, plus a few flows driven
 * through the running game. Scene resets the engine before loading a description, and Frames
 * advances it in whole frames of Player.FrameTime, so timings come out in frame steps. Sound and
 * URL events are watched by hooking EngineHost events and unhooking them in finally, and
 * ResourcesRoot is put back the same way, so one test's setup does not reach the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class ComponentTests
{
    const string C = TestGame.Common, M = TestGame.Main;

    [Fact]
    public void ParticlesArePooledAndSoundsPlayAtTheSetVolumes()
    {
        List<string> heard = new List<string>();
        // Each sound becomes "clip@volume"; the invariant culture keeps the decimal point a '.'
        // whatever the machine's locale, so the strings compare as written.
        Action<AudioClip, float> hear = (clip, volume) => heard.Add(clip.name + "@" + volume.ToString(CultureInfo.InvariantCulture));
        EngineHost.SoundPlayed += hear;
        try
        {
            Player p = TestGame.Town();
            // The town's music is already playing at volume 0.5 once the town is reached.
            Assert.Contains("bgm_005@0.5", heard);
            GameMain.saveData.Money = 1000;
            // After the Scene1 add button is confirmed with 1000 coins on hand, the effect appears
            // under ParticleManager's P1001 folder.
            AddButton(p, "Scene1");
            Yes(p);
            Transform folder = ParticleManager.Inst.transform.Find("P1001");
            Assert.Equal(1, folder.childCount);
            Transform fx = folder.GetChild(0);
            Assert.Equal("P1001", fx.name);
            Assert.True(fx.gameObject.activeSelf);
            p.Step(1f);
            // One second on, the effect has turned itself off but stays in its folder for reuse.
            Assert.False(fx.gameObject.activeSelf);
            AddButton(p, "Scene2");
            Yes(p);
            // The second use brings back the same instance: the folder still holds one child and
            // that child is active again.
            Assert.Equal(1, folder.childCount);
            Assert.True(fx.gameObject.activeSelf);

            Transform other = ParticleManager.Inst.LoadParticle(1043, new Vector3(100, 200, 5));
            Assert.Equal("P1043", other.parent.name);
            // The instance sits under a folder named from the ID, and its z is set to 0 whatever z
            // was asked for.
            Assert.Equal(new Vector3(100, 200, 0), other.position);
            // ID 0 and an ID with no effect both give null.
            Assert.Null(ParticleManager.Inst.LoadParticle(0));
            Assert.Null(ParticleManager.Inst.LoadParticle(9999));

            Menu(p, 4);
            Assert.Equal("s_101@0.5", heard.Last());
            p.Do("slide \"UI Root/UI_Settings/Panel/Sound/Sound\" 0.25");
            // Moving a slider alone is not enough; the volume is taken when OnSoundChange or
            // OnBgmChange is called with that slider.
            p.Do("click \"UI Root/UI_Settings\" OnSoundChange \"UI Root/UI_Settings/Panel/Sound/Sound\"");
            p.Do("slide \"UI Root/UI_Settings/Panel/Sound/Bgm\" 0.75");
            p.Do("click \"UI Root/UI_Settings\" OnBgmChange \"UI Root/UI_Settings/Panel/Sound/Bgm\"");
            p.Do("click \"UI Root/UI_Settings\" Close");
            Menu(p, 2);
            // The next menu sound plays at the new 0.25, while the MainBGM source takes 0.75.
            Assert.Equal("s_101@0.25", heard.Last());
            Assert.Equal(0.75f, SoundManager.Inst.transform.Find("MainBGM").GetComponent<AudioSource>().volume);
        }
        finally { EngineHost.SoundPlayed -= hear; }
    }

    class Receiver : IResourceReceiver
    {
        /// <summary>
        /// Records every delivered resource in arrival order; name and tag are ignored.
        /// </summary>
        public readonly List<object> Got = new List<object>();
        public void ReceiverResource(string resourceName, int tag, object resource) { Got.Add(resource); }
    }

    [Fact]
    public void AMeshAskedForBeforeTheResourceCenterStartsLoadsAsTheMeshAndIsCached()
    {
        string root = EngineHost.ResourcesRoot, dir = TestGame.NewDataDir();
        Directory.CreateDirectory(Path.Combine(dir, "Mesh"));
        File.WriteAllText(Path.Combine(dir, "Mesh", "Box.prefab"), "Body: Collider2D\n"); // a model: a root object and its mesh
        File.WriteAllText(Path.Combine(dir, "Mesh", "Box.obj"), "");
        try
        {
            // Reset clears the engine before ResourcesRoot points at the new folder; finally
            // restores the old root.
            EngineHost.Reset();
            EngineHost.ResourcesRoot = dir;
            Receiver r = new Receiver();
            ResourceCenter.LoadMesh(r, "Box");
            // LoadMesh is called before InitialInstance, so the request waits and is answered only
            // once the center is running and frames pass.
            ResourceCenter.InitialInstance();
            Frames(0.2f);
            // Exactly one delivery, and it is a Mesh, not the prefab's root object.
            Assert.IsType<Mesh>(Assert.Single(r.Got));
            ResourceCenter.LoadMesh(r, "Box");
            Assert.Equal(2, r.Got.Count); // from the cache, at once
        }
        finally { EngineHost.ResourcesRoot = root; }
    }

    // A scene of its own, as a scene file would hold these components.
    static void Scene(string view)
    {
        // Reset drops everything loaded before, so each described scene starts empty. The
        // description lists objects as "Name: Component, ..." and sets fields as
        // "Name.Component.field = value", as in the strings below.
        EngineHost.Reset();
        EngineHost.LoadScene(view);
    }

    /// <summary>
    /// The count is seconds / FrameTime rounded to the nearest whole frame, so the time run can
    /// differ from seconds by up to half a frame; zero or less runs no frames.
    /// </summary>
    static void Frames(float seconds) { for (int i = (int)Math.Round(seconds / Player.FrameTime); i > 0; i--) EngineHost.Frame(Player.FrameTime); }

    /// <summary>
    /// Throws a NullReferenceException when no object has that path, since GameObject.Find then
    /// returns null.
    /// </summary>
    static T Get<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    [Fact]
    public void DebugConsoleShowsTheFilteredLogAndTheFpsClockSamples()
    {
        // Fps carries FPSDisplay with TFR on and SimpleFPSCal; Console carries an active DebugLog.
        Scene("Fps: FPSDisplay, SimpleFPSCal\nFps.FPSDisplay.TFR = true\nConsole: DebugLog\nConsole.DebugLog.DebugActive = true\n");
        DebugLog console = Get<DebugLog>("Console");
        console.LogClear();
        // timePassed is static, so it is zeroed here to measure this scene alone.
        XGUIAbstract.timePassed = 0;
        Frames(0.2f);
        // 60 is set as the target frame rate by the time 0.2 s have run.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0.2f, XGUIAbstract.timePassed, 3);
        Debug.Log("hello");
        Debug.LogWarning("careful");
        // Each entry is a newline, a colour tag and the message: white for Log, yellow for
        // warnings.
        Assert.Equal("\n[FFFFFF]hello\n[FFFF00]careful", console.logText.text);
        Assert.Equal(1f, console.scrollBar.value);
        console.ToggleLog();
        Debug.Log("hidden");
        Debug.LogError("broken");
        // After ToggleLog plain messages are left out, while errors still appear, in red.
        Assert.Equal("\n[FFFFFF]hello\n[FFFF00]careful\n[FF0000]broken", console.logText.text);
        console.LogClear();
        Assert.Equal("", console.logText.text);
        Frames(6.1f);
        // 6.3 s have run since the reset, yet timePassed is under 3 s, so it has been wound back
        // at least once.
        Assert.InRange(XGUIAbstract.timePassed, 0f, 2.99f);
        // The readout comes to about 30 per second.
        Assert.InRange(FpsReadout.Value, 29f, 31f);
    }

    // The readout SimpleFPSCal draws, sampled over its 3 s of fixed steps.
    class FpsReadout : XGUIAbstract { public static float Value { get { return framesPerSecond; } } }

    [Fact]
    public void CountSliderRepeatRunLabelAndShadeAnimateOverFrames()
    {
        // uiText names its own object, so TweenCount writes to the UILabel beside it.
        Scene("Score: UILabel, TweenCount\nScore.TweenCount.uiText = Score\nBar: UISlider\n");
        TweenCount count = Get<TweenCount>("Score");
        int finished = 0;
        count.OnCompleteEvent += () => finished++;
        count.Init();
        count.AddCount(100);
        Frames(1.6f);
        // Partway through, the label shows a count strictly between the start and 100.
        Assert.InRange(int.Parse(count.uiText.text), 1, 99);
        Frames(0.6f);
        Assert.Equal("100", count.uiText.text);
        // By 2.2 s the label reads 100, and two completions have been counted after Init and a
        // single AddCount.
        Assert.Equal(2, finished);
        count.AddCount(250);
        Frames(1.1f);
        Assert.Equal("250", count.uiText.text);
        UISlider bar = Get<UISlider>("Bar");
        bar.value = 0.2f;
        // Begins a 1 s tween of the slider from its current 0.2 to 0.8.
        TweenSlider.Begin(bar.gameObject, 1f, 0.8f);
        Frames(0.5f);
        // Halfway, the value lies between 0.4 and 0.6.
        Assert.InRange(bar.value, 0.4f, 0.6f);
        Frames(0.6f);
        Assert.Equal(0.8f, bar.value, 3);

        // MinTime and MaxTime both 2 fix RepeatTween's wait at 2 s. RunLabel writes into the Count
        // label, and ShadeFadeAlpha works on the Shade sprite's material.
        Scene("Blink: UISprite, TweenColor, RepeatTween\nBlink.RepeatTween.MinTime = 2\nBlink.RepeatTween.MaxTime = 2\nCount: UILabel, RunLabel\nCount.RunLabel._label = Count\nShade: SpriteRenderer, ShadeFadeAlpha\n");
        TweenColor blink = Get<TweenColor>("Blink");
        blink.to = new Color(1, 0, 0, 1);
        RunLabel run = Get<RunLabel>("Count");
        run.Play(0, 95);
        Frames(0.3f);
        Assert.InRange(int.Parse(run._label.text), 1, 94);
        Frames(1.2f);
        Assert.Equal("95", run._label.text);
        // Having reached 95 within 1.5 s, RunLabel turns itself off.
        Assert.False(run.enabled);
        Assert.False(blink.enabled);
        // At 1.5 s the colour tween is off and green is 0; a second later RepeatTween has started
        // it again and green is partway, between 0.3 and 0.7.
        Assert.Equal(0f, Get<UISprite>("Blink").color.g);
        Frames(1f);
        Assert.True(blink.enabled);
        Assert.InRange(Get<UISprite>("Blink").color.g, 0.3f, 0.7f);
        Material shade = Get<SpriteRenderer>("Shade").material;
        // After the frames run so far, _TintColor's alpha is near -1.5.
        Assert.InRange(shade.GetColor("_TintColor").a, -1.6f, -1.4f);
        GameObject shaded = GameObject.Find("Shade");
        shaded.SetActive(false);
        // Turning the object off and on sets the fade going again; 0.2 s later alpha is between
        // 0.7 and 0.9.
        shaded.SetActive(true);
        Frames(0.2f);
        Assert.InRange(shade.GetColor("_TintColor").a, 0.7f, 0.9f);
    }

    [Fact]
    public void TitleFadesAndANoticeIconShowsItsDialogueAndMayGiveItsItem()
    {
        Player p = TestGame.Town();
        // The title is shown 3 s after this menu tap and is gone by 7 s.
        Menu(p, 2);
        p.Step(3f);
        Assert.True(TestGame.Active(M + "/Title"));
        p.Step(4f);
        Assert.False(TestGame.Active(M + "/Title"));

        p.Do("click \"" + M + "\" ClickGo \"" + M + "/Status/Go\"");
        TapAt(p, M + "/StagePanel/_Grid/Stage", M + "/StagePanel");
        p.Do("click \"" + M + "/StagePanel\" EnterStageInfo");
        // Without Reset, LoadScene adds two PostEvents icons to the running UI_Stage, with IDs
        // 7002 and 7001.
        EngineHost.LoadScene("UI Root/UI_Stage/News: UISprite, PostEvents\nUI Root/UI_Stage/News.PostEvents.ID = 7002\nUI Root/UI_Stage/Gift: UISprite, PostEvents\nUI Root/UI_Stage/Gift.PostEvents.ID = 7001\n");
        p.Step(0.1f);
        p.Do("click \"UI Root/UI_Stage/News\"");
        // Tapping the news icon hides the machine while its dialogue plays.
        Assert.False(MachineMain.Inst.gameObject.activeSelf);
        p.Step(3f);
        // The dialogue shown is the one whose ID is ParmA of the EffData row 7002.
        ushort dialogue = (ushort)DataTableManager.GetEffDataData(7002).ParmA;
        Assert.StartsWith(First(dialogue), TestGame.Label(C + "/Dialog/_TextContent"));
        TestGame.ReadDialogue(p);
        // Reading the dialogue to its end brings the machine back, and no S(2136) question
        // follows.
        Assert.True(MachineMain.Inst.gameObject.activeSelf);
        string ask = S(2136);
        Assert.DoesNotContain(ask, Confirm());

        List<string> opened = new List<string>();
        Action<string> open = opened.Add;
        EngineHost.UrlOpened += open;
        try
        {
            int money = GameMain.saveData.Money;
            // The gift icon is tapped and its dialogue read until the question appears, at most 30
            // times.
            for (int i = 0; i < 30 && !Confirm().Contains(ask); i++)
            {
                p.Do("click \"UI Root/UI_Stage/Gift\"");
                TestGame.ReadDialogue(p);
            }
            Assert.True(TestGame.Active(C + "/ConfirmWindow"));
            Yes(p);
            // Yes opens exactly one URL, S(60601), and adds 50 coins.
            Assert.Equal(new[] { S(60601) }, opened);
            Assert.Equal(money + 50, GameMain.saveData.Money);
            // The machine stays hidden behind the item hint until that hint is closed.
            Assert.False(MachineMain.Inst.gameObject.activeSelf);
            p.Do("click \"" + C + "\" CloseItemHint \"" + C + "/GetItemHint\"");
            Assert.True(MachineMain.Inst.gameObject.activeSelf);
        }
        finally { EngineHost.UrlOpened -= open; }
    }

    /// <summary>
    /// Instantiated copies get "(Clone)" appended, so this finds a spawned effect among the scene's
    /// root objects.
    /// </summary>
    static bool Spawned(string name) { return EngineHost.Roots.Any(o => o.name == name + "(Clone)"); }

    [Fact]
    public void ParticleViewersListTheirEffectsAndSpawnTheChosenOne()
    {
        const string List = "UI Root/PopupList", Item = List + "/Scroll View/Grid/0";
        // No server URL and a fresh data folder; the third argument picks the ParticleViewr scene
        // to start in.
        Player p = new Player(null, TestGame.NewDataDir(), "ParticleViewr");
        Assert.Equal("Effect_01", TestGame.Label(Item + "/Label"));
        Assert.Equal("<< Effect_01 >>", TestGame.Label("UI Root/name"));
        p.Do("click \"" + List + "\"");
        p.Do("click ParticleViewr PopupListItemClick \"" + Item + "\"");
        // Choosing item 0 closes the list's scroll view and puts the choice on the list label.
        Assert.False(TestGame.Active(List + "/Scroll View"));
        Assert.Equal("Effect_01", TestGame.Label(List + "/Label"));
        p.Do("press 0 0");
        // A left press and release at 0,0 spawns the chosen effect.
        p.Do("release");
        Assert.True(Spawned("Effect_01"));
        p.Do("key DownArrow");
        // The Down arrow steps the name to the next effect without spawning it.
        Assert.Equal("<< Effect_02 >>", TestGame.Label("UI Root/name"));
        p.Do("press 300 500 right");
        p.Do("move 400 500");
        p.Do("release");
        // A 100-pixel right-button drag turns the camera 20° about y and spawns nothing.
        Assert.Equal(20f, GameObject.Find("ParticleViewr/Cam").transform.localEulerAngles.y, 3);
        Assert.False(Spawned("Effect_02"));

        p = new Player(null, TestGame.NewDataDir(), "TestMain");
        p.Step(0.1f);
        Assert.Equal("<< Bullet_01 >>", TestGame.Label("UI Root/name"));
        // Class entry 2 switches the effect list to Standard, whose first item then names
        // Standard_01.
        p.Do("click TestMain ClassListItemClick \"UI Root/ClassList/Scroll View/Grid/2\"");
        Assert.Equal("Standard", TestGame.Label("UI Root/ClassList/Label"));
        Assert.Equal("Standard_01", TestGame.Label(Item + "/Label"));
        p.Do("click TestMain PopupListItemClick \"" + Item + "\"");
        Assert.Equal("<< Standard_01 >>", TestGame.Label("UI Root/name"));
        p.Do("press 0 0");
        p.Do("release");
        Assert.True(Spawned("Standard_01"));
        // Only the chosen effect is spawned; the initial Bullet_01 is not.
        Assert.False(Spawned("Bullet_01"));
    }
}
