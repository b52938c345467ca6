/// <summary>
/// Gives the viewer four chapter 3 cutscenes, index 0 playing first, and loads every text
/// dictionary under the Chap3 base.
/// </summary>
public class Stage_CV_Chap3: Stage_CutsceneViewer
{
    int i;

    public Stage_CV_Chap3(Chapter chap)
        : base(chap)
    {
        m_aCutscene = new string[4];
        m_aCutscene[0] = "CUT_Chap3_Cut1";
        m_aCutscene[1] = "CUT_Chap3_Incursion2";
        m_aCutscene[2] = "CUT_Chap3_Incursion3";
        m_aCutscene[3] = "CUT_Chap3_Incursion4";

        Singleton<TextManager>.Instance.Load("Chap3");
    }
}
