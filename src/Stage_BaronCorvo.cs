/*
 * Runs a cemetery stage. The constructor fills the ambience, level, cutscene, dialog and riddle
 * tables. The overridden handlers react to camera changes, clicks, dialog and cutscene ends,
 * object pickups and the minigame end. Progress is kept in boolean flags plus m_iStep: Save stores
 * the step, and SetStep and SetTriggers rebuild the flags before Play runs. The normal path is:
 * opening dialog, first visit to Camera02 (step 1), Niche_Rolfe minigame, object pickup (step 2),
 * riddle solved (step 3), Gozzi dialog, escape with pigeons cutscene, Occhi's final dialog, then
 * EndLevel four seconds later.
 */
using UnityEngine;
using System.Xml.Serialization;

//==============================================================
// Stage_BaronCorvo
//==============================================================
public class Stage_BaronCorvo : Stage
{
	// Etapes
	private bool		bMeetOochi = true;
	/// <summary>
	/// Set by the first arrival on Camera02 or by any restored step of 1 to 3, so the step-1 save
	/// and the part-two monologue happen once.
	/// </summary>
	protected bool		bFirstChange = false;
	/// <summary>
	/// Persisted as trigger 1; stops the Corvo monologue from being scheduled again on later
	/// Niche_Rolfe clicks.
	/// </summary>
	private bool		bFirstClickCorvo = false;
	/// <summary>
	/// When true, the next level begin shows Gozzi and plays his dialog; that dialog's end clears
	/// it and starts the escape.
	/// </summary>
	private bool		bRiddleFinish = false;
	/// <summary>
	/// True from the end of the Gozzi dialog until the pigeons cutscene ends; while set, clicks go
	/// to the escape branch.
	/// </summary>
	private bool		bInEscape = false;
	private bool		bFirstDialogEscape = false;
	private bool		bPigeonEscapeFinish = false;
	/// <summary>
	/// Set when the pigeons cutscene ends; from then on only a click on Occhi reaches the main
	/// switch.
	/// </summary>
	private bool		bOcchiEscape = false;
	/// <summary>
	/// Cleared by every accepted click and set by every dialog end, so WaitDialog only speaks if
	/// the player has not clicked since the last dialog ended.
	/// </summary>
	private bool		bIsDialogFinish = false;
	/// <summary>
	/// Persisted as trigger 0; the first crutch click unlocks articles, and later clicks play the
	/// no-action line.
	/// </summary>
	private bool		bBequille = false;
	/// <summary>
	/// Remembers that the pigeons cutscene was seen paused, so that its resume can be detected
	/// once.
	/// </summary>
	private bool		bCutscenePaused = false;
	/// <summary>
	/// Once the minigame has ended, Play no longer unlocks scrolling or enables the doors.
	/// </summary>
	private bool		bMinigameEnd = false;
	/// <summary>
	/// While true, clicks are ignored and OnLevelBegin only stops the HUD; it starts true for the
	/// opening dialog.
	/// </summary>
	private bool		bWait = true;
	private bool		isRiddleStarting = false;
	private int			m_iStep = 0;
	/// <summary>
	/// Set by any object pickup; the next level or minigame begin saves step 2 and clears it.
	/// </summary>
	private bool		bNeedSave = false;
	/// <summary>
	/// Door clicks switch the camera only while this is true.
	/// </summary>
	private bool		bChangeCamera = false;
	/// <summary>
	/// Cycles 1, 2, 3, 4, 1… to pick which numbered Stravinsky sound plays next.
	/// </summary>
	private int			stravinskySoundNumber = 0;

