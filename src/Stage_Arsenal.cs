/*
 * Drives the Arsenal stage through the callbacks the Stage base invokes, with m_iStep as the
 * shared progress counter. Clicking the lion body below step 3 starts the riddle and the minigame.
 * OnMinigameEnd then sets step 2 and plays the opening, and the next OnLevelBegin moves to step 3
 * with an in-game dialog. At step 3 the lion shows a yes/no popup. Answering 0 queues the Nobody
 * monologue for the next OnLevelBegin; its end sets step 50, and the cutscene launched at 50
 * advances the chapter when it ends.
 */
using UnityEngine;

public class Stage_Arsenal : Stage {
	/// <summary>
	/// Progress values used here: 0 at start, 1 after OnGetObject, 2 after the minigame, 3 after
	/// the lion-open dialog, 50 after the Nobody monologue, and 51 once the final cutscene has been
	/// launched.
	/// </summary>
	private int m_iStep;

	private bool isRoseUnlock;

	private bool isFirstDialogIngameActive;

	private bool isRiddleFinish;

	private bool bLastDialog;

	/// <summary>
	/// True while the opening dialog, delayed by 2 seconds, is still pending; OnLevelBegin stops
	/// the HUD if it is still set.
	/// </summary>
	private bool bWait;
	
	private GameObject goPeper;

	public Stage_Arsenal(Chapter chap) : base(chap) {
		m_strLevel = "Arsenal";
		m_strLevelMG = "ArsenalGame";
		m_strName = "Arsenal";
		m_iPageGazette = 4;

		m_strAmbienceSFX = "Chap4_Arsenal_Ambiance";
		m_strAmbienceMusic = "Chap4_Arsenal_Musique";

		m_aCutscene 		= new string[1];
		m_aCutscene[0] 		= "CUT_Chap4_Incursion0";

		m_aDialog			= new string[7];
		m_aDialog[0] 		= "DIALINGAME_NoAction";
		m_aDialog[1] 		= "DIAL_Chap4_OcchiPoisson";
		m_aDialog[2] 		= "DIALMonologue_Chap4_Nobody";
		m_aDialog[3] 		= "DIALMonologue_Chap4_Place";
		m_aDialog[4] 		= "DIALINGAME_LionOpen";
		m_aDialog[5] 		= "DIALingame_Chap4_NoKey";
		m_aDialog[6] 		= "DIALIG_ArsenalGame_NoAction";

		m_aSoundsDelayed 	= new string[3]; 
		m_aSoundsDelayed[0] = "Chap4_Arsenal_Ambiance_Floorish1";
		m_aSoundsDelayed[1] = "Chap4_Arsenal_Ambiance_Floorish2";
		m_aSoundsDelayed[2] = "Chap4_Arsenal_Ambiance_Floorish3";
		
		m_aRiddle 			= new string[1];
		m_aRiddle[0] 		= m_strName;
	}
	
	/////
	//
	//	Elements save
	//
	
	protected override int[] GetTriggers() {
		// Only slot 0 is written, holding the rose flag as 1 or 0; the other five slots stay 0.
		int[] aSave = new int[6];
		
		aSave[0] = isRoseUnlock ? 1 : 0;
		
		return aSave;
	}
	
	protected override void SetTriggers(int[] triggers) {
		
		if (triggers == null) {
			return;
		}
		
		// Assumes a non-empty array; a value of 1 restores the rose as already collected.
		isRoseUnlock = (triggers[0] == 1);
		
		if(isRoseUnlock)
		{
			// Mirrors the click path, which hides the Rose object once it has been collected.
			m_Level.GetInteractiveObject(0).SetActive(false);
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
			
			case 1:
				break;
		}
		
		m_iStep = iStep;
	}
	
	/////
	//
	//	From Base
	//
	
	private void LaunchDialog0() {
		
		bWait = false;
		
		LaunchDialog(m_aDialog[1]);
	}
	
