/*
 * Runs an island level with two camera views, Camera01 using the cabin ambience and Camera02 the
 * beach ambience, as a step machine with a bWait flag. While bWait is set, clicks, gazette and
 * compass are ignored. The door popup leads to the monk, whose bell minigame and cutscene bring
 * step 25. There the player gathers four ingredients and a key, then uses the lion to teleport,
 * resetting to step 0. A second door visit with the key leads through step 50 and 60 to a second
 * bell game. Step 76 then saves 77, and the lion offers to leave the chapter.
 */
using UnityEngine;

using System.Collections.Generic;

public class Stage_IleMoine : Stage {
	
	/// <summary>
	/// Key values: 0–2 outside, 10–25 first monk visit, 25 collecting, 50–60 second visit, 75–77
	/// second minigame and finish.
	/// </summary>
	private int m_iStep;
	/// <summary>
	/// Blocks input during scripted moments; also stops the HUD when the level begins.
	/// </summary>
	private bool bWait;
	private bool bKey;
	private bool bIngredient;
	private bool bPapou;
	/// <summary>
	/// Guards the telescope cutscene so it plays once.
	/// </summary>
	private bool bCutscene;
	
	private bool bCastoreum;
	private bool bCanelle;
	private bool bSafran;
	private bool bMyrrhe;
	
	/// <summary>
	/// Two localized door-popup answers, filled in Play.
	/// </summary>
	private string[] riddleAnswer;
	
	/// <summary>
	/// Looked up by index in SetTriggers and kept so they can be removed and re-added later.
	/// </summary>
	private GameObject m_objCloche;
	private GameObject m_objKey;
	private GameObject m_objIng;
	private GameObject m_objPapou;
	
	private GameObject m_objSafran;
	private GameObject m_objCanelle;
	private GameObject m_objCastoreum;
	private GameObject m_objMyrrhe;
	
	// Use this for initialization
	public Stage_IleMoine(Chapter chap) : base(chap) {

		m_strLevel = "Ile_Moine";
		m_strName = "Ile_Moine";
		m_strLevelMG = "ClocheGame";
		m_iPageGazette = 4;
		m_strAmbienceSFX = "Chap4_IleMoinePlage_Ambiance";
		m_strAmbienceMusic = "Chap4_IleMoinePlage_Ambiance_Floorish1";
		
		m_aCutscene = new string[4];
		m_aCutscene[0] = "CUT_Chap4_Incursion3";
		m_aCutscene[1] = "CUT_Chap4_Incursion4";
		m_aCutscene[2] = "ACT_Chap4_Petale";
		m_aCutscene[3] = "ACT_Chap4_MoineColere";
		
		m_aDialog = new string[18];
		m_aDialog[0] = "DIALINGAME_NoAction";
		m_aDialog[1] =  "DIALMonologue_Chap4_Ile";
		m_aDialog[2] = "DIALTrigger_Chap4_LionOff";
		m_aDialog[3] = "Trigger_Chap4_Case1";
		m_aDialog[4] = "DIALingame_Chap4_MeetMoine";
		m_aDialog[5] = "DIALingame_Chap4_MeetMoine_FirstWin";
		m_aDialog[6] = "DIALMonologue_Chap4_MeetMoine";
		m_aDialog[7] = "Trigger_Chap4_Cle";
		m_aDialog[8]= "DIALMonologue_Chap4_MeetMoine_SwitchScreen";
		m_aDialog[9] = "DIALmonologue_Chap4_ingredientOff";
		m_aDialog[10] = "DIALTrigger_Chap4_LionOn";
		m_aDialog[11]="Trigger_Chap4_Case2";
		m_aDialog[12]="DIALmonologue_Chap4_MoineSleep";
		m_aDialog[13]="DIALTrigger_Chap4_LionRetour";
		m_aDialog[14]="DIALMonologue_Chap4_Vol";
		m_aDialog[15]="DIALMonologue_Chap4_Done";
		m_aDialog[16]="DIALingame_Chap4_MeetMoine_Win";
		m_aDialog[17]="DIALingame_Chap4_NoKey";
		
		riddleAnswer = new string[2];
		
		m_aSoundsDelayed = new string[0];
		
		m_aRiddle = new string[1];
		m_aRiddle[0] = m_strName;
	
	}
	
