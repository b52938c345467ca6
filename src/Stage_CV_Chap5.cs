/*
 * Gives the cutscene viewer seven chapter 5 cutscenes, ending with CUT_Generique, and loads the
 * Chap5 text dictionaries.
 */
using UnityEngine;

public class Stage_CV_Chap5 : Stage_CutsceneViewer
{
    public Stage_CV_Chap5(Chapter chap) : base(chap)
    {
        // Array order is playback order, because LaunchNext starts at index 0 and counts upward.
        m_aCutscene = new string[7];
        m_aCutscene[0] = "CUT_Chap5_Incursion3";
        m_aCutscene[1] = "CUT_Chap5_Incursion4";
        m_aCutscene[2] = "CUT_Chap5_Incursion6";
        m_aCutscene[3] = "CUT_Chap5_Incursion7";
        m_aCutscene[4] = "CUT_Chap5_Cut1";
        m_aCutscene[5] = "CUT_Chap5_Cut2";
        m_aCutscene[6] = "CUT_Generique";
        Singleton<TextManager>.Instance.Load("Chap5");
    }

}
