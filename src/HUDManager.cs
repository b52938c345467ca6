using UnityEngine;
using System.Collections;

/// <summary>
/// Draws the top menu bar, help button, back button, and new-item alerts; bars slide vertically via
/// yBase and yBaseHelp.
/// </summary>
public class HUDManager : Singleton<HUDManager>
{
    #region Properties
    Color mEnableColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Color mDisableColor = new Color(1.0f, 1.0f, 1.0f, 0.2f);

    bool mGazetteActive;
    bool mCompassActive;
    bool m_bIntro = false;
    bool m_bExtro = false;
    bool m_bActive = false;
    bool m_bIntroHelp = false;
    bool m_bExtroHelp = false;

    float m_fStartTime;
    float m_fStartTimeHelp;

    readonly float m_fAnimTime = 0.5f;

    //Texture du background
    Texture texBKG;
    //Textures des boutons
    Texture texCompass;
    Texture texOptions;
    Texture texGazette;
    Texture texSeparator;
    Texture texVignette;
    Texture texVignetteBKG;
    Texture texBack;
    Texture texCompassOff;
    Texture texGazetteOff;
    Texture texHelp;

    float yBaseEnd;
    /// <summary>
    /// Hidden offset above the screen; the bar slides from -80 to yBaseEnd, which defaults to 0.
    /// </summary>
    float yBaseBegin = -80f;
    float yBase;
    float yBaseEndHelp;
    float yBaseBeginHelp = -80f;
    float yBaseHelp;

    bool m_bHelp = false;
    bool m_bDisableAll = false;
    //Stage
    Stage mStage;

    bool isVignetteOn = false;
    public int numberVignette = 0;
    float newTimer = 3;
    bool isNewArticle = false;
    bool isNewIng = false;
    /// <summary>
    /// Pending alerts as "ART" or "ING", shown one at a time for 3 seconds each.
    /// </summary>
    System.Collections.ArrayList queueList = new System.Collections.ArrayList();
    GUIStyle myStyle;

    //scale variable
    bool scaleCompass;
    bool scaleGazette;
    bool scaleBack;
    bool switchScale = false;
    protected readonly float scaleValue = 1.2f;
    protected readonly float timeScale = 0.5f;
    float maxHeightValue;
    float maxWidthValue;
    float minHeightValue;
    float minWidthValue;
    float startTime;
    Vector2 centerScale;

    //LockManager
    protected bool m_bLock = false;

    //CallBack
    private CallBackHUD m_Callback;

    bool m_bBackBT = false;

    Rect compassRect = new Rect(13f, 13f, 50f, 50f);
    Rect gazetteRect = new Rect(101f, 13f, 64f, 50f);
    Rect optionsRect = new Rect(200f, 13f, 50f, 50f);
    /// <summary>
    /// Bottom-left of the 800-high layout: y = 800 - 67 = 733.
    /// </summary>
    Rect backRect = new Rect(0f, Singleton<GUIManager>.Instance.OriginalHeight - 67, 149f, 47f);
    #endregion

    public Rect GetMenuRect()
    {
        Rect menuRect = new Rect(130f, 0f, 315f, 80f);

        Vector3 cornerPoint = new Vector3(menuRect.x, menuRect.y, 0);
        Vector3 sizePoint = new Vector3(menuRect.width, menuRect.height, 0);

        // The width and height are transformed as points; with no translation this just scales
        // them.
        cornerPoint = GUIManager.Instance.GetMatrix().MultiplyPoint3x4(cornerPoint);
        sizePoint = GUIManager.Instance.GetMatrix().MultiplyPoint3x4(sizePoint);

        Debug.Log(cornerPoint + "" + sizePoint + "" + menuRect);
        // Returns screen pixels, for hit tests against screen coordinates rather than GUI space.
        return new Rect(cornerPoint.x, cornerPoint.y, sizePoint.x, sizePoint.y);
    }

    protected override void OnCreate()
    {
        myStyle = new GUIStyle();
        myStyle.normal.textColor = Color.white;
        // Null if FontManager.Load has not run before this singleton is created.
        myStyle.font = FontManager.Instance.GetFont("SourceSansPro-Regular");
        myStyle.alignment = TextAnchor.MiddleCenter;
        myStyle.fontSize = 16;
    }

