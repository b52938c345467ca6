/*
 * Step that shows a popup with its text, placed by an anchor and optional custom coordinates, and
 * can play an ITuto animation and highlight a HUD button. It advances when DoAction receives the
 * action named in next, or, when next is "click", when the popup reports it has ended. Both happen
 * only after m_fWaitTime (1 s) has passed since Start. With a difficulty attribute, the step skips
 * itself unless the riddle difficulty matches.
 */
using System;
using System.Xml;
using UnityEngine;

public class TutorialStepText : TutorialStep
{
    string m_strText;
    bool m_bCustumPos;
    Vector2 m_v2TextPos;
    string m_strNext;
    string m_strAnim = string.Empty;
    float m_fWaitTime = 1.0f;
    EDifficultyType m_Difficulty;
    bool m_bDifficulty;
    float m_fStartTime;
    bool bBKG = false;
    EPopupAnchor anchor = EPopupAnchor.ANCHOR_MIDDLECENTER;

	public TutorialStepText(XmlNode n, Tutorial t) : base(t) 
	{
        m_strText = n.Attributes["text"].InnerText;
        m_strNext = n.Attributes["next"].InnerText;
        
		if (n.Attributes["difficulty"] != null)
		{
            m_bDifficulty = true;
            // Values other than hard and easy still mark the step as difficulty-bound but leave
            // m_Difficulty at the enum default.
            switch(n.Attributes["difficulty"].InnerText)
            {
                case "hard":
                    m_Difficulty = EDifficultyType.INITIE;
                    break;
                case "easy":
                    m_Difficulty = EDifficultyType.PROFANE;
                    break;
                default:
                    break;
            }
		}
		else
		{
            m_bDifficulty = false;
		}

		if (n.Attributes["anim"] != null)
		{
            // The prefix makes the value the clip name that TutoManager plays on the ITuto root.
            m_strAnim = "ITuto_" + n.Attributes["anim"].InnerText;
        }

        // bkg must be present and parse as a boolean, otherwise construction throws.
        bBKG = bool.Parse(n.Attributes["bkg"].InnerText);
		// Without a matching anchor attribute, the popup stays anchored middle-centre.
		if (n.Attributes["anchor"] != null)
		{
			switch(n.Attributes["anchor"].InnerText)
			{
                case "TL":
                    anchor = EPopupAnchor.ANCHOR_TOPLEFT;
                    break;
                case "TC":
                    anchor = EPopupAnchor.ANCHOR_TOPCENTER;
                    break;
                case "TR":
                    anchor = EPopupAnchor.ANCHOR_TOPRIGHT;
                    break;
                case "ML":
                    anchor = EPopupAnchor.ANCHOR_MIDDLELEFT;
                    break;
                case "MC":
                    anchor = EPopupAnchor.ANCHOR_MIDDLECENTER;
                    break;
                case "MR":
                    anchor = EPopupAnchor.ANCHOR_MIDDLERIGHT;
                    break;
                case "BL":
                    anchor = EPopupAnchor.ANCHOR_BOTTOMLEFT;
                    break;
                case "BC":
                    anchor = EPopupAnchor.ANCHOR_BOTTOMCENTER;
                    break;
                case "BR":
                    anchor = EPopupAnchor.ANCHOR_BOTTOMRIGHT;
                    break;
                default:
                    break;
			}
		}

        if (n.Attributes["positionText"] != null)
        {          
            m_bCustumPos = true;
            string[] aPos;
            string strPos;
            strPos = n.Attributes["positionText"].InnerText;
            // #W/2 and #W/4 must be replaced before #W, or "#W/2" would become "<width>/2"; e.g.
            // if OriginalWidth were 1024, "#W/2,100" becomes "512,100".
            strPos = strPos.Replace("#W/2", (Singleton<GUIManager>.Instance.OriginalWidth / 2).ToString());
            strPos = strPos.Replace("#W/4", (Singleton<GUIManager>.Instance.OriginalWidth / 4).ToString());
            strPos = strPos.Replace("#H/2", (Singleton<GUIManager>.Instance.OriginalHeight / 2).ToString());
            strPos = strPos.Replace("#W", Singleton<GUIManager>.Instance.OriginalWidth.ToString());
            strPos = strPos.Replace("#H", Singleton<GUIManager>.Instance.OriginalHeight.ToString());
            //Découpage
            aPos = strPos.Split(',');
            // Only the first two comma-separated values are used, and each must parse as an
            // integer.
            m_v2TextPos = new Vector2(int.Parse(aPos[0]), int.Parse(aPos[1]));
        }
        else
        {
            m_bCustumPos = false;
        }
	}

    public override void Start()
    {
        // Set before the difficulty check, so the one-second guard counts from when the step
        // began.
        m_fStartTime = Time.time;

        // A step for the other difficulty advances at once from inside Start, so its popup is
        // never shown.
        if (m_bDifficulty && Singleton<RiddleManager>.Instance.GetRiddleDifficulty() != m_Difficulty)
        {
            m_Tutorial.Next();
            return;
        }
        
        if (m_bCustumPos)
        {
            Singleton<PopupManager>.Instance.LaunchPopUp(m_strText, m_Tutorial.ChapterName, OnHUDEnd, m_v2TextPos, anchor, true);
        }
        else
        {
            Singleton<PopupManager>.Instance.LaunchPopUp(m_strText, m_Tutorial.ChapterName, OnHUDEnd, anchor, true);
        }

        if (m_strAnim != string.Empty)
        {
            Singleton<TutoManager>.Instance.PlayAnimation(m_strAnim);
        }

        // Highlights the HUD button this step waits for; the numbers are HUDManager button indices
        // matched to these action names.
        switch (m_strNext)
        {
            case "HUD_Gazette":
                Singleton<HUDManager>.Instance.SetButtonFocus(2);
                break;
            case "HUD_Compass":
                Singleton<HUDManager>.Instance.SetButtonFocus(1);
                break;
            case "HUD_Back":
                Singleton<HUDManager>.Instance.SetButtonFocus(4);
                break;
            default:
                break;
        }
    }

    public override void Stop()
    {
        // The popup is identified by its text, the same value passed to LaunchPopUp.
        Singleton<PopupManager>.Instance.ExitPopUp(m_strText); 
        if (m_strAnim != string.Empty)
        {            
            Singleton<TutoManager>.Instance.StopAnimation(m_strAnim);
        }
    }

    public override void Update()
    {
    }

    public override bool DoAction(string strAction)
    {
        // Refuses every action during the first second, so a quick input cannot skip text the
        // player has not read.
        if (Time.time - m_fStartTime < m_fWaitTime)
        {
            return false;
        }

        bool bRes = (strAction == m_strNext);

        if (bRes)
        {
            m_Tutorial.Next();
        }

        return bRes;
    }

    /// <summary>
    /// Popup end callback; it advances only for click steps, since other steps wait for a named
    /// action.
    /// </summary>
    public void OnHUDEnd(string strHUD, int iAnswer)
    {
        if (m_strNext == "click" && Time.time - m_fStartTime > m_fWaitTime)
        {
            m_Tutorial.Next();
        }
    }

    public override bool HasBKG()
    {
        return bBKG;
    }
}
