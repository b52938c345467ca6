/*
 * Step that advances the tutorial once its time attribute in seconds has passed since Start,
 * checked on each Update. The time is parsed with the invariant culture, so "1.5" reads the same
 * on any locale. It refuses every action and can show the dimmed overlay.
 */
using System.Xml;
using System.Globalization;
using UnityEngine;

public class TutorialStepWait : TutorialStep
{
    float m_fWaitTime;
    float m_fStartTime;
    bool bBKG = false;

	public TutorialStepWait(XmlNode n, Tutorial t) : base(t) 
	{
        bBKG = bool.Parse(n.Attributes["bkg"].InnerText);
        m_fWaitTime = float.Parse(n.Attributes["time"].InnerText, CultureInfo.InvariantCulture);
	}

    public override void Start()
    {
        m_fStartTime = Time.time;
    }

    public override void Update()
    {
        if (Time.time - m_fStartTime > m_fWaitTime)
        {
            m_Tutorial.Next();
        }
    }

    public override void Stop()
    {

    }

    public override bool DoAction(string strAction)
    {
        // Returning false blocks every player action until the wait is over.
        return false;
    }

    public override bool HasBKG()
    {
        return bBKG;
    }
}
