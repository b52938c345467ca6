/*
 * A resource bundle that is filled at runtime with Resources paths for textures, prefabs and
 * sounds, then loaded and unloaded through the state machine it inherits from ResBundle. Paths are
 * added first. Load then runs the texture, item and sound states in that order, loading one asset
 * per update, and stops. Unload empties the dictionaries over three updates and finally sets
 * m_bWaitDispose so that the manager can drop the bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// This class is used to create temp bundles.
/// </summary>
public class ResBundleUser : ResBundle
{
	private List<string>	m_listTextures;
	private List<string>	m_listSounds;
	private List<string>	m_listItems;
	
	// States
	private State			LoadingTex;
	private State			LoadingItem;
	private State			LoadingSound;
	private State			UnloadingTex;
	private State			UnloadingItem;
	private State			UnloadingSound;
	
	/// <summary>
	/// Index of the next path to load in the current loading state; each loading Begin resets it to
	/// 0.
	/// </summary>
	protected int			m_iLoadingID;
	
	public ResBundleUser(string strName)
		: base(strName)
	{
		LoadingTex		= new State(this, "LoadingTex",		StateLoadingTexBegin,		StateLoadingTexUpdate,		StateLoadingTexEnd,		null);
		UnloadingTex	= new State(this, "UnloadingTex",	StateUnloadingTexBegin,		StateUnloadingTexUpdate,	StateUnloadingTexEnd,	null);
	
		LoadingItem		= new State(this, "LoadingItem",	StateLoadingItemBegin,		StateLoadingItemUpdate,		StateLoadingItemEnd,	null);
		UnloadingItem	= new State(this, "UnloadingItem",	StateUnloadingItemBegin,	StateUnloadingItemUpdate,	StateUnloadingItemEnd,	null);
		
		LoadingSound	= new State(this, "LoadingSound",	StateLoadingSoundBegin,		StateLoadingSoundUpdate,	StateLoadingSoundEnd,	null);
		UnloadingSound	= new State(this, "UnloadingSound",	StateUnloadingSoundBegin,	StateUnloadingSoundUpdate,	StateUnloadingSoundEnd,	null);

		m_dicTex		= new Dictionary<string, Texture>();
		m_dicItem		= new Dictionary<string, GameObject>();
		m_dicSound		= new Dictionary<string, AudioClip>();
	}
	
	public void AddTexture(string strPath)
	{
		if(m_listTextures == null)
		{
			m_listTextures = new List<string>();
		}

		// A repeated path is ignored, so the same asset is not loaded twice.
		if(!m_listTextures.Contains(strPath))
		{
			m_listTextures.Add(strPath);
		}
	}
	
	public void AddSound(string strPath)
	{
		if(m_listSounds == null)
		{
			m_listSounds = new List<string>();
		}

		if(!m_listSounds.Contains(strPath))
		{
			m_listSounds.Add(strPath);
		}
	}
	
	public void AddItem(string strPath)
	{
		if(m_listItems == null)
		{
			m_listItems = new List<string>();
		}

		if(!m_listItems.Contains(strPath))
		{
			m_listItems.Add(strPath);
		}
	}

	public void Load()
	{
		ChangeState(LoadingTex);
	}

	private void StateLoadingTexBegin()
	{
        	m_iLoadingID = 0;
	}
	
	private void StateLoadingTexUpdate()
	{
		// Loading one asset per update spreads the work over frames, and a null or finished list
		// moves on to items. $LANG$ in the path is replaced by the current language, but the key
		// is taken from the path before replacement.
		if(m_listTextures != null && m_listTextures.Count > m_iLoadingID)
		{
			// Load and add to the list of assets.
			Texture txtTexture = (Texture)Resources.Load(m_listTextures[m_iLoadingID].Replace("$LANG$", LangManager.Instance.GetLang()));
			// Keys are the last path segment, so they must be unique across paths, because
			// Dictionary.Add throws on a repeated key.
			m_dicTex.Add(Path.GetFileName(m_listTextures[m_iLoadingID]), txtTexture);

			m_iLoadingID++;
		}
		else
		{
			ChangeState(LoadingItem);
		}
	}
	
	private void StateLoadingTexEnd()
	{
	}

	private void StateLoadingItemBegin()
	{
        	m_iLoadingID = 0;
	}
	
	private void StateLoadingItemUpdate()
	{
		if(m_listItems != null && m_listItems.Count > m_iLoadingID)
		{
			// Load and add to the list of assets.
			GameObject goElement = (GameObject)Resources.Load(m_listItems[m_iLoadingID].Replace("$LANG$", LangManager.Instance.GetLang()));
			m_dicItem.Add(Path.GetFileName(m_listItems[m_iLoadingID]), goElement);

			m_iLoadingID++;
		}
		else
		{
			ChangeState(LoadingSound);
		}
	}

	private void StateLoadingItemEnd()
	{
	}

	private void StateLoadingSoundBegin()
	{
        	m_iLoadingID = 0;
	}
	
	private void StateLoadingSoundUpdate()
	{
		if(m_listSounds != null && m_listSounds.Count > m_iLoadingID)
		{
			// Load and add to the list of assets.
			AudioClip clip = (AudioClip)Resources.Load(m_listSounds[m_iLoadingID].Replace("$LANG$", LangManager.Instance.GetLang()));
			m_dicSound.Add(Path.GetFileName(m_listSounds[m_iLoadingID]), clip);

			m_iLoadingID++;
		}
		else
		{
			// Sounds are the last loading step.
			StopState();
		}
	}
	
	private void StateLoadingSoundEnd()
	{
	}

	// Call to unload.
	public override void Unload()
	{
		ChangeState(UnloadingTex);
	}

	private void StateUnloadingTexBegin()
	{
		// Textures and sounds are unloaded one by one, while items are only dropped from their
		// dictionary and left to UnloadUnusedAssets.
		foreach(Texture txt in m_dicTex.Values)
		{
			if(txt != null)
				Resources.UnloadAsset(txt);
		}

		m_dicTex.Clear();
	}
	
	private void StateUnloadingTexUpdate()
	{
		ChangeState(UnloadingItem);
	}
	
	private void StateUnloadingTexEnd()
	{
	}

	private void StateUnloadingItemBegin()
	{
		m_dicItem.Clear();
	}
	
	private void StateUnloadingItemUpdate()
	{
		ChangeState(UnloadingSound);
	}

	private void StateUnloadingItemEnd()
	{
		// Runs on leaving the item state, after the item references have been cleared.
		Resources.UnloadUnusedAssets();
	}

	private void StateUnloadingSoundBegin()
	{
		foreach(AudioClip clip in m_dicSound.Values)
		{
			if(clip != null)
				Resources.UnloadAsset(clip);
		}

		m_dicSound.Clear();
	}
	
	private void StateUnloadingSoundUpdate()
	{
		StopState();
	}
	
	private void StateUnloadingSoundEnd()
	{
		// Signals that unloading has finished; ResManager removes a bundle once its WaitDispose
		// reports true.
		m_bWaitDispose = true;
		
		Resources.UnloadUnusedAssets();
	}
}
