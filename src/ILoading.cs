/*
 * Shows a loading screen by rendering renderCamera into a render texture and drawing it full
 * screen from the GUI pass. Four states drive it. Start(true) enters Intro, which fades in over
 * fFadeTime and then moves to Playing; Start(false) enters Playing directly. Stop(true) enters
 * Extro, which fades out and then moves to Stopped; Stop(false) goes straight to Stopped. Intro,
 * Extro and Playing each get a texture from RTManager when they begin and release it when they
 * end.
 */
using UnityEngine;

public class ILoading : StateGraphMB 
{
	// Public
	public Camera				renderCamera;
	
	// Private
	Color						mFadeColor	= new Color(1f, 1f, 1f, 1f);
	RenderTexture 				texRender;
	
	float						m_fStartTime;
	/// <summary>
	/// Fade length in seconds for both Intro and Extro.
	/// </summary>
	float						fFadeTime	= 1f;
	
	bool						m_bIntro;
	bool						m_bExtro;
	
	StateMB						Intro;
	StateMB						Playing;
	StateMB						Extro;
	StateMB						Stopped;
		
	void Start()
	{
		Intro = new StateMB(this, "Intro", StateIntroBegin, StateIntroUpdate, StateIntroEnd, StateIntroGUI);
		Playing = new StateMB(this, "Playing", StatePlayingBegin, StatePlayingUpdate, StatePlayingEnd, StatePlayingGUI);
		Extro = new StateMB(this, "Extro", StateExtroBegin, StateExtroUpdate, StateExtroEnd, StateExtroGUI);
		// Stopped has no GUI callback, so nothing is drawn once stopped.
		Stopped = new StateMB(this, "Stopped", StateStoppedBegin, StateStoppedUpdate, StateStoppedEnd, null);
		
		Singleton<LoadingManager>.Instance.SetUI(this);
	}
	
	#region Intro State
	void StateIntroBegin()
	{
		texRender				= Singleton<RTManager>.Instance.GetRT("ILoading_Intro");
		renderCamera.enabled	= true; 
		renderCamera.targetTexture 	= texRender;
		
		m_fStartTime 			= Time.time;
		mFadeColor.a			= 0f;
	}
	void StateIntroUpdate()
	{
		if (mFadeColor.a < 1f)
		{
			// With fFadeTime 1, half a second in gives alpha 0.5. The value can pass 1 for one
			// frame before the next update clamps it and switches to Playing.
			mFadeColor.a = (Time.time - m_fStartTime) / fFadeTime;
		}
		else
		{
			mFadeColor.a = 1f;
			ChangeState(Playing);
		}
	}
	void StateIntroEnd()
	{
		// Detaches the camera before its texture is released.
		renderCamera.targetTexture = null;
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
	}
	void StateIntroGUI()
	{
		GUI.color = mFadeColor;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texRender);	
	}
	#endregion
	
	#region Extro State
	void StateExtroBegin()
	{
		texRender				= Singleton<RTManager>.Instance.GetRT("ILoading_Extro");
		renderCamera.enabled	= true; 
		renderCamera.targetTexture 	= texRender;
		
		m_fStartTime 			= Time.time;
		mFadeColor.a			= 1f;
	}
	void StateExtroUpdate()
	{
		if (mFadeColor.a > 0f)
		{
			// Mirrors the intro: half a second in gives alpha 0.5, and once alpha reaches 0 the
			// state moves to Stopped.
			mFadeColor.a = 1f - (Time.time - m_fStartTime) / fFadeTime;
		}
		else
		{
			mFadeColor.a = 0f;
			ChangeState(Stopped);
		}
	}
	void StateExtroEnd()
	{
		renderCamera.targetTexture = null;
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
	}
	void StateExtroGUI()
	{
		GUI.color = mFadeColor;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texRender);	
	}
	#endregion
	
	#region Playing State
	void StatePlayingBegin()
	{
		texRender				= Singleton<RTManager>.Instance.GetRT("rt");
		renderCamera.enabled	= true; 
		renderCamera.targetTexture 	= texRender;
	}
	void StatePlayingUpdate()
	{
		
	}
	void StatePlayingGUI()
	{
		GUI.color = Color.white;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texRender);
	}		
	/// <summary>
	/// targetTexture is left set here; the next state's Begin assigns a new texture or clears it.
	/// </summary>
	void StatePlayingEnd()
	{
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
	}
	#endregion
	
	#region Stopped State
	void StateStoppedBegin()
	{
		renderCamera.enabled	= false; 
		renderCamera.targetTexture 	= null;
	}
	void StateStoppedUpdate()
	{
		
	}
	void StateStoppedEnd()
	{
		
	}
	#endregion
	

	
	public void SetActive(bool bActive)
	{
		gameObject.SetActive(bActive);
	}
	
	/// <summary>
	/// Overload taking a flag; Unity calls only the parameterless Start.
	/// </summary>
	public void Start(bool bIntro = false)
	{
		ChangeState(bIntro ? Intro : Playing );
	}
	
	public void Stop(bool bExtro = false)
	{
		// A fading stop requested while already in Extro returns without calling ChangeState
		// again.
		if (bExtro && GetState() == Extro)
		{
			return;
		}
		
		ChangeState(bExtro ? Extro : Stopped );
	}
	
	public bool IsPlaying()
	{
		return GetState() == Playing;
	}
}
