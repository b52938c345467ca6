/*
 * Runs the Pharmacie stage. m_iStep decides which dialog, popup or cutscene each click and level
 * start produces, and seven ingredient flags are saved as triggers. Meeting Hipazia gives step 1.
 * Collecting the three common ingredients, or the ingredientsOn trigger, gives 2. Her follow-up
 * dialog gives 3 and frees scrolling. The four rare ingredients, or the ingredientsRare trigger,
 * give 4, where the golem offers its riddle, and OnGetObject gives 5. From 5 to 9, OnLevelBegin
 * and the cutscene callbacks chain the closing dialog, the golem popup and the two cutscenes.
 * Camera changes crossfade two sets of music and ambiance.
 */
using UnityEngine;


public class Stage_Pharmacie : Stage {
	private int m_iStep;
	
	/// <summary>
	/// Back-office music, started by Play next to the main track and faded in or out by
	/// OnChangeCamera.
	/// </summary>
	private readonly string m_strAmbienceMusic2 = "Chap3_Musique_Pharmacie2";
	
	private bool isCutSceneLaunched;
	
	private bool bArabic, bJudee, bMiel, bNard, bNaveau, bOliban, bReglisse;
	
	private GameObject goArabic, goJudee, goMiel, goNard, goNaveau, goOliban, goReglisse, goPerso;
	
	/// <summary>
	/// Makes the secret-room monologue play once per stage instance, on reaching Camera02 at step
	/// 3.
	/// </summary>
	private bool bDialogCamera = false;

	public Stage_Pharmacie(Chapter chap) : base(chap) {
		m_strLevel = "Pharmacie";
		m_strName = "Pharmacie";
		m_iPageGazette = 3;

		m_strAmbienceSFX = "Chap3_Ambiance_Pharmacie1";
		m_strAmbienceMusic = "Chap3_Musique_Pharmacie1";

		SwitchSoundDelayed(false);

		m_aCutscene 		= new string[2];
		m_aCutscene[0] 		= "CUT_Chap3_Incursion2";
		m_aCutscene[1] 		= "ACT_Chap3_Golem";
		
		m_aDialog			= new string[13];
		m_aDialog[0] 		= "DIALINGAME_NoAction";
		m_aDialog[1] 		= "Trigger_Chap3_ingredientsOff";
		m_aDialog[2] 		= "DIAL_Chap3_MeetHipazia";
		m_aDialog[3] 		= "DIALinGame_Chap3_TalkHipazia";
		m_aDialog[4] 		= "DIAL_Chap3_HipaziaSuite";
		m_aDialog[5] 		= "DIALmonologue_Chap3_PieceSecrete";
		m_aDialog[6] 		= "Trigger_Chap3_ingredientsRare";
		m_aDialog[7] 		= "Trigger_Chap3_GolemOff";
		m_aDialog[8] 		= "Trigger_Chap3_passagesecret";
		m_aDialog[9]		= "Trigger_Chap3_ingredientsOn";
		m_aDialog[10]		= "Enigme_Chap3_Golem";
		m_aDialog[11]		= "Enigme_Chap3_Golem_End";
		m_aDialog[12]		= "DIALinGame_Chap3_Pharmacie_First";
		m_aRiddle 			= new string[1];
		m_aRiddle[0] 		= m_strName;
	}
	
	/////
	//
	//	Elements save
	//
	
	protected override int[] GetTriggers() {
		// The order of the seven slots must match SetTriggers: Arabic, Judee, Miel, Nard, Naveau,
		// Oliban, Reglisse.
		int[] aSave = new int[7];
		
		aSave[0] = bArabic ? 1 : 0;
		aSave[1] = bJudee ? 1 : 0;
		aSave[2] = bMiel ? 1 : 0;
		aSave[3] = bNard ? 1 : 0;
		aSave[4] = bNaveau ? 1 : 0;
		aSave[5] = bOliban ? 1 : 0;
		aSave[6] = bReglisse ? 1 : 0;
		
		return aSave;
	}
	
