/// <summary>
/// Lists seven chapter 1 cutscene resource names in the order the inherited viewer plays them, then
/// loads every Chap1 text dictionary so their texts can be looked up.
/// </summary>
public class Stage_CV_Chap1 : Stage_CutsceneViewer
{
    int i;

    public Stage_CV_Chap1(Chapter chap) : base(chap)
    {
        m_aCutscene = new string[7];
        m_aCutscene[0] = "CUT_Chap1_Intro";
        m_aCutscene[1] = "CUT_Chap1_Cut1";
        m_aCutscene[2] = "CUT_Chap1_Cut2";
        m_aCutscene[3] = "CUT_Chap1_Incursion1";
        m_aCutscene[4] = "CUT_Chap1_Incursion2";
        m_aCutscene[5] = "CUT_Chap1_Incursion4";
        m_aCutscene[6] = "CUT_Chap1_Incursion5";

        Singleton<TextManager>.Instance.Load("Chap1");
    }
}
