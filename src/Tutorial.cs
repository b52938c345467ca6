/*
 * Built from one tuto XML node, in which each stepText, stepWait or stepAction child becomes a
 * step and other children are ignored. The steps run one at a time from m_iCurrentStep (-1 when
 * idle), and each step calls Next to move on. A step whose HasBKG is true shows a dimmed black
 * overlay. Entering such a step fades the overlay in over fFadeTime seconds, and leaving it fades
 * the overlay out. IsStopped stays false until that fade-out has finished, so the overlay can
 * outlive the last step.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Tutorial
{
    List<TutorialStep> m_lstStep;
    int m_iCurrentStep;

    string m_strName;
    string m_strChap;
    /// <summary>
    /// Fading-in phase of the overlay.
    /// </summary>
    bool bBKGIntro = false;
    /// <summary>
    /// Fading-out phase of the overlay.
    /// </summary>
    bool bBKGExtro = false;
    /// <summary>
    /// True while the overlay is shown at all, including during both fades.
    /// </summary>
    bool bBKGStart = false;
    float fAlpha = 0.0f;
    Texture2D m_fadeTexture;
    float fStartTime;
    readonly float fFadeTime = 0.5f;

    public Tutorial(XmlNode n, string strChap, Texture2D tex)
    {
        m_iCurrentStep = -1;
        m_strChap = strChap;
        m_strName = n.Attributes["name"].InnerText;
        m_lstStep = new List<TutorialStep>();
        m_fadeTexture = tex;

        foreach (XmlNode node in n.ChildNodes)
        {
            switch (node.Name)
            {
                case "stepText":
                    m_lstStep.Add(new TutorialStepText(node, this));
                    break;
                case "stepWait":
                    m_lstStep.Add(new TutorialStepWait(node, this));
                    break;
                case "stepAction":
                    m_lstStep.Add(new TutorialStepAction(node, this));
                    break;
                default:
                    break;
            }
        }
    }

    public string Name { get { return m_strName; } }
    public string ChapterName { get { return m_strChap; } }

    public void Start()
    {
        // Ignored while already running, so a repeated Start does not restart the first step.
        if (m_iCurrentStep > -1) return;
        m_iCurrentStep = 0;
        m_lstStep[m_iCurrentStep].Start();
        if (m_lstStep[m_iCurrentStep].HasBKG())
        {
            fStartTime = Time.time;
            bBKGStart = true;
            bBKGIntro = true;
        }
        
    }

    public void Stop()
    {
        if (m_iCurrentStep < 0) return;
        m_iCurrentStep = -1;
    }

    public bool IsStopped()
    {
        return !bBKGStart && m_iCurrentStep == -1;
    }

    public void Next()
    {
        if (m_iCurrentStep < 0) return;
        m_lstStep[m_iCurrentStep].Stop();
        ++m_iCurrentStep;
        if (m_iCurrentStep < m_lstStep.Count && m_iCurrentStep >= 0)
        {
            m_lstStep[m_iCurrentStep].Start();
            // Here m_iCurrentStep is at least 1, so the previous step exists: the overlay fades
            // out when going from a background step to one without, fades in for the reverse, and
            // stays as it is when both match.
            if (m_iCurrentStep >= 0 && m_lstStep[m_iCurrentStep - 1].HasBKG() && !m_lstStep[m_iCurrentStep].HasBKG())
            {
                bBKGIntro = false;
                bBKGExtro = true;
                fStartTime = Time.time;
            }
            else if (m_iCurrentStep >= 0 && !m_lstStep[m_iCurrentStep - 1].HasBKG() && m_lstStep[m_iCurrentStep].HasBKG())
            {
                bBKGStart = true;
                bBKGIntro = true;
                fStartTime = Time.time;
            }
        }
        else
        {           
            // Past the last step: fades out if that step had a background, then goes idle;
            // IsStopped turns true only when Update ends the fade.
            if (m_lstStep[m_iCurrentStep-1].HasBKG())
            {
                bBKGIntro = false;
                bBKGExtro = true;
                fStartTime = Time.time;
            }
            Stop();
        }
        
    }

    public void Update()
    {
        if (m_iCurrentStep > -1)
        {
            // A step may call Next from inside its own Update, as the wait step does.
            m_lstStep[m_iCurrentStep].Update();
        }

        if (!bBKGStart) return;

        if (bBKGIntro)
        {
            // Example: 0.25 s after the start alpha is 0.25/0.5 = 0.5, and after 0.5 s it is held
            // at 1.
            if (Time.time - fStartTime > fFadeTime)
            {
                bBKGIntro = false;
                fAlpha = 1.0f;
            }
            else
            {
                fAlpha = (Time.time - fStartTime) / fFadeTime;
            }
        }
        else if (bBKGExtro)
        {
            if (Time.time - fStartTime > fFadeTime)
            {
                bBKGExtro = false;
                fAlpha = 0.0f;
                bBKGStart = false;
            }
            else
            {
                // Mirrors the fade-in, e.g. 0.1 s into the fade-out alpha is 1 - 0.1/0.5 = 0.8.
                fAlpha = 1 - (Time.time - fStartTime) / fFadeTime;
            }   
        }
        else
        {
            fAlpha = 1.0f;
        }
    }
    
    public void OnGUI()
    {
        if (!bBKGStart) return;

        // Alpha is divided by 1.5, so the full overlay is at most about 67% opaque and the game
        // stays visible.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, fAlpha / 1.5f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_fadeTexture);
        GUI.color = Color.white;
    }

    public bool DoAction(string strAction)
    {
        if (m_iCurrentStep > -1)
        {
            return m_lstStep[m_iCurrentStep].DoAction(strAction);
        }

        return true;
    }
}