	protected override void SetTriggers(int[] triggers) {
		
		// The objects are cached before the null check, so they are set even when there are no
		// saved triggers. The indices 7, 8, 6, 9, 0, 2, 5 follow the level's interactive object
		// list, not the slot order.
		goArabic = m_Level.GetInteractiveObject(7);
		goJudee = m_Level.GetInteractiveObject(8);
		goMiel = m_Level.GetInteractiveObject(6);
		goNard = m_Level.GetInteractiveObject(9);
		goNaveau = m_Level.GetInteractiveObject(0);
		goOliban = m_Level.GetInteractiveObject(2);
		goReglisse = m_Level.GetInteractiveObject(5);
		
		if (triggers == null) {
			return;
		}
		
		// Each flag that is 1 removes its already collected object from the level again.
		bArabic = (triggers[0] == 1);
		bJudee = (triggers[1] == 1);
		bMiel = (triggers[2] == 1);
		bNard = (triggers[3] == 1);
		bNaveau = (triggers[4] == 1);
		bOliban = (triggers[5] == 1);
		bReglisse = (triggers[6] == 1);
		
		if (bArabic) {
			m_Level.RemoveInteractiveObject(goArabic);
		}
		
		if (bJudee) {
			m_Level.RemoveInteractiveObject(goJudee);
		}
		
		if (bMiel) {
			m_Level.RemoveInteractiveObject(goMiel);
		}
		
		if (bNard) {
			m_Level.RemoveInteractiveObject(goNard);
		}
		
		if (bNaveau) {
			m_Level.RemoveInteractiveObject(goNaveau);
		}
		
		if (bOliban) {
			m_Level.RemoveInteractiveObject(goOliban);
		}
		
		if (bReglisse) {
			m_Level.RemoveInteractiveObject(goReglisse);
		}
	}

	/////
	//
	//	State system
	//


	protected override void SetStep(int iStep) {
		switch (iStep) {
			case 0:
				break;
			
			case 5: // Camera change
				m_Level.ChangeCameraImmediate();
				break;
		}
		
		m_iStep = iStep;
	}

	/////
	protected override void OnLevelBegin() {
		
		// Lock left / right scroll
		if (m_iStep < 3) {
			// Steps 0 to 2 keep the view locked; from step 3, reached after the HipaziaSuite
			// dialog, scrolling is free.
			SetScrollLock(true);
		} else {
			SetScrollLock(false);
		}
		
		if (m_iStep == 5) {
			// Step 5 becomes 6 before the Golem_End dialog, so the dialog plays once; at step 6 a
			// golem click opens the yes/no popup.
			m_iStep = 6;
			LaunchDialogInGame(m_aDialog[11]);	
		}
		
		// Step 7 comes from answering 0 to Pharmacie_Golem. The end of the golem cutscene raises
		// it to 8, and the end of the incursion cutscene launched at 8 raises it to 9.
		if (m_iStep == 7) {
			LaunchCutscene(m_aCutscene[1], false);
		}
		
		if (m_iStep == 8) {
			LaunchCutscene(m_aCutscene[0], true);
		}
	}
	
	/////
	private void HideGolem() {
		SwitchInteractiveObjects("Secret", "PharD_Golem");
	}
	
	/////
	protected override void OnDialogInGameEnd(string strDialog) {
		
		switch (strDialog) {
		case "Trigger_Chap3_ingredientsOn":
			m_iStep = 2;
			Save(m_iStep);
			break;
		
		case "Trigger_Chap3_ingredientsRare":
			m_iStep = 4;
			Save(m_iStep);
			break;
			
		case "Trigger_Chap3_passagesecret":
			// Ending the secret-passage trigger moves the chapter on to its next stage.
			m_Chapter.Next(true);
			break;
			
		case "Enigme_Chap3_Golem":
			Singleton<RiddleManager>.Instance.StartRiddle(false);
			Singleton<TutoManager>.Instance.Start("PuzzleGolem");
			break;
		}
		
		StopDialogInGame(strDialog);
	}
	
