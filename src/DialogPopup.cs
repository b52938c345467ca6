/*
 * A dialog step that opens a yes/no popup from the dialog's chapter and branches on the answer.
 */
using UnityEngine;
using System.Xml;

public class DialogPopup : DialogStep
{
	private string m_strPop;
	private int		m_iYes;
	private int		m_iNo;
	/// <summary>
	/// Until an answer arrives, GetNextStep returns the iNo offset.
	/// </summary>
	private bool bAnswer = false;
	
	public DialogPopup(XmlNode node, Dialog dialog) : base (node, dialog)
	{
		m_strPop = node.Attributes["name"].InnerText;
		m_iYes = int.Parse(node.Attributes["iYes"].InnerText);
		m_iNo = int.Parse(node.Attributes["iNo"].InnerText);
	}
	
	public override void Play(CallBackCutscene cb)
	{
		base.Play(cb);
		Singleton<DialogManager>.Instance.GetDialogUI().Reset();
		m_bIsFinished = false;
		Singleton<PopupManager>.Instance.LaunchPopUpYesNo(	m_strPop, 
															mDialog.ChapName, 
															new CallBackPopup(OnPopupEnd), EPopupAnchor.ANCHOR_MIDDLECENTER, false);
	}
	
	/// <summary>
	/// Ons the popup end.
	/// </summary>
	/// <param name='strPopup'>
	/// String popup.
	/// </param>
	/// <param name='iAnswer'>
	/// I answer.
	/// </param>
	private void OnPopupEnd(string strPopup, int iAnswer)
	{
		Singleton<PopupManager>.Instance.ExitPopUp(strPopup);
		// Answer 0 selects iYes and any other value selects iNo. With iYes 1 and iNo 3, an answer
		// of 0 goes to the next step, and anything else goes three steps ahead.
		if (iAnswer == 0)
			bAnswer = true;
		else
			bAnswer = false;
		m_bIsFinished = true;
	}
	
	public override int GetNextStep()
	{
		return bAnswer ? m_iYes : m_iNo;
	}
}
