/*
 * Draws a full-screen texture in OnGUI, with its alpha driven by time. FadeIn takes it from opaque
 * to clear over fFadeTime seconds, and FadeOut takes it from clear to opaque. Initialize must run
 * first to set the texture and screen rect. Pause shifts the start time so that paused time is not
 * counted.
 */
using UnityEngine;

public class FadeManager : Singleton<FadeManager> 
{
    #region Propertie
    //Style du texte fade
    private GUIStyle myStyle;

    //Taille de la fenetre (:Ecran ici)
    private Rect mRect;

    public Texture fadeTexture;

    //Valeur de base de la couleur du fade
    private Color mFadeColor;

    //Etat du fade
    private bool bFade;

    //Type de fade
    private bool bFadeOut;
    private bool bFadeIn;

    private float fFadeTime = 0.35f;
    private float fFadeStart;

    private bool m_bPause;
    private float m_fPauseTime;
    #endregion

    public void Initialize(Texture texBlack)
    {
        // The rect is taken once here, so later changes to the screen size are not followed.
        mRect = new Rect(0, 0, Screen.width, Screen.height);

        fadeTexture = texBlack;
        mFadeColor = GUI.color;
    }

    public void OnGUI()
    {
        if (bFade)
        {
            if(!m_bPause)
            {
                if (bFadeIn && mFadeColor.a > 0)
                {
	                // With fFadeTime at 0.35, 0.175 s after FadeIn the alpha is 1 - 0.5 = 0.5; the
	                // last frame can go below zero.
	                mFadeColor.a = 1 - ((Time.time - fFadeStart) / fFadeTime);

	                GUI.color = mFadeColor;
                }

                if (bFadeIn && mFadeColor.a <= 0)
                {
	                bFadeIn = false;
	                bFade = false;
                }

                //Fade Out
                if (bFadeOut && mFadeColor.a < 1)
                {
	                mFadeColor.a = (Time.time - fFadeStart) / fFadeTime;

	                GUI.color = mFadeColor;
                }

                if (bFadeOut && mFadeColor.a >= 1)
                {
	                // bFade stays true after a fade-out, so the texture keeps being drawn opaque
	                // until a fade-in ends.
	                bFadeOut = false;
                }
            }  

            GUI.DrawTexture(mRect, fadeTexture);
        }
    }

    public void FadeOut()
    {
        // A fade-in still running ends here, or its end would stop this fade-out too.
        bFadeIn = false;
        bFadeOut = true;
        bFade = true;

        mFadeColor.a = 0;

        fFadeStart = Time.time;
    }

    public bool IsFadeOut()
    {
        return !bFadeOut;
    }

    public bool IsFadeIn()
    {
        return !bFadeIn;
    }

    public bool IsActive()
    {
        return true;
    }

    public void FadeIn()
    {
        bFade = true;
        bFadeIn = true;

        mFadeColor.a = 1;
        fFadeStart = Time.time;
    }

    public void Pause(bool bPause)
    {
        m_bPause = bPause;

        if(bPause)
        {
            m_fPauseTime = Time.time;
        }
        else
        {
            // If paused at 10 s and resumed at 12 s, the start moves 2 s later, so the fade
            // resumes where it stopped.
            fFadeStart += Time.time - m_fPauseTime;
        }
    }
}
