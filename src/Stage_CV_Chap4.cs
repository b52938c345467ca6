/// <summary>
/// Gives the viewer five chapter 4 cutscenes, played from index 0 upward, and loads every text
/// dictionary found under the Chap4 base.
/// </summary>
public class Stage_CV_Chap4 : Stage_CutsceneViewer
{
    int i;

    public Stage_CV_Chap4(Chapter chap) : base(chap)
    {
        m_aCutscene = new string[5];
        m_aCutscene[0] = "CUT_Chap4_Cut1";
        m_aCutscene[1] = "CUT_Chap4_Incursion0";
        m_aCutscene[2] = "CUT_Chap4_Incursion2";
        m_aCutscene[3] = "CUT_Chap4_Incursion3";
        m_aCutscene[4] = "CUT_Chap4_Incursion4";
        Singleton<TextManager>.Instance.Load("Chap4");
    }

}
