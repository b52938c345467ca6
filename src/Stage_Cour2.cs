using UnityEngine;

/// <summary>
/// Second courtyard stage; steps run 0, 3, 5, 10, 11, 12, 15, 16, then 19 or 25, 20, 26, 30, 35,
/// 36, 40, 41, 50, 51.
/// </summary>
public class Stage_Cour2 : Stage
{
    private int 	m_iStep;
	private bool m_bWait;
	
	
    public Stage_Cour2( Chapter chap) : base( chap)
    {
        m_strLevel = "Cour_Venitienne";
        m_strName = "Cour2";
		m_strLevelMG= "SalomonGame";
		m_iPageGazette = 6;
		m_strAmbienceSFX = "Chap5_Ambiance_CourVenitienne2";			
		
		m_aCutscene = new string[3];
		m_aCutscene[0] = "CUT_Chap5_Incursion7";	// 0 Raspoutine jette Gozzi
		m_aCutscene[1] = "ACT_Chap5_Gozzidead";		// 1 Gozzi meurt
		m_aCutscene[2] = "ACT_Chap5_Bijoureconstitue";		// 2 Bijou reconstitué (devant le puits) fx eau etc
		
        m_aDialog = new string[7];
        m_aDialog[0] = "DIALMonologue_Chap5_puits2";
		m_aDialog[1] = "DIAL_Chap5_GozziDernierActe";
		m_aDialog[2] = "DIALinGame_Chap5_RaspoutineDernierActe1";
		m_aDialog[3] = "DIALinGame_Chap5_RaspoutineDernierActe2";
		m_aDialog[4] = "ENIGME_Chap5_monture";
		m_aDialog[5] = "ENIGME_Chap5_Lettre";
		m_aDialog[6] = "DIALinGame_Chap5_RaspoutineDernierActe3";
		
        m_aRiddle = new string[2];
		m_aRiddle[0] = "Lettre";
		m_aRiddle[1] = "Monture";
		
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
		// On tue Gozzi si besoin
		if (iStep >= 20)
		{
			KillGozzi();
			m_LevelMG.SetMessage("OpenDoor");
		}
		
		m_iStep = iStep;
    }
	
	/// <summary>
	/// Each case advances the step so the same content does not launch twice on a later level
	/// begin.
	/// </summary>
	protected override void OnLevelBegin()
	{
		if( m_bWait)
		{
			HUDManager.Instance.Stop( true);
		}
		
		switch (m_iStep)
		{
			case 11:	// On veut la clef
							LaunchDialog(m_aDialog[1]);
							SoundManager.Instance.PlaySound("Chap5_Cours2_MusiqueTension", false, 1, 0);
							m_iStep = 12;
							break;
			case 15:	
							LaunchDialogInGame(m_aDialog[2]);
							m_iStep = 16;
							break;
			case 25:
							LaunchDialogInGame(m_aDialog[3]);
							m_iStep = 26;
							break;
			// Step 19 comes from refusing the popup; the dialog then sets 20, which makes
			// Raspoutine clickable again.
			case 19:
							LaunchDialogInGame(m_aDialog[6]);
							m_iStep = 20;
							break;
			case 35: // Retour avec l'agent levier i ln'en faut qu'un, on reçoit indice final
							LaunchDialogInGame(m_aDialog[4]);
							m_iStep = 36;
							break;
			case 40: // On arrive devant le puit avec l'agent levier, on lance l'anim de l'eau qui monte pas trop rapidement
							LaunchCutscene(m_aCutscene[2], false);
							m_iStep = 41;
							break;
			case 50: // On a le bijou on lance le dernier toromm
							LaunchCutscene(m_aCutscene[0], true);
							m_iStep = 51;
							break;
		}
	}
	
	protected override void OnLevelMGBegin()
	{
		switch (m_iStep)
		{
			// Step 10 is set when the puzzle minigame ends; the jewel object is shown and the
			// minigame closed.
			case 10:	// On a fini le puzzle, on met le bijou et lanc efin cs 
							m_iStep = 11;
							m_Level.SetInteractiveObjectActive(1, true);
							StopMinigame();
							break;
			case 35: // Retour avec l'agent levier i ln'en faut qu'un, on reçoit indice final
							LaunchDialogInGame(m_aDialog[4]);
							m_iStep = 36;
							break;
			case 40: // On arrive devant le puit avec l'agent levier, on lance l'anim de l'eau qui monte pas trop rapidement
							LaunchCutscene(m_aCutscene[2], false);
							m_iStep = 41;
							break;
			case 50: // On a le bijou on lance le dernier toromm
							LaunchCutscene(m_aCutscene[0], true);
							m_iStep = 51;
							break;
		}
	}
	
