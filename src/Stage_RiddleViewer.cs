/// <summary>
/// Stage with an empty level, no cutscenes or dialogs and one riddle named after the stage; one
/// second after Play it starts that riddle and opens its compass.
/// </summary>
public class Stage_RiddleViewer : Stage
{
    public Stage_RiddleViewer(Chapter chap) : base(chap)
    {
        m_strLevel = "EmptyLevel";
        m_strName = "RiddleViewer";
        m_aCutscene = new string[0];
        m_aDialog = new string[0];
        m_aRiddle = new string[1];
        m_aRiddle[0] = m_strName;
    }

    public override void Play()
    {
        LaunchLevel();
        WaitAndDo(1.0f, LaunchRiddleViewer);
    }

    void LaunchRiddleViewer()
    {
        Singleton<RiddleManager>.Instance.StartRiddle(false);
        LaunchShowCompass(m_strName);
    }
}
