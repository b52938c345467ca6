/*
 * Keeps the list of resource bundles and answers asset lookups across them. Load adds a file
 * bundle by name, and CreateBundle adds an empty ResBundleUser that is filled through the
 * Add...ToBundles calls and started with LoadBundle. Update must run every frame to advance each
 * bundle and to drop one that waits for disposal. Lookups return from the first bundle that holds
 * the name, or return null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class ResManager : Singleton<ResManager>
{
	public ResManager () { }
	
	public static readonly string aXMLPath		= "/Standard/Tables/XML";
	public static readonly string aDicPath		= "/Standard/Tables/Dictionary";
	public static readonly string aTexPath		= "/Standard/Tables/Texture";
	public static readonly string aItemPath		= "/Standard/Tables/Object";
	public static readonly string aSoundPath	= "/Standard/Tables/Sound";
	
	private List<ResBundle> m_lstBundles = null; 

	protected override void OnCreate()
	{
		m_lstBundles = new List<ResBundle>();
	}
	
	// Load a bundle.
	public void Load(string strBundle)
	{
		m_lstBundles.Add(new ResBundleFile(strBundle));
	}

	// Unload a bundle.
	public void Unload(string strBundle)
	{
		// This only starts unloading; the bundle stays listed until Update sees it waiting for
		// disposal, and IsUnloaded stays false until then.
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.Name == strBundle)
			{
				bundle.Unload();
			}
		}
	}

	public void Update()
	{
		ResBundle bundleToDispose = null;

		foreach(ResBundle bundle in m_lstBundles)
		{
			bundle.Update();
			
			if(bundle.WaitDispose)
				bundleToDispose = bundle;
		}

		// Removal waits until after the foreach, because changing a list while enumerating it
		// throws. Only one bundle leaves per call, and any others waiting are removed on later
		// updates.
		if(bundleToDispose != null)
		{
			m_lstBundles.Remove(bundleToDispose);
			bundleToDispose = null;
		}
	}

	/// <summary>
	/// Bundles are searched in list order, so a name in an earlier bundle shadows the same name in
	/// a later one.
	/// </summary>
	public XmlDocument GetXML(string strName)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.ContainXML(strName))
				return bundle.GetXML(strName);
		}
		
		return null;
	}

	public FileDictionary GetDictionnary(string strBase, string strName)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			// Dictionaries are looked up only in the bundle named strBase.
			if(bundle.Name == strBase && bundle.ContainDictionnary(strName))
				return bundle.GetDictionnary(strName);
		}
		
		return null;
	}
	
	public FileDictionary[] GetDictionnaries(string strBase)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.Name == strBase)
				return bundle.GetDictionnaries();
		}
		
		return null;
	}

	public Texture GetTexture(string strName)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.ContainTexture(strName))
				return bundle.GetTexture(strName);
		}
		
		return null;
	}

	public AudioClip GetSound(string strName)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.ContainSound(strName))
				return bundle.GetSound(strName);
		}
		
		return null;
	}
	
	public GameObject GetItem(string strName)
	{		
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.ContainItem(strName))
				return bundle.GetItem(strName);
		}
		
		return null;
	}

	public bool IsLoaded(string strName)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.Name == strName)
			{
				// True only when a bundle with this name exists and is stopped; the first bundle
				// with the name decides.
				if(bundle.IsStopped())
					return true;
				else
					return false;
			}
		}
		
		return false;
	}

	public bool IsUnloaded(string strName)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			// True once no bundle with the name is listed, which happens after Update has removed
			// it.
			if(bundle.Name == strName)
				return false;
		}
		
		return true;
	}




	// User methods.
	
	// Create a temp bundle.
	public void CreateBundle(string strBundle)
	{
		m_lstBundles.Add(new ResBundleUser(strBundle));
	}
	
	public void AddTextureToBundles(string strPath, string strBundle)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			// The exact type test lets only ResBundleUser instances, not file bundles, accept
			// added paths; only the first matching bundle receives the path.
			if(bundle.GetType() == typeof(ResBundleUser) && bundle.Name == strBundle)
			{
				((ResBundleUser)bundle).AddTexture(strPath);
				return;				
			}
		}
	}
	
	public void AddSoundToBundles(string strPath, string strBundle)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.GetType() == typeof(ResBundleUser) && bundle.Name == strBundle)
			{
				((ResBundleUser)bundle).AddSound(strPath);
				return;				
			}
		}
	}
	
	public void AddItemToBundles(string strPath, string strBundle)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			if(bundle.GetType() == typeof(ResBundleUser) && bundle.Name == strBundle)
			{
				((ResBundleUser)bundle).AddItem(strPath);
				return;				
			}
		}
	}
	
	public void AddCutsceneToBundles(string strPath, string strBundle)
	{
	}
	
	public void LoadBundle(string strBundle)
	{
		foreach(ResBundle bundle in m_lstBundles)
		{
			// Unlike the Add methods, this starts every user bundle with the given name.
			if(bundle.GetType() == typeof(ResBundleUser) && bundle.Name == strBundle)
			{
				((ResBundleUser)bundle).Load();
			}
		}
	}
}
