using UnityEngine;

/// <summary>
/// A face that runs a compass mini-game on the level file of the riddle's mini-game phase. Once
/// every level is won, the phase is done and the face zooms out.
/// </summary>
public class CompassFaceMG:CompassFace
{
	private CompassMG mGame;
	private bool bStarted;
	
	public CompassFaceMG(Collider faceCollider, CompassCamera faceCamera, GameObject on, CompassMG game):base(faceCollider,faceCamera,on)
	{
		mGame=game;
	}
	
	public override float GetCameraRotation()
	{
		return 180.0f;
	}
	
	public override void Pause(bool bPause)
	{
		mGame.Pause(bPause);
		base.Pause(bPause);
	}
	
	public override void SetEnable(bool bEnable)
	{
		mGame.SetEnable(bEnable);
	}
	
	public override void Reset()
	{
		mGame.Reset();
		bStarted=false;
	}
	
	/// <summary>
	/// The game starts once per phase at its first level (tab id 1); leaving the face keeps it
	/// where it is.
	/// </summary>
	protected override void OnPlayingBegin ()
	{
		if(!bStarted)
		{
			mGame.StartGame(1,Singleton<RiddleManager>.Instance.GetFileName());
			bStarted=true;
		}
	}
	
	protected override void OnPlayingUpdate ()
	{
		if(bStarted&&mGame.IsFinish())
		{
			mGame.EndGame();
			bStarted=false;
			Singleton<RiddleManager>.Instance.SetMinigameDone();
			Exit();
		}
	}
}
