/*
 * Runs the options panel: Launch stores the quit and return callbacks, pauses popups and shows the
 * panel, and Stop reverses the pause and hides it. While active, a click whose raycast hits an out
 * collider calls the return callback.
 */
using UnityEngine;

public class IOptions : MonoBehaviour {
	
	public IOptions_QuitBT	quitBT;
	public IOptions_SoundBT	soundBT;
	
	public Collider[]	outCollider;
	
	public Camera		cam;
	
	ActionMethod	cbReturn = null;
	
	public void Launch(ActionMethod cb, ActionMethod ret)
	{
		quitBT.SetCallback(cb);
		cbReturn = ret;
		
		Singleton<PopupManager>.Instance.Pause(true);
		
		gameObject.SetActive(true);
		
		soundBT.UpdateState();
	}
	
	public void Stop()
	{
		Singleton<PopupManager>.Instance.Pause(false);
		
		gameObject.SetActive(false);
	}
	
	public bool IsStarted()	{ return gameObject.activeSelf; }
	
	void Update()
	{
		if (!Input.GetMouseButtonDown(0)) 	return;
		
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
        	
		// Only the nearest collider hit counts, so a button in front of an out collider blocks it.
		if (!Physics.Raycast(ray, out hit, 1000.0f)) 	return;

		foreach (Collider button in outCollider) 
		{
			if (hit.collider != button) 	continue;
			
			// On appelle la fonction de retour
			cbReturn();
		}
	}
}
