/*
 * Shows the credits cutscene in an empty level and advances the chapter when it ends or when the
 * left mouse button is pressed during it.
 */
using UnityEngine;

public class Stage_Generique : Stage
{
	private bool bCutscene1;
	private bool bCutscene2;
	
    public Stage_Generique( Chapter chap) : base( chap)
    {
        m_strLevel = "EmptyLevel";        
        m_strName = "Generique";

        m_aCutscene = new string[1];
        m_aCutscene[0] = "CUT_Generique";	
		
        m_aDialog = new string[0];
		
        m_aRiddle = new string[0];
    }
	protected override void OnCutsceneUpdate( string strCutscene)
    {
        // A click skips the rest of the credits with the same chapter change as a normal end.
        if( Input.GetMouseButtonDown(0))
        {	
            m_Chapter.Next(true);
			StopCutscene(strCutscene, Level, true);
        }
    }
	protected override void OnCutsceneEnd( string strCutscene)
    {
           m_Chapter.Next(true);
		StopCutscene(strCutscene, Level, true);
    }

    protected override void OnLevelBegin()
    {
        HUDManager.Instance.Stop(true);
    }

    public override void Play()
    {	
		LaunchCutscene(m_aCutscene[0], false);
	}		
}
