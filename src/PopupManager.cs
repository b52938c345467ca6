/*
 * Owns the shared textures and GUI styles for popups and keeps the list of live Popup instances.
 * Load must run before any launch, because every Popup is built from the styles and textures it
 * sets. The LaunchPopUp variants only fill in defaults, such as screen center, no answers, or
 * localized Yes/No, and then end in LaunchPopUpCustom. Update and OnGUI forward to each popup
 * every frame, and Update drops popups whose fade-out has ended. ExitPopUp starts the fade-out of
 * popups by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : Singleton<PopupManager>
{
	public PopupManager() {}

	// Variables text.
	Texture2D	texLeft = null;
	Texture2D	texRight = null;
	Texture2D	texBKG = null;
	
	Texture2D	texLeftDark = null;
	Texture2D	texRightDark = null;
	Texture2D	texBKGDark = null;
	
	Texture2D	texBlack = null;
	// Variables button.
	Texture2D texAnswerBKG = null;
	
	GUIStyle	myStyle;
	GUIStyle	myStyleDark;
	GUIStyle	myBTStyle;
	
	/// <summary>
	/// Popups are kept in launch order, and OnGUI draws them in this order, so later popups appear
	/// on top.
	/// </summary>
	List<Popup> m_lstPopups; 
	
	UnityEngine.Vector2            vPosition;
	
	/// <summary>
	/// While this is true, OnGUI draws nothing, but Update still advances fades and reads clicks.
	/// </summary>
	bool		m_bPause = false;
	
	protected override void OnCreate()
	{
		m_lstPopups = new List<Popup>();
		
		base.OnCreate();
	}
	
	public void Load()
	{
		texLeft = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/Message_Left");
		texRight = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/Message_Right");
		texBKG = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/Message_BKG");
		
		texLeftDark = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/MessageDark_Left");
		texRightDark = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/MessageDark_Right");
		texBKGDark = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/MessageDark_BKG");
		
		texAnswerBKG = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/Message_AnswerBKG");
		
		texBlack = (Texture2D)Resources.Load("Common/Standard/UI/Popup/Textures/Black");
		
		// The light and dark text styles differ only in their background texture. Both pad 10
		// pixels top and bottom, which Popup adds into its line height.
		myStyle = new GUIStyle();
		myStyle.normal.background = texBKG;
		myStyle.normal.textColor = Color.white;
		myStyle.padding = new RectOffset( 0, 0, 10, 10);
		myStyle.font = FontManager.Instance.GetFont("HelveticaNeueLTStd-LtCn");
		myStyle.fontSize = 23;
		myStyle.alignment = TextAnchor.MiddleCenter;
		myStyle.wordWrap = true;
		myStyle.richText = true;
		
		myStyleDark = new GUIStyle();
		myStyleDark.normal.background = texBKGDark;
		myStyleDark.normal.textColor = Color.white;
		myStyleDark.padding = new RectOffset( 0, 0, 10, 10);
		myStyleDark.font = FontManager.Instance.GetFont("HelveticaNeueLTStd-LtCn");
		myStyleDark.fontSize = 23;
		myStyleDark.alignment = TextAnchor.MiddleCenter;
		myStyleDark.wordWrap = true;
		myStyleDark.richText = true;
		
		myBTStyle = new GUIStyle();
		myBTStyle.normal.background = texAnswerBKG;
		myBTStyle.normal.textColor = Color.white;
		myBTStyle.font = FontManager.Instance.GetFont("HelveticaNeueLTStd-BdCn");
		myBTStyle.fontSize = 25;
		myBTStyle.fontStyle = FontStyle.Bold;
		myBTStyle.alignment = TextAnchor.MiddleCenter;
		myBTStyle.wordWrap = true;
		myBTStyle.richText = true;
		// Moves the button label 5 pixels down within the button.
		myBTStyle.contentOffset = new Vector2(0, 5);
	}
	
	public void Stop()
	{
		// Stop all popups.
		foreach(Popup popup in m_lstPopups)
		{
			// Each popup ends at once without a fade, and then the list is emptied.
			popup.Stop();
		}
		
		m_lstPopups.Clear();
	}
	
	public void Unload()
	{
		// Clears the texture fields only; texBlack and the styles built in Load are left as they
		// are.
		texLeft = null;
		texRight = null;
		texBKG = null;
		
		texLeftDark = null;
		texRightDark = null;
		texBKGDark = null;
		
		texAnswerBKG = null;
	}
	
	
	// Methods to lauch popups.
	public void LaunchPopUp(string strName, string strBase, CallBackPopup callBack, EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER, bool bDark = false)
	{
		// An empty answer list makes the popup close on any left click and report index -1.
		string[] strAnswer = new string[]{};

		// The anchor point defaults to the center of the GUI reference resolution.
		LaunchPopUpCustom(strName, strBase, callBack, strAnswer, new UnityEngine.Vector2(GUIManager.Instance.OriginalWidth / 2, GUIManager.Instance.OriginalHeight / 2), anchor, bDark);
	}
	
	public void LaunchPopUp(string strName, string strBase, CallBackPopup callBack, UnityEngine.Vector2 vPos, EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER, bool bDark = false)
	{
		string[] strAnswer = new string[]{};
		
		LaunchPopUpCustom(strName, strBase, callBack, strAnswer, vPos, anchor, bDark);
	}
	
	public void LaunchPopUpYesNo(string strName, string strBase, CallBackPopup callBack, EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER, bool bDark = false)
	{
		// Yes reaches the callback as index 0 and No as index 1; both labels come from the Common
		// dictionary.
		string[] strAnswer = new string[]{TextManager.Instance.GetText("BT_YES", "Dictionary", "Common"), TextManager.Instance.GetText("BT_NO", "Dictionary", "Common")};
		
		LaunchPopUpCustom(strName, strBase, callBack, strAnswer, new UnityEngine.Vector2(GUIManager.Instance.OriginalWidth / 2, GUIManager.Instance.OriginalHeight / 2), anchor, bDark);
	}
	
	public void LaunchPopUpYesNo(string strName, string strBase, CallBackPopup callBack, UnityEngine.Vector2 vPos, EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER, bool bDark = false)
	{
		string[] strAnswer = new string[]{TextManager.Instance.GetText("BT_YES", "Dictionary", "Common"), TextManager.Instance.GetText("BT_NO", "Dictionary", "Common")};

		LaunchPopUpCustom(strName, strBase, callBack, strAnswer, vPos, anchor, bDark);
	}
	
	public void LaunchPopUpCustom(string strName, string strBase, CallBackPopup callBack, string[] strAnswer, EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER, bool bDark = false, bool bBKG = false)
	{
		LaunchPopUpCustom(strName, strBase, callBack, strAnswer, new UnityEngine.Vector2(GUIManager.Instance.OriginalWidth / 2, GUIManager.Instance.OriginalHeight / 2), anchor, bDark, bBKG);
	}
	
	public void LaunchPopUpCustom(string strName, string strBase, CallBackPopup callBack, string[] strAnswer, UnityEngine.Vector2 vPos, EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER, bool bDark = false, bool bBKG = false)
	{
		// bDark selects the dark style and end caps, while the button style and backdrop texture
		// are the same in both cases.
		if(bDark)
			m_lstPopups.Add(new Popup(strName, strBase, callBack, strAnswer, vPos, myStyleDark, myBTStyle, texLeftDark, texRightDark, texBKGDark, texAnswerBKG, anchor, texBlack, bBKG));
		else
			m_lstPopups.Add(new Popup(strName, strBase, callBack, strAnswer, vPos, myStyle, myBTStyle, texLeft, texRight, texBKG, texAnswerBKG, anchor, texBlack, bBKG));
	}
	
	public void ExitPopUp(string strPopup)
	{
		bool bFind = false;
		
		// bFind is not changed inside the loop, so every popup whose Name matches gets Exit and
		// starts its fade-out.
		for(int i = 0; !bFind && i < m_lstPopups.Count; i++)
		{
			if(m_lstPopups[i].Name == strPopup)
			{
				m_lstPopups[i].Exit();
			}
		}
	}
	
	public void Update()
	{
		Popup popToRemove = null;
		
		// At most one stopped popup is removed per call. If several stop on the same frame, the
		// others are removed on later calls, since a stopped popup stays stopped.
		int max = m_lstPopups.Count;
		for(int i = 0; i < max; i++)
		{
			m_lstPopups[i].Update();
			if(m_lstPopups[i].IsStopped())
				popToRemove = m_lstPopups[i];
		}
		
		if(popToRemove != null)
		{
			m_lstPopups.Remove(popToRemove);
			popToRemove = null;
		}
	}
	
	public void Pause(bool bPause)
	{
		m_bPause = bPause;
	}
	
	public void OnGUI()
	{
		if(m_bPause)
			return;
		
		// Foreach text.
		for(int i = 0; i < m_lstPopups.Count; i++)
		{
			m_lstPopups[i].OnGUI();
		}
	}
}
