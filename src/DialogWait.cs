using UnityEngine;
using System.Xml;
using System.Globalization;

public class DialogWait : DialogStep
{
	private float 	m_fTimeToWait;
	private float	m_fTimeStart;
	
	public DialogWait(XmlNode node, Dialog dialog) : base (node, dialog)
	{
		// Time in seconds, written with a dot whatever the player's culture; the step always moves
		// forward by one.
		m_fTimeToWait = float.Parse(node.Attributes["time"].InnerText, CultureInfo.InvariantCulture);
	}
	
	public override void Play(CallBackCutscene cb)
	{
		base.Play(cb);
		m_bIsFinished = false;
		m_fTimeStart = Time.time;
	}
	
	public override void Update()
	{
		base.Update();
		if (!m_bIsFinished && Time.time - m_fTimeStart > m_fTimeToWait)
			m_bIsFinished = true;
	}
	
	public override int GetNextStep()
	{
		return 1;
	}
}
