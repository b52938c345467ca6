/*
 * Builds dialog bubbles from prefab patterns and attaches each one to a speaker anchor. Start
 * indexes the pattern and character objects by name, finds each character's "<name>_Dummy" child,
 * then calls Reset to hide every character and destroy any bubbles. ShowText picks a parent
 * transform and builds a pattern key. It instantiates that pattern, fills its TXT child with text
 * from TextManager, and records it in mObjects so Clear can destroy it later.
 */
using UnityEngine;
using System.Collections.Generic;

public class IDialog : MonoBehaviour 
{
	// Public
	public Camera				renderCamera;
	public Transform			userLeftDummy;
	public Transform			userRightDummy;
	public GameObject[] 		arrayPattern;
	public GameObject[] 		arrayPnj;
	
	// Private
	RenderTexture 							texRender;
	/// <summary>
	/// Maps a character name to its "_Dummy" child, the anchor used when a texture picks the
	/// speaker outside in-game mode.
	/// </summary>
	Dictionary<string, Transform>			dicDummies 	= new Dictionary<string, Transform>();
	Dictionary<string, GameObject> 			dicPattern 	= new Dictionary<string, GameObject>();
	Dictionary<string, GameObject> 			dicPnj 		= new Dictionary<string, GameObject>();
	
	/// <summary>
	/// Holds every bubble made by ShowText until Clear destroys it.
	/// </summary>
	List<GameObject>						mObjects	= new List<GameObject>();
	
	void Start()
	{
		foreach (GameObject obj in arrayPattern)
		{
			// Add throws on a duplicate name, so each pattern name must be unique.
			dicPattern.Add(obj.name, obj);
		}
		// From here on only dicPattern is read.
		arrayPattern = null;
		foreach (GameObject obj in arrayPnj)
		{
			dicPnj.Add(obj.name, obj);
			dicDummies.Add(obj.name, obj.transform.FindChild(obj.name + "_Dummy"));
		}
		
		Reset();
	}
	
	public void SetActive(bool bActive)
	{
		gameObject.SetActive(bActive);
	}
	
	public void Clear()
	{
		// Destroys each bubble from the front of the list, then removes its entry.
		while (mObjects.Count > 0)
		{
			DestroyImmediate(mObjects[0]);
			mObjects.RemoveAt(0);
		}
		
		mObjects.Clear();
	}
	
	void ClearPnj()
	{
		foreach (GameObject obj in arrayPnj)
		{
			obj.SetActive(false);
		}
	}
	
	public void Reset()
	{
		Clear();
		ClearPnj();
	}
	
	public void ShowPnj(Texture tex)
	{
		if (tex != null)
		{
			// The texture name must equal a character object name, or the indexer throws
			// KeyNotFoundException.
			dicPnj[tex.name].SetActive(true);
			dicPnj[tex.name].renderer.material.mainTexture = tex;
		}
	}
	
	public void ShowText(string strText, string strPnj, string strState, Texture tex, bool bIG, bool bClear, bool bLeft, int iShort, string strDic, bool bForceBKG)
	{
		if (bClear)
		{
			ClearPnj();
		}
		
		if (tex != null)
		{
			dicPnj[tex.name].SetActive(true);
			dicPnj[tex.name].renderer.material.mainTexture = tex;
		}
		
		Transform trParent;
		// In-game mode is checked first, then a texture's dummy, and only then the left or right
		// user dummy.
		if (bIG )
		{
			if (strPnj == string.Empty)
			{
				trParent = userLeftDummy;
			}
			else
			{
				trParent = GameObject.Find(strPnj).transform;
			}
		}
		else if (tex != null)
		{
			trParent = dicDummies[tex.name];
		}
		else
		{
			if (bLeft)
			{
				trParent = userLeftDummy;
			}
			else
			{
				trParent = userRightDummy;
			}
		}
		
		GameObject objPrefab;
		GameObject objInstant;
		
		// Example: strState "Talk", bForceBKG true, bLeft false, iShort 2 gives
		// "InGame_Talk_Right_Short02"; an iShort of 10 would give "_Short010".
		string strPattern = strState;
		
		if (bIG || bForceBKG)
		{
			strPattern = "InGame_" + strPattern;
		}
		if (bLeft)
		{
			strPattern += "_Left";
		}
		else
		{
			strPattern += "_Right";
		}
		if (iShort > 0)
		{
			strPattern += "_Short0" + iShort;
		}
		
		objPrefab = dicPattern[strPattern];
		objInstant = Instantiate(objPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		
		objInstant.SetActive(true);
		objInstant.transform.FindChild("TXT").GetComponent<CCText>().Text = Singleton<TextManager>.Instance.GetText	(strText, "Dialog", strDic);
		objInstant.transform.parent = trParent;
		// Copies the prefab's local offset and scale, so the bubble sits the same way under any
		// parent.
		objInstant.transform.localPosition = objPrefab.transform.localPosition;
		objInstant.transform.localRotation = Quaternion.identity;
		objInstant.transform.localScale = objPrefab.transform.localScale;
		
		// A parent with a RenderQueue component makes the bubble draw in that queue.
		if (trParent.GetComponent<RenderQueue>() != null)
		{
			objInstant.renderer.material.renderQueue = trParent.GetComponent<RenderQueue>().queue;
		}
		
		// Matches the parent's layer so the camera that sees the speaker also sees the bubble.
		Utils.SetLayerRecursively(objInstant, trParent.gameObject.layer);
		mObjects.Add(objInstant);
	}
}
