/*
 * Drives the camera for one compass face. Zooming in fades the screen out, then switches to
 * Playing, which turns on the face's Unity camera behind the fade. Zooming out fades out and stops
 * the graph. Each fade state calls FadeIn when it ends, so the switch always happens under a black
 * screen.
 */
using UnityEngine;

public class CompassCamera:StateGraphMB
{
	public Camera unityCamera;
	private StateMB Transition;
	private StateMB Fade;
	private StateMB Playing;
	
	protected override void OnStart ()
	{
		Playing=new StateMB(this, "Playing",StatePlayingBegin,StatePlayingUpdate,StatePlayingEnd, null);
		Fade=new StateMB(this, "Fade",StateFadeBegin,StateFadeUpdate,StateFadeEnd,null);
		Transition=new StateMBP(this, "Transition",StateTransitionBegin,StateTransitionUpdate,StateTransitionEnd,StateTransitionBeginPause,StateTransitionEndPause, null);
		// The face camera stays off until the Playing state begins.
		unityCamera.enabled=false;
	}	
		
	public void ZoomIn()
	{
		ChangeState(Fade);
	}
	
	public void ZoomOut()
	{
		ChangeState(Transition);
	}
	
	public void Stop()
	{
		StopState();
	}
	
	public bool IsPlaying()
	{
		return GetState()==Playing;
	}
	
	private void StatePlayingBegin()
	{
		unityCamera.enabled=true;
		// Poses this object at the first frame of the clip named after the Unity camera plus
		// "ToUser", for example a camera named "Up" uses "UpToUser".
		gameObject.SampleAnimation(animation[unityCamera.name+"ToUser"].clip,0.0f);
	}
	private void StatePlayingUpdate()
	{
	}
	private void StatePlayingEnd()
	{
		unityCamera.enabled=false;
	}
	
	private void StateTransitionBegin()
	{
		Singleton<FadeManager>.Instance.FadeOut();
	}
	private void StateTransitionUpdate()
	{
		// Stopping here is what CompassFace's zoom-out waits for through IsStopped.
		if(Singleton<FadeManager>.Instance.IsFadeOut())
			StopState();
	}
	private void StateTransitionEnd()
	{
		Singleton<FadeManager>.Instance.FadeIn();
	}
	private void StateTransitionBeginPause()
	{
		Singleton<FadeManager>.Instance.Pause(true);
	}
	private void StateTransitionEndPause()
	{
		Singleton<FadeManager>.Instance.Pause(false);
	}
	private void StateFadeBegin()
	{
		Singleton<FadeManager>.Instance.FadeOut();
	}
	private void StateFadeUpdate()
	{
		if(Singleton<FadeManager>.Instance.IsFadeOut())
		{
			ChangeState(Playing);
		}
	}
	private void StateFadeEnd()
	{
		Singleton<FadeManager>.Instance.FadeIn();
	}
}
