/*
 * Runs one level as a step script. On a fresh step 0, Play saves and plays the intro cutscene.
 * When it ends, a dialog with Occhi starts after 2 seconds; its end sets step 2, starts the riddle
 * and unlocks gazette page 4. Getting an object sets and saves step 3, so the next OnLevelBegin
 * opens the go dialog. That dialog's end sets step 20, and the following OnLevelBegin plays the
 * closing cutscene, whose end advances the chapter.
 */
using UnityEngine;


public class Stage_Canot2 : Stage {

	/// <summary>
	/// Values used here are 0, 2, 3, 20 and 21.
	/// </summary>
	private int m_iStep;

	// Use this for initialization
	public Stage_Canot2(Chapter chap) : base(chap) {

		m_strLevel = "Canot2";
		m_strName = "Canot2";
		m_iPageGazette = 4;
		m_strAmbienceSFX = "Chap4_Ambiance_Canot";
		
		m_aCutscene = new string[2];
		m_aCutscene[0] = "CUT_Chap4_Cut1";
		m_aCutscene[1] = "ACT_Chap4_Intro";
		
		m_aDialog = new string[4];
		m_aDialog[0] = "DIALINGAME_NoAction";
		m_aDialog[1] ="DIALinGame_Chap4_CanotOcchi2";
		m_aDialog[2]="Trigger_Chap4_Casquette";
		m_aDialog[3] ="DIALinGame_Chap4_GoOcchi";
		
		m_aSoundsDelayed = new string[3];
		m_aSoundsDelayed[0] = "Chap4_Ambiance_Canot_Floorish01";
		m_aSoundsDelayed[1] = "Chap4_Ambiance_Canot_Floorish02";
		m_aSoundsDelayed[2] = "Chap4_Ambiance_Canot_Floorish03";
		
		m_aRiddle = new string[1];
		m_aRiddle[0] = m_strName;
	
	}
	
	protected override int[] GetTriggers() {
		
		int[] aTriggers = null;
		return aTriggers;
		
	}
	
	protected override void SetTriggers(int[] triggers) {
		
		if (triggers == null)
			return;
			
		foreach (int i in triggers) {
			switch(i) {
				case 0:
				break;
				
				case 1:
				break;
			}
		}
		
	}
	
	protected override void SetStep(int iStep) {
	
		switch(iStep) {
			case 0:
			break;
			
			case 1:
			break;
		}
		
		m_iStep = iStep;
	}
	
	private void LaunchDialog0() {
		LaunchDialogInGame(m_aDialog[1]);
	}
	
	protected override void OnLevelBegin() {
		
		// Before the first Occhi dialog has ended (steps 0 and 1) the HUD manager is stopped.
		if (m_iStep < 2) {
			HUDManager.Instance.Stop(true);
		}
		
		// Step 3 is saved by OnGetObject, so this dialog also replays when the level begins again
		// after a reload.
		if (m_iStep == 3) {
			LaunchDialogInGame(m_aDialog[3]);
		}
		
		// Setting 21 first keeps the cutscene from launching twice.
		if (m_iStep == 20){
			m_iStep = 21;
			LaunchCutscene(m_aCutscene[0], true);
		}
	}
	
	protected override void OnDialogEnd(string strDialog) {
		
		StopDialog(strDialog);
	
	}
	
	protected override void OnDialogInGameEnd(string strDialog){
		switch(strDialog) {
			case "DIALinGame_Chap4_GoOcchi":
			m_iStep = 3;
			// The first assignment is overwritten at once; only 20 remains, arming the closing
			// cutscene.
			m_iStep = 20;
			break;
			
			case "DIALinGame_Chap4_CanotOcchi2":
			m_iStep = 2;
			RiddleManager.Instance.StartRiddle(false);
			GazetteManager.Instance.UnlockPage(4);
			break;
		}
		
		StopDialogInGame(strDialog);
	}
	
	public override void Play() {
		// A fresh stage starts with the intro cutscene instead of the level; base.Play runs after
		// either branch.
		if (m_iStep == 0) {
			Save(m_iStep);
			LaunchCutscene("ACT_Chap4_Intro", false);
		} else {
			LaunchLevel();
		}
		
		base.Play();
	}
	
	protected override void OnCutsceneEnd(string strCutscene)
	{
		if (strCutscene == "ACT_Chap4_Intro") {
			StopCutscene(strCutscene, this.Level, false);
			WaitAndDo(2f, LaunchDialog0);
		}
		else
			m_Chapter.Next(true);
	}
	
	protected override void OnHUDEnd(string strName, int iAnswer) {
		
		StopHUD(strName);
		
	}
		
	public override void OnInteractiveObjectClick(GameObject objClick)
	{
		switch (objClick.name) {
			// The cap gives a trigger dialog and gazette article 4,2, then is removed so it can be
			// clicked only once.
			case "CASQUETTE" :
			LaunchDialogInGame(m_aDialog[2]);
			GazetteManager.Instance.UnLockArticle(4,2,true);
			m_Level.RemoveInteractiveObject(objClick);
			break;
		}
	}
	
	public override void OnGetObject(string strName){
		// Any object name is accepted: it unlocks riddle 4 and saves step 3.
		GazetteManager.Instance.UnlockRiddle(4);
		m_iStep = 3;
		Save (m_iStep);
		
	}
	
}