	protected override void OnDialogEnd(string strDialog)
    {
        switch( strDialog)
        {
			case "DIAL_Chap5_GozziDernierActe":
				m_iStep = 15;
				break;
		}

		StopDialog( strDialog);
    }
	
	protected override void OnDialogInGameEnd( string strDialog)
    {
        switch( strDialog)
        {
			case "DIALMonologue_Chap5_puits2":
				m_iStep =3;
				break;
			case "DIALinGame_Chap5_RaspoutineDernierActe1":
				m_iStep =20;
				// Saving at 20 makes a reload go through SetStep and re-apply Gozzi's death.
				Save(20);
				break;
			case "DIALinGame_Chap5_RaspoutineDernierActe2":
				m_iStep =30;
				// The riddle is reset before starting Monture so Lettre progress does not carry
				// over.
				RiddleManager.Instance.ResetRiddle();
				RiddleManager.Instance.StartRiddle("Monture");
				break;
			case "ENIGME_Chap5_monture":
				m_iStep =40;
				break;
		}

		StopDialogInGame( strDialog);
    }
	
	protected void LaunchDialog0()
	{
		LaunchDialogInGame(m_aDialog[0]);
		m_bWait = false;
	}
	
	
    public override void Play()
    {
		if( m_iStep == 0)
		{
			Save( m_iStep);
			m_bWait = true;
			WaitAndDo(2f, LaunchDialog0);			
		}
		else
		{
			m_bWait = false;
		}
        // base.Play runs before LaunchLevel here, unlike the other courtyard stages.
        base.Play();
		LaunchLevel();		
    }
	
	protected override void OnHUDEnd( string strName, int iAnswer)
    {
		// Answer 0 removes Raspoutine and leads to step 25; any other answer leads to 19.
		if( iAnswer == 0)
		{
			m_Level.RemoveInteractiveObject(m_Level.GetInteractiveObjectIdByName("Raspoutine"));
			m_iStep = 25;
		}
		else
			m_iStep = 19;
		StopHUD( strName);
    }
	
	protected override void OnCutsceneEnd( string strCutscene)
	{
		bool bDest = true;
		switch (strCutscene)
		{
			case "CUT_Chap5_Incursion7":
				m_Chapter.Next(true);
				break;
			// Cutscenes listed with bDest false are stopped without being destroyed.
			case "ACT_Temp":	// Pas de destroy
				bDest = false;
				break;			
			case "ACT_Chap5_Bijoureconstitue":
				bDest = false;
				m_iStep = 50;
				break;
		}
		
		StopCutscene(strCutscene, Level, bDest);

	}
	
    public override void OnInteractiveObjectClick( GameObject objClick)
    {	
		if( m_bWait)
			return;
		
		switch( objClick.name)
		{
			case "CV_Middle":
				if( m_iStep == 3)
				{
					RiddleManager.Instance.StartRiddle("Lettre");
					TutoManager.Instance.Start("PuzzleCour");
					m_iStep = 5;
				}
				// The minigame is launched on every click, not only the first at step 3.
				LaunchMinigame();
				break;
			case "Gozzi_Gun":
				break;
			case "Raspoutine":
				if( m_iStep == 20)
				{
					LaunchPopupYesNo("DIALinGame_Chap5_RaspoutineDernierActe2");
				}
				break;
		}
    }
	
	public override void OnGetObject( string strName)
	{
		// Only the first object picked up at step 30 counts; later pickups leave the step alone.
		if( m_iStep == 30)
		{
			m_iStep = 35;
			Save(35);
		}
	}
	
	public override void OnMinigameEnd( string strLevelMG)
	{
		if (m_iStep == 5)
		{
			m_iStep = 10;
		}
		// A minigame name of "1" is handled as a return to the minigame level, running its step
		// checks.
		if (strLevelMG == "1")
			OnLevelMGBegin();
		
	}
	
	protected override void OnCutsceneMessage(string strCutscene, string strMessage)
	{
		if (strMessage == "GozziAppear")
		{
		}
		
		if (strMessage == "GozziDead")
		{
			KillGozzi();
			m_Level.UpdateRenderTexture();
			
		}
	}
	
	private void KillGozzi()
	{
			m_Level.SetInteractiveObjectActive( 1, false);
			m_Level.SetInteractiveObjectActive( 3, true); // Grosse porte enfoncée
			m_Level.SetInteractiveObjectActive( 2, true); // Frederic face au puit
	}
	
}
