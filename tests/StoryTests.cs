/*
 * Integration tests drive the game's singleton managers frame by frame through Engine, with a
 * StoryDriver component calling each manager's Update and OnGUI. Helpers load the Common bundle,
 * chapter 1 and the gazette scene, and register scene builders made from code in place of asset
 * scenes. The tests walk a dialog through text, wait, popup and cutscene, play a cutscene with a
 * message, read dialog and cutscene sound timing under German culture, step a tutorial, and carry
 * gazette unlocks through a save. Each test ends by asserting that Engine collected no exceptions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the part of Corto, the session and the chapter around the managers: their update and GUI each frame.
/// </summary>
class StoryDriver : MonoBehaviour
{
    /// <summary>
    /// Advances the managers once per frame in this fixed order, so the loads, dialogs and
    /// cutscenes the tests start move on while Engine runs frames.
    /// </summary>
    void Update()
    {
        Singleton<SceneManager>.Instance.Update();
        Singleton<ResManager>.Instance.Update();
        Singleton<PopupManager>.Instance.Update();
        Singleton<DialogManager>.Instance.Update();
        Singleton<CutsceneManager>.Instance.Update();
        Singleton<TutoManager>.Instance.Update();
    }

    /// <summary>
    /// Only the tutorial and popup managers draw; the popup click in the dialog test depends on the
    /// popup manager's OnGUI running.
    /// </summary>
    void OnGUI()
    {
        Singleton<TutoManager>.Instance.OnGUI();
        Singleton<PopupManager>.Instance.OnGUI();
    }
}

public class StoryTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own Driver object running
    /// the managers.
    /// </summary>
    public StoryTests()
    {
        new GameObject("Driver").AddComponent<StoryDriver>();
    }

    /// <summary>
    /// Creates a GameObject named strName under parent's transform and returns it; the scene
    /// builders use it to shape their hierarchies.
    /// </summary>
    internal static GameObject Child(GameObject parent, string strName)
    {
        GameObject go = new GameObject(strName);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// The gazette as the session loads it (a StoryDriver runs the frames): nine pages, page 1 holding
    /// one article, twenty ingredients, the Common texts.
    /// </summary>
    internal static GazetteManager LoadGazette()
    {
        // On a second call, as in the save test, Common is already loaded, so its bundle and texts
        // are not added again.
        if (Singleton<ResManager>.Instance.IsUnloaded("Common"))
        {
            LoadBundle("Common");
            Singleton<TextManager>.Instance.Add("Common");
        }
        Application.RegisterScene("Gazette", GazetteScreenTests.BuildGazette);
        GazetteManager gazetteMng = Singleton<GazetteManager>.Instance;
        gazetteMng.LoadScene();
        // The chapter's gazette data is loaded only after RunUntil sees the scene loaded.
        RunUntil(gazetteMng.IsSceneLoaded);
        gazetteMng.Load("Chap1");
        return gazetteMng;
    }

    /// <summary>
    /// Chapter 1 as Chapter loads it: its bundle and texts, the dialog and tutorial scenes, popups ready.
    /// </summary>
    static void LoadChapter1()
    {
        Singleton<FontManager>.Instance.Load();
        Singleton<PopupManager>.Instance.Load();
        Singleton<TextManager>.Instance.Load();
        // The dialog UI gets left and right anchors and one bubble pattern with a CCText under
        // TXT; the dialog test later finds that text under the left anchor.
        Application.RegisterScene("IDialog", delegate
        {
            IDialog ui = new GameObject("IDialog").AddComponent<IDialog>();
            ui.userLeftDummy = Child(ui.gameObject, "Left").transform;
            ui.userRightDummy = Child(ui.gameObject, "Right").transform;
            GameObject bubble = Child(ui.gameObject, "InGame_Normal_Left");
            Child(bubble, "TXT").AddComponent<CCText>();
            // The bubble stays inactive as a pattern; arrayPnj is left empty.
            bubble.SetActive(false);
            ui.arrayPattern = new[] { bubble };
            ui.arrayPnj = new GameObject[0];
        });
        Application.RegisterScene("ITuto", delegate { new GameObject("ITuto").AddComponent<Animation>(); });
        Singleton<DialogManager>.Instance.Load();
        Singleton<TutoManager>.Instance.LoadScene();
        LoadBundle("Chap1");
        // The Chap1 texts are added and dialogs initialized only once the scene manager has
        // finished loading.
        RunUntil(() => !Singleton<SceneManager>.Instance.IsLoading());
        Singleton<TextManager>.Instance.Add("Chap1");
        Singleton<DialogManager>.Instance.Initialize();
        Singleton<TutoManager>.Instance.Load();
    }

    /// <summary>
    /// Registers a cutscene scene: one camera and, with a message, a one-second clip that pauses
    /// the end and sends the message half way.
    /// </summary>
    internal static void RegisterCutscene(string strName, string strMessage, System.Action<GameObject> built)
    {
        Application.RegisterScene(strName, delegate
        {
            GameObject root = new GameObject(strName);
            Animation anim = root.AddComponent<Animation>();
            Cutscene cutscene = root.AddComponent<Cutscene>();
            // Every camera, animation and bubble array is set, even empty, before the builder
            // callback sees the root.
            cutscene.isDevMode = false;
            cutscene.ArrayCamera = new[] { Child(root, "Camera").AddComponent<Camera>() };
            cutscene.ArrayPauseAnimation = new AnimationClip[0];
            cutscene.ArrayLoopAnimation = new AnimationClip[0];
            cutscene.ArrayBubbles = new BubbleText[0];
            // With a null message no clip is made, so the cutscene has no pause animation at all.
            if (strMessage != null)
            {
                AnimationClip clip = new AnimationClip { name = "Talk", length = 1f };
                // The event fires at 0.5 s of the 1 s clip and calls SendCallBack with the
                // message; the cutscene test receives it as "CUT_Chap1_Cut2:Ernest".
                clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "SendCallBack", stringParameter = strMessage });
                anim.AddClip(clip, clip.name);
                cutscene.ArrayPauseAnimation = new[] { clip };
            }
            // Hands the root to the test, which keeps it or sets a flag to prove the scene was
            // built.
            built(root);
        });
    }

    [Fact]
    public void ALaunchedDialogRunsItsTextWaitPopupAndCutsceneToItsEnd()
    {
        LoadChapter1();
        bool bCutscene = false;
        RegisterCutscene("ACT_Chap1_Opium", null, delegate { bCutscene = true; });
        // The cutscene is loaded ahead so the dialog can play it when the popup is answered.
        Singleton<CutsceneManager>.Instance.Load("ACT_Chap1_Opium");
        DialogManager dialogMng = Singleton<DialogManager>.Instance;
        dialogMng.LoadDialog("DIALmonologue_Chap1_TakeOpium");
        RunUntil(() => dialogMng.IsDialogLoaded("DIALmonologue_Chap1_TakeOpium"));

        List<string> ended = new List<string>();
        // The end callback is ended.Add, so ended collects the name of each dialog that finishes.
        dialogMng.LaunchDialog("DIALmonologue_Chap1_TakeOpium", ended.Add);
        Engine.Run(20);
        CCText text = dialogMng.GetDialogUI().userLeftDummy.GetComponentInChildren<CCText>();
        Assert.Equal("This opium may be useful.", text.Text);
        // The click moves the dialog past its text to the wait.
        Engine.Click(new Vector2(10, 10));

        // The wait, then the popup; its yes goes on to the cutscene, whose end ends the dialog.
        List<Popup> popups = Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups");
        RunUntil(() => popups.Count == 1, 60);
        Engine.Run(20);
        Popup popup = popups[0];
        // Clicks relative to the popup's fields: x is its centre minus 133 plus 64, y is 21 below
        // its body; posX 100 and totalWidth 400 give x 231.
        ClickGUI(Field<float>(popup, "posX") + Field<float>(popup, "totalWidth") / 2 - 133f + 64f,
                 Field<float>(popup, "posY") + Field<float>(popup, "fHeight") + 21f);
        // The click alone does not end the dialog; the cutscene has to run first.
        Assert.Empty(ended);
        RunUntil(() => ended.Count > 0, 60);
        Assert.Equal(new[] { "DIALmonologue_Chap1_TakeOpium" }, ended);
        Assert.True(bCutscene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACutsceneReportsItsMessagesAndItsEnd()
    {
        GameObject root = null;
        RegisterCutscene("CUT_Chap1_Cut2", "Ernest", delegate (GameObject go) { root = go; });
        CutsceneManager cutsceneMng = Singleton<CutsceneManager>.Instance;
        cutsceneMng.Load("CUT_Chap1_Cut2");
        List<string> messages = new List<string>();
        List<string> ended = new List<string>();
        // The end callback stops the cutscene itself; the message callback gets the cutscene name
        // and the event's message.
        cutsceneMng.PlayCutscene("CUT_Chap1_Cut2",
            delegate (string strName) { ended.Add(strName); cutsceneMng.StopCutscene(strName); },
            delegate (string strObject, string strMessage) { messages.Add(strObject + ":" + strMessage); });

        // The message arrives at the clip's half-way point, before the end is reported.
        RunUntil(() => messages.Count > 0, 60);
        Assert.Empty(ended);
        RunUntil(() => ended.Count > 0, 60);
        Assert.Equal(new[] { "CUT_Chap1_Cut2:Ernest" }, messages);
        Assert.Equal(new[] { "CUT_Chap1_Cut2" }, ended);
        // After StopCutscene the root is destroyed within ten frames, which Unity's null
        // comparison reports as null.
        RunUntil(() => root == null, 10);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DialogAndCutsceneTimesAndVolumesReadAlikeWhateverTheCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // German culture writes decimals with a comma, so the assertions below check that
            // "0.5" in the data still reads as one half.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            LoadBundle("Common");
            ScreenHost.Make(Singleton<SoundManager>.Instance.Update);
            AudioSource[] aSources = GameObject.Find("SoundManager").GetComponents<AudioSource>();

            // A dialog's half-second wait that starts a sound at half volume.
            XmlDocument doc = new XmlDocument();
            // The wait's time and the sound's volume both come from this text, and the volume is
            // asserted to be 0.5.
            doc.LoadXml("<wait time=\"0.5\" playSound=\"Interface_Tic:true:0.5:0\"/>");
            DialogWait wait = new DialogWait(doc.DocumentElement, null);
            wait.Play(null);
            Assert.Equal(0.5f, aSources.Single(a => a.isPlaying).volume);
            Engine.Run(20);
            // After twenty frames a single Update is enough for the half-second wait to report
            // itself finished.
            wait.Update();
            Assert.True(wait.IsFinished());

            // A cutscene's sound events: at half volume, then stopped over half a second.
            GameObject root = new GameObject("CUT_Sounds");
            root.AddComponent<Animation>();
            Cutscene cutscene = root.AddComponent<Cutscene>();
            cutscene.isDevMode = false;
            cutscene.ArrayCamera = new[] { root.AddComponent<Camera>() };
            // Exactly one playing source must carry this clip, at volume 0.5.
            cutscene.PlaySound("Interface_Validation:true:0.5");
            Assert.Equal(0.5f, aSources.Single(a => a.isPlaying && a.clip.name == "Interface_Validation").volume);
            // Twenty frames later the sound is no longer playing, so the half-second stop has run
            // to its end.
            cutscene.StopSound("Interface_Validation:0.5");
            Engine.Run(20);
            Assert.False(Singleton<SoundManager>.Instance.IsSoundPlaying("Interface_Validation"));
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            // Restores the caller's culture even if an assertion fails, so later tests read
            // numbers as before.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ATutorialLetsOnlyTheActionOfItsCurrentStep()
    {
        LoadChapter1();
        TutoManager tutoMng = Singleton<TutoManager>.Instance;
        // Starting the tutorial opens its single popup after one frame.
        tutoMng.Start("Ingredient");
        Assert.True(tutoMng.IsStarted());
        Engine.Frame();
        Assert.Single(Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups"));

        // The text step: nothing in its first second, then only the gazette button.
        Assert.False(tutoMng.DoAction("HUD_Gazette"));
        Engine.Run(40);
        Assert.False(tutoMng.DoAction("HUD_Compass"));
        Assert.True(tutoMng.DoAction("HUD_Gazette"));
        // The wait step lets nothing through and passes on by itself.
        Assert.False(tutoMng.DoAction("HUD_Gazette"));
        Engine.Run(40);
        // The action step ends the tutorial at its action.
        Assert.True(tutoMng.DoAction("Gazette_PageLast"));
        Engine.Frame();
        Assert.False(tutoMng.IsStarted());
        // With no tutorial running, actions pass through again.
        Assert.True(tutoMng.DoAction("HUD_Compass"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheGazetteUnlocksAPageAnArticleAndAnIngredientThatTheSaveBringsBack()
    {
        Singleton<SaveManager>.Instance.Load();
        GazetteManager gazetteMng = LoadGazette();
        // Loading from a fresh save shows pages 0 and 7 and the first ingredient title "Theriac
        // 1/2".
        Assert.Equal("Theriac 1/2", Field<Gazette>(gazetteMng, "m_Gazette").IGazette.IngredientsTitle[0].text);
        Assert.Equal(new[] { 0, 7 }, gazetteMng.GetPagesData());
        gazetteMng.UnlockPage(1);
        gazetteMng.UnLockArticle(1, 0);
        gazetteMng.UnLockIngredient(EIngredients.ING_CENDRE);
        // After the three unlocks the HUD's vignette count reads 1.
        Assert.Equal(1, Field<int>(Singleton<HUDManager>.Instance, "numberVignette"));
        Singleton<SaveManager>.Instance.Save(0, 1, 0, null);

        // The next session: a new gazette scene takes what the save holds.
        gazetteMng.Unload();
        Singleton<SaveManager>.Instance.Load();
        gazetteMng = LoadGazette();
        Assert.Equal(new[] { 0, 1, 7 }, gazetteMng.GetPagesData());
        ArticleData article = Assert.Single(gazetteMng.GetArticlesData());
        // The unlocked article comes back with its page and article ids and still flagged New.
        Assert.Equal((1, 0, true), (article.PageId, article.ArticleId, article.New));
        Assert.Equal(new[] { (int)EIngredients.ING_CENDRE }, gazetteMng.GetIngredientsData());
        Assert.Empty(Engine.Exceptions);
    }
}
