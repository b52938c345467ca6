/*
 * Drives the HUD, its options screen and the help screen through the engine's frame loop, and
 * checks which clicks reach the stage. StartHud prepares the loading, help and riddle managers
 * before binding the HUD to a HudStage. That stage's session holds an options screen already
 * stopped. Each frame the host runs the HUD, the stage and the tutorial manager and draws the
 * HUD's OnGUI, which is where ClickGUI lands. The tests then compare the names HudStage recorded.
 * The help test builds its own IHelp scene, whose opening clip fills the clue text. Each test ends
 * with no engine exception logged.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A session as its loading leaves it for the HUD: the options screen found and hidden.
/// </summary>
public class OptionsSession : GameSession
{
    public OptionsSession(IOptions options)
    {
        // The field is set and stopped before the HUD exists, so the options test can see it go
        // from not started to started on the bar click.
        m_UIOptions = options;
        m_UIOptions.Stop();
    }
}

/// <summary>
/// A stage of that session that records the compass, gazette and help calls; options stay its own.
/// </summary>
public class HudStage : Stage
{
    /// <summary>
    /// Holds the overridden callbacks in the order they fired; tests clear it between phases so
    /// each assertion sees only its own clicks.
    /// </summary>
    public readonly List<string> calls = new List<string>();
    public readonly GameSession session;

    /// <summary>
    /// The chapter wraps the same session the options test later reads, so a quit from the options
    /// screen shows in session.GetState().
    /// </summary>
    public HudStage(GameSession session) : base(new Chapter1(session))
    {
        this.session = session;
    }

    public override void OnCompassClick() { calls.Add("Compass"); }
    public override void OnGazetteClick() { calls.Add("Gazette"); }
    public override void OnHelpClick() { calls.Add("Help"); }
}

public class HudTests : GameTest
{
    /// <summary>
    /// GUI coordinates of the bar buttons as ClickGUI takes them; the four buttons share one row.
    /// </summary>
    const float BarY = 38f;
    const float CompassX = 198f, GazetteX = 293f, OptionsX = 385f, HelpX = 479f;

    /// <summary>
    /// The quit box at (400, 400), the sound box at (800, 400) and the back collider at (640, 100)
    /// are the exact points the options test clicks.
    /// </summary>
    static IOptions BuildOptions()
    {
        IOptions options = new GameObject("IOptions").AddComponent<IOptions>();
        options.cam = ScreenScene.PixelCamera(options.transform);
        options.quitBT = ScreenScene.Box<IOptions_QuitBT>("Quit", options.transform, 400, 400);
        options.soundBT = ScreenScene.Box<IOptions_SoundBT>("Sound", options.transform, 800, 400);
        options.outCollider = new Collider[] { ScreenScene.Box<BoxCollider>("Back", options.transform, 640, 100) };
        return options;
    }

    /// <summary>
    /// The HUD of a playing stage, driven as the session's and chapter's Playing states drive it.
    /// </summary>
    static HudStage StartHud(IOptions options)
    {
        ScreenScene.RegisterLoading();
        Singleton<LoadingManager>.Instance.Load();
        new GameObject("IHelp").AddComponent<IHelp>();
        Singleton<RiddleManager>.Instance.InitializeUI();
        // One frame runs so the objects made above are live before the HUD is initialized and
        // bound to the stage.
        Engine.Frame();
        HudStage stage = new HudStage(new OptionsSession(options));
        HUDManager hud = Singleton<HUDManager>.Instance;
        hud.Initialize();
        hud.SetStage(stage);
        hud.SetCompassActive(true);
        hud.SetGazetteActive(true);
        hud.StartHelp();
        hud.Start();
        // The first delegate is the per-frame update, HUD before stage before tutorial; the second
        // is the GUI pass that receives the clicks.
        ScreenHost.Make(delegate
        {
            hud.Update();
            stage.Update();
            Singleton<TutoManager>.Instance.Update();
        }, hud.OnGUI);
        // Twenty frames pass before the first click so the HUD's start-up has run.
        Engine.Run(20);
        return stage;
    }

    [Fact]
    public void TheHudButtonsCallBackUnlessATutorialWaitsForAnother()
    {
        HudStage stage = StartHud(BuildOptions());
        int iBack = 0;
        Singleton<HUDManager>.Instance.StartBackButton(delegate { iBack++; });
        ClickGUI(CompassX, BarY);
        ClickGUI(GazetteX, BarY);
        ClickGUI(HelpX, BarY);
        // This point is the back button: iBack counts it once while the three bar clicks go to the
        // stage.
        ClickGUI(74, 756);
        Assert.Equal(new[] { "Compass", "Gazette", "Help" }, stage.calls);
        Assert.Equal(1, iBack);

        // Focused in turn, the gazette pulses and the compass waits for it, then stays in its place.
        stage.calls.Clear();
        Singleton<HUDManager>.Instance.SetButtonFocus(1);
        Singleton<HUDManager>.Instance.SetButtonFocus(2);
        Engine.Run(10);
        // Trace: this compass click is dropped while the gazette has focus, the gazette click is
        // recorded, and the next compass click is recorded.
        ClickGUI(CompassX, BarY);
        ClickGUI(GazetteX, BarY);
        ClickGUI(CompassX, BarY);
        Assert.Equal(new[] { "Gazette", "Compass" }, stage.calls);

        // The tutorial's first step waits for the gazette button.
        LoadBundle("Chap1");
        LoadTutorials("Chap1");
        Singleton<TutoManager>.Instance.Start("Ingredient");
        Engine.Run(40);
        stage.calls.Clear();
        // Compass, help and back are all dropped while the step waits; only the gazette reaches
        // the stage and iBack stays at 1.
        ClickGUI(CompassX, BarY);
        ClickGUI(HelpX, BarY);
        ClickGUI(74, 756);
        ClickGUI(GazetteX, BarY);
        Assert.Equal(new[] { "Gazette" }, stage.calls);
        Assert.Equal(1, iBack);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheNewsAlertsShowOneAfterTheOtherAndClear()
    {
        StartHud(BuildOptions());
        HUDManager hud = Singleton<HUDManager>.Instance;
        hud.AddInformationGazette(true);
        hud.AddInformationGazette(false);
        // After an ingredient alert then an article alert, the ingredient alert shows first and
        // the vignette counter reads 1.
        Assert.True(Field<bool>(hud, "isNewIng"));
        Assert.Equal(1, hud.numberVignette);
        Engine.Run(95);
        // The article the ingredient pushed back comes again for its own 3 seconds.
        Assert.False(Field<bool>(hud, "isNewIng"));
        Assert.True(Field<bool>(hud, "isNewArticle"));
        Engine.Run(95);
        Assert.False(Field<bool>(hud, "isNewArticle"));
        // Removing the gazette information brings the counter back to 0.
        hud.RemoveInformationGazette();
        Assert.Equal(0, hud.numberVignette);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHudOpensTheOptionsWhoseSoundButtonMutesAndQuitStopsTheSession()
    {
        IOptions options = BuildOptions();
        HudStage stage = StartHud(options);
        ClickGUI(OptionsX, BarY);
        Assert.True(options.IsStarted());
        // The sound button toggles: the first click sets the listener volume to 0, the second back
        // to 1.
        Engine.Click(new Vector2(800, 400));
        Assert.Equal(0f, AudioListener.volume);
        Engine.Click(new Vector2(800, 400));
        Assert.Equal(1f, AudioListener.volume);

        // The back collider closes the options screen.
        Engine.Click(new Vector2(640, 100));
        Assert.False(options.IsStarted());

        ClickGUI(OptionsX, BarY);
        // Quit moves the session into its PrepareToUnload state.
        Engine.Click(new Vector2(400, 400));
        Assert.Equal("PrepareToUnload", stage.session.GetState().Name);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The IHelp scene: five clue buttons, the open clue's text, the return colliders and the
    /// opening clip that fills the text at its end.
    /// </summary>
    static IHelp BuildHelp()
    {
        GameObject root = new GameObject("IHelp");
        AnimationClip open = new AnimationClip { length = 0.3f };
        // The event sits at the clip's end, 0.3 seconds, so the clue text appears only once the
        // opening clip finishes.
        open.AddEvent(new AnimationEvent { functionName = "OnOpen", time = 0.3f });
        root.AddComponent<Animation>().AddClip(open, "IHelp_In");
        root.animation.AddClip(new AnimationClip { length = 0.3f }, "IHelp_Out");
        IHelp help = root.AddComponent<IHelp>();
        help.renderCamera = help.cam = ScreenScene.PixelCamera(root.transform);
        help.m_aButtons = new IHelp_Button[5];
        for (int i = 0; i < 5; i++)
            help.m_aButtons[i] = ScreenScene.Box<IHelp_Button>("Clue" + i, root.transform, 200, 700 - 50 * i);
        help.m_Clue = ScreenScene.Child("Clue", root.transform).AddComponent<IHelp_Clue>();
        help.m_Clue.titleText = ScreenScene.Child("Title", help.m_Clue.transform).AddComponent<CCText>();
        help.m_Clue.descText = ScreenScene.Child("Desc", help.m_Clue.transform).AddComponent<CCText>();
        // Both return colliders sit at (1100, 100), so one click there returns whichever of them
        // is active.
        help.outCollider = new Collider[] { ScreenScene.Box<BoxCollider>("OutClosed", root.transform, 1100, 100), ScreenScene.Box<BoxCollider>("OutOpen", root.transform, 1100, 100) };
        return help;
    }

    [Fact]
    public void TheHelpOpensTheCluesOfTheRiddlesPhase()
    {
        LoadBundle("Chap0");
        Singleton<TextManager>.Instance.Load();
        Singleton<TextManager>.Instance.Add("Chap0");
        IHelp help = BuildHelp();
        Engine.Frame();
        RiddleManager riddleMng = Singleton<RiddleManager>.Instance;
        riddleMng.InitializeUI();
        riddleMng.Load("RiddleViewer");
        riddleMng.StartRiddle();
        Assert.True(riddleMng.SetCode(123));
        Assert.Equal(1, help.GetClueCount());
        // With one clue the second button stays hidden.
        Assert.False(help.m_aButtons[1].gameObject.activeSelf);

        int iReturn = 0;
        // A phase with one clue opens it at once.
        riddleMng.StartUI(delegate { iReturn++; });
        Engine.Run(12);
        Assert.Equal("Clue 1", help.m_Clue.titleText.Text);
        Assert.Equal("Read the document.", help.m_Clue.descText.Text);
        // A click on the open clue closes it; another opens it again.
        Engine.Click(new Vector2(200, 700));
        // The text is blanked so the test can tell whether the next open refills it.
        help.m_Clue.descText.Text = "";
        Engine.Run(12);
        Assert.Equal("", help.m_Clue.descText.Text);
        Engine.Click(new Vector2(200, 700));
        Engine.Run(12);
        Assert.Equal("Read the document.", help.m_Clue.descText.Text);
        // The return collider calls the StartUI callback once.
        Engine.Click(new Vector2(1100, 100));
        Assert.Equal(1, iReturn);

        // The next phase has two clues: none opens until one is chosen, then they open one by one.
        riddleMng.StopUI();
        riddleMng.ChangePhase();
        // Blanked again so the two-clue phase shows nothing is opened before a choice.
        help.m_Clue.descText.Text = "";
        riddleMng.StartUI(delegate { });
        Engine.Run(12);
        Assert.Equal(2, help.GetClueCount());
        Assert.Equal("", help.m_Clue.descText.Text);
        Engine.Click(new Vector2(200, 700));
        Engine.Run(12);
        Assert.Equal("Which city is it?", help.m_Clue.descText.Text);
        Engine.Click(new Vector2(200, 650));
        // Switching to the second clue is given 24 frames, twice the wait of a single open.
        Engine.Run(24);
        Assert.Equal("Clue 2", help.m_Clue.titleText.Text);
        Assert.Equal("It is built on water.", help.m_Clue.descText.Text);
        Assert.Empty(Engine.Exceptions);
    }
}