	/// <summary>
	/// Saves six flags as 0/1 in a fixed order that SetTriggers reads back identically.
	/// </summary>
	protected override int[] GetTriggers() {
		int[] aTriggers = new int[6];
		aTriggers[0] = (bKey) ? 1 : 0;
		aTriggers[1] = (bPapou) ? 1 : 0;
		aTriggers[2] = (bCastoreum) ? 1 : 0;
		aTriggers[3] = (bCanelle) ? 1 : 0;
		aTriggers[4] = (bSafran) ? 1 : 0 ;
		aTriggers[5] = (bMyrrhe) ? 1 : 0 ;
		return aTriggers;
		
	}
	
	protected override void SetTriggers(int[] triggers) {
		
		// Objects are fetched before the null check so the references exist even without saved
		// triggers; the bell starts removed and is added at steps 15 and 60.
		m_objCloche = m_Level.GetInteractiveObject(2);
		m_objKey = m_Level.GetInteractiveObject(5);
		m_objPapou = m_Level.GetInteractiveObject(3);
		m_objCanelle = m_Level.GetInteractiveObject(9);
		m_objSafran = m_Level.GetInteractiveObject(4);
		m_objCastoreum = m_Level.GetInteractiveObject(8);
		m_objMyrrhe = m_Level.GetInteractiveObject(7);
		m_Level.RemoveInteractiveObject(m_objCloche);
		
		if (triggers == null)
			return;
			
		// Expects at least six entries; 1 means true, anything else false. For example,
		// {1,0,0,1,0,0} sets bKey and bCanelle and removes the key and Canelle objects.
		bKey = (triggers[0] == 1) ? true : false;
		bPapou = (triggers[1] == 1) ? true : false;
		bCastoreum = (triggers[2] == 1) ? true : false;
		bCanelle = (triggers[3] == 1) ? true : false;
		bSafran = (triggers[4] == 1) ? true :false ;
		bMyrrhe =(triggers[5] == 1) ? true :false ;
		
		if (bKey) m_Level.RemoveInteractiveObject(m_objKey);
		if (bPapou) m_Level.RemoveInteractiveObject(m_objPapou);
		if (bCastoreum) m_Level.RemoveInteractiveObject(m_objCastoreum);
		if (bCanelle) m_Level.RemoveInteractiveObject(m_objCanelle);
		if (bSafran) m_Level.RemoveInteractiveObject(m_objSafran);
		if (bMyrrhe) m_Level.RemoveInteractiveObject(m_objMyrrhe);
		
		
	}
	
	protected override void SetStep(int iStep) {
		// Restores scene state for saved steps: 25 hides both monk objects, 77 shows only the
		// waiting monk, and both remove the bell.
		switch(iStep) {
			case 25:
				m_Level.SetEditableObjectVisible("Moine_Ingame_Talk",false);
				m_Level.SetEditableObjectVisible("Moine_Ingame_Wait",false);
				m_Level.RemoveInteractiveObject(m_objCloche);
				break;
			
			case 77:
				m_Level.SetEditableObjectVisible("Moine_Ingame_Talk",false);
				m_Level.SetEditableObjectVisible("Moine_Ingame_Wait",true);
				m_Level.RemoveInteractiveObject(m_objCloche);
				break;
		}
		
		m_iStep = iStep;
	}
	
	protected override void OnLevelBegin() {
		
		if (bWait) {
			HUDManager.Instance.Stop(true);
		}
		
		// Cases that move the step before acting do so to avoid repeating on a later OnLevelBegin.
		// Step 60 stays put so OnChangeCamera can turn it into 75. Steps 1 and 24 stay until their
		// dialog ends.
		switch (m_iStep) {
		case 24:
			LaunchDialogInGame(m_aDialog[6]);
			break;
		case 10:
			m_iStep = 11;
			ChangeCamera();
		        SoundManager.Instance.PlaySound("SFX_Chap4_Cabane_PorteGrincement");
			break;
		case 50:
			m_iStep = 51;
			LaunchDialogInGame(m_aDialog[11]);
			break;
		case 60:
			ChangeCamera();
		    SoundManager.Instance.PlaySound("SFX_Chap4_Cabane_PorteSilencieuse");
			break;
		case 1:
			LaunchDialogInGame(m_aDialog[3]);
			break;
		case 15:
			SetScrollLock(false);
			break;
		case 16:
			m_iStep = 17;
			LaunchDialogInGame(m_aDialog[5]);
			break;
		case 20:
			m_iStep = 21;
			LaunchCutscene(m_aCutscene[0], true);
			break;
		case 76:
			m_iStep = 77;
			Save(77);
			LaunchDialogInGame(m_aDialog[16]);
			break;
		}
	}
	
