/*
 * Exercises the game's singleton managers through their public calls, stepping them by hand with
 * Update, Engine.Frame and Engine.Run. The resource test queues two bundles together, polls until
 * both report loaded, reads one file of each kind, then unloads one bundle and checks the other is
 * kept. The text, scene and sound tests each take one manager through a load or play, a state
 * check and an undo. The last test answers a yes/no popup by clicking at a point computed from the
 * popup's own private layout fields, so it depends on those field names.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ManagerTests : GameTest
{
    [Fact]
    public void BundleLoadsOverFramesServesItsFilesAndUnloads()
    {
        ResManager resMng = Singleton<ResManager>.Instance;
        // Load only queues the bundle: nothing is read until Update runs, which the assert just
        // below checks.
        resMng.Load("Common");
        resMng.Load("Chap0");
        Assert.False(resMng.IsLoaded("Common"));
        int iFrames = 0;
        // There is no frame cap here; the loop counts the Update calls until both bundles report
        // loaded, and that count is the number of frames the load took.
        while (!resMng.IsLoaded("Common") || !resMng.IsLoaded("Chap0"))
        {
            resMng.Update();
            iFrames++;
        }
        // One file a frame, so the load is spread over the frames.
        Assert.True(iFrames > 10);

        // The dictionary is looked up by bundle and name, while the texture, sound and XML getters
        // take the file's name alone.
        Assert.Equal("Yes", resMng.GetDictionnary("Common", "Dictionary")["BT_YES"]);
        Assert.NotNull(resMng.GetTexture("Black"));
        Assert.Equal("Interface_Validation", resMng.GetSound("Interface_Validation").name);
        Assert.Equal("RiddleViewer", resMng.GetXML("Enigmes").SelectSingleNode("descendant::enigmesGroup").Attributes["name"].Value);
        // An unknown name gives null, not an exception.
        Assert.Null(resMng.GetTexture("NoSuchTexture"));

        // Unloading is spread over Update calls too, so the flag is still false right after the
        // call.
        resMng.Unload("Common");
        Assert.False(resMng.IsUnloaded("Common"));
        // At most 600 Update calls are allowed before the assert below decides.
        for (int i = 0; i < 600 && !resMng.IsUnloaded("Common"); i++)
            resMng.Update();
        Assert.True(resMng.IsUnloaded("Common"));
        // Common's sound is no longer served, yet Chap0, queued in the same frames, stays loaded.
        Assert.Null(resMng.GetSound("Interface_Validation"));
        Assert.True(resMng.IsLoaded("Chap0"));
    }

    [Fact]
    public void ABundleSkipsAnXmlFileThatIsMissingAndLoadsTheRest()
    {
        // The resource root is swapped for a temp directory and put back in finally, so later
        // tests read the real bundles again.
        string strRoot = Resources.Root;
        try
        {
            Resources.Root = Directory.CreateTempSubdirectory("res").FullName;
            Directory.CreateDirectory(Resources.Root + "/Test/Standard/Tables");
            // The XML table lists two files, one per line; only Test/Doc exists on disk, so the
            // missing first entry must be skipped without stopping the one after it.
            File.WriteAllText(Resources.Root + "/Test/Standard/Tables/XML.txt", "Test/Missing\nTest/Doc\n");
            File.WriteAllText(Resources.Root + "/Test/Standard/Tables/Sound.txt", "Test/Click\n");
            File.WriteAllText(Resources.Root + "/Test/Doc.xml", "<doc/>");
            // An empty wav file is enough for the sound entry to be served non-null.
            File.WriteAllBytes(Resources.Root + "/Test/Click.wav", new byte[0]);
            LoadBundle("Test");
            // Files are asked for by their name after the folder: Test/Missing as Missing.
            Assert.Null(Singleton<ResManager>.Instance.GetXML("Missing"));
            Assert.Equal("doc", Singleton<ResManager>.Instance.GetXML("Doc").DocumentElement.Name);
            Assert.NotNull(Singleton<ResManager>.Instance.GetSound("Click"));
        }
        finally
        {
            Resources.Root = strRoot;
        }
    }

    [Fact]
    public void TextManagerGivesTheLanguagesTextWithItsLineBreaks()
    {
        TextManager textMng = Singleton<TextManager>.Instance;
        // Load with no arguments gives the Common texts read below; the second call adds Menu's
        // Dictionary. GetText takes the key, then the dictionary, then the bundle.
        textMng.Load();
        textMng.Load("Menu", "Dictionary");
        Assert.Equal("Yes", textMng.GetText("BT_YES", "Dictionary", "Common"));
        // The expected value holds a newline character, which the returned text must contain.
        Assert.Equal("A game is saved.\nErase it?", textMng.GetText("MENU_CONFIRM", "Dictionary", "Menu"));
        // An unknown key gives an empty string, not null.
        Assert.Equal(string.Empty, textMng.GetText("NO_SUCH_KEY", "Dictionary", "Menu"));
    }

    [Fact]
    public void SceneManagerReportsAQueuedSceneOnceItsRootExists()
    {
        // Loading TestRoom runs this delegate, which makes a root object with the scene's name.
        Application.RegisterScene("TestRoom", delegate { new GameObject("TestRoom"); });
        SceneManager scnMng = Singleton<SceneManager>.Instance;
        scnMng.LoadScene("TestRoom");
        // Right after the call the scene is queued, not yet loaded.
        Assert.True(scnMng.IsLoading());
        Assert.False(scnMng.IsSceneLoaded("TestRoom"));
        // Each round runs the manager's Update, then one engine frame; ten rounds are the ceiling.
        for (int i = 0; i < 10 && scnMng.IsLoading(); i++)
        {
            scnMng.Update();
            Engine.Frame();
        }
        Assert.True(scnMng.IsSceneLoaded("TestRoom"));
        Assert.NotNull(GameObject.Find("TestRoom"));

        // Its root gone without an unload, the scene loads again.
        Object.DestroyImmediate(GameObject.Find("TestRoom"));
        // The manager still counts TestRoom as loaded, but the new request must not be skipped:
        // IsLoading has to clear again within ten rounds.
        scnMng.LoadScene("TestRoom");
        for (int i = 0; i < 10 && scnMng.IsLoading(); i++)
        {
            scnMng.Update();
            Engine.Frame();
        }
        Assert.False(scnMng.IsLoading());

        // The root is gone right after UnloadScene, with no frame run in between.
        scnMng.UnloadScene("TestRoom");
        Assert.Null(GameObject.Find("TestRoom"));
    }

    [Fact]
    public void SoundManagerPlaysMutesAndStops()
    {
        LoadBundle("Common");
        SoundManager soundMng = Singleton<SoundManager>.Instance;
        // PlaySound starts the sound in the same frame: no Run comes before the check.
        soundMng.PlaySound("Interface_Validation");
        Assert.True(soundMng.IsSoundPlaying("Interface_Validation"));
        soundMng.StopSound("Interface_Validation");
        Assert.False(soundMng.IsSoundPlaying("Interface_Validation"));

        // Of two copies, the first has ended and keeps its clip: the one still playing stops.
        Singleton<ResManager>.Instance.GetSound("Interface_Validation").length = 1f;
        soundMng.PlaySound("Interface_Validation");
        // The clip length is set to 1 second so that the first copy ends inside these Run calls
        // while the second, started 15 frames later, still plays.
        Engine.Run(15);
        soundMng.PlaySound("Interface_Validation");
        Engine.Run(17);
        soundMng.StopSound("Interface_Validation");
        Assert.False(soundMng.IsSoundPlaying("Interface_Validation"));

        // Muting sets the global AudioListener volume to 0 at once, and a sound asked for while
        // muted does not report playing.
        soundMng.MuteAllImmediate(true);
        Assert.Equal(0f, AudioListener.volume);
        soundMng.PlaySound("Interface_Validation", true);
        Assert.False(soundMng.IsSoundPlaying("Interface_Validation"));
        soundMng.MuteAllImmediate(false);
        // Unmuted, the same call starts the sound; it is checked 30 frames later.
        soundMng.PlaySound("Interface_Validation", true);
        Engine.Run(30);
        Assert.True(soundMng.IsSoundPlaying("Interface_Validation"));
    }

    [Fact]
    public void DelayedSoundsPlayAudibleAndCallBackOnceEach()
    {
        LoadBundle("Common");
        SoundManager soundMng = Singleton<SoundManager>.Instance;
        // ScreenHost calls SoundManager.Update each frame, which drives the fade and the delayed
        // plays below.
        ScreenHost.Make(soundMng.Update);
        // The manager's AudioSources sit on its SoundManager object; the test reads the first of
        // them.
        AudioSource[] aSources = GameObject.Find("SoundManager").GetComponents<AudioSource>();
        // A sound faded out leaves its source at volume 0.
        soundMng.PlaySound("Interface_Tic");
        // A 0.1 second fade, which the 10 frames after it must finish, leaving the source at
        // volume 0.
        soundMng.StopSound("Interface_Tic", 0.1f);
        Engine.Run(10);
        Assert.Equal(0f, aSources[0].volume);

        List<string> ends = new List<string>();
        // Two plays with zero delay, each passing ends.Add as its end callback, which receives the
        // sound's name.
        soundMng.PlaySoundDelayed("Interface_Validation", false, 0f, ends.Add);
        soundMng.PlaySoundDelayed("Interface_Validation", false, 0f, ends.Add);
        // The source the fade left at 0 is back at full volume as soon as a delayed play is
        // queued.
        Assert.Equal(1f, aSources[0].volume);
        Engine.Run(30);
        // Exactly two entries: each callback ran once, not once per frame.
        Assert.Equal(new[] { "Interface_Validation", "Interface_Validation" }, ends);
    }

    [Fact]
    public void AClickOnYesAnswersThePopup()
    {
        StartCorto();
        Engine.Frame();
        Singleton<TextManager>.Instance.Load();
        Singleton<TextManager>.Instance.Load("Menu", "Dictionary");
        List<int> answers = new List<int>();
        // The callback gets the popup's name and the answer index; only the index is kept.
        Singleton<PopupManager>.Instance.LaunchPopUpYesNo("MENU_CONFIRM", "Menu", delegate (string strName, int iAnswer) { answers.Add(iAnswer); });
        Engine.Run(20);

        Popup popup = Field<List<Popup>>(Singleton<PopupManager>.Instance, "m_lstPopups")[0];
        // Two 128-wide buttons with a 10 gap between them: 266 in all.
        float fButtonsWidth = 128f * 2 + 10f;
        // The popup's horizontal centre, less half the button row (133), plus 64, the middle of
        // the first button: answer 0.
        float x = Field<float>(popup, "posX") + Field<float>(popup, "totalWidth") / 2 - fButtonsWidth / 2 + 64f;
        // 5 and then 16 more below the bottom of the popup's body, posY plus fHeight.
        float y = Field<float>(popup, "posY") + Field<float>(popup, "fHeight") + 5f + 16f;
        ClickGUI(x, y);
        Assert.Equal(new[] { 0 }, answers);
        // No exception may have been recorded along the click path.
        Assert.Empty(Engine.Exceptions);
    }
}
