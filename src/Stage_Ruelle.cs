/*
 * Runs the Ruelle stage and its four-lever door riddle across OnLevelBegin, OnHUDEnd and the
 * dialog callbacks. The end of the riddle dialog sets isRiddleActive. Each OnLevelBegin then shows
 * one custom popup, and OnHUDEnd appends the chosen button index to playerAnswerList. After four
 * answers riddleStep reaches 5, and the list is compared with riddleAnswerList. A win saves step
 * 4, and the end of its dialog opens the door. The fresco click chains a trigger dialog, a
 * cutscene and a closing dialog through the launchCutScene and bCutsceneEnd flags.
 */
using System;
using System.Collections;


using UnityEngine;

public class Stage_Ruelle : Stage {
	private int m_iStep;
	
	private bool isTreeActive;
	
	private bool isRiddleActive;
	
	private bool checkRiddleResult = false;
	
	private bool launchCutScene = false;
	
	private bool bCutsceneEnd;
	
	private bool bWait;
	
	private bool bIris;
	
	private bool bFleur;
	
	private GameObject goPorte;
	
	private GameObject goBoitier;
	
	/// <summary>
	/// 1-based index of the next popup. GetPopupTextWithRiddleStep advances it, and a value of 5
	/// means all four answers are in.
	/// </summary>
	private int riddleStep = 1;
	
	private bool bFirstFail = true;
	
	/// <summary>
	/// Button labels for each popup, picked by playerAnswerList.Count, so answer k chooses from row
	/// k.
	/// </summary>
	private readonly string[][] riddleAnswer = new string[][]{
			new string[] {"Binah", "Hod", "Yesod", "Kether"},
			
			new string[] {"Tiphereth", "Hod", "Yesod", "Kether"},
            
			new string[] {"Binah", "Hod", "Yesod", "Kether"},
			
			new string[] {"Binah", "Chokmah", "Malkuth", "Kether"}
    };
	
	private ArrayList playerAnswerList = new ArrayList();
	
	private ArrayList riddleAnswerList = new ArrayList();
	
	public Stage_Ruelle(Chapter chap) : base(chap) {
		m_strLevel = "Ruelle";
		m_strName = "Ruelle";
		m_iPageGazette = 3;

		m_strAmbienceSFX = "Chap3_Ambiance_Ruelle";

		m_aCutscene 		= new string[1];
		m_aCutscene[0] 		= "CUT_Chap3_Incursion4";

		m_aDialog			= new string[7];
		m_aDialog[0] 		= "DIALINGAME_NoAction";
		m_aDialog[1] 		= "DIALmonologue_Chap3_ruelle";
		m_aDialog[2] 		= "Trigger_Chap3_fresqueIncursion";
		m_aDialog[3] 		= "Enigme_PorteFermee";
		m_aDialog[4] 		= "Enigme_PorteFermee_Win";
		m_aDialog[5] 		= "Enigme_PorteFermee_Loose";
		m_aDialog[6] 		= "Trigger_Chap3_fresqueIncursionEnd";

		m_aSoundsDelayed 	= new string[4]; 
		m_aSoundsDelayed[0] = "Chap3_Ambiance_Ruelle_Floorish01";
		m_aSoundsDelayed[1] = "Chap3_Ambiance_Ruelle_Floorish02";
		m_aSoundsDelayed[2] = "Chap3_Ambiance_Ruelle_Floorish03";
		m_aSoundsDelayed[3] = "Chap3_Ambiance_Ruelle_Floorish04";
		
		// Expected button index for each of the four popups: 3, 0, 1, 2. With the row labels, that
		// is Kether, Tiphereth, Hod, Malkuth.
		riddleAnswerList.Add(3);
		riddleAnswerList.Add(0);
		riddleAnswerList.Add(1);
		riddleAnswerList.Add(2);
		
		m_aRiddle 			= new string[1];
		m_aRiddle[0] 		= m_strName;
	}
	
	/////
	//
	//	Elements save
	//
	