    /// <summary>
    /// Met à jour les références des textures
    /// </summary>
    public void Initialize()
    {
        texHelp = ResManager.Instance.GetTexture("AIDE");
        texBack = ResManager.Instance.GetTexture("RETOUR");
        texBKG = ResManager.Instance.GetTexture("NAV_BKG");
        texCompass = ResManager.Instance.GetTexture("NAV_BOUSSOLE_ON");
        texGazette = ResManager.Instance.GetTexture("NAV_GAZETTE_ON");
        texOptions = ResManager.Instance.GetTexture("NAV_OPTIONS");
        texVignette = ResManager.Instance.GetTexture("NAV_VIGNETTE");
        texVignetteBKG = ResManager.Instance.GetTexture("NAV_VIGNETTE_BKG");
        texCompassOff = ResManager.Instance.GetTexture("NAV_BOUSSOLE_OFF");
        texGazetteOff = ResManager.Instance.GetTexture("NAV_GAZETTE_OFF");
    }

    public void SetActive(bool bActive)
    {
        m_bActive = bActive;
    }

    public void StartHelp()
    {
        if (m_bHelp)
            return;

        m_bHelp = true;
        m_bIntroHelp = true;
        m_bExtroHelp = false;

        m_fStartTimeHelp = Time.time;

        yBaseHelp = yBaseBeginHelp;
    }

    public void StopHelp()
    {
        if (!m_bHelp)
            return;

        m_bExtroHelp = true;
        if (m_bIntroHelp)
            m_fStartTimeHelp = Time.time - (m_fAnimTime - (Time.time - m_fStartTimeHelp));
        else
            m_fStartTimeHelp = Time.time;
        yBaseHelp = yBaseEndHelp;
        m_bIntroHelp = false;

        // Applied at once so the position updates this frame.
        UpdateHelp();
    }

    public void Start(bool bIntro = true)
    {
        // A bar still sliding out is brought back.
        if (m_bActive && !m_bExtro)
            return;

        m_bActive = true;
        m_bExtro = false;

        if (bIntro)
        {
            m_bIntro = true;
            m_bExtro = false;

            m_fStartTime = Time.time;

            yBase = yBaseBegin;
        }
        else
        {
            // Without intro the bar appears already in place.
            yBase = yBaseEnd;
        }
    }

    public void Stop(bool bExtro = true)
    {
        if (!m_bActive)
            return;

        scaleCompass = false;
        scaleGazette = false;
        scaleBack = false;

        if (bExtro)
        {
            m_bExtro = true;
            if (m_bIntro)
                m_fStartTime = Time.time - (m_fAnimTime - (Time.time - m_fStartTime));
            else
                m_fStartTime = Time.time;
            yBase = yBaseEnd;
            m_bIntro = false;
        }
        else
        {
            yBase = yBaseBegin;
            // Hides immediately with no slide.
            m_bActive = false;
            m_bExtro = false;
            m_bIntro = false;
        }

        Update();
    }

    /// <summary>
    /// Permet de bloquer l'interface
    /// </summary>
    /// <param name="bLock"> true ou false </param>
    public void Lock(bool bLock)
    {
        m_bLock = bLock;
    }

    /// <summary>
    /// Met à jour position des boutons
    /// </summary>
    public void Update()
    {
        UpdateHelp();

        if (m_bIntro)
        {
            if (Time.time - m_fStartTime < m_fAnimTime)
                yBase = yBaseBegin * (1 - ((Time.time - m_fStartTime) / m_fAnimTime));
            else
                m_bIntro = false;
        }
        else if (m_bExtro)
        {
            if (Time.time - m_fStartTime < m_fAnimTime)
                yBase = yBaseBegin * ((Time.time - m_fStartTime) / m_fAnimTime);
            else
            {
                m_bExtro = false;
                // The bar only deactivates once the extro has fully played.
                m_bActive = false;
            }
        }
        else
        {
            yBase = yBaseEnd;
        }
    }

    /// <summary>
    /// Met à jour position du bouton d'aide
    /// </summary>
    public void UpdateHelp()
    {
        if (m_bIntroHelp)
        {
            if (Time.time - m_fStartTimeHelp < m_fAnimTime)
                yBaseHelp = yBaseBeginHelp * (1 - ((Time.time - m_fStartTimeHelp) / m_fAnimTime));
            else
                m_bIntroHelp = false;
        }
        else if (m_bExtroHelp)
        {
            if (Time.time - m_fStartTimeHelp < m_fAnimTime)
                yBaseHelp = yBaseBeginHelp * ((Time.time - m_fStartTimeHelp) / m_fAnimTime);
            else
            {
                m_bExtroHelp = false;
                m_bHelp = false;
            }
        }
        else
        {
            yBaseHelp = yBaseEndHelp;
        }
    }

