using UnityEngine;
using Xunit;

/// <summary>
/// The compass as Stage_RiddleViewer launches it on the shipped riddle (key 123: doc, docAnswer, miniJeu, reward).
/// Free camera clicks: a unit is 80 pixels from the screen's centre (see SessionTest).
/// </summary>
public class CompassTests : SessionTest
{
    [Fact]
    public void TheWheelsSetToTheRiddlesKeyEnterItsCodeAtItsFirstPhase()
    {
        Compass compass = OpenCompass(null);
        // Before a code only the top face opens.
        Assert.True(compass.colFaceUp.enabled);
        Assert.False(compass.colFaceDocs.enabled);

        Engine.Click(new Vector2(640f, 640f));
        RunUntil(() => compass.cameraUp.IsPlaying() && Face(compass)?.GetState()?.Name == "Playing");
        foreach ((float x, int iTurns) in new[] { (560f, 1), (640f, 2), (720f, 3) })
            for (int i = 0; i < iTurns; i++)
                Engine.Click(new Vector2(x, 400f));

        RiddleManager riddleMng = Singleton<RiddleManager>.Instance;
        Assert.True(riddleMng.IsCodeEnter());
        Assert.Equal(123, riddleMng.GetCode());
        Assert.Equal(EPhaseType.DOC, riddleMng.GetPhaseType());
        Assert.True(compass.aLightsUp[0].activeSelf);
        // The face zooms out by itself; back in Free the document face is open, the answer not yet.
        RunUntil(() => compass.GetState().Name == "Free");
        Assert.False(compass.cameraUp.IsPlaying());
        Assert.True(compass.colFaceDocs.enabled);
        Assert.False(compass.colFaceAnswer.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheAnswerTypedInTheFieldMovesTheRiddleOnAWrongOneDoesNot()
    {
        // A save holding the riddle at its answer phase.
        Compass compass = OpenCompass(new[] { 123, 1 });
        // The wheels and lights are put back on the code in play; the answer face is open.
        Assert.Equal(2, compass.aWheelUp[1].GetValue());
        Assert.True(compass.aLightsUp[0].activeSelf);
        Assert.True(compass.colFaceAnswer.enabled);
        Engine.Click(new Vector2(960f, 400f));
        // Paused and resumed while the face zooms in, the field takes no typing before it plays.
        Assert.Equal("ZoomIn", Face(compass).GetState().Name);
        ChapterOf(m_Session).GetStage().Pause(true);
        ChapterOf(m_Session).GetStage().Pause(false);
        Input.SetInputString("ROME");
        Engine.Frame();
        Assert.Equal("", compass.textFieldAnswer.GetValue());
        RunUntil(() => Face(compass)?.GetState()?.Name == "Playing");

        Input.SetInputString("PARIS\n");
        Engine.Run(2);
        Assert.Equal(EPhaseType.DOC_ANSWER, Singleton<RiddleManager>.Instance.GetPhaseType());
        Assert.True(compass.animation.IsPlaying("AnswerWrong"));

        Input.SetInputString("\b\b\b\b\bvenise\n");
        Engine.Run(2);
        Assert.Equal(EPhaseType.MINIGAME, Singleton<RiddleManager>.Instance.GetPhaseType());
        Assert.True(compass.animation.IsPlaying("AnswerRight"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWonMiniGameGivesTheRewardAndTheCompassHandsBackToTheStage()
    {
        Compass compass = OpenCompass(new[] { 123, 2 });
        // The mini-game phase opens the first mini-game's face and no other besides the top.
        Assert.True(compass.colFaceMG1.enabled);
        Assert.False(compass.colFaceMG2.enabled);
        Assert.False(compass.colFaceDocs.enabled);

        Engine.Click(new Vector2(640f, 160f));
        // Zoomed in: the face plays its mini-game on the phase's level file, the fade back in over.
        RunUntil(() => Face(compass)?.GetState()?.Name == "Playing" && Singleton<FadeManager>.Instance.IsFadeIn());
        Assert.True(compass.cameraMG1.unityCamera.enabled);
        WonGame game = (WonGame)compass.game1;
        Assert.Equal("MG1_RiddleViewer", game.strDoc);
        game.bWon = true;
        RunUntil(() => compass.GetState().Name == "Rewards");
        Assert.False(compass.cameraMG1.IsPlaying());
        Assert.True(compass.cameraRewards.enabled);

        Stage stage = ChapterOf(m_Session).GetStage();
        RunUntil(() => stage.GetState().Name == "Level");
        Assert.True(Singleton<RiddleManager>.Instance.IsRiddleFinish());
        Assert.False(compass.gameObject.activeInHierarchy);
        Assert.Equal("Play", LevelOf(m_Session).GetState().Name);
        Assert.Empty(Engine.Exceptions);
    }

    GameSession m_Session;

    /// <summary>
    /// Runs the RiddleViewer session until its stage has launched the compass and the compass waits in Free;
    /// riddle data, if any, is put in play as a save would before the launch.
    /// </summary>
    Compass OpenCompass(int[] riddleData)
    {
        m_Session = StartRiddleViewer();
        RunUntil(() => LevelOf(m_Session)?.GetState()?.Name == "Play", 900);
        Singleton<RiddleManager>.Instance.SetData(riddleData);
        RunUntil(() => m_Session.GetCompass().GetState()?.Name == "Free");
        return m_Session.GetCompass();
    }

    static CompassFace Face(Compass compass)
    {
        return Field<CompassFace>(compass, "mFace");
    }
}