	/////
	protected override void OnLevelBegin() {
		
		if (bWait) {
			Singleton<HUDManager>.Instance.Stop(true);
		}
		
		// bLastDialog takes priority and returns early, so no step-based dialog or cutscene starts
		// in the same call.
		if (bLastDialog) {
			LaunchDialogInGame(m_aDialog[2]);
			bLastDialog = false; 
			return;
		} else if (isFirstDialogIngameActive) {
			isFirstDialogIngameActive = false;
			LaunchDialogInGame(m_aDialog[3]);
		}
		
		if (m_iStep == 2) {
			m_iStep = 3;
			LaunchDialogInGame(m_aDialog[4]);
		}

		// Step 50 is set when the Nobody monologue ends; moving to 51 first stops the cutscene
		// from launching on a later level start.
		if ( m_iStep == 50) {
			m_iStep = 51;
			LaunchCutscene(m_aCutscene[0], true);
		}
	}
	
	/////
	public override void OnMinigameEnd(string strLevelMG) {
		// Saved before StopMinigame so that step 2 persists; the next OnLevelBegin turns it into
		// 3.
		m_iStep = 2;
		Save(m_iStep);
		StopMinigame();
		
		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Arsenal_OuvertureLion", false, 1f, 0f);
		
		m_Level.animation.Play("Ouverture");
	}
	
	protected override void OnLevelMGBegin() {
		
	}
	
	protected override void OnDialogEnd(string strDialog) {
		switch (strDialog) {
		case "DIAL_Chap4_OcchiPoisson":
			isFirstDialogIngameActive = true;
			break;
		}
		
		StopDialog(strDialog);
	}
	
	/////
	protected override void OnDialogInGameEnd(string strDialog) {
		
		bool bGameOver = false;

		switch (strDialog) {
		case "DIALMonologue_Chap4_Place":
			isFirstDialogIngameActive = false;
			break;
			
		case "DIALMonologue_Chap4_Nobody":
			m_iStep = 50;
			bGameOver = true;
			break;
		}
		
		StopDialogInGame(strDialog);
	}

	/////
	//
	//	Base methods implementation
	//
	public override void Play() {
		// On a first visit only, step 0 is saved and LaunchDialog0 is scheduled after 2 seconds.
		if (m_iStep == 0) {
			Save(m_iStep);
			bWait = true;
			WaitAndDo(2f, new ActionMethod(LaunchDialog0));
		} else {
			bWait = false;
		}
		
		base.Play();
		
		LaunchLevel();
	}
	
	/////
	protected override void OnCutsceneEnd(string strCutscene) {
		m_Chapter.Next(true);
	}
	
	/////
	protected override void OnHUDEnd(string strName, int iAnswer) {
		if (iAnswer == 0) {
			switch (strName) {
			case "Popup_Lion_Arsenal":
				bLastDialog = true;
				break;
			}
			
		}
		
		StopHUD(strName);
	}
	
	/////
	public override void OnInteractiveObjectClick(GameObject objClick) {
		switch (objClick.name) {
			case "Rose":
				if (!isRoseUnlock) {
					isRoseUnlock = true;
					Singleton<GazetteManager>.Instance.UnLockArticle(4,4,true);
					objClick.SetActive(false);
				}
				break;
			
			case "AR_LionBody1A":
			// Steps 0 to 2 launch the minigame again, step 3 asks the yes/no popup, and steps such
			// as 50 and 51 do nothing.
			if (m_iStep < 3) {
					Singleton<RiddleManager>.Instance.StartRiddle(false);
					LaunchMinigame();
				} else {
					if (m_iStep == 3) {
						LaunchPopupYesNo("Popup_Lion_Arsenal");
					}
				}
				break;
		}
	}
	

	
	public override void OnGetObject(string strName) {
		Singleton<GazetteManager>.Instance.UnLockArticle(4,9, true);
		Singleton<GazetteManager>.Instance.UnLockArticle(7,7, true);
		m_iStep = 1;
	}
}