	protected override int[] GetTriggers() {
		int[] aSave = new int[3];
		
		// Slot order isTreeActive, bIris, bFleur must match SetTriggers.
		aSave[0] = isTreeActive ? 1 : 0;
		aSave[1] = bIris ? 1 : 0;
		aSave[2] = bFleur ? 1 : 0;
		
		return aSave;
	}
	
	protected override void SetTriggers(int[] triggers) {
		
		if (triggers == null) {
			return;
		}
		isTreeActive = (triggers[0] == 1);
		bIris = (triggers[1] == 1);
		bFleur = (triggers[2] == 1);
		
		if (isTreeActive) {
			m_Level.RemoveInteractiveObject(m_Level.GetInteractiveObject(0));
		}
		
		if (bFleur) {
			m_Level.SetEditableObjectVisible("Ing_Fleur", false);
		}
		
		if (bIris) {
			m_Level.SetEditableObjectVisible("Ing_Iris", false);
		}
	}

	/////
	//
	//	State system
	//


	protected override void SetStep(int iStep) {
		
		// Cached on every call; OnLevelBegin and the Win dialog use these references.
		goPorte = m_Level.GetInteractiveObject(4);
		goBoitier = m_Level.GetInteractiveObject(1);
		
		// At step 4 the door is shown open and the box is removed; any other step removes the door
		// object until the riddle is won.
		if (iStep == 4) {
			m_Level.PlayAnimationWorld("OpenDoor", 1f);
			m_Level.RemoveInteractiveObject(goBoitier);
		} else {
			m_Level.RemoveInteractiveObject(goPorte);
		}
		
		m_iStep = iStep;
	}
	
	/////
	//
	//	From Base
	//
	
	private void LaunchDialog0() {

		bWait = false;
		
		LaunchDialogInGame(m_aDialog[1]);
	}
	
	/////
	protected override void OnLevelBegin() {
		
		if (bWait) {
			Singleton<HUDManager>.Instance.Stop(true);
		}
		
		
		// Flags set by dialog and cutscene callbacks are acted on here, at the next level start,
		// and each is cleared first so it fires once.
		if (launchCutScene) {
			launchCutScene = false;
			LaunchCutscene(m_aCutscene[0], true);
		}
		
		if (bCutsceneEnd) {
			bCutsceneEnd = false;
			LaunchDialogInGame(m_aDialog[6]);
		}
		
		if (isRiddleActive) {
			// After the fourth popup riddleStep is 5: reset it and fall through to the check below
			// in this same call.
			if(riddleStep == 5) {
	    		riddleStep =1;
	    		isRiddleActive = false;
	    		checkRiddleResult = true;
	    	}
			else {
				if(riddleStep != 1) {
					// Random.Range with ints excludes the max, so Levier1 or Levier2 plays; the
					// first popup plays no lever sound.
					Singleton<SoundManager>.Instance.PlaySound("Chap3_Ruelle_Levier" + UnityEngine.Random.Range(1,3).ToString(), false, 1f, 0f);
				}
				ShowPopup();
			}
		}
		
		if (checkRiddleResult) {
			Singleton<SoundManager>.Instance.PlaySound("Chap3_Ruelle_Levier" + UnityEngine.Random.Range(1,3).ToString(), false, 1f, 0f);
			if (CheckRiddleValidation()) {
	            LaunchDialogInGame(m_aDialog[4]);
				m_Level.RemoveInteractiveObject(goBoitier);
				Singleton<GazetteManager>.Instance.UnLockArticle(7,10, true);

				m_iStep = 4;
				Save(4);
	        } else {
				// The wrong sound is delayed by 0.5 s, and the riddle manager starts only on the
				// first failure.
				WaitAndDo(0.50f, new ActionMethod(WrongResultSound));
	            LaunchDialogInGame(m_aDialog[5]);
	            if (bFirstFail) {
	                Singleton<RiddleManager>.Instance.StartRiddle(false);
	                bFirstFail = false;
	            }
	        }
	        // Answers are cleared in either case, so a retry starts again from popup one.
	        playerAnswerList.Clear();
	        checkRiddleResult = false;
		}
	}
	
	private void WrongResultSound() {
		Singleton<SoundManager>.Instance.PlaySound("Chap3_Ruelle_Levier_Wrong", false, 1f, 0f);
	}
	
