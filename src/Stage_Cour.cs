/*
 * Runs a courtyard stage as a numbered step machine: dialog, cutscene, click, minigame and popup
 * handlers set m_iStep, and OnLevelBegin, also reached from OnLevelMGBegin, acts on the step it
 * finds and moves it on. The main path goes from the intro at step 0 through a well dialog (3),
 * cutscene 0 (5), the monologue (10), the riddle and minigame (11, 15), the win dialog (16) and a
 * yes answer (20) to a delayed chapter change.
 */
using UnityEngine;

public class Stage_Cour : Stage
{
    /// <summary>
    /// Handlers only record a new value; its action runs when OnLevelBegin next sees it.
    /// </summary>
    private int 	m_iStep;
	/// <summary>
	/// While true, clicks are ignored and OnLevelBegin stops the HUD.
	/// </summary>
	private bool m_bWait;
	
    public Stage_Cour( Chapter chap) : base( chap)
    {
        m_strLevel = "Cour_Venitienne2";
		m_strLevelMG = "TheriaqueGame";
        m_strName = "Cour";
		m_iPageGazette = 6;
		m_strAmbienceSFX = "Chap5_Ambiance_CourVenitienne";

        m_aCutscene = new string[2];
		m_aCutscene[0] = "CUT_Chap5_Incursion4";	// 0
		m_aCutscene[1] = "ACT_Chap5_Intro2";		// 1
		
        m_aDialog = new string[23];
        m_aDialog[0] = "DialMonologue_Chap5_dernieracte";
		m_aDialog[1] = "Trigger_Chap5_PorteCour";
		m_aDialog[2] = "Trigger_Chap5_Puit1";
		m_aDialog[3] = "DIALMonologue_Chap5_puits";
		m_aDialog[4] = "ENIGME_Chap5_theriaque";
		m_aDialog[5] = "DialIG_Theriaque_ING_cendrehumaine";
		m_aDialog[6] = "DialIG_Theriaque_ING_vipere";
		m_aDialog[7] = "DialIG_Theriaque_ING_poivre";
		m_aDialog[8] = "DialIG_Theriaque_ING_opium";
		m_aDialog[9] = "DialIG_Theriaque_ING_roses";
		m_aDialog[10] = "DialIG_Theriaque_ING_iris";
		m_aDialog[11] = "DialIG_Theriaque_ING_reglisse";
		m_aDialog[12] = "DialIG_Theriaque_ING_navet";
		m_aDialog[13] = "DialIG_Theriaque_ING_cannelle";
		m_aDialog[14] = "DialIG_Theriaque_ING_agaric";
		m_aDialog[15] = "DialIG_Theriaque_ING_gomme";
		m_aDialog[16] = "DialIG_Theriaque_ING_safran";
		m_aDialog[17] = "DialIG_Theriaque_ING_miel";
		m_aDialog[18] = "DialIG_Theriaque_ING_vin";
		m_aDialog[19] = "DialIG_Theriaque_ING_cannelle2";
		m_aDialog[20] = "DialIG_Theriaque_ING_opium2";
		m_aDialog[21] = "DialIG_Theriaque_ING_vipere2";
		m_aDialog[22] = "DialIG_Theriaque_WIN";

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
		
    /// <summary>
    /// Only 15 needs work on restore: OnMinigameEnd saves 15, so the pot must be shown again on
    /// reload.
    /// </summary>
    protected override void SetStep( int iStep)
    {
        switch( iStep)
        {
            case 0:
                break;
			case 15:
				SetPotVisible();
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
		
		// Each check moves the step to a value no later check tests, so one call performs at most
		// one action.
		if( m_iStep == 3)
		{	
			LaunchCutscene(m_aCutscene[0], true);
			m_iStep = 4;
		}
		
		if( m_iStep == 5)
		{
			LaunchDialogInGame(m_aDialog[3]);
			m_iStep = 6;
		}	
		
		if( m_iStep == 10)
		{
			RiddleManager.Instance.StartRiddle( false);
			m_iStep = 11;
		}
		
		if( m_iStep == 15)
		{
			LaunchDialogInGame(m_aDialog[22]);	
			m_iStep = 16;
		}
		
		// Step 21 matches no check, so the chapter change is scheduled once, with clicks blocked
		// meanwhile.
		if (m_iStep == 20)
		{
			WaitAndDo(5f, delegate { m_Chapter.Next(); });
			m_bWait = true;
			m_iStep++;
		}
	}
	
	protected override void OnLevelMGBegin()
	{
		OnLevelBegin();	
	}
	
	protected void SetPotVisible()
	{
			m_Level.SetInteractiveObjectActive(m_Level.GetInteractiveObjectIdByName("Pot"), true);
	}
	
	protected override void OnDialogInGameEnd( string strDialog)
    {
        switch( strDialog)
        {
			case "Trigger_Chap5_Puit1":
				m_iStep =3;
				break;
			case "DIALMonologue_Chap5_puits":
				m_iStep =10;
				break;
		}

		StopDialogInGame( strDialog);
    }
	
	protected void LaunchDialog0()
	{
		LaunchDialogInGame(m_aDialog[0]);
		m_bWait = false;
	}
	
    /// <summary>
    /// Step 0 is a fresh start: object 2 is hidden and the intro plays with clicks blocked; other
    /// steps load the level directly.
    /// </summary>
    public override void Play()
    {
		if( m_iStep == 0)
		{
			m_Level.SetInteractiveObjectActive(2, false); // seau
			Save( m_iStep);
			m_bWait = true;
			LaunchCutscene( "ACT_Chap5_Intro2", false);
		}
		else
		{
			m_bWait = false;
			LaunchLevel();
		}
		
        base.Play();
    }
	
	protected override void OnHUDEnd( string strName, int iAnswer)
    {
		// Answer 0 to the popup from step 16 sets step 20 for OnLevelBegin.
		if( iAnswer == 0)
			{
				m_iStep = 20;
				SoundManager.Instance.PlaySound("SFX_Chap5_BoireTheriaque", false, 1, 0);
			}
		StopHUD( strName);
    }
	
	protected override void OnCutsceneEnd( string strCutscene)
	{
		// Dialog 0 follows the intro two seconds later and re-enables clicks; any other cutscene,
		// in practice cutscene 0 from step 4, sets step 5.
		if( strCutscene == "ACT_Chap5_Intro2")
		{
			StopCutscene(strCutscene, Level, false);
			WaitAndDo(2f, LaunchDialog0);
		}
		else
		{
			m_iStep = 5;
			StopCutscene(strCutscene, Level, true);
		}
	}
	
	public override void OnMinigameEnd( string strLevelMG)
    {
		m_iStep =15;
		GazetteManager.Instance.UnLockArticle(6, 7);
		GazetteManager.Instance.UnLockArticle(7, 3);

		Save(15);
		SetPotVisible();
		StopMinigame();
    }
	
	
    public override void OnInteractiveObjectClick( GameObject objClick)
    {	
		if( m_bWait)
			return;
			
		switch( objClick.name)
		{
			case "CV_Fond":
				LaunchDialogInGame(m_aDialog[1]);
				m_Level.RemoveInteractiveObject(objClick);
				break;
			case "CV_Puit":
				// At 16 the well offers the popup, at 11 it starts the minigame, otherwise dialog
				// 2 plays, which sets step 3 when it ends.
				if (m_iStep == 16)
					LaunchPopupYesNo("CIV_THERIAQUE");
				else if( m_iStep == 11)
					LaunchMinigame();
				else
					LaunchDialogInGame(m_aDialog[2]);
				break;
			case "Pot":
				if (m_iStep == 16)
					LaunchPopupYesNo("CIV_THERIAQUE");
				break;
		}
    }
	
	public override void OnGetObject( string strName)
	{
		((LevelMG_Well)m_LevelMG).Reset( false);
	}
}
