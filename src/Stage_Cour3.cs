/*
 * Plays the closing courtyard stage: a fresh start shows the epilogue cutscene, then after one
 * second the end dialog, which re-enables clicks. Clicking CV_Fond plays cutscene 0, whose end
 * sets step 10; OnLevelBegin then moves to 11 and runs the credits cutscene, whose end advances
 * the chapter. The end of any in-game dialog unlocks two gazette articles.
 */
using UnityEngine;

public class Stage_Cour3 : Stage
{
    /// <summary>
    /// Step 10, set when cutscene 0 ends, is the value OnLevelBegin acts on; SetStep stores
    /// restored values without side effects.
    /// </summary>
    private int 	m_iStep;
	private bool m_bWait;
	
	
    public Stage_Cour3( Chapter chap) : base( chap)
    {
        m_strLevel = "Cour_Venitienne3";
		m_strName = "Cour3";
		m_iPageGazette = 7;
		m_strAmbienceSFX = "Chap5_Ambiance_CourVenitienne";

        m_aCutscene = new string[3];
		m_aCutscene[0] = "CUT_Chap5_Incursion6";	// 0
		m_aCutscene[1] = "CUT_Generique";		// 1
		m_aCutscene[2] = "ACT_Chap5_Epilogue";	// 2
		
        m_aDialog = new string[1];
		m_aDialog[0] = "DIALIG_End";

        m_aRiddle = new string[1];
		m_aRiddle[0] = m_strName;
		
		m_aSoundsDelayed = new string[0];
    }

    protected override int[] GetTriggers()
    {
        int[] aTriggers = null;
        return aTriggers;
    }

    protected override void SetTriggers(int[] triggers)
    {
        if( triggers == null)
            return;

        foreach(int trigger in triggers)
        {
            switch( trigger)
            {
                case 0:
                    break;
                case 1:
                    break;
            }
        }
    }
		
    protected override void SetStep( int iStep)
    {
        switch( iStep)
        {
            case 0:
                break;
			case 1:
				break;
        }

        m_iStep = iStep;
    }
	
	protected override void OnLevelBegin()
	{
		if( m_bWait)
		{
			HUDManager.Instance.Stop( true);
		}
		
		// Moving to 11 means a later level begin does not relaunch the credits.
		if( m_iStep == 10)
		{
			m_iStep = 11;
			LaunchCutscene(m_aCutscene[1], false);		
		}
	}
	
	protected override void OnDialogInGameEnd( string strDialog)
    {
        switch( strDialog)
        {
			case "Trigger_Chap5_Puit1":
				m_iStep =3;
				break;
		}
		
		
		// These unlocks run for every dialog that ends here, not only the end dialog.
		GazetteManager.Instance.UnLockArticle(7, 0);
        GazetteManager.Instance.UnLockArticle(7, 1);
		StopDialogInGame( strDialog);
    }
	
	protected void LaunchDialog0()
	{
		LaunchDialogInGame(m_aDialog[0]);
		m_bWait = false;
	}
	
	
    public override void Play()
    {
		// Step 0 marks a fresh start; clicks stay blocked until LaunchDialog0 runs after the
		// epilogue.
		if( m_iStep == 0)
		{
			Save( m_iStep);
			m_bWait = true;
			LaunchCutscene("ACT_Chap5_Epilogue", false);		
		}
		else
		{
			LaunchLevel();
			m_bWait = false;
		}
        base.Play();
    }
	
	protected override void OnHUDEnd( string strName, int iAnswer)
    {
		StopHUD( strName);
    }
	
	protected override void OnCutsceneEnd( string strCutscene)
	{
		if( strCutscene == "ACT_Chap5_Epilogue")
		{
			StopCutscene(strCutscene, Level, false);
			WaitAndDo(1f, LaunchDialog0);
		}
		else if( strCutscene == "CUT_Chap5_Incursion6")
		{
			m_iStep = 10;
			StopCutscene(strCutscene, Level, false);		
		}
		else if( strCutscene == "CUT_Generique")
		{
			m_Chapter.Next(false);
			StopCutscene(strCutscene, Level, false);
		}
		else
			StopCutscene(strCutscene, Level, false);		
	}
	
    public override void OnInteractiveObjectClick( GameObject objClick)
    {	
		// Clicks are ignored until the end dialog has started.
		if( m_bWait)
			return;
		
		switch( objClick.name)
		{
			case "CV_Fond":
				LaunchCutscene(m_aCutscene[0], true);
				break;
		}
    }
}
