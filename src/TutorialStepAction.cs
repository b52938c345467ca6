/*
 * Step that waits for the action named in its next attribute and advances the tutorial when
 * DoAction receives it. It returns true for every action, so no action is blocked while it runs.
 */
using System.Xml;
using UnityEngine;

public class TutorialStepAction : TutorialStep
{
    string m_strNext;
    
    public TutorialStepAction(XmlNode n, Tutorial t) : base(t) 
	{
        m_strNext = n.Attributes["next"].InnerText;
	}

    public override void Start()
    {
        
    }

    public override void Update()
    {

    }

    public override void Stop()
    {

    }

    public override bool DoAction(string strAction)
    {
        if (strAction == m_strNext)
        {
            m_Tutorial.Next();
        }

        return true;
    }

    public override bool HasBKG()
    {
        return false;
    }
}