	private void ShowPopup() {
		// The row is chosen by the number of answers so far; for example, after two answers the
		// third popup uses riddleAnswer[2].
		LaunchPopupCustom(GetPopupTextWithRiddleStep(), riddleAnswer[playerAnswerList.Count]);
	}
	
	/////
	protected override void OnDialogInGameEnd(string strDialog) {
		switch (strDialog) {
		case "Trigger_Chap3_fresqueIncursion":
			launchCutScene = true;
			break;
			
		case "Enigme_PorteFermee":
			isRiddleActive = true;
			break;
			
		case "Enigme_PorteFermee_Win":
			m_Level.PlayAnimationWorld("OpenDoor", 1f);
			m_Level.AddInteractiveObject(goPorte);
			Singleton<SoundManager>.Instance.PlaySound("Chap3_Ruelle_OpenMetalDoor", false, 1f, 0f);
			break;
		}
		
		StopDialogInGame(strDialog);
	}

	/////
	//
	//	Base methods implementation
	//
	public override void Play() {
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
	private string GetPopupTextWithRiddleStep() {
		string text = string.Empty;
		switch(riddleStep) {
			case 1:
				text = "Enigme_PorteFermee_Premier";
				break;
			case 2:
				text = "Enigme_PorteFermee_Second";
				break;
			case 3:
				text = "Enigme_PorteFermee_Troisieme";
				break;
			case 4:
				text = "Enigme_PorteFermee_Dernier";
				break;
		}
		riddleStep++;
		return text;
	}
	
	/////
	private bool CheckRiddleValidation () {
        for (int i=0 ; i<riddleAnswerList.Count ; i++) {
            // Boxed ints compare by value; this needs at least four recorded answers.
            if (!riddleAnswerList[i].Equals(playerAnswerList[i])) {
                return false;
            }
        }
        return true;
    }
	
	/////
	protected override void OnCutsceneEnd(string strCutscene) {
		switch (strCutscene) {
		case "CUT_Chap3_Incursion4":
			bCutsceneEnd = true;
			break;
		
		default:
			// Unknown cutscenes return without calling StopCutscene.
			return;
		}
		
		StopCutscene(strCutscene, Level, true);
	}
	
	/////
	protected override void OnHUDEnd(string strName, int iAnswer) {
		if (strName == "Ruelle_End") {
			if (iAnswer == 0) {
				m_Chapter.Next(true);
			}
		} else {
			// Any HUD other than Ruelle_End counts as a riddle answer.
			playerAnswerList.Add(iAnswer);
		}
		
		StopHUD(strName);
	}
	
	/////
	public override void OnInteractiveObjectClick(GameObject objClick) {
		switch (objClick.name) {
			case "Fresque":
				if (!isTreeActive) {
					isTreeActive = true;
					LaunchDialogInGame(m_aDialog[2]);
					m_Level.RemoveInteractiveObject(objClick);
					Singleton<GazetteManager>.Instance.UnLockArticle(7,6,true);
				}
				return;
				
			case "Porte":
				if (m_iStep < 4) {
					LaunchDialogInGame(m_aDialog[3]);
				}
				return;
				
			case "Ing_Fleur":
				m_Level.RemoveInteractiveObject(objClick);
				m_Level.SetEditableObjectVisible(objClick.name, false);
				bFleur = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_SCHAEMANTHE, true);
				return;
					
			case "Ing_Iris":
				m_Level.RemoveInteractiveObject(objClick);
				m_Level.SetEditableObjectVisible(objClick.name, false);
				bIris = true;
				Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_IRIS_FLORENCE, true);
				return;
				
				
			case "OpenDoor":
				// With step 4 and both flowers, a seen fresco leaves directly; otherwise a yes/no
				// popup confirms, and answer 0 leaves.
				if (m_iStep == 4 && bIris && bFleur) {
					if (isTreeActive) {
						m_Chapter.Next(true);
					} else {
						LaunchPopupYesNo("Ruelle_End");
					}
				} else {
					LaunchDialogInGame(m_aDialog[0]);
				}
				break;
		}
	}
}