    /// <summary>
    /// Permet de changer le stage de l'HUD
    /// </summary>
    /// <param name="stage"> Stage courant </param>
    public void SetStage(Stage stage)
    {
        mStage = stage;
    }

    /// <summary>
    /// 1 = compass, 2 = gazette, 4 = back; other values only restart the timer. The sizes and
    /// center are shared, so the button focused last is the only one that pulses.
    /// </summary>
    public void SetButtonFocus(int buttonNumber){
        switch (buttonNumber)
        {
            case 1:
                scaleCompass = true;
                scaleGazette = scaleBack = false;
                maxHeightValue = compassRect.height*scaleValue;
                maxWidthValue = compassRect.width * scaleValue;
                minHeightValue = compassRect.height;
                minWidthValue = compassRect.width;
                centerScale = compassRect.center;
                break;
            case 2:
                scaleGazette = true;
                scaleCompass = scaleBack = false;
                maxHeightValue = gazetteRect.height * scaleValue;
                maxWidthValue = gazetteRect.width * scaleValue;
                minHeightValue = gazetteRect.height;
                minWidthValue = gazetteRect.width;
                centerScale = gazetteRect.center;
                break;
            case 4:
                scaleBack = true;
                scaleCompass = scaleGazette = false;
                maxHeightValue = backRect.height * scaleValue;
                maxWidthValue = backRect.width * scaleValue;
                minHeightValue = backRect.height;
                minWidthValue = backRect.width;
                centerScale = backRect.center;
                break;
        }
        startTime = Time.time;
    }
    private void SetButtonScale()
    {
        // If several flags are set, the last checked wins; back overrides gazette, which overrides
        // compass.
        Rect singleButtonRect = new Rect(0, 0, 0, 0);
        if (scaleCompass)
        {
            singleButtonRect = compassRect;
        }
        if (scaleGazette)
        {
            singleButtonRect = gazetteRect;
        }
        if (scaleBack)
        {
            singleButtonRect = backRect;
        }

        float delta = Time.time - startTime;
        float timer = delta / timeScale;

        // Alternating halves make the button pulse: grow for 0.5 s, then shrink.
        if (switchScale) timer = 1 - timer;

        if (delta >= 0f && delta <= timeScale)
        {
            singleButtonRect.height = Mathf.Lerp(minHeightValue, maxHeightValue, timer);
            singleButtonRect.width = Mathf.Lerp(minWidthValue, maxWidthValue, timer);
        }
        else
        {
            // Past the window the frame is left unscaled and the direction flips.
            switchScale = switchScale ? false : true;
            startTime = Time.time;
        }

        // Re-centered so growth happens around the original center.
        singleButtonRect.center = centerScale;

        if (scaleCompass) compassRect = singleButtonRect;
        if (scaleGazette) gazetteRect = singleButtonRect;
        if (scaleBack) backRect = singleButtonRect;
    }

    /// <summary>
    /// Active ou non l'HUD
    /// </summary>
    /// <param name="bDisable"> true pour désactiver et false pour activer </param>
    public void DisableAll(bool bDisable)
    {
        m_bDisableAll = bDisable;
    }