	public Stage_BaronCorvo(Chapter chap) : base(chap)
	{
		m_strAmbienceSFX = "Ambiance5_Cimetiere";
		SwitchSoundDelayed(true);

		m_strLevel = "Cimetiere";
        m_strLevelMG = "CimetiereGame";
		m_strName = "BaronCorvo";
        m_iPageGazette = 1;

        m_aCutscene = new string[1];
        m_aCutscene[0] = "ACT_Chap1_PigeonsEscape";

		// Handlers refer to these entries by index, and the dialog-end switches refer to them by
		// name, so entries must keep their positions and names.
		m_aDialog = new string[21];
		m_aDialog[0] = "DIALinGame_Chap1_MeetOcchi";
		m_aDialog[1] = "DialMonologue_Chap1_NoOochi";
        m_aDialog[2] = "DialMonologue_Chap1_NoEscape";
        m_aDialog[3] = "DIALinGame_Chap1_MeetCrone";
        m_aDialog[4] = "DIALmonologue_Chap1_Pigeons";
        m_aDialog[5] = "DIALmonologue_Chap1_Igor";
        m_aDialog[6] = "DIALmonologue_Chap1_Sergei";
        m_aDialog[7] = "DIALmonologue_Chap1_BequilleBois";
        m_aDialog[8] = "DIALmonologue_Chap1_BaronCorvo";
        m_aDialog[9] = "DIALmonologue_Chap1_Part2Cemetery";
        m_aDialog[10] = "DIALmonologue_Chap1_EnigmeBaronCorvo";
        m_aDialog[11] = "DIAL_Chap1_GozziBack";
        m_aDialog[12] = "DIALinGame_Chap1_Escape";
        m_aDialog[13] = "DIALinGame_Chap1_Escape_Interaction";
        m_aDialog[14] = "DIALinGame_Chap1_Escape_Exit";
        m_aDialog[15] = "DIALinGame_Chap1_Escape_Wait";
        m_aDialog[16] = "SCEinteraction_Chap1_pigeons";
        m_aDialog[17] = "DIALmonologue_Chap1_OcchiEscape";
        m_aDialog[18] = "DIAL_Chap1_OcchiEscape";
        m_aDialog[19] = "DIALINGAME_NoAction";
        m_aDialog[20] = "DIALINGAME_DoorLock";

        m_aRiddle = new string[1];
        m_aRiddle[0] = m_strName;
	}

    /// <summary>
    /// Encodes the flags as ids: none gives null, crutch only gives {0}, Corvo only gives {1}, and
    /// both give {0, 1}, because the last check replaces the earlier arrays.
    /// </summary>
    protected override int[] GetTriggers()
    {
        int[] aiTriggers = null;
        if (bBequille)
        {
            aiTriggers = new int[1];
            aiTriggers[0] = 0;
        }
        if (bFirstClickCorvo)
        {
            aiTriggers = new int[1];
            aiTriggers[0] = 1;
        }
        if (bBequille && bFirstClickCorvo)
        {
            aiTriggers = new int[2];
            aiTriggers[0] = 0;
            aiTriggers[1] = 1;
        }
        return aiTriggers;
    }

