/// <summary>
/// Gives the viewer three chapter 2 cutscenes to play in order and loads the Chap2 text
/// dictionaries.
/// </summary>
public class Stage_CV_Chap2 : Stage_CutsceneViewer
{
    public Stage_CV_Chap2(Chapter chap) : base(chap)
    {
        m_aCutscene = new string[3];
        m_aCutscene[0] = "CUT_Chap2_Cut1";
        m_aCutscene[1] = "CUT_Chap2_Cut2";
        m_aCutscene[2] = "CUT_Chap2_Incursion2";

        Singleton<TextManager>.Instance.Load("Chap2");
    }
}
