/*
 * Runs one level as a step script much like the other boat stage. On a fresh step 0, Play saves
 * and plays the intro cutscene. Two seconds after it ends, the Occhi dialog starts; its end sets
 * step 2, starts the riddle and unlocks gazette page 5. Getting an object saves step 3 and
 * disables interactive object 0. OnLevelBegin then opens the go dialog, whose end sets step 10;
 * the next OnLevelBegin plays the closing cutscene, and its end advances the chapter.
 */
using UnityEngine;


public class Stage_Canot3 : Stage {

	private int m_iStep;
	private bool bWait;

	// Use this for initialization
	public Stage_Canot3(Chapter chap) : base(chap) {

		m_strLevel = "Canot3";
		m_strName = "Canot3";
		m_iPageGazette = 5;
		m_strAmbienceSFX = "Chap5_Ambiance_Canot";
		
		m_aCutscene = new string[2];
		m_aCutscene[0] = "CUT_Chap5_Cut1";
		m_aCutscene[1] = "ACT_Chap5_Intro1";
		
		m_aDialog = new string[2];
		m_aDialog[0] = "DIALinGame_Chap5_CanotOcchi3";
		m_aDialog[1] = "DIALinGame_Chap5_OcchiGo";
		
		m_aSoundsDelayed = new string[0];
		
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
	
	protected override void OnLevelBegin() {
		
		if (m_iStep < 1) {
			HUDManager.Instance.Stop(true);
		}
		
		// This check runs before the step 10 check; moving to 4 cannot trigger the cutscene in the
		// same call.
		if (m_iStep == 3) {
			LaunchDialogInGame(m_aDialog[1]);
			m_iStep = 4;
		}
		
		
		if (m_iStep == 10){
			LaunchCutscene(m_aCutscene[0], true);
			// Step 15 keeps the cutscene from launching again.
			m_iStep = 15;
		}
		
		
		
	}
	
	protected override void OnDialogInGameEnd(string strDialog){
		switch(strDialog) {
			case "DIALinGame_Chap5_OcchiGo":
			// Arms the closing cutscene for the next OnLevelBegin.
			m_iStep = 10;
			break;
			
			case "DIALinGame_Chap5_CanotOcchi3":
			m_iStep = 2;
			RiddleManager.Instance.StartRiddle(false);
			GazetteManager.Instance.UnlockPage(5);
			break;
		}
		
		StopDialogInGame(strDialog);
	}
	
	protected void LaunchDialog0() {
		LaunchDialogInGame(m_aDialog[0]);
		bWait = false;
	}
	
	public override void Play() {
		if (m_iStep == 0) {
			Save(m_iStep);
			bWait = true;
			LaunchCutscene("ACT_Chap5_Intro1", false);
		} else {
			bWait = false;
			LaunchLevel();
		}
		
		base.Play();
	}
	
	protected override void OnCutsceneEnd(string strCutscene)
	{
		if (strCutscene == "ACT_Chap5_Intro1") {
			StopCutscene(strCutscene, this.Level, false);
			WaitAndDo(2f, LaunchDialog0);
			
		}
		else {
			// Any cutscene other than the intro, such as the closing one, ends the stage; step 20
			// is set after the chapter call.
			m_Chapter.Next(true);
			m_iStep=20;
		}
	}
	
	
		
	public override void OnInteractiveObjectClick(GameObject objClick)
	{
	}
	
	public override void OnGetObject(string strName){
		// Any object name is accepted; the step is saved last, after the object is disabled and
		// the render texture refreshed.
		m_iStep = 3;
		GazetteManager.Instance.UnlockRiddle(5);
		m_Level.SetInteractiveObjectActive(0, false);
		m_Level.UpdateRenderTexture();
		Save (m_iStep);
		
	}
	
}
