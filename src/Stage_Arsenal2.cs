/*
 * Runs one level as a step-driven script: an integer step moves the player through in-game dialogs
 * and two cutscenes. Play launches the level. On a fresh step 0 it saves and queues the return
 * monologue after 2 seconds. Ending that monologue sets step 5, which the next OnLevelBegin turns
 * into the first cutscene. Clicking Gozzi opens a help dialog whose end sets step 15, which leads
 * to the second cutscene. That cutscene opens a second help dialog that whitens the scene, swaps
 * the music and chains a final monologue that advances the chapter.
 */
using UnityEngine;


public class Stage_Arsenal2 : Stage {
	
	/// <summary>
	/// Progress marker; the values this class uses are 0, 1, 2, 5, 10, 15 and 20, and it is written
	/// through SetStep and Save.
	/// </summary>
	private int m_iStep;
	
	// Use this for initialization
	public Stage_Arsenal2(Chapter chap) : base(chap) {

		m_strLevel = "Arsenal2";
		m_strName = "Arsenal2";
		m_iPageGazette = 4;
		m_strAmbienceSFX = "Chap4_Arsenal_Ambiance";
		m_strAmbienceMusic = "Musique_Arsenal2";
		
		m_aCutscene = new string[2];
		m_aCutscene[0] = "ACT_Chap4_ArseGozzi";
		m_aCutscene[1] = "ACT_Chap4_Arsenal";
		
		m_aDialog = new string[5];
		m_aDialog[0] = "DIALINGAME_NoAction";
		m_aDialog[1] = "DIALmonologue_Chap4_RetourArsenal";
		m_aDialog[2] ="DIALingame_Chap4_Help";
		m_aDialog[3] ="DIALingame_Chap4_Help2";
		m_aDialog[4] ="DIALmonologue_Chap4_toutblanc";
		
		m_aSoundsDelayed = new string[0];
		
		m_aRiddle = new string[0];
	
	}
	
	/// <summary>
	/// Nothing here is kept as trigger state, so null is returned and SetTriggers returns early on
	/// it.
	/// </summary>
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
	
	/// <summary>
	/// The switch cases do nothing; only the stored step matters.
	/// </summary>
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
	
	private void LaunchDialogWhite() {
		LaunchDialogInGame(m_aDialog[4]);
	}
	
	protected override void OnLevelBegin() {
		
		// Only at step 0 or below, before the first cutscene has ended, is the HUD manager
		// stopped.
		if (m_iStep < 1) {
			HUDManager.Instance.Stop(true);
		}
		
		// The step is advanced before each cutscene starts, so a later OnLevelBegin does not
		// relaunch it: 5 becomes 10 with the first cutscene, 15 becomes 20 with the second.
		switch (m_iStep) {
		case 5:
			m_iStep =10;
			LaunchCutscene(m_aCutscene[0], false);
			break;
		case 15:
			m_iStep = 20;
			LaunchCutscene(m_aCutscene[1], false);
			break;
		}
	}
	
	protected override void OnDialogEnd(string strDialog) {
		
		StopDialog(strDialog);
	
	}
	
	protected override void OnDialogInGameEnd(string strDialog){
		switch(strDialog) {
			case "DIALmonologue_Chap4_RetourArsenal":
			// Arms the first cutscene for the next OnLevelBegin.
			m_iStep = 5;
			break;
			
			case "DIALingame_Chap4_Help":
			// Arms the second cutscene and starts the White_On world animation at once.
			m_iStep = 15;
            m_Level.PlayAnimationWorld("White_On", 0.01f);
			break;
			
			case "DIALingame_Chap4_Help2":
			// After 5 seconds the final monologue starts; meanwhile the ambience fades out over 5
			// seconds, the SFX ambience is cleared and the new music loops in.
			WaitAndDo (5f, LaunchDialogWhite);
		    m_Level.PlayAnimationWorld("White_On2", 0.01f);
			MuteAmbiance (true, true, 5f);
			m_strAmbienceSFX = "";
			m_strAmbienceMusic = "Chap4_DecorsBlanc";
			SoundManager.Instance.PlaySound (m_strAmbienceMusic, true, 1f, 3f);
			
			break;
			
			case "DIALmonologue_Chap4_toutblanc":
			// End of the final monologue completes the stage.
			m_Chapter.Next (true);
			break;
		}
		
		StopDialogInGame(strDialog);
	}
	
	public override void Play() {
		
		// The base class plays before the level is launched; only a fresh stage saves step 0 and
		// starts the monologue 2 seconds later.
		base.Play();
		
		LaunchLevel();
		if (m_iStep == 0) {
			Save(m_iStep);
			WaitAndDo(2f, LaunchDialog0);
		}
		
	}
	
	protected override void OnCutsceneEnd(string strCutscene)
	{
		switch(strCutscene)
		{
			case "ACT_Chap4_ArseGozzi":
			// Step 1 lifts the HUD stop in OnLevelBegin.
			m_iStep = 1;
			break;
			
		
			case "ACT_Chap4_Arsenal":
			m_iStep = 2;
			// After the second cutscene, step 2 is set and the second help dialog follows
			// directly.
			LaunchDialogInGame(m_aDialog[3]);
			break;
			
			default:
			break;
		}
		
		StopCutscene(strCutscene, this.Level, false);
	}
	
	protected override void OnHUDEnd(string strName, int iAnswer) {
		
		StopHUD(strName);
		
	}
		
	public override void OnInteractiveObjectClick(GameObject objClick)
	{
		switch (objClick.name) {
			case "Gozzi" :
			LaunchDialogInGame(m_aDialog[2]);
			break;
		}
	}
	
	protected override void OnCutsceneMessage(string strCutscene, string strMessage)
	{
		// Cutscene messages change the scene mid-cutscene; Gozzi becomes clickable as interactive
		// object 0 and is disabled again when Raspoutine appears, with the render texture
		// refreshed each time.
		if (strMessage == "GozziAppear")
		{
			m_Level.SetInteractiveObjectActive(0, true);
			m_Level.UpdateRenderTexture();
		}
		
		if (strMessage == "RaspoutineAppear")
		{
			m_Level.SetEditableObjectVisible("Raspoutine", true);
			m_Level.SetInteractiveObjectActive(0, false);
			m_Level.UpdateRenderTexture();
		}
	}
	
	public override void OnGetObject(string strName){
		switch (strName) {
		case "BoussoleLourde" :
			break;
		}
		
	}
	
}