	public override void Play() {
		
		// A fresh stage locks scrolling, sets bWait and plays the island monologue after 2
		// seconds; its end clears bWait and sets step 2.
		if (m_iStep == 0) {
			bWait = true;
			SetScrollLock(true);
			Save(m_iStep);
			WaitAndDo(2f, LaunchDialog0);
		}
		else {
			bWait = false;
		}
		
		base.Play();
		// Both cabin loops start at zero volume with no fade.
		SoundManager.Instance.PlaySound("Chap4_IleMoineCabane_Ambiance", true, 0f, 0f);
		SoundManager.Instance.PlaySound("Chap4_IleMoineCabane_Musique", true, 0f, 0f);
		
		// The door popup shows these two texts, looked up in the Dictionary table for the current
		// chapter.
		riddleAnswer[0] = TextManager.Instance.GetText("Popup_Case_Porte_1", "Dictionary",m_Chapter.Name);
		riddleAnswer[1] = TextManager.Instance.GetText("Popup_Case_Porte_2", "Dictionary",m_Chapter.Name);;
		
		if (m_iStep != 0) {
			m_Level.ChangeCameraImmediate();
		}
		
		m_Level.ChangeCameraImmediate();
		LaunchLevel();
	}
	
	public override void OnGazetteClick() {
		if (bWait) {
			return;
		}
		base.OnGazetteClick();
	}
	
	public override void OnCompassClick() {
		if (bWait) {
			return;
		}
		base.OnCompassClick();
	}
	
	private void LaunchDialog0() {
		LaunchDialogInGame(m_aDialog[1]);
	}
	
	private void LaunchDialogMonk() {
		LaunchDialogInGame(m_aDialog[4]);
	}
	
	private void LaunchDialogAlone() {
		LaunchDialogInGame(m_aDialog[11]);
	}
	
	protected override void OnHUDEnd(string strName, int iAnswer) {
		
		// Answer 0 to the lion popup blocks input, plays the teleport sound and advances the
		// chapter 1 second later.
		if (strName == "Popup_Lion_Retour") {
			if (iAnswer == 0) {
				bWait = true;
            SoundManager.Instance.PlaySound("SFX_Chap4_Arsenal_Teleportation");
				WaitAndDo(1f, delegate { m_Chapter.Next(); });
			}
		}
		else {
			// Door popup: answer 0 shows the talking monk and sets step 10, which OnLevelBegin
			// turns into a camera change. Any other answer sets step 50 if the key is held,
			// otherwise step 1, which replays the door trigger dialog.
			if (iAnswer == 0)
			{
				m_Level.SetEditableObjectVisible("Moine_Ingame_Talk",true);
				m_Level.SetEditableObjectVisible("Moine_Ingame_Wait",false);
				m_iStep = 10;
				bWait = true;
			}
			else
			{
				if (bKey){
					m_Level.SetEditableObjectVisible("Moine_Ingame_Talk",false);
					m_Level.SetEditableObjectVisible("Moine_Ingame_Wait",true);
					m_iStep = 50;
				}
				else
				{
					m_iStep = 1;
				}
			}
		}
		
		StopHUD(strName);
	}
	
	private void Teleport_ReturnToIsland() {
		// Called 2 seconds after the lion teleport at step 25: step 0 is saved, input is unblocked
		// and the screen fades back in. The LionOn dialog's end sets step 2 so the door popup
		// works again.
		SetScrollLock(true);
		m_iStep = 0;
		Save(0);
		bWait = false;
		FadeManager.Instance.FadeIn();
		LaunchDialogInGame(m_aDialog[10]);
		SoundManager.Instance.PlaySound("SFX_Chap4_Cabane_ronflemenent_Loin",true,1f,1f);
	}
	
