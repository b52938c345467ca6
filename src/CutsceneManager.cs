/*
 * Plays named cutscene scenes, each through its own small state graph. Play enters Loading, which
 * asks SceneManager for the scene. LoadingCutscene then calls Load on the scene's Cutscene
 * component, Playing shows the root and runs it, and Unloading releases the cutscene and then the
 * scene. CutsceneManager keeps one CutsceneObject per name, and its Update has to run every frame
 * because it is what moves every object through its states. Load only registers a name; nothing is
 * loaded until PlayCutscene.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutsceneObject : StateGraph
{
	private State 	Loading,
					Playing,
					LoadingCutscene,
					Unloading;
					
	private GameObject m_ObjectRoot;
	private Cutscene m_Cutscene;
	
	private string			m_strName;
	private CallBack 		m_Callback;
	private CallBackCutscene	m_CallBackCutscene;
	private CallBack		m_CallbackExit;
	private bool			m_bIntro;
	private AsyncOperation async;
	private bool			m_bCutscenePlaying;
	/// <summary>
	/// Set once the scene is in memory and its Cutscene component has been looked up; until then
	/// Stop stores only the exit callback.
	/// </summary>
	private bool			m_bCutsceneLoaded;
	
	public	CallBack		CallBackEnd
	{
		get				{	return m_Callback;	}
	}
	
	public CutsceneObject(string strLevel)
	{
		Loading			= new State(this, "Loading", 
										new StateMethod(StateLoadingBegin), 
										new StateMethod(StateLoadingUpdate), 
										new StateMethod(StateLoadingEnd),
										null);
		LoadingCutscene	= new State(this, "LoadingCutscene", 
										new StateMethod(StateLoadingCutsceneBegin), 
										new StateMethod(StateLoadingCutsceneUpdate), 
										new StateMethod(StateLoadingCutsceneEnd),
										null);
		Playing			= new State(this, "Playing", 
										new StateMethod(StatePlayingBegin), 
										new StateMethod(StatePlayingUpdate), 
										new StateMethod(StatePlayingEnd),
										null);
		Unloading		= new State(this, "Unloading", 
										new StateMethod(StateUnloadingBegin), 
										new StateMethod(StateUnloadingUpdate), 
										new StateMethod(StateUnloadingEnd),
										null);
		m_strName = strLevel;
	}
	
	/// <summary>
	/// Tears down at once, outside the state graph: first the Cutscene, if one was found, then the
	/// scene, whatever state this object is in.
	/// </summary>
	public void Unload()
	{
		if (m_Cutscene != null)
			m_Cutscene.Unload();
		Singleton<SceneManager>.Instance.UnloadScene(m_strName);
	}
		
	public void Play(CallBack callBack, bool bIntro)
	{
		m_Callback = callBack;
		m_bIntro = bIntro;
		ChangeState(Loading);
	}
	/// <summary>
	/// The cutscene callback set here stays set for later Play calls, because the two-argument
	/// overload never clears it.
	/// </summary>
	public void Play(CallBack callBack, CallBackCutscene callbackCutscene, bool bIntro)
	{
		m_CallBackCutscene = callbackCutscene;
		Play(callBack, bIntro);
	}
	
	public void Stop(bool bExtro, CallBack callback)
	{
		m_CallbackExit = callback;
		if (m_bCutsceneLoaded)
			m_Cutscene.Stop(bExtro);
	}
	
	public bool IsCutsceneFinished()
	{
		// True only between the end callback firing and the Cutscene reporting stopped, while
		// still in Playing.
		return !m_bCutscenePlaying && GetState() == Playing;
	}
	
	public bool IsLoaded()
	{
		// True in every state but Loading, including before Play has ever been called.
		return GetState() != Loading;
	}
	
	public bool IsInIntro()
	{
		return (m_Cutscene != null) && m_Cutscene.IsInIntro();
	}
	
	public bool IsPaused()
	{
		return (m_Cutscene != null) && m_Cutscene.IsPaused();
	}
	
	#region Loading state
	private void StateLoadingBegin()
	{
		Singleton<SceneManager>.Instance.LoadScene(m_strName, true);
		m_bCutsceneLoaded = false;
	}
	
	private void StateLoadingUpdate()
	{
		if (Singleton<SceneManager>.Instance.IsSceneLoaded(m_strName))
			ChangeState(LoadingCutscene);
	}
	
	private void StateLoadingEnd()
	{
		m_bCutsceneLoaded = true;
		// The leading slash makes Find match only a top-level object named exactly like the scene.
		// The Cutscene is taken from that root or else from its children. The root stays hidden
		// until Playing begins.
		m_ObjectRoot = GameObject.Find("/" + m_strName);
		
		m_Cutscene = m_ObjectRoot.GetComponent<Cutscene>();
		if (m_Cutscene == null)
			m_Cutscene = m_ObjectRoot.GetComponentInChildren<Cutscene>();
		if (m_CallBackCutscene != null)
			m_Cutscene.SetCallback(m_CallBackCutscene);
		
		m_ObjectRoot.SetActive(false);
	}
	#endregion
	
	#region Load dynamic subscene
	private void StateLoadingCutsceneBegin()
	{
		m_Cutscene.Load();
	}
	
	private void StateLoadingCutsceneUpdate()
	{
		if (m_Cutscene.IsLoaded())
			ChangeState(Playing);
	}
	
	private void StateLoadingCutsceneEnd()
	{
		
	}
	#endregion
	
	#region Playing state
	private void StatePlayingBegin()
	{
		m_Cutscene.Play(m_bIntro);
		m_ObjectRoot.SetActive(true);
		m_bCutscenePlaying = true;
	}
	
	private void StatePlayingUpdate()
	{
		// Fires the end callback once; clearing the flag keeps it from repeating while the
		// Cutscene has yet to report stopped. DialogCutscene's callback calls StopCutscene, and
		// once the Cutscene then reports stopped, the check below moves to Unloading.
		if (m_bCutscenePlaying && m_Cutscene.IsFinished())
		{
			m_bCutscenePlaying = false;
			m_Callback(m_strName);
		}
		
		if (m_Cutscene.IsStopped())
			ChangeState(Unloading);
	}
	
	private void StatePlayingEnd()
	{
		m_bCutscenePlaying = false;
		m_ObjectRoot.SetActive(false);
		
		if (m_CallbackExit != null)
			m_CallbackExit(m_strName);
	}
	#endregion
	
	#region Unloading state
	private void StateUnloadingBegin()
	{
		m_Cutscene.Unload();
	}
	
	private void StateUnloadingUpdate()
	{
		// The graph stops once the Cutscene reports unloaded, and the end method then unloads the
		// scene, so the cutscene content goes before its scene.
		if (m_Cutscene.IsUnloaded())
			StopState();
	}
	
	private void StateUnloadingEnd()
	{
		Singleton<SceneManager>.Instance.UnloadScene(m_strName);
	}
	#endregion
}

public class CutsceneManager : Singleton<CutsceneManager>
{
	/// <summary>
	/// One entry per cutscene name; an object is reused across plays until Unload removes it.
	/// </summary>
	Dictionary<string, CutsceneObject> m_aCutscene = new Dictionary<string, CutsceneObject>();
	
	/// <summary>
	/// A duplicate name is ignored, so an existing object keeps its state.
	/// </summary>
	public void Load(string strName)
	{
		if (!m_aCutscene.ContainsKey(strName))
			m_aCutscene.Add(strName, new CutsceneObject(strName));
	}
	
	public void Unload(string strName)
	{
		if (m_aCutscene.ContainsKey(strName))
		{
			m_aCutscene[strName].Unload();
			m_aCutscene.Remove(strName);
		}
	}
	
	/// <summary>
	/// Queries about an unknown name answer false instead of throwing.
	/// </summary>
	public bool IsInIntro(string strName)
	{
		if (m_aCutscene.ContainsKey(strName))
			return m_aCutscene[strName].IsInIntro();
		return false;
	}
	
	public bool IsStopped(string strName)
	{
		if (m_aCutscene.ContainsKey(strName))
			return m_aCutscene[strName].IsStopped();
		return false;
	}
	
	public bool IsPaused(string strName)
	{
		if (m_aCutscene.ContainsKey(strName))
			return m_aCutscene[strName].IsPaused();
		return false;
	}
	
	public bool IsLoaded()
	{
		return true;
	}
	
	public bool IsLoaded(string strName)
	{
		return true;
	}
	

	/// <summary>
	/// A name never passed to Load is ignored here, and its callback is never called.
	/// </summary>
	public void PlayCutscene(string strName, CallBack callback, bool bIntro = false)
	{
		if (m_aCutscene.ContainsKey(strName))
			m_aCutscene[strName].Play(callback, bIntro);
	}
	public void PlayCutscene(string strName, CallBack callback, CallBackCutscene callbackCutscene, bool bIntro = false)
	{
		if (m_aCutscene.ContainsKey(strName))
			m_aCutscene[strName].Play(callback, callbackCutscene, bIntro);
	}

	
	public void StopCutscene(string strName, bool bExtro = false, CallBack callback = null)
	{
		if (m_aCutscene.ContainsKey(strName))
			m_aCutscene[strName].Stop(bExtro, callback);
	}
	
	/// <summary>
	/// Callbacks raised from these updates must not Load new names or Unload any, since changing a
	/// Dictionary during foreach throws InvalidOperationException.
	/// </summary>
	public void Update()
	{
		foreach(KeyValuePair<string, CutsceneObject> de in m_aCutscene)
		{
			de.Value.Update();
		}
	}
}
