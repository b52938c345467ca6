/*
 * Plays the chapter-one intro as two cutscenes on an empty level. Play starts the first and saves
 * step 0. Its end sets bCutscene1, so the next level begin launches the incursion. That end sets
 * bCutscene2, and the following level begin advances the chapter.
 */
using UnityEngine;
using System.Xml.Serialization;

//==============================================================
// Stage_IntroChap1
//==============================================================
public class Stage_IntroChap1 : Stage
{
	private bool		bCutscene1						= false;
	private bool		bCutscene2						= false;

	public Stage_IntroChap1(Chapter chap) : base(chap)
	{
        m_strLevel = "EmptyLevel";
		m_strName = "Intro";
		m_aCutscene = new string[2];
		m_aCutscene[0] = "CUT_Chap1_Intro";
        m_aCutscene[1] = "CUT_Chap1_Incursion1";
        m_aDialog = new string[0];
        m_aRiddle = new string[0];
	}

	//--------------------
	// Cutscenes
	//--------------------
	protected override void OnCutsceneEnd(string strCutscene)
    {
        switch(strCutscene)
        {
            case "CUT_Chap1_Incursion1":
                StopCutscene(strCutscene, Level, true);
                bCutscene2 = true;
                break;
            case "CUT_Chap1_Intro":
                bCutscene1 = true;
                StopCutscene(strCutscene, Level, false);
                break;
        }
    }

    protected override void OnLevelBegin()
    {
        // The HUD is stopped on every level begin, before either branch runs.
        Singleton<HUDManager>.Instance.Stop(true);

        if(bCutscene2)
        {
            m_Chapter.Next(true);
        }
        else if(bCutscene1)
        {
            LaunchCutscene1();
        }
    }

    public override void Play()
    {
        LaunchCutscene(m_aCutscene[0], false);
        Save(0);
    }

    /// <summary>
    /// Takes the same path as a natural end of the intro cutscene.
    /// </summary>
    protected void GoNext()
    {
        OnCutsceneEnd("CUT_Chap1_Intro");
    }

    protected void LaunchCutscene1()
    {
        LaunchCutscene("CUT_Chap1_Incursion1", false);
    }
}