	public override void OnChangeCamera(string strCamera) {
		// Far snoring plays outside only before step 10 or from step 50. Inside, near snoring
		// plays only at step 60; this check sees 60 before the block below changes it to 75.
		if (strCamera == "Camera02") {
			MuteAmbiance (true, true,1.5f);
			m_strAmbienceSFX = "Chap4_IleMoinePlage_Ambiance";
			m_strAmbienceMusic = "Chap4_IleMoinePlage_Ambiance_Floorish1";
			UnmuteAmbiance (true, true,1.5f);
			
			if (m_iStep < 10  || m_iStep >= 50) {
				SoundManager.Instance.PlaySound("SFX_Chap4_Cabane_ronflemenent_Loin",true,1f,1f);
			}
			
			SoundManager.Instance.StopSound("SFX_Chap4_Cabane_ronflemenent_Proche",1f);
		}
		else if (strCamera == "Camera01") {
			SoundManager.Instance.StopSound("SFX_Chap4_Cabane_ronflemenent_Loin",1f);
			
			if (m_iStep == 60) {
				SoundManager.Instance.PlaySound("SFX_Chap4_Cabane_ronflemenent_Proche",true,1f,1f);
			}
			
			MuteAmbiance (true, true,1.5f);
			m_strAmbienceSFX = "Chap4_IleMoineCabane_Ambiance";
			m_strAmbienceMusic = "Chap4_IleMoineCabane_Musique";
			UnmuteAmbiance (true, true,1.5f);
		}
		
		// Entering the cabin at step 11 blocks input and starts the monk dialog 2 seconds later.
		if (strCamera == "Camera01" && m_iStep == 11){
			m_iStep = 12;
			bWait = true;
			WaitAndDo(2f,LaunchDialogMonk);
		}
		
		// Entering the cabin at step 60 frees input and scrolling for the second bell game.
		if (strCamera == "Camera01" && m_iStep == 60){
			m_iStep = 75;
			bWait = false;
			SetScrollLock(false);
		}
		
		if (strCamera == "Camera02" && m_iStep == 40) {
			m_iStep = 41;
			LaunchDialogInGame(m_aDialog[8]);
		}
	}
	
	protected override void OnDialogInGameEnd(string strDialog){
		switch(strDialog) {
		// The monk dialog's end frees input and offers the bell at step 15.
		case "DIALingame_Chap4_MeetMoine":
			bWait = false;
			m_iStep = 15;
			m_Level.AddInteractiveObject(m_objCloche);
			break;
		case "DIALingame_Chap4_MeetMoine_FirstWin":
			m_iStep = 20;
			break;
		case "DIALMonologue_Chap4_MeetMoine":
			m_iStep = 25;
			// Step 25, the collecting phase, is saved.
			Save(25);
			break;
		case "Trigger_Chap4_Case1":
			m_iStep = 2;
			break;
		case "Trigger_Chap4_Case2":
			bWait = false;
			m_iStep = 60;
			// After the second trigger dialog, step 60 re-adds the bell and OnLevelBegin changes
			// the camera.
			m_Level.AddInteractiveObject(m_objCloche);
			break;
		case "DIALMonologue_Chap4_Ile":
			bWait = false;
			m_iStep = 2;
			break;
		case "DIALmonologue_Chap4_MoineSleep":
			bWait = false;
			break;
		case "DIALTrigger_Chap4_LionOn":
			m_iStep = 2;
			bWait = false;
            break;
		}
		
		StopDialogInGame(strDialog);
	}
	
	public override void OnMinigameEnd(string strLevelMG)
	{
		// Only steps 15 and 75 advance, and 16 cannot match 75, so at most one block runs; the
		// bell is removed each time.
		if (m_iStep == 15)
		{
			GazetteManager.Instance.UnLockArticle(4,10,true);
			m_Level.RemoveInteractiveObject(m_objCloche);
			m_iStep = 16;
		}
		
		if (m_iStep == 75)
		{
			m_Level.RemoveInteractiveObject(m_objCloche);
			m_iStep = 76;
			
		}
		
		StopMinigame();
	}
	
	protected override void OnCutsceneEnd(string strCutscene)
	{
		switch(strCutscene)
		{
		// Only the first incursion cutscene is handled here, hiding the monk and moving to step
		// 24.
		case "CUT_Chap4_Incursion3":
			m_Level.SetEditableObjectVisible("Moine_Ingame_Talk",false);
			m_Level.SetEditableObjectVisible("Moine_Ingame_Wait",false);
			m_Level.UpdateRenderTexture();
			m_iStep = 24;
			StopCutscene(strCutscene, this.Level, true);
			break;
			
		default:
			break;
		}
	}
	
	protected override void OnCutsceneMessage(string strCutscene, string strMessage)
	{
		// The telescope cutscene ends through this message rather than OnCutsceneEnd.
		if (strMessage == "EndInc")
		{
			StopCutscene("CUT_Chap4_Incursion4", this.Level, true);
		}
	}
	
