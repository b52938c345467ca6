/*
 * Ties a gazette element to a cutscene. Load and Unload pass CutsceneName to the cutscene manager.
 * Opening plays the cutscene with an intro, stops the HUD and makes the gazette busy.
 */
using UnityEngine;

public class GazetteCuscene : GazetteElement {
	
	public string CutsceneName;
	
	public override void Load(){
		Singleton<CutsceneManager>.Instance.Load(CutsceneName);
		base.Load();
	}
	
	public override void Unload(){
		Singleton<CutsceneManager>.Instance.Unload(CutsceneName);
		base.Unload();
	}
	
	protected override void Open(){
		Singleton<CutsceneManager>.Instance.PlayCutscene(CutsceneName,OnCutsceneEnd,true);

		Singleton<HUDManager>.Instance.Stop(true);
		m_Gazette.DoBusy();

		
		base.Open();
	}
	
	protected override void Close(){

		Singleton<HUDManager>.Instance.Start(true);
		m_Gazette.DoWait();

		base.Close();
	}
	
	protected override void IsClosed(){
		base.IsClosed();
	}
	

	// Delegate
	protected void OnCutsceneEnd(string strCutscene){
		
		Singleton<CutsceneManager>.Instance.StopCutscene(
			CutsceneName,true,OnCutsceneExit);		
	}
	
	protected void OnCutsceneExit(string strCutscene){
		Close();
	}
	
}
