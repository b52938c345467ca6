/// <summary>
/// Collects seven cutscenes from several chapters and the portfolio into one viewer playlist, and
/// loads the Common dictionaries, since these span more than one chapter.
/// </summary>
public class Stage_CV_Gazette : Stage_CutsceneViewer
{
    int i;

    public Stage_CV_Gazette(Chapter chap)
        : base(chap)
    {
        m_aCutscene = new string[7];
        m_aCutscene[0] = "CUT_Chap1_Incursion3";
        m_aCutscene[1] = "CUT_Chap2_Incursion1";
        m_aCutscene[2] = "CUT_Chap3_Incursion1";
        m_aCutscene[3] = "CUT_Chap4_Incursion1";
        m_aCutscene[4] = "CUT_Chap5_Incursion1";
        m_aCutscene[5] = "CUT_Chap5_Incursion2";
        m_aCutscene[6] = "CUT_Portfolio_Incursion";

        Singleton<TextManager>.Instance.Load("Common");
    }
}
