/*
 * A mini-game level that wraps the base play state in a half-second fade-in and fade-out. Intro
 * and extro each render the level camera into a render texture named after the object. That
 * texture is drawn full-screen with a changing alpha, then released, and the camera is pointed
 * back at the screen. Play resumes straight from pause, runs the intro from other states and does
 * nothing when already playing. Stop always runs the extro, which deactivates the object at its
 * end. Subclasses hook into each phase through the On* virtuals.
 */
using UnityEngine;

public class LevelMG : LevelBase
{
	private readonly float m_fTimeIntro = 0.5f;
	private float m_fStartTime = 0.0f;
	private float m_fAlpha = 0.0f;
	
	public CameraLevel CameraLevelParent;
	
	// Subdivision des états:
	// intro -> play si auto
	// play -> intro si replay
	// play -> extro si quit
	// play -> paused si pause
	// extro -> end si auto
	private StateMB SIntro;
	private StateMB SExtro;

	protected virtual void OnExtroBegin() { }
	protected virtual void OnExtroUpdate() { }
	protected virtual void OnExtroEnd() { }
	protected virtual void OnIntroBegin() { }
	protected virtual void OnIntroUpdate() { }
	protected virtual void OnIntroEnd() { }
	
	protected override void OnStart() 
	{
		SIntro = new StateMB(this, "Intro", 
				new StateMethod(StateIntroBegin), 
				new StateMethod(StateIntroUpdate), 
				new StateMethod(StateIntroEnd), 
				new StateMethod(StateIntroGUI));
		
		SExtro = new StateMB(this, "Extro", 
				new StateMethod(StateExtroBegin), 
				new StateMethod(StateExtroUpdate), 
				new StateMethod(StateExtroEnd), 
				new StateMethod(StateExtroGUI));
	}
	
	/// <summary>
	/// Lance le mini-jeu
	/// </summary>
	public override void Play()
	{
		// OnPlay and the scroll and soft-pause flags are set before the state test, so they apply
		// even when the level is already playing.
		OnPlay();
		m_bIsScrollVisible = true;
		m_bSoftPause = false;
		if (GetState() == SPlay) return;
		if (GetState() == SPaused) ChangeState(SPlay);
		else ChangeState(SIntro);
	}
	
	/// <summary>
	/// Stops this instance.
	/// </summary>
	public override void Stop()
	{
		ChangeState(SExtro);
	}
	
	/// <summary>
	/// Met à jour le render target.
	/// </summary>
	private void UpdateTargetTexture(RenderTexture tex)
	{
		usrCamera.targetTexture = tex;
	}
	
	protected override void OnSetStage()
	{
		gameObject.SetActive(false);
	}
	
	#region Callbacks
	private void CBBackBT()
	{
		// The HUD back button ends the mini-game only when the level is neither paused nor
		// soft-paused.
		if (GetState() != SPaused && !m_bSoftPause) m_Stage.StopMinigame();
	}
	#endregion

	#region State : Intro
	protected void StateIntroBegin()
	{
		texRender = Singleton<RTManager>.Instance.GetRT(gameObject.name + "_Intro");
		if (m_cameraLevel != null)
			m_cameraLevel.renderTexture = texRender;
		gameObject.SetActive(true);
		OnIntroBegin();
		m_fStartTime = Time.time;
		m_fAlpha = 0.0f;
		UpdateTargetTexture(texRender);
	}
	
	protected void StateIntroUpdate()
	{
		OnIntroUpdate();
		// Alpha rises linearly: at 0.25 seconds it is 0.5. Past 0.5 seconds it is set to 1 and
		// play begins.
		if (Time.time - m_fStartTime > m_fTimeIntro) 
		{
			m_fAlpha = 1;
			ChangeState(SPlay);
		}
		else
			m_fAlpha = (Time.time - m_fStartTime) / m_fTimeIntro;
	}
	
	public virtual void SetMessage(string strMessage) { }
	
	protected void StateIntroGUI()
	{
		// Alpha is put back to 1 afterwards so that later GUI drawing is opaque.
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, m_fAlpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texRender);
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1.0f);
	}
	
	protected void StateIntroEnd()
	{
		OnIntroEnd();
		// Releasing the texture and clearing the camera target let play render straight to the
		// screen.
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
		UpdateTargetTexture(null);
	}
	#endregion
	
	#region State : Play
	protected override void OnPlayBegin()
	{
		Singleton<HUDManager>.Instance.StartBackButton(new CallBackHUD(CBBackBT));
		UpdateTargetTexture(null);
	}
	
	protected override void OnPlayEnd()
	{
		Singleton<HUDManager>.Instance.StopBackButton();
	}
	#endregion
	
	#region State : Extro
	protected void StateExtroBegin()
	{
		texRender = Singleton<RTManager>.Instance.GetRT(gameObject.name + "_Extro");
		if (m_cameraLevel != null)
			m_cameraLevel.renderTexture = texRender;
		OnExtroBegin();
		m_fStartTime = Time.time;
		UpdateTargetTexture(texRender);
		m_fAlpha = 1.0f;
	}
	
	protected void StateExtroUpdate()
	{
		OnExtroUpdate();
		// Alpha falls from 1: at 0.4 seconds it is 0.2. Past 0.5 seconds the state stops with
		// alpha 0, and the clamp below keeps it from going negative.
		if (Time.time - m_fStartTime > m_fTimeIntro) 
		{
			StopState();
			m_fAlpha = 0.0f;
		}
		else
			m_fAlpha = 1.0f - (Time.time - m_fStartTime) / m_fTimeIntro;
		if (m_fAlpha < 0) m_fAlpha = 0.0f;
	}
	
	protected void StateExtroGUI()
	{
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, m_fAlpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texRender);
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1.0f);
	}
	
	protected void StateExtroEnd()
	{
		// Deactivating here returns the object to the hidden state that OnSetStage sets and the
		// intro undoes.
		gameObject.SetActive(false);
		OnExtroEnd();
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
		UpdateTargetTexture(null);
	}
	#endregion
	
	#region State Paused
	
	protected override void OnPausedBegin()
	{
		// The parent camera is off for the whole pause and is turned back on before the base
		// resume logic runs.
		CameraLevelParent.gameObject.camera.enabled = false;
		base.OnPausedBegin();
	}

	protected override void OnPausedEnd()
	{
		CameraLevelParent.gameObject.camera.enabled = true;
		base.OnPausedEnd();
	}
	#endregion
}
