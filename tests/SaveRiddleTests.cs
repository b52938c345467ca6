/*
 * Checks that a save round-trips through its file, that a corrupt file falls back to the backup,
 * and that the riddle manager walks its phases and hands the save its state. The constructor adds
 * a StoryDriver object before every test body. NewSaveManager clears the singleton's instance by
 * reflection, so the next access builds a new manager that reads the file the previous one wrote.
 * Riddle data is a pair, riddle id then phase index, that moves from GetData into Save and back
 * through SetData.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveRiddleTests : GameTest
{
    public SaveRiddleTests()
    {
        new GameObject("Driver").AddComponent<StoryDriver>();
    }

    /// <summary>
    /// The manager the next run of the game builds, reading what this one wrote.
    /// </summary>
    static SaveManager NewSaveManager()
    {
        // Setting the private static m_Instance to null makes the next Instance access construct a
        // new manager; Load then reads Save.txt from persistentDataPath.
        typeof(Singleton<SaveManager>).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Singleton<SaveManager>.Instance.Load();
        return Singleton<SaveManager>.Instance;
    }

    /// <summary>
    /// The riddle viewer's riddles as its stage loads them: Chap0's bundle and texts, the IHelp scene.
    /// </summary>
    static RiddleManager LoadRiddleViewer()
    {
        // Chap0's bundle and texts come first, since the riddle groups and their clue texts are
        // read from them.
        LoadBundle("Chap0");
        Singleton<TextManager>.Instance.Load();
        Singleton<TextManager>.Instance.Add("Chap0");
        // The IHelp scene holds only what the riddle manager reads: In and Out clips, five clue
        // buttons and two out colliders.
        Application.RegisterScene("IHelp", delegate
        {
            IHelp help = new GameObject("IHelp").AddComponent<IHelp>();
            help.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), "IHelp_In");
            help.animation.AddClip(new AnimationClip(), "IHelp_Out");
            help.m_aButtons = new IHelp_Button[5];
            for (int i = 0; i < 5; i++)
                help.m_aButtons[i] = StoryTests.Child(help.gameObject, "Clue" + i).AddComponent<IHelp_Button>();
            help.outCollider = new Collider[] { help.gameObject.AddComponent<BoxCollider>(), StoryTests.Child(help.gameObject, "Out").AddComponent<BoxCollider>() };
        });
        RiddleManager riddleMng = Singleton<RiddleManager>.Instance;
        // LoadUI loads the IHelp scene over frames; RunUntil waits for it before InitializeUI
        // runs.
        riddleMng.LoadUI();
        RunUntil(riddleMng.IsUILoaded);
        riddleMng.InitializeUI();
        riddleMng.Load("RiddleViewer");
        return riddleMng;
    }

    [Fact]
    public void SaveWritesAnEncryptedFileThatANewSaveManagerLoadsBack()
    {
        GazetteManager gazetteMng = StoryTests.LoadGazette();
        gazetteMng.UnlockPage(1);
        gazetteMng.UnLockArticle(1, 0);
        gazetteMng.UnLockIngredient(EIngredients.ING_MIEL);
        Singleton<RiddleManager>.Instance.SetData(new[] { 123, 2 });
        // Save takes the stage before the chapter: Save(2, 1, 3, …) reads back as Chapter 1, Stage
        // 2, step 3.
        Singleton<SaveManager>.Instance.Save(2, 1, 3, new[] { 4, 5 });
        // The file must not hold the plain save tag, so what is written is encrypted.
        Assert.DoesNotContain("<save>", File.ReadAllText(Application.persistentDataPath + "/Save.txt"));

        SaveManager saveMng = NewSaveManager();
        Assert.Equal((1, 2, 3), (saveMng.Chapter, saveMng.Stage, saveMng.StageStep));
        Assert.Equal(new[] { 4, 5 }, saveMng.StageTriggers);
        // Page 1, unlocked above, comes back along with pages 0 and 7.
        Assert.Equal(new[] { 0, 1, 7 }, saveMng.Pages);
        Assert.Equal((1, 0, true), (saveMng.Articles[0].PageId, saveMng.Articles[0].ArticleId, saveMng.Articles[0].New));
        Assert.Equal(new[] { (int)EIngredients.ING_MIEL }, saveMng.Ingredients);
        Assert.Equal(new[] { 123, 2 }, saveMng.RiddleData);
    }

    [Fact]
    public void ACorruptSaveFallsBackToTheBackupAndItsRiddle()
    {
        StoryTests.LoadGazette();
        Singleton<RiddleManager>.Instance.SetData(new[] { 123, 1 });
        // The first save, chapter 1 stage 1 step 2 with riddle 123 at phase 1, is what the new
        // manager must fall back to once the second, made with the riddle stopped, is overwritten.
        Singleton<SaveManager>.Instance.Save(1, 1, 2, null);
        Singleton<RiddleManager>.Instance.StopRiddle();
        Singleton<SaveManager>.Instance.Save(2, 1, 0, null);
        // With Save.txt unreadable, the new manager takes the backup's stage and riddle data and
        // deletes the bad file.
        File.WriteAllText(Application.persistentDataPath + "/Save.txt", "not a save");

        SaveManager saveMng = NewSaveManager();
        Assert.Equal((1, 1, 2), (saveMng.Chapter, saveMng.Stage, saveMng.StageStep));
        Assert.Equal(new[] { 123, 1 }, saveMng.RiddleData);
        Assert.False(File.Exists(Application.persistentDataPath + "/Save.txt"));
    }

    [Fact]
    public void EachResourceSaveStartsTheStageItsNameGives()
    {
        // A new GameSession's private chapter list maps each loaded chapter and stage index to a
        // stage type.
        List<Chapter> chapters = Field<List<Chapter>>(new GameSession(), "m_lstChapter");
        // The two arrays pair up by position: for example, loading the RiddleViewer save must
        // point at Stage_RiddleViewer, at step 0.
        string[] saves = { "Intro", "Generique", "RiddleViewer", "CutsceneViewer_Chap1", "CutsceneViewer_Chap2",
            "CutsceneViewer_Chap3", "CutsceneViewer_Chap4", "CutsceneViewer_Chap5", "CutsceneViewer_Gazette" };
        string[] stages = { "Stage_IntroChap1", "Stage_Generique", "Stage_RiddleViewer", "Stage_CV_Chap1", "Stage_CV_Chap2",
            "Stage_CV_Chap3", "Stage_CV_Chap4", "Stage_CV_Chap5", "Stage_CV_Gazette" };
        SaveManager saveMng = Singleton<SaveManager>.Instance;
        for (int i = 0; i < saves.Length; i++)
        {
            saveMng.Load(saves[i]);
            Assert.Equal(stages[i], Field<List<Stage>>(chapters[saveMng.Chapter], "m_lstStage")[saveMng.Stage].GetType().Name);
            Assert.Equal(0, saveMng.StageStep);
        }
    }

    [Fact]
    public void TheRiddleViewerRiddleTakesItsCodeWalksItsPhasesAndGivesItsDataForTheSave()
    {
        RiddleManager riddleMng = LoadRiddleViewer();
        riddleMng.StartRiddle("RiddleViewer");
        // 321 is refused and 123 accepted, which opens one clue and turns on the HUD's help flag.
        Assert.False(riddleMng.SetCode(321));
        Assert.True(riddleMng.SetCode(123));
        Assert.Equal(1, Field<IHelp>(riddleMng, "m_HelpUI").GetClueCount());
        Assert.True(Field<bool>(Singleton<HUDManager>.Instance, "m_bHelp"));
        Assert.Equal(EPhaseType.DOC, riddleMng.GetPhaseType());
        Assert.Equal("RiddleViewer_Doc", riddleMng.GetFileName());

        // ChangePhase moves DOC to DOC_ANSWER; a right answer then moves on to MINIGAME by itself,
        // while a wrong one leaves the phase where it is.
        riddleMng.ChangePhase();
        Assert.Equal(EPhaseType.DOC_ANSWER, riddleMng.GetPhaseType());
        Assert.False(riddleMng.SetAnswer("Rome"));
        Assert.True(riddleMng.SetAnswer("Venice"));
        Assert.Equal(EPhaseType.MINIGAME, riddleMng.GetPhaseType());
        Assert.Equal(EMiniGameType.RIDDLE_MiniGame_1, riddleMng.GetMiniGameType());
        Assert.Equal("MG1_RiddleViewer", riddleMng.GetFileName());

        // The save takes the riddle in play and gives it back after a stop.
        int[] data = riddleMng.GetData();
        // Riddle 123 at phase index 2, the mini-game.
        Assert.Equal(new[] { 123, 2 }, data);
        // StopRiddle clears the riddle in play, so GetData gives null; SetData with the kept pair
        // restarts it at the mini-game.
        riddleMng.StopRiddle();
        Assert.Null(riddleMng.GetData());
        riddleMng.SetData(data);
        Assert.Equal(EPhaseType.MINIGAME, riddleMng.GetPhaseType());

        // Winning the mini-game gives the top reward; the phase change after it finishes the
        // riddle and turns off the HUD's compass flag.
        riddleMng.SetMinigameDone();
        Assert.Equal(ERiddleRewardType.RIDDLE_REWARD_TOP, riddleMng.GetRewardType());
        riddleMng.ChangePhase();
        Assert.True(riddleMng.IsRiddleFinish());
        Assert.False(Field<bool>(Singleton<HUDManager>.Instance, "mCompassActive"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The five bools are the expected SetAnswer results for the five answers below, in order.
    /// </summary>
    [Theory]
    [InlineData(EAnswerCondition.EQUAL, true, false, false, false, false)]
    [InlineData(EAnswerCondition.BEGIN, true, false, false, true, false)]
    [InlineData(EAnswerCondition.CONTAIN, true, false, false, true, true)]
    public void TheAnswerMustEqualBeginWithOrContainASolution(EAnswerCondition condition, bool bRight, bool bEmpty, bool bPrefix, bool bBegins, bool bContains)
    {
        RiddleManager riddleMng = LoadRiddleViewer();
        ((DocAnswer)Field<Dictionary<int, Riddle>>(riddleMng, "aRiddleGroups")[123].PhaseList[1]).AnswerCondition = condition;
        // Tried against the solution Venice. "venice" passes under every condition, so case is
        // ignored; "VEN" fails even BEGIN; "Venice lagoon" passes BEGIN and CONTAIN; "in Venice"
        // passes only CONTAIN.
        string[] answers = { "venice", "", "VEN", "Venice lagoon", "in Venice" };
        bool[] expected = { bRight, bEmpty, bPrefix, bBegins, bContains };
        for (int i = 0; i < answers.Length; i++)
        {
            // Each try restarts riddle 123 at phase 1, the DocAnswer phase, because a right answer
            // moves the riddle on.
            riddleMng.SetData(new[] { 123, 1 });
            Assert.True(expected[i] == riddleMng.SetAnswer(answers[i]), condition + " answer '" + answers[i] + "'");
        }
    }
}