    /// <summary>
    /// Inverse of GetTriggers; a null list or unknown ids change nothing.
    /// </summary>
    protected override void SetTriggers(int[] triggers)
    {
        if(triggers == null)
            return;

        foreach (int iTrigger in triggers)
        {
            switch (iTrigger)
            {
                case 0:
                    bBequille = true;
                    break;
                case 1:
                    bFirstClickCorvo = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the flags for a saved step. Step 1 means Occhi was met. Step 2 also queues the
    /// riddle start for the next level begin. Step 3 marks the riddle as solved, so the Gozzi
    /// dialog plays on level begin. Any other value leaves the flags alone but is still stored.
    /// </summary>
    protected override void SetStep(int iStep)
    {
        switch (iStep)
        {
            case 0:
                break;
            case 3:
                bRiddleFinish = true;
                bFirstClickCorvo = true;
                bMeetOochi = false;
                isRiddleStarting = false;
                bFirstChange = true;
                bWait = false;
                break;
            case 2:
                bFirstClickCorvo = true;
                bMeetOochi = false;
                isRiddleStarting = true;
                bFirstChange = true;
                bWait = false;
                break;
            case 1:
                bMeetOochi = false;
                bFirstChange = true;
                bWait = false;
                break;
        }
        m_iStep = iStep;
    }

    /// <summary>
    /// True selects the three cemetery flourishes, and false selects the seven San Michele ones.
    /// </summary>
    private void SwitchSoundDelayed(bool isCimetiere)
    {
        if (isCimetiere)
        {
            m_aSoundsDelayed = new string[3];
            m_aSoundsDelayed[0] = "Ambiance5_Cimetiere_Floorish01";
            m_aSoundsDelayed[1] = "Ambiance5_Cimetiere_Floorish02";
            m_aSoundsDelayed[2] = "Ambiance5_Cimetiere_Floorish03";
        }
        else
        {
            m_aSoundsDelayed = new string[7];
            m_aSoundsDelayed[0] = "Ambiance4_SanMichele_Floorish01";
            m_aSoundsDelayed[1] = "Ambiance4_SanMichele_Floorish02";
            m_aSoundsDelayed[2] = "Ambiance4_SanMichele_Floorish03";
            m_aSoundsDelayed[3] = "Ambiance4_SanMichele_Floorish04";
            m_aSoundsDelayed[4] = "Ambiance4_SanMichele_Floorish05";
            m_aSoundsDelayed[5] = "Ambiance4_SanMichele_Floorish06";
            m_aSoundsDelayed[6] = "Ambiance4_SanMichele_Floorish07";
        }
    }

	public override void Play()
	{
		base.Play();

		// Play always starts on the San Michele ambience, even though the constructor prepared the
		// cemetery one.
		Singleton<SoundManager>.Instance.PlaySound("Ambiance4_SanMichele", true, 0, 0);
        SwitchSoundDelayed(false);
		
        // On a fresh start the opening dialog waits three seconds, step 0 is saved, and scrolling
        // and clicks stay blocked until LaunchDialog0 runs.
        if (bMeetOochi)
        {
            WaitAndDo(3, new ActionMethod(LaunchDialog0));
            Save(0);
            SetScrollLock(true);
            bChangeCamera = false;
            bWait = true;
        }
        else
        {
            if (!bMinigameEnd)
            {
                SetScrollLock(false);
                bChangeCamera = true;
            }
            bWait = false;
            m_Level.ChangeCameraImmediate();
        }

        LaunchLevel();
	}
	
	private void EndLevel()
	{
		m_Chapter.Next(true);
	}
	
	//--------------------
	// Events
	//--------------------
	public override void OnChangeCamera(string strCamera)
	{
	    Singleton<SoundManager>.Instance.PlaySound("Interface_Ecran_Changement", false, 1f, 0f);

		// Only the first arrival on Camera02 saves step 1 and plays the part-two monologue.
		if (strCamera == "Camera02" && !bFirstChange)
		{
			m_iStep = 1;
			Save(m_iStep);
			LaunchDialogInGame(m_aDialog[9]);
			bFirstChange = true;
		}
		
		// Each camera fades its ambience out and back in over 1.5 seconds under the new name. Any
		// other camera name only plays the switch sound.
		if (strCamera == "Camera02")
		{
			MuteAmbiance(true, false, 1.5f);

			m_strAmbienceSFX = "Ambiance4_SanMichele";
			SwitchSoundDelayed(false);
			UnmuteAmbiance(true, false, 1.5f);
		}
		else if (strCamera == "Camera01")
		{
			MuteAmbiance(true, false, 1.5f);

			m_strAmbienceSFX = "Ambiance5_Cimetiere";
			SwitchSoundDelayed(true);
			UnmuteAmbiance(true, false, 1.5f);
		}
	}

    private void LaunchDialog8()
    {
        LaunchDialogInGame(m_aDialog[8]);
    }

    /// <summary>
    /// Scheduled 30 seconds after an escape level begin. It plays the waiting line only if a dialog
    /// has ended since the last click and the Occhi escape has not started.
    /// </summary>
    private void WaitDialog()
    {
        if (!bIsDialogFinish)
            return;

        if(bOcchiEscape)
            return;

        LaunchDialogInGame(m_aDialog[15]);
    }

    /// <summary>
    /// Runs half a second after the pigeons click; it resets pause tracking before the cutscene
    /// starts so that OnCutsceneUpdate sees a clean state.
    /// </summary>
    private void WaitPigeon()
    {
        bCutscenePaused = false;
        LaunchCutscene(m_aCutscene[0], false);
    }

    protected override void OnLevelBegin()
    {
        // During the opening wait the HUD is stopped and no other branch runs.
        if (bWait)
        {
            Singleton<HUDManager>.Instance.Stop(true);
            return;
        }

        if (bNeedSave)
        {
            m_iStep = 2;
            Save(m_iStep);
            bNeedSave = false;
        }

        // The escape intro dialog replays on each level begin until its end sets
        // bFirstDialogEscape.
        if (bInEscape)
        {
            WaitAndDo(30, new ActionMethod(WaitDialog));

            if(!bFirstDialogEscape)
            {
                LaunchDialogInGame(m_aDialog[12]);
            }
        }

        // Three music layers start together. The escape dialog end and the cutscene resume later
        // raise layers 2 and 3 to 0.7 with ChangeVolume.
        if (bRiddleFinish)
        {
            m_Level.SetEditableObjectVisible("Gozzi", true);
            SetScrollLock(true);
            bChangeCamera = false;
            Singleton<SoundManager>.Instance.PlaySound("Musique_Cimetiere1", true, 0.7f, 0f);
            Singleton<SoundManager>.Instance.PlaySound("Musique_Cimetiere2",true, 0, 0);
            Singleton<SoundManager>.Instance.PlaySound("Musique_Cimetiere3",true, 0, 0);
            LaunchDialog(m_aDialog[11]);
        }

        // Cleared after use, so the riddle and its tutorial start only once per queued request.
        if (isRiddleStarting)
        {
            Singleton<RiddleManager>.Instance.StartRiddle(false);
            Singleton<TutoManager>.Instance.Start("Corvo");
            isRiddleStarting = false;
        }
    }

    private void LaunchDialog0()
    {
        LaunchDialogInGame(m_aDialog[0]);
        // Clicks are accepted from the moment the opening dialog is launched.
        bWait = false;
    }

	//--------------------
	// Dialogs
	//--------------------
	protected override void OnDialogEnd(string strDialog)
	{
        // Mirrors OnDialogInGameEnd, because the same names end through either path; a change to
        // one must be made to both. For example, the minigame end launches entry 10, and its end
        // here stops the minigame and saves step 3.
        switch (strDialog)
        {
            case "DIALinGame_Chap1_MeetOcchi":
                bMeetOochi = false;
                SetScrollLock(false);
                bChangeCamera = true;
                break;
            case "DIAL_Chap1_GozziBack":
                bRiddleFinish = false;
                bInEscape = true;
                Singleton<SoundManager>.Instance.ChangeVolume("Musique_Cimetiere2", 0.7f, 1.5f);
                break;
            case "DIALinGame_Chap1_Escape":
                bFirstDialogEscape = true;
                break;
            case "DIALmonologue_Chap1_EnigmeBaronCorvo":
                bRiddleFinish = true;
                StopMinigame();
                m_iStep = 3;
                Save(m_iStep);
                break;
            case "DIAL_Chap1_OcchiEscape":
                Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_CanotDepart",false,1,0.5f);
                WaitAndDo(4, new ActionMethod(EndLevel));
                break;
            case "DIALmonologue_Chap1_BaronCorvo":
                isRiddleStarting = true;
                break;
        }
        // Set for every dialog, including ones with no case, so WaitDialog can run again.
        bIsDialogFinish = true;
        StopDialog(strDialog);
	}
	
    protected override void OnDialogInGameEnd(string strDialog)
	{
        // Same cases and effects as OnDialogEnd, but it closes the dialog through
        // StopDialogInGame.
        switch (strDialog)
        {
            case "DIALinGame_Chap1_MeetOcchi":
                bMeetOochi = false;
                SetScrollLock(false);
                bChangeCamera = true;
                break;
            case "DIAL_Chap1_GozziBack":
                bRiddleFinish = false;
                bInEscape = true;
                Singleton<SoundManager>.Instance.ChangeVolume("Musique_Cimetiere2", 0.7f, 1.5f);
                break;
            case "DIALinGame_Chap1_Escape":
                bFirstDialogEscape = true;
                break;
            case "DIALmonologue_Chap1_EnigmeBaronCorvo":
                bRiddleFinish = true;
                StopMinigame();
                m_iStep = 3;
                Save(m_iStep);
                break;
            case "DIAL_Chap1_OcchiEscape":
                Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_CanotDepart",false,1,0.5f);
                WaitAndDo(4, new ActionMethod(EndLevel));
                break;
            case "DIALmonologue_Chap1_BaronCorvo":
                isRiddleStarting = true;
                break;
        }
        bIsDialogFinish = true;
        StopDialogInGame(strDialog);
        
    }

    protected override void OnCutsceneEnd(string strCutscene)
    {
        switch (strCutscene)
        {
            // The pigeons cutscene ending closes the escape phase and opens the Occhi phase.
            case "ACT_Chap1_PigeonsEscape":
                bPigeonEscapeFinish = true;
                bInEscape = false;
                bOcchiEscape = true;
                StopCutscene(strCutscene, Level, false);
                break;
        }
    }

    //--------------------
    // Events
    //--------------------
    public override void OnInteractiveObjectClick(GameObject objClick)
    {
        if(bWait)
            return;

        // Marks a click, so a pending WaitDialog stays silent until a new dialog ends.
        bIsDialogFinish = false;

        // In the Occhi phase any other object only gets the escape monologue.
        if (bOcchiEscape && objClick.name != "Occhi")
        {
            LaunchDialogInGame(m_aDialog[17]);
            return;
        }

        // The pigeons start their flight sounds, animation and cutscene only until the cutscene
        // has finished. Later pigeon clicks do nothing.
        if (bInEscape && objClick.name == "Pigeons")
        {
            if(!bPigeonEscapeFinish)
            {
                Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_PigeonVole");
                Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_PigeonVole2");
                Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_PigeonVole3");
                objClick.animation.Play(PlayMode.StopAll);
                WaitAndDo(0.5f, new ActionMethod(WaitPigeon));
            }
            return;
        }
        else if (bInEscape)
        {
            if(objClick.name == "Door_Out")
            {
                LaunchDialogInGame(m_aDialog[20]);
                return;
            }
            
            LaunchDialogInGame(m_aDialog[13]);
            return;
        }

        switch(objClick.name)
        {
            case "Cime_Bateau":
                LaunchDialogInGame(m_aDialog[2]);
                break;
            case "Occhi":
                // After the escape, bWait blocks further clicks while the final dialog plays; that
                // dialog's end schedules EndLevel.
                if(bOcchiEscape)
                {
                    bWait = true;
                    LaunchDialog(m_aDialog[18]);
                }
                else
                    LaunchDialog(m_aDialog[1]);
                break;
            case "Bequille":
                // Saving the current step right away stores the new crutch trigger with it.
                if(!bBequille)
                {
                    Singleton<GazetteManager>.Instance.UnLockArticle(7, 5, true);
                    Singleton<GazetteManager>.Instance.UnLockArticle(1, 5, true);
                    LaunchDialogInGame(m_aDialog[7]); 
                    bBequille = true;
                    Save(m_iStep);
                }
                else
                    LaunchDialogInGame(m_aDialog[19]);
                break;
            case "Niche_Igor":
                LaunchDialogInGame(m_aDialog[5]);
                // A new sound starts only if the current numbered one has stopped. The counter
                // starts at 0, so the first play is sound 1; after 4 it wraps, so 4 is followed by
                // 1.
                if(!Singleton<SoundManager>.Instance.IsSoundPlaying("SFX_Chap1_Cimetiere_Stravinsky"+stravinskySoundNumber))
                {
                    if(stravinskySoundNumber == 4)
                        stravinskySoundNumber = 0;

                    stravinskySoundNumber++;
                    Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_Stravinsky"+stravinskySoundNumber);
                }
                    break;
            case "Niche_Rolfe":
                  // The first click schedules the Corvo monologue half a second later, and that
                  // monologue's end queues the riddle. Every click opens the minigame.
                  if (!bFirstClickCorvo)
                  {
                      WaitAndDo(0.5f, new ActionMethod(LaunchDialog8));
                      bFirstClickCorvo = true;
                  }

                  LaunchMinigame();
                  Singleton<SoundManager>.Instance.PlaySound("Interface_Decors_Zoom");
                  break;
            case "Niche_Sergei":
                LaunchDialogInGame(m_aDialog[6]);
                    Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_Diaghilev");
                    break;
            case "Pigeons":
                LaunchDialogInGame(m_aDialog[4]);
                    break;
            case "Door_In":
                if(bChangeCamera)
                    ChangeCamera();
                break;
            // Door_Out switches cameras only when doors are enabled; otherwise the locked line
            // plays.
            case "Door_Out":
                if(bChangeCamera)
                    ChangeCamera();
                else
                    LaunchDialogInGame(m_aDialog[20]);
                break;
        }
    }

    public override void OnGetObject(string strName)
    {
        // Any pickup marks step 2 for saving at the next level or minigame begin; only the compass
        // disc also unlocks an article.
        bNeedSave = true;

        if (strName == "Disc_I_Compass")
        {
            Singleton<GazetteManager>.Instance.UnLockArticle(1, 10, true);
        }
    }

    //--------------------
    // Minigame
    //--------------------
    protected override void OnLevelMGBegin()
    {
        // Repeats the step-2 save and the riddle start from OnLevelBegin, for when the minigame
        // level loads first.
        if (bNeedSave)
        {
            m_iStep = 2;
            Save(m_iStep);
            bNeedSave = false;
        }

        if (isRiddleStarting)
        {
            Singleton<RiddleManager>.Instance.StartRiddle(false);
            Singleton<TutoManager>.Instance.Start("Corvo");
            isRiddleStarting = false;
        }
    }

    public override void OnMinigameEnd(string strLevelMG)
    {
        bMinigameEnd = true;
        // Entry 10 is the riddle conclusion; its end stops the minigame and saves step 3.
        LaunchDialogInGame(m_aDialog[10]);
    }

    //--------------------
    // Cutscene
    //--------------------
    protected override void OnCutsceneUpdate(string strCutscene)
    {
        // Called repeatedly; it detects a pause followed by a resume of the pigeons cutscene and
        // reacts once, on the resume: it switches camera and raises layer 3.
        if (strCutscene != m_aCutscene[0])
            return;

        if (!bCutscenePaused && Singleton<CutsceneManager>.Instance.IsPaused(strCutscene))
        {
            bCutscenePaused = true;
        }
        else if (bCutscenePaused && !Singleton<CutsceneManager>.Instance.IsPaused(strCutscene))
        {
            ChangeCamera();
            Singleton<SoundManager>.Instance.ChangeVolume("Musique_Cimetiere3", 0.7f, 1.5f);
            bCutscenePaused = false;
        }
    }
}