	protected override void OnDialogEnd(string strDialog) {
		
		switch (strDialog) {
		case "DIAL_Chap3_MeetHipazia":
			m_iStep = 1;
			Save(m_iStep);
			break;
			
		case "DIAL_Chap3_HipaziaSuite":
			m_iStep = 3;
			Save(m_iStep);
			break;
		}
		
		StopDialog(strDialog);
	}
	
	
	/////
	public override void OnChangeCamera(string strCamera) {
		
		if (m_iStep == 3 && !bDialogCamera && strCamera == "Camera02") {
			bDialogCamera = true;
			LaunchDialogInGame(m_aDialog[5]);
		}
		
		if (strCamera == "Camera02") {
			// Camera02 switches to the back-office set: mute, rename the ambiance, fade music2 up
			// and the main music down, clear the delayed floorishes, then unmute.
			MuteAmbiance(true, false, 1.5f);
			
			m_strAmbienceSFX = "Chap3_Ambiance_Pharmacie2";
			
			Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceMusic2, 1, 1);
			
			Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceMusic, 0, 1);
			
			this.SwitchSoundDelayed(true);
			
			UnmuteAmbiance(true, false, 1.5f);
		} else if (strCamera == "Camera01") {
			MuteAmbiance(true, false, 1.5f);
			
			m_strAmbienceSFX = "Chap3_Ambiance_Pharmacie1";
			
			Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceMusic2, 0, 1);
			
			Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceMusic, 1, 1);
			
			this.SwitchSoundDelayed(false);
			
			UnmuteAmbiance(true, false, 1.5f);
		}
	}

	/////
	//
	//	Base methods implementation
	//
	public override void Play() {
		base.Play();
		
		// Both back-office tracks start looping at 0f, so OnChangeCamera only needs ChangeVolume
		// to bring them in.
		Singleton<SoundManager>.Instance.PlaySound(m_strAmbienceMusic2, true, 0f, 0f);
		Singleton<SoundManager>.Instance.PlaySound("Chap3_Ambiance_Pharmacie2", true, 0f, 0f);
		
		LaunchLevel();
		
		if (m_iStep == 0) {
			Save(m_iStep);
		}
	}
	
	/////
	protected override void OnCutsceneEnd(string strCutscene) {
		bool bWithTransition = false;
		
		switch (strCutscene) {
		case "CUT_Chap3_Incursion2":
			// Incursion2 is launched at step 8, so its end gives 9 and stops with a transition;
			// the golem cutscene gives 8 without one.
			m_iStep++;
			bWithTransition = true;
			break;
			
		case "ACT_Chap3_Golem":
			m_iStep++;
			break;
			
		default:
			break;
		}
		
		StopCutscene(strCutscene, Level, bWithTransition);
	}
	
	/////
	protected override void OnHUDEnd(string strName, int iAnswer) {
		if (strName == "Pharmacie_Golem" && iAnswer == 0) {
			// Only answer 0 to the golem popup moves to step 7; the next OnLevelBegin then plays
			// the golem cutscene.
			m_iStep = 7;
		}
		
		StopHUD(strName);
	}
	
	/////
	public override void OnInteractiveObjectClick(GameObject objClick) {
		// At step 0, every object except Hipazia answers with the first-visit dialog and returns
		// before the switch.
		if (m_iStep == 0 && objClick.name != "Hipazia") {
			LaunchDialogInGame(m_aDialog[12]);
			return;	
		}
		
		switch (objClick.name) {
			case "Bocaux":
				if (m_iStep == 0) {
					LaunchDialogInGame(m_aDialog[1]);
					return;
				} else if (m_iStep == 1) {
					LaunchDialogInGame(m_aDialog[9]);
					return;
				}
				break;
			
			case "Hipazia":
				if (m_iStep == 0) {
					LaunchDialog(m_aDialog[2]);
					return;
				} else if (m_iStep == 1) {
					LaunchDialogInGame(m_aDialog[3]);
					return;
				} else if (m_iStep == 2) {
					LaunchDialog(m_aDialog[4]);
					// Hipazia is removed as soon as her follow-up dialog starts, so from step 3
					// onward she cannot be clicked.
					m_Level.RemoveInteractiveObject(objClick);
					return;
				}
				break;
			
			case "PharD_Golem":
				// The golem responds at every step: popup at 6, riddle dialog at 4, otherwise the
				// golem-off trigger, so a golem click never reaches NoAction.
				if (m_iStep == 6) {
					LaunchPopupYesNo("Pharmacie_Golem");	
				} else if (m_iStep == 4) {
					LaunchDialogInGame(m_aDialog[10]);
				} else {
					LaunchDialogInGame(m_aDialog[7]);
				}
				return;
			
			case "Secret":
				LaunchDialogInGame(m_aDialog[8]);
				return;
			
			case "ING_ARABIC":
				// Rare ingredients can be collected at any step past 0. Each click removes the
				// object, sets its flag, unlocks the gazette entry and rechecks the set of four.
				m_Level.RemoveInteractiveObject(objClick);
				bArabic = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_COSTUS, true);
				CheckIng2();
				return;
				
			case "ING_JUDEE":
				m_Level.RemoveInteractiveObject(objClick);
				bJudee = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_BAUME_JUDEE, true);
				CheckIng2();
				return;
				
			case "ING_NARD":
				m_Level.RemoveInteractiveObject(objClick);
				bNard = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_NARD, true);
				CheckIng2();
				return;
				
			case "ING_OLIBAN":
				m_Level.RemoveInteractiveObject(objClick);
				bOliban = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_OLIBAN, true);
				CheckIng2();
				return;
		}
		
		
		// The three common ingredients can be collected only at step 1; at other steps their
		// clicks fall through to NoAction.
		if (m_iStep == 1) {
			switch (objClick.name) {
			case "ING_MIEL":
				m_Level.RemoveInteractiveObject(objClick);
				bMiel = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_MIEL, true);
				CheckIng();
				return;
				
			case "ING_NAVEAU":
				m_Level.RemoveInteractiveObject(objClick);
				bNaveau = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_SEMENCE_NAVEAU, true);
				CheckIng();
				return;
				
			case "ING_REGLISSE":
				m_Level.RemoveInteractiveObject(objClick);
				bReglisse = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_SUC_REGLISSE, true);
				CheckIng();
				return;
			}
		}
		
		LaunchDialogInGame(m_aDialog[0]);
	}
	
	private void CheckIng2() {
		// All four rare flags set step 4 whatever the current step is, and nothing is saved here.
		if (bArabic && bJudee && bNard && bOliban) {
			m_iStep = 4;
		}
	}
	/////
	private void CheckIng() {
		// All three common flags set step 2; for example, Miel and Naveau followed by Reglisse on
		// step 1 give 2, with no save here.
		if (bMiel && bNaveau && bReglisse) {
			m_iStep = 2;
		}
	}
	
	public override void OnGetObject(string strName) {
		// Always sets step 5 and saves it, whatever the object name is.
		m_iStep = 5;
		Save(m_iStep);
	}

	/////
	//
	//	Additional methods
	//
	private void SwitchSoundDelayed(bool isBackOffice) {
		// The back office has no delayed floorish sounds; the front room gets its six.
		if (isBackOffice) {
			m_aSoundsDelayed = new string[0];
		} else {
			m_aSoundsDelayed = new string[6]; 
			m_aSoundsDelayed[0] = "Chap3_Ambiance_Pharmacie1_Floorish01";
			m_aSoundsDelayed[1] = "Chap3_Ambiance_Pharmacie1_Floorish02";
			m_aSoundsDelayed[2] = "Chap3_Ambiance_Pharmacie1_Floorish03";
			m_aSoundsDelayed[3] = "Chap3_Ambiance_Pharmacie1_Floorish04";
			m_aSoundsDelayed[4] = "Chap3_Ambiance_Pharmacie1_Floorish05";
			m_aSoundsDelayed[5] = "Chap3_Ambiance_Pharmacie1_Floorish06";
		}
	}
	
	// Quand le golem est cassé
	protected override void OnCutsceneMessage(string strCutscene, string strMessage) {
		
		// GolemBroken switches the Secret and golem objects during the cutscene and refreshes the
		// render texture.
		if (strMessage == "GolemBroken") {
			HideGolem();
			m_Level.UpdateRenderTexture();
		}
	}
}
