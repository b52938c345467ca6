/*
 * Creates screen-sized render textures on request and tracks them in a list; RemoveRT takes one
 * out, releases it, nulls the caller's variable through ref and unloads unused assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class RTManager : Singleton<RTManager> 
{
	private List<RenderTexture>			m_lstRT = null;

	public RTManager()
	{
	}

	protected override void OnCreate()
	{
		m_lstRT = new List<RenderTexture>();
	}
	
	public RenderTexture GetRT(string strName = "rt")
	{

		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 2);
		rt.name = strName;
		m_lstRT.Add(rt);

		return rt;
	}

	public void RemoveRT(ref RenderTexture rt)
	{
		m_lstRT.Remove (rt);
		rt.Release ();
		rt = null;
		Resources.UnloadUnusedAssets ();
	}
}