    /// <summary>
    /// Methode d'affichage de l'HUD
    /// </summary>
    public void OnGUI()
    {
        if (m_bDisableAll)
            return;

        Singleton<GUIManager>.Instance.BeginGUI();

        // Back button is drawn outside the m_bActive check, so it shows even with the bar hidden.
        if (m_bBackBT)
        {
            if (scaleBack)
                SetButtonScale();
            else
                backRect = new Rect(0f, Singleton<GUIManager>.Instance.OriginalHeight - 67, 149f, 47f);

            GUI.DrawTexture(backRect, texBack, ScaleMode.StretchToFill);
            // The click counts only if the tutorial allows the action; a null callback would throw
            // here.
            if (GUI.Button(backRect, string.Empty, new GUIStyle()) && TutoManager.Instance.DoAction("HUD_Back"))
            {
                if (!m_bLock)
                {
                    if (scaleBack)
                        scaleBack = false;

                    m_Callback();
                    Singleton<SoundManager>.Instance.PlaySound("Interface_Tic", false, 1f, 0f);
                }
            }
        }

        Singleton<GUIManager>.Instance.EndGUI();

        if (!m_bActive)
            return;

        Singleton<GUIManager>.Instance.BeginGUI();

        if (m_bHelp)
        {
            if (GUI.Button(new Rect(450, yBaseHelp, 58, 80), texHelp, new GUIStyle()) && TutoManager.Instance.DoAction("HUD_Help") && !mStage.IsInOption())
            {
                Singleton<SoundManager>.Instance.PlaySound("Interface_Menu_Bouton", false, 1f, 0.5f);
                mStage.OnHelpClick();
            }
        }

        Singleton<GUIManager>.Instance.EndGUI();

        if (numberVignette == 0)
        {
            isVignetteOn = false;
        }

        //GuiStyle
        GUIStyle style = new GUIStyle();//texte New
        style.fontSize = 20;
        style.normal.textColor = Color.white;

        GUIStyle vignettestyle = new GUIStyle();//chiffre vignette
        vignettestyle.fontSize = 15;
        vignettestyle.normal.textColor = Color.white;
        vignettestyle.fontStyle = FontStyle.Bold;

        GUIStyle nullstyle = new GUIStyle();//background
        nullstyle.alignment = TextAnchor.MiddleCenter;

        Singleton<GUIManager>.Instance.BeginGUI();

        // yBase moves the group vertically; 80 is the bar height.
        GUI.BeginGroup(new Rect(0, yBase, Singleton<GUIManager>.Instance.OriginalWidth, 80));//taille de la bar de menu
        //display bkg
            GUI.BeginGroup(new Rect(90, 0, 400, 80), texBKG, nullstyle);

                GUI.BeginGroup(new Rect(70, 0, 400, 68));//changer les dimension du background ici

                    if (scaleCompass || scaleGazette)
                        SetButtonScale();
                    else
                    {
                        // Sizes reset each frame when not pulsing, undoing any leftover scale.
                        compassRect  = new Rect(13f, 13f, 50f, 50f);
                        gazetteRect = new Rect(101f, 13f, 64f, 50f);
                    }

                //display touch button
                    Texture tmpTex = mCompassActive ? texCompass : texCompassOff;
                    GUI.color = mCompassActive ? mEnableColor : mDisableColor;
                    // A click on one button while the other pulses is ignored, and the groups still close.
                    if (GUI.Button(compassRect, tmpTex, new GUIStyle()) && mCompassActive && !m_bLock && TutoManager.Instance.DoAction("HUD_Compass") && !m_bExtro && !m_bIntro && !scaleGazette)
                    {
                        if (scaleCompass)
                            scaleCompass = false;

                        Singleton<SoundManager>.Instance.PlaySound("Interface_Menu_Bouton", false, 1f, 0.5f);
                        mStage.OnCompassClick();
                    }

                    tmpTex = mGazetteActive ? texGazette : texGazetteOff;
                    GUI.color = mGazetteActive ? mEnableColor : mDisableColor;
                    if (GUI.Button(gazetteRect, tmpTex, new GUIStyle()) && mGazetteActive && !m_bLock && TutoManager.Instance.DoAction("HUD_Gazette") && !m_bExtro && !m_bIntro && !scaleCompass)
                    {
                        if (scaleGazette)
                            scaleGazette = false;

                        Singleton<SoundManager>.Instance.PlaySound("Interface_Menu_Bouton", false, 1f, 0.5f);
                        mStage.OnGazetteClick();
                    }

                    GUI.color = mEnableColor;

                    if (isVignetteOn)
                    {
                        GUI.DrawTexture(new Rect(140, 10, 25, 25), texVignette);
                        GUI.Label(new Rect(143, 13, 25, 25), "+" + numberVignette, vignettestyle);
                    }

                    if (GUI.Button(optionsRect, texOptions, new GUIStyle()) && !m_bExtro && !m_bIntro)
                    {
                        Singleton<SoundManager>.Instance.PlaySound("Interface_Tic", false, 1f, 0f); 
                        mStage.OnOptionClick();
                    }

                GUI.EndGroup();
            GUI.EndGroup();
        GUI.EndGroup();

        
        //new gui
        if (isNewArticle || (isNewIng && !m_bExtro))
        {
            GUI.BeginGroup(new Rect(225, 90, 130, 50), texVignetteBKG);//main group
            // The timer only runs while the alert is drawn, so it pauses during an extro for
            // ingredients; it counts once a frame, on the repaint event.
            if (Event.current.type == EventType.Repaint)
                newTimer -= Time.deltaTime;
            GUI.color = new Color(1, 0.3764f, 0);
            GUI.Label(new Rect((isNewArticle ? 20 : 5), 0, 100f, 50f), "+1", style);
            GUI.color = Color.white;
            GUI.Label(new Rect((isNewArticle ? 50 : 35), 0, 100f, 50f), isNewArticle ? "article" : "ingredient", style);

            if (newTimer <= 0)
            {
                isNewArticle = false;
                isNewIng = false;
                newTimer = 3;

                if (queueList.Count > 0)
                {
                    // The next queued alert starts with a fresh 3 s timer.
                    if (queueList[0].ToString() == "ART")
                        isNewArticle = true;
                    else
                        isNewIng = true;
                    queueList.RemoveAt(0);
                }
            }

            GUI.EndGroup();
        }

        Singleton<GUIManager>.Instance.EndGUI();
    }//onGUI end

