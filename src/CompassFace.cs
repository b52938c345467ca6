/*
 * Base state graph for one clickable compass face. A face waits (clickable or locked), zooms in
 * through its CompassCamera, plays, then zooms out and stops itself, and the Compass watches for
 * that stop. The Waiting, ZoomIn, ZoomOut and Playing states hand over to one another by polling
 * the camera's state. Subclasses supply the enable toggle, the reset, the camera rotation and
 * optional playing hooks.
 */
using UnityEngine;

public abstract class CompassFace:StateGraph
{
	private Collider mCollider;
	
	protected CompassCamera mCamera;
	
	private Texture texZoomOut;
	
	private State ZoomIn;
	protected State Playing;
	private State ZoomOut;
	private State Waiting;
	private GameObject onObject;
	private bool bCollider;
	
	public CompassFace(Collider faceCollider,CompassCamera faceCamera,GameObject on)
	{
		onObject=on;
		mCollider=faceCollider;
		mCamera=faceCamera;
		// Starts locked and with its highlight hidden until Wait(true).
		mCollider.enabled=false;
		ZoomIn=new StateP(this, "ZoomIn",StateZoomInBegin,StateZoomInUpdate,StateZoomInEnd,StateZoomBeginPause,StateZoomEndPause, null);
		Playing=new State(this, "Playing",StatePlayingBegin,StatePlayingUpdate,StatePlayingEnd, null);
		ZoomOut=new StateP(this, "ZoomOut",StateZoomOutBegin,StateZoomOutUpdate,StateZoomOutEnd,StateZoomBeginPause,StateZoomEndPause, null);
		Waiting=new StateP(this, "Waiting",StateWaitingBegin,StateWaitingUpdate,StateWaitingEnd,StateWaitingBeginPause,StateWaitingEndPause,null);
		onObject.SetActive(false);
	}
			
	public override void Start ()
	{
		ChangeState(ZoomIn);
	}
	
	/// <summary>
	/// Repeated back presses during the zoom-out don't restart it.
	/// </summary>
	public void Exit()
	{
		if(GetState()!=ZoomOut)
			ChangeState(ZoomOut);
	}
	
	public void Stop()
	{
		mCamera.Stop();
		StopState();
	}
	
	/// <summary>
	/// The flag must be stored before ChangeState, because StateWaitingBegin reads it.
	/// </summary>
	public void Wait(bool bCol)
	{
		bCollider=bCol;
		ChangeState(Waiting);
	}
	
	public abstract void SetEnable(bool bEnable);
	
	public abstract void Reset();

	public Collider GetCollider()
	{
		return mCollider;
	}
	
	public abstract float GetCameraRotation();
	
	private void StateZoomInBegin()
	{
		mCamera.ZoomIn();
	}
	private void StateZoomInUpdate()
	{
		// ZoomIn finishes only once the camera has faded out and switched to its Playing state.
		if(mCamera.IsPlaying())
			ChangeState(Playing);
	}
	private void StateZoomInEnd()
	{ 
	}
	
	private void StateZoomBeginPause()
	{
		mCamera.Pause(true);
	}
	private void StateZoomEndPause()
	{
		mCamera.Pause(false);
	}
	
	private void StatePlayingBegin()
	{
		// The subclass sets up first and the controls are enabled after; on leaving, controls are
		// disabled before the subclass cleans up.
		OnPlayingBegin();
		SetEnable(true);
	}
	private void StatePlayingUpdate()
	{
		OnPlayingUpdate();
	}
	private void StatePlayingEnd()
	{
		SetEnable(false);
		OnPlayingEnd();
	}
	protected virtual void OnPlayingBegin()
	{
	}
	protected virtual void OnPlayingUpdate()
	{
	}
	protected virtual void OnPlayingEnd()
	{
	}
	
	private void StateZoomOutBegin()
	{
		mCamera.ZoomOut();	
	}
	
	private void StateZoomOutUpdate()
	{
		// The graph stops after the camera's fade-out ends; Compass.StateFaceUpdate treats that
		// stop as the face closing.
		if(mCamera.IsStopped())
		{
			StopState();
		}
	}
	private void StateZoomOutEnd()
	{
	}
	private void StateWaitingBegin()
	{
		// A locked face keeps its collider off and its on-object hidden; both are cleared again
		// when waiting ends.
		if(bCollider)
		{
			mCollider.enabled=true;
			onObject.SetActive(true);
		}
	}
	private void StateWaitingUpdate()
	{
	}
	private void StateWaitingEnd()
	{
		onObject.SetActive(false);
		mCollider.enabled=false;
	}
	
	private void StateWaitingBeginPause()
	{
		mCollider.enabled=false;
	}
	
	private void StateWaitingEndPause()
	{
		// A face that waits locked stays unclickable on resume.
		mCollider.enabled=bCollider;
	}
}
