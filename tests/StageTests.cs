/*
 * Plays whole sessions through their stages: from the RiddleViewer and CutsceneViewer boot
 * objects, from Corto continuing a save written at a chosen chapter, stage, step and triggers, and
 * across a chapter's Next. SessionTest registers every scene a session loads, built from bare
 * objects, collider boxes and orthographic cameras. Continue writes the save through the
 * SaveManager, calls NewWorld, registers the stage's level, mini-game level and cutscenes, then
 * clicks Continue on the title. State is read through private fields such as m_lstChapter,
 * m_iChapter and m_Level, and the waits carry frame caps of up to 1800. Riddle groups are checked
 * both in the bundles and by playing the compass through to a reward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests : SessionTest
{
    [Fact]
    public void TheRiddleViewerSaveLoadsChapter0AndPlaysItsStagesLevel()
    {
        GameSession session = StartRiddleViewer();
        // Chapter, stage, level and state can each be null while scenes load, hence the
        // null-conditional chain; up to 900 frames.
        RunUntil(() => LevelOf(session)?.GetState()?.Name == "Play", 900);

        Chapter chapter = ChapterOf(session);
        Assert.IsType<Chapter0>(chapter);
        Assert.IsType<Stage_RiddleViewer>(chapter.GetStage());
        // The stage's own bundle, loaded alongside the chapter's.
        Assert.True(Singleton<ResManager>.Instance.IsLoaded("Chap0_RiddleViewer"));
        Assert.Equal("Level", chapter.GetStage().GetState().Name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChapterNextUnloadsTheStageAndPlaysTheNextOne()
    {
        // The "CutsceneViewer_Gazette" save: Chapter0's Stage_CV_Gazette, the one before Stage_RiddleViewer.
        CutsceneViewer viewer = new GameObject("CutsceneViewer").AddComponent<CutsceneViewer>();
        viewer.texBlack = new Texture2D(1, 1);
        viewer.styleBTDev = new GUIStyle();
        RegisterScenes();
        Engine.Run(2);
        ClickGUI(618f, 680f); // its Gazette button
        GameSession session = Field<GameSession>(viewer, "gameSession");
        RunUntil(() => LevelOf(session)?.GetState()?.Name == "Play", 900);
        Chapter chapter = ChapterOf(session);
        // Kept so the check below can see it destroyed: Unity's == null is true for a destroyed
        // object even while the reference is held.
        Level firstLevel = LevelOf(session);
        Assert.IsType<Stage_CV_Gazette>(chapter.GetStage());

        chapter.Next();
        RunUntil(() => chapter.GetStage() is Stage_RiddleViewer && chapter.GetStage().GetState()?.Name == "Level", 900);

        // The old level scene is gone, the new one plays, and the save has moved on to the new stage.
        Assert.True(firstLevel == null);
        Assert.Equal("Play", LevelOf(session).GetState().Name);
        // Stage index 6, Stage_RiddleViewer's place in Chapter 0: the save follows the chapter's
        // move.
        Assert.Equal(6, Singleton<SaveManager>.Instance.Stage);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Chapter and stage index of each stage of chapters 1 to 5, as GameSession lists them.
    /// </summary>
    public static IEnumerable<object[]> StagesOfChapters1To5()
    {
        // Starts at chapter index 1, so chapter 0 is left out; every stage of each chapter gives
        // one row.
        List<Chapter> chapters = Field<List<Chapter>>(new GameSession(), "m_lstChapter");
        for (int iChapter = 1; iChapter < chapters.Count; iChapter++)
            for (int iStage = 0; iStage < Field<List<Stage>>(chapters[iChapter], "m_lstStage").Count; iStage++)
                yield return new object[] { iChapter, iStage };
    }

    [Theory]
    [MemberData(nameof(StagesOfChapters1To5))]
    public void ContinuingASaveAtAStageOfChapters1To5PlaysItsLevel(int iChapter, int iStage)
    {
        // The stage comes from a fresh GameSession's list and is only used for its type.
        Stage stage = StagesOf(iChapter)[iStage];
        Corto corto = Continue(iChapter, iStage, 0);
        GameSession session = Field<GameSession>(corto, "gameSession");
        // Stage_Generique plays no level: it ends back at the menu with the session stopped.
        if (stage is Stage_Generique)
            RunUntil(() => corto.GetState().Name == "Menu" && session.IsStopped(), 1800);
        else
        {
            RunUntil(() => LevelOf(session)?.GetState()?.Name == "Play", 1800);
            Assert.IsType(stage.GetType(), ChapterOf(session).GetStage());
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheRiddlesThatStagesStartEndInTheRewardTheyWaitForAndThePasswordMovesSanErasmoOn()
    {
        // Each group whose reward moves a stage's story on, and the name its OnGetObject waits for.
        foreach ((int iChapter, string strGroup, string strObject) in new[] {
            (1, "MeetGozzi", "direction"), (2, "Canot4", "direction"), (2, "Password", "Password_Reward"),
            (2, "SanErasmo", "direction"), (2, "Restaurant", "direction"), (3, "Canot", "direction"),
            (3, "Pharmacie", "direction"), (4, "Canot2", "direction"), (5, "Canot3", "direction"),
            (5, "Maison", "direction"), (5, "Monture", "direction") })
        {
            // The chapter's riddles as the stage that starts the group loads them.
            NewWorld();
            LoadBundle("Chap" + iChapter);
            // Single also asserts that exactly one stage of the chapter lists the group.
            Stage stage = StagesOf(iChapter).Single(s => Field<string[]>(s, "m_aRiddle").Contains(strGroup));
            // The first riddle file is loaded with false and every later one with true, as the
            // loop flips the flag.
            bool bFull = false;
            foreach (string strRiddle in Field<string[]>(stage, "m_aRiddle"))
            {
                Singleton<RiddleManager>.Instance.Load(strRiddle, bFull);
                bFull = true;
            }

            // A riddle for each difficulty, each ending in a reward; the compass calls back with
            // "direction" for the top of a reward and with the item's name for its bottom.
            Riddle[] aRiddles = Field<Dictionary<int, Riddle>>(Singleton<RiddleManager>.Instance, "aRiddleGroups").Values.Where(r => r.Name == strGroup).ToArray();
            // Exactly two riddles for the group, PROFANE first, then INITIE.
            Assert.True(aRiddles.Select(r => r.Difficulty).SequenceEqual(new[] { EDifficultyType.PROFANE, EDifficultyType.INITIE }), strGroup);
            foreach (Riddle riddle in aRiddles)
            {
                Reward reward = riddle.PhaseList[riddle.PhaseList.Count - 1] as Reward;
                Assert.True(reward?.PhaseType == EPhaseType.REWARD, strGroup + " ends in no reward");
                List<string> lstNames = new List<string>();
                // The item's name for any reward that is not TOP, then "direction" for any that is
                // not BOTTOM: TOP gives "direction", BOTTOM gives the item, and any other type
                // gives both, "item direction".
                if (reward.RewardType != ERiddleRewardType.RIDDLE_REWARD_TOP)
                    lstNames.Add(reward.ItemName);
                if (reward.RewardType != ERiddleRewardType.RIDDLE_REWARD_BOTTOM)
                    lstNames.Add("direction");
                Assert.Equal(strObject, string.Join(" ", lstNames));
            }
        }

        // San Erasmo continued at step 10, where the level starts the Password riddle.
        Corto corto = Continue(2, 1, 10);
        GameSession session = Field<GameSession>(corto, "gameSession");
        // Besides Play, the HUD's intro has to be over before the compass button is used.
        RunUntil(() => LevelOf(session)?.GetState()?.Name == "Play" && !Field<bool>(Singleton<HUDManager>.Instance, "m_bIntro"), 1800);
        ClickGUI(198f, 38f); // the HUD's compass
        Compass compass = session.GetCompass();
        RunUntil(() => compass.GetState()?.Name == "Free");

        // The top face's wheels on 231: the item comes out of the compass's bottom.
        Engine.Click(new Vector2(640f, 640f));
        // The face camera has to be playing and the face in Playing before the wheels take clicks.
        RunUntil(() => compass.cameraUp.IsPlaying() && Field<CompassFace>(compass, "mFace")?.GetState()?.Name == "Playing");
        // The wheels sit at x 99, 100 and 101 under CamUp at x 100; at 80 pixels a unit these are
        // screen x 560, 640 and 720, turned two, three and one times.
        foreach ((float x, int iTurns) in new[] { (560f, 2), (640f, 3), (720f, 1) })
            for (int i = 0; i < iTurns; i++)
                Engine.Click(new Vector2(x, 400f));
        RunUntil(() => compass.GetState().Name == "Rewards");
        // The reward shown is the item the Password group ends in.
        Assert.Equal("Password_Reward", compass.dummyReward.GetChild(0).name);

        RunUntil(() => ChapterOf(session).GetStage().GetState().Name == "Level");
        // The reward moves the stage's step on from 10 to 20.
        Assert.Equal(20, Singleton<SaveManager>.Instance.StageStep);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHintTutorialsAreInTheirChaptersAndTheGolemsHoldsTheCompassUntilItsPopupIsClosed()
    {
        // Each tutorial a stage or mini-game starts, as the chapter's load gives it to TutoManager.
        foreach ((int iChapter, string strTuto) in new[] { (1, "Corvo"), (3, "PuzzleGolem"), (4, "Cloche_I"), (4, "Cloche_P"), (5, "TheriaqueTUTO") })
        {
            NewWorld();
            LoadBundle("Chap" + iChapter);
            LoadTutorials("Chap" + iChapter);
            // Single also asserts that the chapter gives exactly one tutorial by that name.
            Tutorial tutorial = Field<List<Tutorial>>(Singleton<TutoManager>.Instance, "m_lstTutorials").Single(t => t.Name == strTuto);
            Assert.NotEmpty(Singleton<TextManager>.Instance.GetText("TUTO_" + strTuto, "Dictionary", tutorial.ChapterName));
        }

        // The pharmacy continued at step 4: the golem's dialog starts its riddle and its tutorial.
        Corto corto = Continue(3, StagesOf(3).FindIndex(s => s is Stage_Pharmacie), 4);
        GameSession session = Field<GameSession>(corto, "gameSession");
        RunUntil(() => LevelOf(session)?.GetState()?.Name == "Play" && !Field<bool>(Singleton<HUDManager>.Instance, "m_bIntro"), 1800);
        // Interactive object 12 is clicked, after being given the name PharD_Golem.
        GameObject golem = LevelOf(session).GetInteractiveObject(12);
        golem.name = "PharD_Golem";
        Engine.Click(golem.transform.position);
        TutoManager tutoMng = Singleton<TutoManager>.Instance;
        RunUntil(tutoMng.IsStarted);
        Engine.Frame();
        // Assert.Single also returns the one popup, the tutorial's, whose text is checked against
        // the chapter's dictionary.
        Popup popup = Assert.Single(Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups"));
        Assert.Equal("TUTO_PuzzleGolem", popup.Name);
        Assert.Equal(Singleton<TextManager>.Instance.GetText("TUTO_PuzzleGolem", "Dictionary", "Chap3"), Field<GUIContent>(popup, "textContent").text);

        // In its first second the compass button is refused and the popup stays; a click after it closes it.
        Engine.Run(15);
        ClickGUI(198f, 38f);
        Engine.Run(10);
        Assert.Equal("Level", ChapterOf(session).GetStage().GetState().Name);
        Assert.True(tutoMng.IsStarted());
        Assert.Single(Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups"));
        // 20 more frames, then a click anywhere closes the tutorial, and the compass opens at
        // last.
        Engine.Run(20);
        Engine.Click(new Vector2(640f, 400f));
        RunUntil(() => !tutoMng.IsStarted());
        ClickGUI(198f, 38f);
        RunUntil(() => session.GetCompass().GetState().Name == "Free");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHouseContinuedAfterTheFightOpensItsSecondStaircaseOnceTheViperIsTaken()
    {
        int iMaison = StagesOf(5).FindIndex(s => s is Stage_Maison);
        foreach (bool bViper in new[] { true, false })
        {
            // The wine door's and the viper's flags, as the stage saves them.
            NewWorld();
            // Step 25 with triggers [0, viper flag]: Object12 is active, and scrolling unlocked,
            // only when the viper flag is 1.
            Corto corto = Continue(5, iMaison, 25, new[] { 0, bViper ? 1 : 0 });
            GameSession session = Field<GameSession>(corto, "gameSession");
            RunUntil(() => LevelOf(session)?.GetState()?.Name == "Play", 1800);
            Level level = LevelOf(session);
            Assert.Equal(bViper, level.transform.FindChild("Object12").gameObject.activeSelf);
            Assert.Equal(!bViper, level.GetScrollLock());
        }
        Assert.Empty(Engine.Exceptions);
    }

    static List<Stage> StagesOf(int iChapter)
    {
        // A new GameSession on each call, so the stages read are never those of the session under
        // test.
        return Field<List<Stage>>(Field<List<Chapter>>(new GameSession(), "m_lstChapter")[iChapter], "m_lstStage");
    }

    /// <summary>
    /// The player's save, written as the game writes it, at that step of that stage with its
    /// triggers; Corto's Continue on the title launches the session.
    /// </summary>
    static Corto Continue(int iChapter, int iStage, int iStep, int[] aTriggers = null)
    {
        new GameObject("Driver").AddComponent<StoryDriver>();
        StoryTests.LoadGazette();
        // Stage before chapter, as Save takes them; NewWorld comes after, and Save.txt has to
        // survive it for Continue to read.
        Singleton<SaveManager>.Instance.Save(iStage, iChapter, iStep, aTriggers);
        NewWorld();

        Stage stage = StagesOf(iChapter)[iStage];
        // m_strLevelMG may be null, and then no mini-game level is registered.
        string strLevel = Field<string>(stage, "m_strLevel");
        string strLevelMG = Field<string>(stage, "m_strLevelMG");
        RegisterScenes();
        ScreenTests.RegisterTitle();
        // The stages take up to thirteen interactive objects by their index in the level, and
        // some of them the second viewpoint.
        Application.RegisterScene(strLevel, delegate
        {
            Level level = LevelScene.Level<Level>(strLevel);
            LevelScene.Viewpoints(level, "Camera01", "Camera02");
            // Thirteen objects named Object0 to Object12, at x 0, 100, … 1200 and y 100, so an
            // index always finds one.
            level.aInteractiveObjects = Enumerable.Range(0, 13).Select(i => LevelScene.Interactive("Object" + i, level.transform, 100 * i, 100)).ToArray();
        });
        if (strLevelMG != null)
            Application.RegisterScene(strLevelMG, delegate { LevelScene.Level<LevelMG>(strLevelMG); });
        // Each of the stage's cutscenes is registered with an empty callback.
        foreach (string strCutscene in Field<string[]>(stage, "m_aCutscene"))
            StoryTests.RegisterCutscene(strCutscene, null, delegate { });

        Corto corto = StartCorto();
        RunUntil(() => corto.GetState()?.Name == "Menu");
        // Continue sits at (640, 400) on the title.
        Engine.Click(new Vector2(640, 400));
        RunUntil(() => corto.GetState().Name == "Game");
        return corto;
    }
}

/// <summary>
/// The scenes a game session loads, built with as little as the code looks up, and the session's parts.
/// Faces, wheels and buttons are unit boxes seen by orthographic cameras: one unit is 80 pixels.
/// </summary>
public abstract class SessionTest : GameTest
{
    /// <summary>
    /// The RiddleViewer boot object's one button launches a session on the "RiddleViewer" save.
    /// </summary>
    protected static GameSession StartRiddleViewer()
    {
        // Two frames for the boot object to draw, then its one button is clicked at the screen
        // centre.
        RiddleViewer viewer = new GameObject("RiddleViewer").AddComponent<RiddleViewer>();
        viewer.texBlack = new Texture2D(1, 1);
        viewer.styleBT = new GUIStyle();
        RegisterScenes();
        Engine.Run(2);
        Engine.Click(new Vector2(640f, 400f));
        return Field<GameSession>(viewer, "gameSession");
    }

    protected static Chapter ChapterOf(GameSession session)
    {
        // The session's current chapter, indexed by its private m_iChapter.
        return Field<List<Chapter>>(session, "m_lstChapter")[Field<int>(session, "m_iChapter")];
    }

    protected static Level LevelOf(GameSession session)
    {
        // The current stage's m_Level, null until its level scene is up.
        return Field<Level>(ChapterOf(session).GetStage(), "m_Level");
    }

    protected static void RegisterScenes()
    {
        // Each scene is built by its delegate when the session loads it; ILoading's camera sits on
        // its root.
        Application.RegisterScene("ILoading", delegate
        {
            GameObject root = Obj("ILoading");
            root.AddComponent<ILoading>().renderCamera = root.AddComponent<Camera>();
        });
        Application.RegisterScene("Compass", BuildCompass);
        Application.RegisterScene("Gazette", GazetteScreenTests.BuildGazette);
        Application.RegisterScene("IHelp", delegate
        {
            GameObject root = Obj("IHelp");
            Clips(root, "IHelp_In", "IHelp_Out");
            IHelp help = root.AddComponent<IHelp>();
            help.m_aButtons = new IHelp_Button[5];
            for (int i = 0; i < 5; i++)
                help.m_aButtons[i] = Obj("Clue" + i, root.transform).AddComponent<IHelp_Button>();
            // Both out colliders are boxes at the IHelp root's origin.
            help.outCollider = new Collider[] { Box("Out0", root.transform, 0f, 0f), Box("Out1", root.transform, 0f, 0f) };
        });
        Application.RegisterScene("IOptions", delegate
        {
            GameObject root = Obj("IOptions");
            IOptions options = root.AddComponent<IOptions>();
            options.quitBT = Obj("Quit", root.transform).AddComponent<IOptions_QuitBT>();
            options.soundBT = Obj("Sound", root.transform).AddComponent<IOptions_SoundBT>();
            // No out colliders at all for the options screen.
            options.outCollider = new Collider[0];
        });
        Application.RegisterScene("IDialog", delegate
        {
            IDialog dialog = Obj("IDialog").AddComponent<IDialog>();
            dialog.arrayPattern = new GameObject[0];
            dialog.arrayPnj = new GameObject[0];
        });
        Application.RegisterScene("ITuto", delegate { Obj("ITuto"); });
        Application.RegisterScene("LevelCommon", delegate
        {
            GameObject root = Obj("LevelCommon");
            GameObject fade = Obj("FadeLevel", root.transform);
            Clips(fade, "FadeLevel_Intro", "FadeLevel_Extro");
            fade.AddComponent<IFadeLevel>();
            Obj("FadeCutscene", root.transform).AddComponent<IFadeCutscene>();
        });
        // The level with gyro look-at off, no interactive objects, a user camera and a separate
        // level camera.
        Application.RegisterScene("EmptyLevel", delegate
        {
            GameObject root = Obj("EmptyLevel");
            Level level = root.AddComponent<Level>();
            level.bLookAtGyro = false;
            level.aInteractiveObjects = new GameObject[0];
            level.usrCamera = Obj("Camera", root.transform).AddComponent<Camera>();
            GameObject camLevel = Obj("CameraLevel", root.transform);
            camLevel.AddComponent<Camera>();
            level.m_cameraLevel = camLevel.AddComponent<CameraLevel>();
        });
    }

    // Free camera at the origin: face up (0, 3), docs (-4, 0), answer (4, 0), MG1 (0, -3), MG2 (0, -5).
    // Each face camera looks at its own spot 100 units along x: the wheels around x = 100.
    static void BuildCompass()
    {
        // Faces are boxes around the origin, seen by the free camera; each face camera sits 100
        // units further along x and looks at its own parts there.
        Transform root = Obj("Compass").transform;
        GameObject body = Obj("Boussole", root);
        Clips(body, "Boussole_Enter", "Boussole_Out", "Boussole_RewardUp", "Boussole_RewardDown", "EventReward", "EventReward2", "AnswerRight", "AnswerWrong");
        Compass compass = body.AddComponent<Compass>();
        // CamUp at x 100 faces the wheels at 99 to 101, and CamDocs at 200 faces the document
        // buttons at 199 and 201.
        compass.cameraUp = FaceCamera("CamUp", root, 100f);
        compass.cameraDocs = FaceCamera("CamDocs", root, 200f);
        compass.cameraAnswer = FaceCamera("CamAnswer", root, 300f);
        compass.cameraMG1 = FaceCamera("CamMG1", root, 400f);
        compass.cameraMG2 = FaceCamera("CamMG2", root, 500f);
        // The free camera sits under a pivot at the origin, 10 units back on z.
        GameObject freeCam = Obj("CamFree", Obj("FreePivot", root).transform, 0f, 0f, -10f);
        Ortho(freeCam);
        compass.cameraFree = freeCam.AddComponent<CompassFreeCamera>();
        // The reward camera's pivot is far off at x -500 and carries the CamRewardToUser clip.
        GameObject rewardPivot = Obj("CamRewardPivot", root, -500f);
        Clips(rewardPivot, "CamRewardToUser");
        compass.cameraRewards = Obj("CamReward", rewardPivot.transform).AddComponent<Camera>();
        compass.colFaceUp = Box("FaceUp", root, 0f, 3f);
        compass.colFaceDocs = Box("FaceDocs", root, -4f, 0f);
        compass.colFaceAnswer = Box("FaceAnswer", root, 4f, 0f);
        compass.colFaceMG1 = Box("FaceMG1", root, 0f, -3f);
        compass.colFaceMG2 = Box("FaceMG2", root, 0f, -5f);
        compass.onFaceUp = Obj("FaceUpOn", root);
        compass.onFaceDocs = Obj("FaceDocsOn", root);
        compass.onFaceAnswer = Obj("FaceAnswerOn", root);
        compass.onFaceMG1 = Obj("FaceMG1On", root);
        compass.onFaceMG2 = Obj("FaceMG2On", root);
        // The three wheels are stored in the compass's own aWheelUp array.
        for (int i = 0; i < 3; i++)
            compass.aWheelUp[i] = Box("Wheel" + i, root, 99f + i, 0f).gameObject.AddComponent<CompassWheel>();
        compass.aLightsUp = new GameObject[] { Obj("Light0", root), Obj("Light1", root), Obj("Light2", root) };
        compass.goDocument = Obj("Document", root);
        compass.goDocument.AddComponent<MeshRenderer>();
        compass.docNumbers = Obj("DocNumbers", root).AddComponent<CCText>();
        compass.aColliderDocsBT = new Collider[] { Box("DocPrev", root, 199f, 0f), Box("DocNext", root, 201f, 0f) };
        compass.textFieldAnswer = Obj("AnswerField", root).AddComponent<CompassTextField>();
        compass.game1 = Obj("MG1", root).AddComponent<WonGame>();
        compass.game2 = Obj("MG2", root).AddComponent<WonGame>();
        compass.dummyReward = Obj("DummyReward", root).transform;
    }

    /// <summary>
    /// Each face camera carries a clip named after it plus ToUser, 10 units back on z.
    /// </summary>
    static CompassCamera FaceCamera(string strName, Transform root, float x)
    {
        GameObject go = Obj(strName, root, x, 0f, -10f);
        Clips(go, strName + "ToUser");
        CompassCamera cam = go.AddComponent<CompassCamera>();
        cam.unityCamera = Ortho(go);
        return cam;
    }

    static Camera Ortho(GameObject go)
    {
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        // Depth 1 draws over the default-depth cameras.
        cam.depth = 1f;
        return cam;
    }

    /// <summary>
    /// Coordinates are local to the parent; with no parent they are world positions.
    /// </summary>
    static GameObject Obj(string strName, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(strName);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static BoxCollider Box(string strName, Transform parent, float x, float y)
    {
        // A unit BoxCollider at the given local point, so one unit wide on screen under a face
        // camera.
        return Obj(strName, parent, x, y).AddComponent<BoxCollider>();
    }

    static void Clips(GameObject go, params string[] aNames)
    {
        // Every clip is half a second long and empty.
        Animation anim = go.AddComponent<Animation>();
        foreach (string strName in aNames)
            anim.AddClip(new AnimationClip { length = 0.5f }, strName);
    }
}

/// <summary>
/// The compass mini-games come with their own issue: this one keeps the level file it started on
/// and is won when the test says so.
/// </summary>
internal class WonGame : CompassMG
{
    /// <summary>
    /// StartGame records the document it was given here; Reset clears it and bWon.
    /// </summary>
    public string strDoc;
    public bool bWon;

    public override void Pause(bool bPause) { }
    public override void SetEnable(bool bEnable) { }
    public override void Reset() { strDoc = null; bWon = false; }
    /// <summary>
    /// The game counts as finished only when the test sets bWon.
    /// </summary>
    public override bool IsFinish() { return bWon; }
    public override void StartGame(int id, string doc) { strDoc = doc; }
    public override void EndGame() { }
}
