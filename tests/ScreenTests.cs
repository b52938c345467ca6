/*
 * Drives the game's screens one at a time: the title menu, popups, the loading screen, fades, a
 * button, a dialog bubble, a cutscene bubble and the menu session, each scene built from the
 * objects its screen reads. ScreenHost runs an update and a GUI delegate every frame for screens
 * whose usual caller is not created in the test. ScreenScene makes a camera whose world units are
 * screen pixels and 100x40 collider boxes placed in screen coordinates, so a click at a screen
 * point lands on the box placed there. The title tests register ITitle and ILoading, start Corto,
 * wait for its Menu state, click a button and read the stage name the new GameSession holds.
 * Popups are answered by clicking at points computed from the popup's private layout fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs each frame what a part of the game that is not built in the test (the session, a chapter)
/// would run for the screen under test.
/// </summary>
public class ScreenHost : MonoBehaviour
{
    /// <summary>
    /// Both start as empty delegates so that Update and OnGUI can call them without a null check.
    /// </summary>
    public Action update = delegate { };
    public Action gui = delegate { };

    public static ScreenHost Make(Action update, Action gui = null)
    {
        ScreenHost host = new GameObject("ScreenHost").AddComponent<ScreenHost>();
        host.update = update;
        // A null gui becomes an empty delegate for the same reason.
        host.gui = gui ?? delegate { };
        return host;
    }

    /// <summary>
    /// Unity calls Update once a frame and OnGUI for each GUI event, so the gui delegate may run
    /// several times in one frame.
    /// </summary>
    void Update() { update(); }
    void OnGUI() { gui(); }
}

/// <summary>
/// Scene pieces: a camera whose world units are screen pixels, and boxes under it to click.
/// </summary>
public static class ScreenScene
{
    /// <summary>
    /// The camera sits at the screen centre with orthographicSize half the screen height, so world
    /// (x, y) draws at screen (x, y): a 1280x800 screen gives size 400 at (640, 400). The integer
    /// division drops the half pixel of an odd height.
    /// </summary>
    public static Camera PixelCamera(Transform parent)
    {
        Camera cam = Child("Camera", parent).AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = Screen.height / 2;
        // Depth 1 draws after lower-depth cameras such as the loading camera at -1.
        cam.depth = 1;
        cam.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, -10);
        return cam;
    }

    /// <summary>
    /// A 100x40 box at a screen point, holding T.
    /// </summary>
    public static T Box<T>(string strName, Transform parent, float x, float y) where T : Component
    {
        GameObject go = Child(strName, parent);
        go.transform.position = new Vector3(x, y, 0);
        // The unit BoxCollider scaled 100x40 spans 100 by 40 pixels under PixelCamera, centred on
        // (x, y).
        go.transform.localScale = new Vector3(100, 40, 1);
        T comp = go.AddComponent<T>();
        // When T is a BoxCollider or brings one with it, no second collider is added.
        if (go.GetComponent<BoxCollider>() == null)
            go.AddComponent<BoxCollider>();
        return comp;
    }

    public static GameObject Child(string strName, Transform parent)
    {
        GameObject go = new GameObject(strName);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// The loading screen's scene, which Corto and GameSession start and stop.
    /// </summary>
    public static void RegisterLoading()
    {
        Application.RegisterScene("ILoading", delegate
        {
            ILoading loading = new GameObject("ILoading").AddComponent<ILoading>();
            loading.renderCamera = Child("Camera", loading.transform).AddComponent<Camera>();
            // At depth -1 it renders before the pixel cameras at depth 1.
            loading.renderCamera.depth = -1;
        });
    }
}

public class ScreenTests : GameTest
{
    internal static void RegisterTitle()
    {
        Application.RegisterScene("ITitle", delegate
        {
            ITitle title = new GameObject("ITitle").AddComponent<ITitle>();
            title.usrCamera = ScreenScene.PixelCamera(title.transform);
            // Buttons on the x 640 line at y 500, 400, 300 and 200; the tests click these exact
            // points.
            title.newGameBT = ScreenScene.Box<TextMesh>("NewGame", title.transform, 640, 500);
            title.continueBT = ScreenScene.Box<TextMesh>("Continue", title.transform, 640, 400);
            title.creditsBT = ScreenScene.Box<TextMesh>("Credits", title.transform, 640, 300);
            title.quitGameBT = ScreenScene.Box<TextMesh>("Quit", title.transform, 640, 200);
            title.titleRenderer = ScreenScene.Child("Title", title.transform).AddComponent<MeshRenderer>();
        });
        ScreenScene.RegisterLoading();
    }

    static Corto StartMenu()
    {
        RegisterTitle();
        Corto corto = StartCorto();
        // GetState may be null before Corto's first state, hence the check before reading Name.
        RunUntil(() => corto.GetState() != null && corto.GetState().Name == "Menu");
        // The label's text shows the title has filled its buttons by the time the menu state is
        // reached.
        Assert.Equal("New game", GameObject.Find("NewGame").GetComponent<TextMesh>().text);
        return corto;
    }

    static void ClickPopupAnswer(int iAnswer)
    {
        Engine.Run(20);
        Popup popup = Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups")[0];
        // The same layout as the yes/no popup: the centre, less 133 for half of two 128 buttons
        // and their 10 gap, plus 64, plus 138 per answer index. Answer 0 is the first button,
        // answer 1 the second.
        float x = Field<float>(popup, "posX") + Field<float>(popup, "totalWidth") / 2 - 133f + 64f + iAnswer * 138f;
        float y = Field<float>(popup, "posY") + Field<float>(popup, "fHeight") + 5f + 16f;
        ClickGUI(x, y);
    }

    static string SessionStage(Corto corto)
    {
        RunUntil(() => corto.GetState().Name == "Game");
        // The save name the session was launched with, read once Corto is in its Game state.
        return Field<string>(Field<GameSession>(corto, "gameSession"), "m_strSave");
    }

    /// <summary>
    /// y 500 is New game and gives Intro, 400 is Continue and gives an empty name, 300 is Credits
    /// and gives Generique.
    /// </summary>
    [Theory]
    [InlineData(500, "Intro")]
    [InlineData(400, "")]
    [InlineData(300, "Generique")]
    public void ATitleButtonLeavesTheMenuForTheSessionOfItsStage(float y, string strStage)
    {
        Corto corto = StartMenu();
        Engine.Click(new Vector2(640, y));
        Assert.Equal(strStage, SessionStage(corto));
        Assert.Null(GameObject.Find("ITitle"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NewGameOverASaveAsksFirst()
    {
        // An empty Save.txt is enough for the title to see a save and ask before starting a new
        // game.
        File.WriteAllText(Application.persistentDataPath + "/Save.txt", "");
        Corto corto = StartMenu();
        Engine.Click(new Vector2(640, 500));
        Assert.Single(Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups"));
        // Answer 1 declines: the menu stays and the popup is removed. Answer 0 on the second try
        // launches the Intro session.
        ClickPopupAnswer(1);
        Engine.Run(10);
        Assert.Equal("Menu", corto.GetState().Name);
        Assert.Empty(Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups"));

        Engine.Click(new Vector2(640, 500));
        ClickPopupAnswer(0);
        Assert.Equal("Intro", SessionStage(corto));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void QuitAsksFirst()
    {
        StartMenu();
        GameObject quit = GameObject.Find("ITitle").transform.FindChild("Quit").gameObject;
        // The title hides its quit button; shown here to reach its branch.
        Assert.False(quit.activeSelf);
        quit.SetActive(true);
        Engine.Click(new Vector2(640, 200));
        // Nothing is requested before the answer; two frames after answer 0 the quit is.
        Assert.False(Application.isQuitRequested);
        ClickPopupAnswer(0);
        Engine.Run(2);
        Assert.True(Application.isQuitRequested);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLoadingScreenFadesInPlaysAndFadesOutOnce()
    {
        ScreenScene.RegisterLoading();
        LoadingManager loadingMng = Singleton<LoadingManager>.Instance;
        // Load brings in the ILoading scene; two frames let it appear before it is looked up.
        loadingMng.Load();
        Engine.Run(2);
        ILoading loading = GameObject.Find("ILoading").GetComponent<ILoading>();

        // Start(true) does not play at once: it fades in first, for up to 35 frames. Start()
        // without an argument plays in the same call, as the end checks.
        loadingMng.Start(true);
        Assert.False(loadingMng.IsPlaying());
        RunUntil(loadingMng.IsPlaying, 35);
        loadingMng.Stop(true);
        Engine.Run(15);
        // A second extro request does not restart the running one.
        loadingMng.Stop(true);
        RunUntil(() => loading.GetState().Name == "Stopped", 20);
        // Once stopped, the loading camera is disabled.
        Assert.False(loading.renderCamera.enabled);

        loadingMng.Start();
        Assert.True(loadingMng.IsPlaying());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APausedFadeHoldsItsTintThenEnds()
    {
        FadeManager fadeMng = Singleton<FadeManager>.Instance;
        // A 1x1 texture is enough to draw the fade; ScreenHost calls its OnGUI.
        fadeMng.Initialize(new Texture2D(1, 1));
        ScreenHost.Make(delegate { }, fadeMng.OnGUI);
        fadeMng.FadeOut();
        // Five frames into the fade-out, a 30-frame pause does not advance it: 4 frames after
        // resuming it is not done yet, and it ends within 4 more.
        Engine.Run(5);
        fadeMng.Pause(true);
        Engine.Run(30);
        fadeMng.Pause(false);
        Engine.Run(4);
        Assert.False(fadeMng.IsFadeOut());
        RunUntil(fadeMng.IsFadeOut, 4);

        fadeMng.FadeIn();
        // The fade-in must end within 12 frames.
        RunUntil(fadeMng.IsFadeIn, 12);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Intro and Extro clips named after the object, each half a second long; one frame lets the
    /// component start while active, and then the object is deactivated.
    /// </summary>
    static T FadeUI<T>(string strName) where T : UserInterface
    {
        GameObject go = new GameObject(strName);
        go.AddComponent<Animation>();
        go.animation.AddClip(new AnimationClip { length = 0.5f }, strName + "_Intro");
        go.animation.AddClip(new AnimationClip { length = 0.5f }, strName + "_Extro");
        T ui = go.AddComponent<T>();
        Engine.Frame();
        // The stage hides them once their scene is up.
        go.SetActive(false);
        return ui;
    }

    [Fact]
    public void TheLevelAndCutsceneFadesPlayHoldWhenPausedAndExit()
    {
        IFadeLevel fadeLevel = FadeUI<IFadeLevel>("FadeLevel");
        // The same pause check as the screen fade: 5 frames in, a 30-frame pause leaves it short
        // of waiting, and it reaches waiting within 5 plus 7 frames after resuming.
        fadeLevel.Play(0.5f);
        Engine.Run(5);
        fadeLevel.Pause(true);
        Engine.Run(30);
        Assert.False(fadeLevel.IsWaiting());
        fadeLevel.Pause(false);
        Engine.Run(5);
        Assert.False(fadeLevel.IsWaiting());
        RunUntil(fadeLevel.IsWaiting, 7);
        // It has no waiting clip to hold.
        fadeLevel.Pause(true);
        fadeLevel.Pause(false);
        // The exit gets the same pause in the middle; at its end the fade is stopped and its
        // object deactivated again.
        fadeLevel.Exit(0.5f);
        Engine.Run(5);
        fadeLevel.Pause(true);
        Engine.Run(30);
        fadeLevel.Pause(false);
        RunUntil(fadeLevel.IsStopped, 12);
        Assert.False(fadeLevel.gameObject.activeSelf);

        IFadeCutscene fadeCutscene = FadeUI<IFadeCutscene>("FadeCutscene");
        // Only the cutscene fade is given a Wait clip.
        fadeCutscene.animation.AddClip(new AnimationClip { length = 0.5f }, "FadeCutscene_Wait");
        fadeCutscene.Play();
        // Play reactivates the object that FadeUI deactivated.
        Assert.True(fadeCutscene.gameObject.activeSelf);
        RunUntil(fadeCutscene.IsWaiting, 32);
        // Its waiting clip plays on at its own speed after a pause.
        fadeCutscene.Pause(true);
        fadeCutscene.Pause(false);
        Assert.Equal(1f, fadeCutscene.animation["FadeCutscene_Wait"].speed);
        fadeCutscene.Exit();
        RunUntil(fadeCutscene.IsStopped, 32);
        Assert.False(fadeCutscene.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AButtonWithoutItsOwnCameraIsPointedAtThroughTheMainCamera()
    {
        // The only camera in the scene; the button is given none of its own.
        ScreenScene.PixelCamera(null);
        UIButton button = ScreenScene.Box<UIButton>("OK", null, 640, 400);
        button.Enable = true;
        // The pointer is set to the box centre; two frames let the button report the click.
        Input.mousePosition = new Vector3(640, 400);
        Engine.Run(2);
        Assert.True(button.Click);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The IDialog scene: the player's and the other speaker's anchors and one bubble pattern.
    /// </summary>
    static IDialog BuildDialogUI()
    {
        // One inactive left bubble pattern holding a TXT text field and a BKG background linked
        // both ways, and no other speaker patterns, so a shown line can only hang from the
        // player's anchors.
        IDialog ui = new GameObject("IDialog").AddComponent<IDialog>();
        ui.renderCamera = ScreenScene.PixelCamera(ui.transform);
        ui.userLeftDummy = ScreenScene.Child("Left", ui.transform).transform;
        ui.userRightDummy = ScreenScene.Child("Right", ui.transform).transform;
        GameObject pattern = ScreenScene.Child("InGame_Normal_Left", ui.transform);
        IDialogAutoTextField autoText = ScreenScene.Child("TXT", pattern.transform).AddComponent<IDialogAutoTextField>();
        // The text renderer starts disabled; the test later expects it turned on once the box is
        // sized.
        autoText.gameObject.AddComponent<MeshRenderer>().enabled = false;
        autoText.textField = autoText.gameObject.AddComponent<CCText>();
        IDialogBKG bkg = ScreenScene.Child("BKG", pattern.transform).AddComponent<IDialogBKG>();
        bkg.gameObject.AddComponent<MeshRenderer>();
        bkg.textField = autoText.gameObject;
        autoText.BackGround = bkg.gameObject;
        pattern.SetActive(false);
        ui.arrayPattern = new[] { pattern };
        ui.arrayPnj = new GameObject[0];
        return ui;
    }

    [Fact]
    public void ADialogLineShowsItsSpeakerAndTextAndAClickMovesOn()
    {
        LoadBundle("Chap1");
        Singleton<TextManager>.Instance.Load();
        Singleton<TextManager>.Instance.Add("Chap1");
        Singleton<PopupManager>.Instance.Load();
        IDialog ui = BuildDialogUI();
        Engine.Frame();
        DialogManager dialogMng = Singleton<DialogManager>.Instance;
        dialogMng.Initialize();
        dialogMng.LoadDialog("DIALmonologue_Chap1_TakeOpium");
        // ResManager and DialogManager both need Update each frame, since the dialog's files load
        // through the resource manager.
        ScreenHost.Make(delegate { Singleton<ResManager>.Instance.Update(); dialogMng.Update(); });
        RunUntil(() => dialogMng.IsDialogLoaded("DIALmonologue_Chap1_TakeOpium"));

        dialogMng.LaunchDialog("DIALmonologue_Chap1_TakeOpium", delegate { });
        // 16 frames for the line to be laid out and shown.
        Engine.Run(16);
        // A line of the player's own, with no other speaker: its bubble hangs from the player's anchor.
        Transform bubble = ui.userLeftDummy.GetChild(0);
        CCText text = bubble.FindChild("TXT").GetComponent<CCText>();
        Assert.Equal("This opium may be useful.", text.Text);
        // The box narrows to the text's one line, then shows.
        Assert.Equal(25f, text.Width);
        Assert.True(text.renderer.enabled);
        Assert.True(bubble.FindChild("BKG").renderer.enabled);

        // A click anywhere removes the bubble; the popup is then awaited for up to 40 frames.
        Engine.Click(new Vector2(640, 400));
        Assert.Equal(0, ui.userLeftDummy.childCount);
        // The wait after the line, then the question.
        RunUntil(() => Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups").Count == 1, 40);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ManagersLoadTheFontsAndTheChapter1TextsAtStart()
    {
        // A single frame after Managers is added, the fonts and Chapter 1's Dialog and Cutscene
        // texts are already readable.
        new GameObject("Managers").AddComponent<Managers>();
        Engine.Frame();
        Assert.NotNull(Singleton<FontManager>.Instance.GetFont("CCDaveGibbonsLowerRegular"));
        Assert.Equal("This opium may be useful.", Singleton<TextManager>.Instance.GetText("DIALmonologue_Chap1_TakeOpium_1", "Dialog", "Chap1"));
        Assert.Equal("Venice", Singleton<TextManager>.Instance.GetText("CUT_Chap1_Intro_1", "Cutscene", "Chap1"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACutsceneBubbleShowsItsTextFollowsItsFramesAlphaAndPauses()
    {
        new GameObject("Managers").AddComponent<Managers>();
        MeshRenderer frame = new GameObject("Frame").AddComponent<MeshRenderer>();
        // The frame's alpha of 0.4 is what the alpha-animated bubble takes on.
        frame.material.color = new Color(1f, 1f, 1f, 0.4f);
        BubbleText bubble = ScreenScene.Child("Bubble", frame.transform).AddComponent<BubbleText>();
        bubble.strDictionary = "Chap1";
        bubble.strText = "CUT_Chap1_Intro_1";
        bubble.strAnim = "Bubble";
        bubble.isAlphaAnimated = true;
        bubble.gameObject.AddComponent<Animation>().playAutomatically = false;
        bubble.animation.clip = new AnimationClip { name = "Bubble", length = 5f };
        Engine.Frame();
        // The text "Venice" is shown upper-cased after the first frame; the alpha follows on the
        // second.
        Assert.Equal("VENICE", bubble.GetComponent<TextMesh>().text);
        Engine.Frame();
        Assert.Equal(0.4f, bubble.renderer.material.color.a);

        bubble.Play();
        Engine.Run(30);
        bubble.Pause();
        // While paused the clip's time stays put over 30 frames; after UnPause it moves on.
        float fTime = bubble.animation["Bubble"].time;
        Engine.Run(30);
        Assert.Equal(fTime, bubble.animation["Bubble"].time);
        bubble.UnPause();
        Engine.Run(30);
        Assert.True(bubble.animation["Bubble"].time > fTime);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MenuSessionButtonsSetTheStageName()
    {
        ScreenScene.RegisterLoading();
        Singleton<LoadingManager>.Instance.Load();
        MenuSession menu = new MenuSession(new Texture2D(1, 1), new GUIStyle());
        ScreenHost.Make(menu.Update, menu.OnGUI);
        menu.Launch();
        Engine.Run(2);
        // The GUI point (600, 490) hits the button that sets Intro, and (600, 545) the one that
        // sets an empty stage name; Stop clears isClicked in between.
        ClickGUI(600, 490);
        Assert.True(menu.isClicked);
        Assert.Equal("Intro", menu.m_strStage);

        menu.Stop();
        Assert.False(menu.isClicked);
        menu.Launch();
        Engine.Run(2);
        ClickGUI(600, 545);
        Assert.True(menu.isClicked);
        Assert.Equal("", menu.m_strStage);
        Assert.Empty(Engine.Exceptions);
    }
}
