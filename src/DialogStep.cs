/*
 * Base of the dialog steps. It reads the optional playSound and stopSound attributes and triggers
 * them at the start of Play. Finishing and the next-step offset are left to subclasses.
 */
using System.Xml;
using System.Globalization;

public abstract class DialogStep
{
	protected bool m_bIsFinished = false;
	private float m_fStartTime;
	protected Dialog mDialog;
	public abstract int GetNextStep();
	
	private string m_strPlaySound = string.Empty;
	private string m_strStopSound = string.Empty;
	
	public DialogStep(XmlNode node, Dialog dialog)
	{
		mDialog = dialog;
		if (node.Attributes["playSound"] != null)
			m_strPlaySound = node.Attributes["playSound"].InnerText;
		if (node.Attributes["stopSound"] != null)
			m_strStopSound = node.Attributes["stopSound"].InnerText;
	}
	
	/// <summary>
	/// Determines whether this instance is finished.
	/// </summary>
	/// <returns>
	/// The is finished.
	/// </returns>
	public bool IsFinished()
	{
		return m_bIsFinished;
	}

	public virtual void Update()
	{
	}
	
	public virtual void Play(CallBackCutscene cb)
	{
		if (m_strPlaySound != string.Empty)
			PlaySound();
		if (m_strStopSound != string.Empty)
			StopSound();
	}
	
	public void PlaySound()
	{
		// The attribute is split on colons: "name:true:0.5:2" gives the name, bool true, 0.5 and
		// 2. The floats are parsed with a dot in any culture, and fewer than four parts throws.
		string[] aParams = m_strPlaySound.Split(':');
		Singleton<SoundManager>.Instance.PlaySound(aParams[0], bool.Parse(aParams[1]), float.Parse(aParams[2], CultureInfo.InvariantCulture), float.Parse(aParams[3], CultureInfo.InvariantCulture));
	}
	
	public void StopSound()
	{
		string[] aParams = m_strStopSound.Split(':');
		// Two colon-separated parts, a name and a float, as in "name:1.5".
		Singleton<SoundManager>.Instance.StopSound(aParams[0], float.Parse(aParams[1], CultureInfo.InvariantCulture));
	}
}
