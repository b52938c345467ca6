/*
 * A dialog step that shows one line of text with a character picture through the dialog UI and
 * finishes on a mouse release.
 */
using UnityEngine;
using System.Xml;

public class DialogTXT : DialogStep
{
	private string mText;
	private string strPnj = string.Empty;
	private string strAddPnj = string.Empty;
	private string strState;
	
	private bool bIG;
	private bool bClear;
	private bool bLeft;
	private int iShort;
	private bool bForceBKG;
	private float fStartTimer;
	private readonly float fTimer = 0.5f;
	
	private int iNext = 1;
	
	public DialogTXT(XmlNode node, Dialog dialog) : base(node, dialog)
	{
		mText = node.InnerText;
		// The pnj, state, clearPnj, left and short attributes are required; a missing one throws
		// while the dialog loads.
		strPnj = node.Attributes["pnj"].InnerText;
		strState = node.Attributes["state"].InnerText;
		bClear = bool.Parse(node.Attributes["clearPnj"].InnerText);
		bLeft = bool.Parse(node.Attributes["left"].InnerText);
		iShort = int.Parse(node.Attributes["short"].InnerText);
		if (node.Attributes["forceBkg"] != null)
			bForceBKG = bool.Parse(node.Attributes["forceBkg"].InnerText);
		else
			bForceBKG = false;
		if (node.Attributes["iNext"] != null)
			iNext = int.Parse(node.Attributes["iNext"].InnerText);
		else
			iNext = 1;
		
		if (node.Attributes["addPnj"] != null)
			strAddPnj = node.Attributes["addPnj"].InnerText;
		
		// Only for dialogs that are not in-game, the character textures are added to the dialog's
		// bundle. The part of the name before the first underscore becomes a folder: pnj
		// Hero_smile in chapter C1 gives C1/Standard/Characters/Hero/Hero_smile.
		if (!mDialog.InGame)
		{
			if (strPnj != string.Empty)
				Singleton<ResManager>.Instance.AddTextureToBundles(mDialog.ChapName + "/Standard/Characters/" + strPnj.Split('_')[0] + "/" + strPnj, mDialog.Name);
			if (strAddPnj != string.Empty)
				Singleton<ResManager>.Instance.AddTextureToBundles(mDialog.ChapName + "/Standard/Characters/" + strAddPnj.Split('_')[0] + "/" + strAddPnj, mDialog.Name);
		}
	}
	
	public override void Play(CallBackCutscene cb)
	{
		base.Play(cb);
		m_bIsFinished = false;
		fStartTimer = Time.time;
		Singleton<DialogManager>.Instance.GetDialogUI().ShowText(mText, strPnj, strState, 
		Singleton<ResManager>.Instance.GetTexture(strPnj), mDialog.InGame, bClear, bLeft, iShort, mDialog.ChapName, bForceBKG);
		if (strAddPnj != string.Empty)
			Singleton<DialogManager>.Instance.GetDialogUI().ShowPnj(Singleton<ResManager>.Instance.GetTexture(strAddPnj));
	}
	
	public override void Update()
	{
		base.Update();
		if(!m_bIsFinished)
		{
			if (Input.GetMouseButtonUp(0))
			{
				// A release within the first 0.5 seconds after Play is ignored; a release at 0.7
				// seconds finishes the step.
				if (Time.time - fStartTimer > fTimer)
					m_bIsFinished = true;
			}
		}
	}

	/// <summary>
	/// Gets the next step.
	/// </summary>
	/// <returns>
	/// Le prochain pas.
	/// </returns>
	public override int GetNextStep()
	{
		return iNext;
	}
}
