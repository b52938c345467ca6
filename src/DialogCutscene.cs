/*
 * A dialog step that plays the cutscene registered in CutsceneManager under its name attribute. It
 * finishes when that cutscene's end callback fires, then moves on by iNext, which is 1 by default.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// Fait jouer une Cutscene 3D.
/// </summary>
public class DialogCutscene : DialogStep
{
	private string m_strCutscene;
	private int iNext = 1;
	
	public DialogCutscene(XmlNode node, Dialog dialog) : base(node, dialog)
	{
		m_strCutscene = node.Attributes["name"].InnerText;
		if (node.Attributes["iNext"] != null)
			iNext = int.Parse(node.Attributes["iNext"].InnerText);
		else
			iNext = 1;
	}
	
	public override void Play(CallBackCutscene cb)
	{
		base.Play(cb);
		Singleton<DialogManager>.Instance.GetDialogUI().Reset();
		m_bIsFinished = false;
		// If the name was never loaded into CutsceneManager, this call does nothing and the step
		// never finishes.
		Singleton<CutsceneManager>.Instance.PlayCutscene(m_strCutscene, new CallBack(OnCutceneEnd), cb, false);
	}
	
	/// <summary>
	/// Ons the cutcene end.
	/// </summary>
	/// <param name='strCutscene'>
	/// String cutscene.
	/// </param>
	private void OnCutceneEnd(string strCutscene)
	{
		Singleton<CutsceneManager>.Instance.StopCutscene(strCutscene);
		m_bIsFinished = true;
	}
	
	public override int GetNextStep ()
	{
		return iNext;
	}
}