	public override void OnInteractiveObjectClick(GameObject objClick)
	{
		if(bWait) return;
		
		switch (objClick.name) {
		case "Lion" :
			// Above 75 the lion offers to leave. Below 25 or above 50 it gives the LionOff dialog,
			// so step 60 gives LionOff. From 25 to 50 it checks all four ingredients, then the
			// key; only at exactly 25 does it fade out and teleport.
			if(m_iStep > 75)
			{
				LaunchPopupYesNo("Popup_Lion_Retour");
			}
			else if (m_iStep < 25 || m_iStep > 50) {
				LaunchDialogInGame(m_aDialog[2]);
			} else {
				if (!bCanelle || !bCastoreum || !bMyrrhe || !bSafran) {
					LaunchDialogInGame(m_aDialog[9]);
				}
				else {
					if (!bKey) {
						LaunchDialogInGame(m_aDialog[17]);
					}
					else {
						if (m_iStep == 25){
							SoundManager.Instance.PlaySound("SFX_Chap4_Arsenal_Teleportation");
							WaitAndDo(2f,Teleport_ReturnToIsland);
							bWait = true;
							FadeManager.Instance.FadeOut();
						}
					}
				}
			}
			break;
		case "Porte" :
			//in or out
			if (m_iStep == 2) {
				// Step 2 asks the door riddle; any other step just switches camera.
				LaunchPopupCustom ("Popup_Case_Porte", riddleAnswer);
			}
			else{
				ChangeCamera();
			}
			break;
			
		case "Cloche" :
			((LevelMG_IleMoine)m_LevelMG).Initialize((m_iStep < 50)?0:1);
			LaunchMinigame();
			RiddleManager.Instance.StartRiddle(false);
			break;
			
		case "Papou" :
			if (!bPapou) {
					GazetteManager.Instance.UnLockArticle (4,3,true);
					m_Level.RemoveInteractiveObject(objClick);
					bPapou = true;
				}
			break;
			
		case "Ing_Canelle" :
			if (bCanelle){return;}
			// Ingredients and the key can be taken only at step 25; otherwise a theft monologue
			// plays. Myrrhe has no step check.
			if (m_iStep != 25){
				LaunchDialogInGame(m_aDialog[14]);
			}
			else
			{
				m_Level.RemoveInteractiveObject(objClick);
				GazetteManager.Instance.UnLockIngredient (EIngredients.ING_CANELLE_FINE, true);
				bCanelle = true;
			}
			break;
			
		case "Ing_Safran" :
			if (bSafran){return;}
			if (m_iStep != 25){
				LaunchDialogInGame(m_aDialog[14]);
			}
			else
			{
				m_Level.RemoveInteractiveObject(objClick);
				GazetteManager.Instance.UnLockIngredient (EIngredients.ING_SAFRAN, true);
				bSafran = true;
			}
			break;
		case "Ing_Castoreum" :
			if (bCastoreum){return;}
			if (m_iStep != 25){
				LaunchDialogInGame(m_aDialog[14]);
			}
			else
			{
				m_Level.RemoveInteractiveObject(objClick);
				GazetteManager.Instance.UnLockIngredient (EIngredients.ING_CASTOREUM, true);
				bCastoreum = true;
			}
			break;
		case "Ing_Myrrhe" :
			if (bMyrrhe){return;}
				m_Level.RemoveInteractiveObject(objClick);
				GazetteManager.Instance.UnLockIngredient (EIngredients.ING_MIRRHE, true);
				bMyrrhe = true;
			break;
			
		case "Key" :
			if (bKey){
				return;
			}
			else {
				if (m_iStep != 25){
					LaunchDialogInGame(m_aDialog[14]);
				}
				else {
					// The key gives its trigger dialog and a pickup sound, and is removed from the
					// scene.
					LaunchDialogInGame(m_aDialog[7]);
		        SoundManager.Instance.PlaySound("Interface_Apparition_Objet");
				m_Level.RemoveInteractiveObject(objClick);
				bKey = true;
				}
			}
			
			break;
		
		case "Telescope":
			if (!bCutscene) {
				bCutscene = true;
				// Index 1 is the fourth incursion cutscene, stopped by the EndInc message.
				LaunchCutscene(m_aCutscene[1], true);
				m_Level.RemoveInteractiveObject(objClick);
			}
			
			break;
		}
	}
}