    /// <summary>
    /// Methode permettant d'ajouter la notification en cours à queueList
    /// </summary>
    private void SetInformationQueue()
    {
        // Pushes the alert currently shown so a new one can take over; the new alert shows first
        // and the older one is shown afterwards.
        if (isNewArticle || isNewIng)
            queueList.Add(isNewArticle ? "ART" : "ING");
    }

    /// <summary>
    /// Affiche le nombre de découverte faite
    /// </summary>
    /// <param name="isArticle"> Permet de savoir si c'est une article ou un ingrédient </param>
    /// <param name="isLoadToSaveFile"> Permet de savoir si les informations viennent d'une game save</param>
    public void SetInformationGazette(bool isArticle, bool isLoadToSaveFile = false, bool isNotNew = false)
    {
        // isNotNew skips everything, including the counter.
        if (isNotNew) 
            return;

        else if (!isLoadToSaveFile)
            SetInformationQueue();

        if (isArticle)
        {
            // Only articles feed the vignette counter; from a save the counter grows but no popup
            // is shown.
            numberVignette++;
            isVignetteOn = true;

            if (!isLoadToSaveFile)
                isNewArticle = true;
        }

        else
        {
            if (!isLoadToSaveFile)
                isNewIng = true;
        }
    }

    /// <summary>
    /// Affiche le nombre de découverte faite
    /// </summary>
    /// <param name="isArticle"> Permet de savoir si c'est une article ou un ingrédient </param>
    public void AddInformationGazette(bool isArticle)
    {
        SetInformationQueue();

        if (isArticle)
        {
            numberVignette++;
            isVignetteOn = true;
            isNewArticle = true;
        }

        else
        {
            isNewIng = true;
        }
    }
    /// <summary>
    /// Méthode permettant de décompter le nombre de vignettes affichées
    /// </summary>
    public void RemoveInformationGazette()
    {
        // Clamped at 0 so extra removals cannot go negative.
        numberVignette--;
        if (numberVignette <= 0)
        {
            numberVignette = 0;
            isVignetteOn = false;
        }
    }

    /// <summary>
    /// Méthode permettant de mettre à 0 le nombre de vignettes affichées
    /// </summary>
    public void ResetInformationGazette()
    {
        numberVignette = 0;
        isVignetteOn = false;
        // isNewIng and queued alerts are kept.
        isNewArticle = false;
    }

    /// <summary>
    /// Active ou désactive le bouton de la gazette (Uniquement current value)
    /// </summary>
    /// <param name="bActive"></param>
    public void SetGazetteActive(bool bActive)
    {
        mGazetteActive = bActive;
    }

    /// <summary>
    /// Active ou désactive le bouton du compass (Uniquement current value)
    /// </summary>
    /// <param name="bActive"></param>
    public void SetCompassActive(bool bActive)
    {
        mCompassActive = bActive;
    }

    /// <summary>
    /// Démarre l'affichage du bouton Back et de son action
    /// </summary>
    /// <param name="callBack"></param>
    public void StartBackButton(CallBackHUD callBack)
    {
        m_Callback = callBack;
        m_bBackBT = true;
    }

    /// <summary>
    /// Arrête l'affichage du bouton Back 
    /// </summary>
    public void StopBackButton()
    {
        m_Callback = null;
        m_bBackBT = false;
    }

    /// <summary>
    /// Set la variable m_bLock qui permet de bloquer le fonctionnement du bouton Back quand le jeu est en pause
    /// </summary>
    /// <param name="bPause"></param>
    public void PauseBackButton(bool bPause)
    {
        // Shares m_bLock with Lock and Pause, so any of them unlocks the others.
        m_bLock = bPause;
    }

    /// <summary>
    /// Pause ou non l'HUD
    /// </summary>
    /// <param name="bPause"> Pause ou non </param>
    public void Pause(bool bPause)
    {
        Lock(bPause);
    }
}
