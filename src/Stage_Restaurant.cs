/*
 * Runs a restaurant stage whose progress in m_iStep jumps between fixed values, with the Yeats and
 * Occhi objects switching between a normal and a bomb version. Picking up Vin lets Yeats give the
 * YeatsPetale dialogue, which saves step 25; the next level begin plays music and the acouvert
 * dialogue, and from step 26 the door opens the code minigame. The minigame end sets 48, which
 * saves 49 and changes camera, and reaching Camera02 at 49 chains a door sound, two cutscenes and
 * the Vivants dialogue that starts the riddle. After the riddle reward, using Caisse and Poivre
 * lets the exit popup end the chapter.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Stage_Restaurant : Stage
{
    private int m_iStep;
    private bool bWait;
    /// <summary>
    /// Set when the door launches the code minigame; it switches the Occhi_Code click to the help
    /// dialogue.
    /// </summary>
    private bool m_bDigicode;
    /// <summary>
    /// These character and pickup objects are refetched from fixed interactive slots on every
    /// SetStep call; the other methods use them, so SetStep has to have run first.
    /// </summary>
    private UnityEngine.GameObject YeatsNormal;
    private UnityEngine.GameObject YeatsBombe;
    private UnityEngine.GameObject OcchiNormal;
    private UnityEngine.GameObject OcchiBombe;
    private UnityEngine.GameObject Vin;
    private UnityEngine.GameObject Poivre;
    private UnityEngine.GameObject Weapon;
    private bool bVin;
    private bool bPoivre;
    /// <summary>
    /// Set by the riddle reward or by restoring step 75; it unlocks Caisse and, once Poivre is also
    /// held, the Sirenes line.
    /// </summary>
    private bool bRiddle;
    /// <summary>
    /// Makes the Sirenes monologue play only once.
    /// </summary>
    private bool bExit;
    /// <summary>
    /// Set when Caisse is used after the riddle; together with bPoivre, it lets Exit open its
    /// popup.
    /// </summary>
    private bool bCaisse;

    public Stage_Restaurant(Chapter chap) :
        base(chap)
    {
        m_strLevel = "Restaurant";
        m_strName = "Restaurant";
        m_strLevelMG = "DigicodeGame";
        m_iPageGazette = 2;

        m_strAmbienceSFX = "Chap2_restaurant1_Ambiance";
        m_strAmbienceMusic = string.Empty;
        m_aSoundsDelayed = new string[0];

        m_aCutscene = new string[5];
        m_aCutscene[0] = "ACT_Chap2_Act2";
        m_aCutscene[1] = "ACT_Chap2_Act1";
        m_aCutscene[2] = "CUT_Chap2_Incursion2";
        m_aCutscene[3] = "ACT_Chap2_Act4";
        m_aCutscene[4] = "ACT_Chap2_Act5";

        m_aRiddle = new string[1];
        m_aRiddle[0] = m_strName;

        m_aDialog = new string[18];
        m_aDialog[0]= "DIALinGame_Chap2_YeatsInvotory";//visite carriole yeats faim
        m_aDialog[1]= "DIALinGame_Chap2_YeatsPasMaintenant";//yeats petale mica interessant allez au resto
        m_aDialog[2]= "DIALinGame_Chap2_Occhi_wait";//occhi ne peut pas intervenir (chat)
        m_aDialog[3]= "DIALmonologue_Chap2_Armes";//monologue en regardant les flingues
        m_aDialog[4]= "DIALmonologue_Chap2_porteblindee";//impossible de rentre avant de trouver
        m_aDialog[5]= "DIALinGame_Chap2_YeatsPetale";//yeats reprend des petales 
        m_aDialog[6]= "DIAL_Chap2_acouvert";//Ultimateur et remarques couvert 
        m_aDialog[7]= "DIALingame_Chap2_Armes2";//regarde ultimateur yeats pr√©cise l'utilit√© des armes
        m_aDialog[8]= "DIALmonologue_Chap2_porteblindee2";//arme trouv√© et dialogue porte blind√©
        m_aDialog[9]= "DIALingame_Chap2_Occhi_acouvert";//parler a l'occhi (venez par ici)
        m_aDialog[10] = "DIAL_Chap2_Vivants";//lezarde dans le plafond de toile discussion
        m_aDialog[11] = "Trigger_Chap2_fenetreOFF";//toucher fenetre √† travers la toile
        m_aDialog[12] = "DIALmonologue_Chap2_Sirenes";//sirenes police
        m_aDialog[13] = "DIALmonologue_Chap2_Occhi_Siffle";//monologue de yeats se r√©gale toujours lui
        m_aDialog[14] = "DIALmonologue_Caisse_OFF";
        m_aDialog[15] = "DIALmonologue_Caisse_ON";
        m_aDialog[16] = "DIALmonologue_NoExit";
        m_aDialog[17] = "DIALinGame_Chap2_Occhi_Help";
    }

    protected override int[] GetTriggers()
    {
        // Six slots are returned, but only slot 0 (Vin) and slot 1 (Poivre) are filled; the rest
        // stay 0.
        int[] triggers = new int[6];
        triggers[0] = (bVin == true)?1:0;
        triggers[1] = (bPoivre == true)?1:0;
        return triggers;
    }

    protected override void SetTriggers(int[] triggers)
    {
        if (triggers == null)
        {
            return;
        }

        bVin = (triggers[0] == 1);
        bPoivre = (triggers[1] == 1);

        // Vin and Poivre are filled by SetStep, so these removals rely on it having run before the
        // triggers are restored.
        if (bVin == true)
        {
            m_Level.RemoveInteractiveObject(Vin);
        }
        if (bPoivre == true)
        {
            m_Level.RemoveInteractiveObject(Poivre);
        }
    }

	protected override void SetStep(int iStep)
	{
        YeatsNormal = m_Level.GetInteractiveObject(2);
        OcchiNormal = m_Level.GetInteractiveObject(1);

        YeatsBombe = m_Level.GetInteractiveObject(3);
        OcchiBombe = m_Level.GetInteractiveObject(0);

        Vin = m_Level.GetInteractiveObject(4);
        Poivre = m_Level.GetInteractiveObject(5);
        Weapon = m_Level.GetInteractiveObject(6);

        // Only the saved resume points set visibility: 0 shows the normal pair, 25 the bomb pair,
        // and 49 and 75 hide all four, with 75 also marking the riddle done. Other values change
        // no visibility here.
        switch (iStep)
        {
            case 0:
                YeatsNormal.SetActive(true);
                OcchiNormal.SetActive(true);
                YeatsBombe.SetActive(false);
                OcchiBombe.SetActive(false);
                break;
            case 25:
                YeatsNormal.SetActive(false);
                OcchiNormal.SetActive(false);
                YeatsBombe.SetActive(true);
                OcchiBombe.SetActive(true);
                break;
            case 49:
                YeatsNormal.SetActive(false);
                OcchiNormal.SetActive(false);
                YeatsBombe.SetActive(false);
                OcchiBombe.SetActive(false);
                break;
            case 75:
                YeatsNormal.SetActive(false);
                OcchiNormal.SetActive(false);
                YeatsBombe.SetActive(false);
                OcchiBombe.SetActive(false);
                bRiddle = true;
                break;
        }
		m_iStep = iStep;
	}

    public override void Play()
    {
        Singleton<SoundManager>.Instance.PlaySound("Chap2_restaurant2_Ambiance", true, 0.0f, 0.0f);
		base.Play();
		m_Level.SetScrollLock(true);
		// A resumed step above 48 is past the step 48 branch of OnLevelBegin that changes camera,
		// so the camera is switched at once here instead.
		if(m_iStep >48)
		{m_Level.ChangeCameraImmediate();}
        if (m_iStep == 0)
        {
            // At step 0, clicks are ignored and the HUD is stopped until LaunchDialog0 runs three
            // seconds later.
            bWait = true;
            WaitAndDo(3.0f, LaunchDialog0);
        }
        else
        {
            bWait = false;
        }
        LaunchLevel();
    }

    protected override void OnLevelBegin()
    {
        if (bWait == true)
        {
            Singleton<HUDManager>.Instance.Stop(true);
        }
        // Each branch moves the step off its trigger value, so a repeated level begin does not
        // replay the same music, dialogue or cutscene.
        if (m_iStep == 25)
        {
            PlayAmbiance1();
            LaunchDialogInGame(m_aDialog[6]);
            m_iStep = 26;
        }
        if (m_iStep == 48)
        {
            // Step 49 is saved before the camera change, so a reload resumes with all four
            // characters hidden and, through Play, the camera already switched.
            Save(49);
            m_Level.ChangeCamera();
            m_iStep = 49;
        }
        if (m_iStep == 53)
        {
            LaunchCutscene(m_aCutscene[2],true);
            m_iStep = 54;
        }
        if (m_iStep == 55)
        {
            PlayAmbiance2();
            LaunchDialog(m_aDialog[10]);
            m_iStep = 60;
        }
        if (m_iStep == 74)
        {
            // 75 is saved rather than 74, so a reload goes through SetStep case 75, which hides
            // the characters and restores bRiddle.
            Save(75);
            m_iStep = 75;
        }
        if (bRiddle == true && bPoivre == true && bExit == false)
        {
            LaunchDialogInGame(m_aDialog[12]);
            bExit = true;
        }
    }

    public void ChangeToBombState()
    {
        YeatsNormal.SetActive(false);
        OcchiNormal.SetActive(false);
        YeatsBombe.SetActive(true);
        OcchiBombe.SetActive(true);
    }

    void  LaunchDialog0()
    {
        LaunchDialogInGame(m_aDialog[0]);
        m_iStep = 1;
        bWait = false;

    }

    protected override void OnDialogEnd(string strDialog)
    {
        switch (strDialog)
        {
            // Puts the bomb versions of Yeats and Occhi in place, the same state SetStep restores
            // for step 25.
            case "DIAL_Chap2_acouvert":
                ChangeToBombState();
                break;
            case "DIAL_Chap2_Vivants":
                // The stage's own riddle starts only after this dialogue, which is launched at
                // step 55.
                Singleton<RiddleManager>.Instance.StartRiddle(m_strName);
                break;
        }
        StopDialog(strDialog);
    }
    
    void PlayAmbiance1()
    {
        m_strAmbienceMusic = "Chap2_Restaurant1_Musique";
        PlayAmbiance(false, true, 0.0f, 1.0f);
    }

    void PlayAmbiance2()
    {
        m_strAmbienceMusic = "Chap2_Restaurant2_Musique";
        PlayAmbiance(false, true, 1.5f, 1.0f);
    }

    protected override void OnDialogInGameEnd(string strDialog)
    {
        switch (strDialog)
        {
            //---
            case "DIALinGame_Chap2_YeatsInvotory":
                bWait = false;
                break;
            case "DIALinGame_Chap2_YeatsPetale":
                // Saving 25 lets a reload show the bomb versions through SetStep, and the next
                // level begin then plays the acouvert dialogue.
                m_iStep = 25;
                Save(25);
                break;
        }
        StopDialogInGame(strDialog);
    }

    protected override void OnCutsceneEnd (string strCutscene)
    {
        switch (strCutscene)
        {
            case "ACT_Chap2_Act1":
                // 53 makes the next level begin launch the incursion cutscene.
                m_iStep = 53;
                StopCutscene(strCutscene, this.Level, false);
            break;

            case "CUT_Chap2_Incursion2":
                // 55 makes the next level begin start the second music and the Vivants dialogue
                // that leads into the riddle.
                m_iStep = 55;
                StopCutscene(strCutscene, this.Level, true);
            break;
        }
    }
    protected override void OnCutsceneMessage (string strCutscene, string strMessage)
    {
        if (strMessage == "Bomb")
        {
            ChangeToBombState();
        }
    }

    public override void OnInteractiveObjectClick(UnityEngine.GameObject objClick)
    {
        // No object responds while the opening wait at step 0 is pending.
        if (bWait == true)
        {
            return;
        }

        switch (objClick.name)
        {
            //--------------
            //TABLEAU COMPTE YEATS
            case "Yeats_Counting":
                // The Vin pickup decides Yeats's line: with it, the YeatsPetale dialogue plays and
                // its end saves step 25.
                if (bVin == true)
                {
                    LaunchDialogInGame(m_aDialog[5]);
                }
                else
                {
                    LaunchDialogInGame(m_aDialog[1]);
                }
                break;

            //--------------
            //TABLEAU (YEATS) POINTE UNE ARME PAR TERRE
            case "Yeats_Sol":
                LaunchDialogInGame(m_aDialog[7]);
                break;
            //--------------
            //TABLEAU OCCHI REMISE
            case "Occhi_Remise":
                LaunchDialogInGame(m_aDialog[2]);
                break;
            //--------------
            //TABLEAU OCCHI CODE
            case "Occhi_Code":
                if (m_bDigicode == false)
                {
                    LaunchDialogInGame(m_aDialog[9]);
                }
				else
				{
					LaunchDialogInGame(m_aDialog[17]);
				}
                break;

            //-------------
            //CHAMP DE FLEUR
            case "Vin":
                Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_VIN, true);
                Singleton<GazetteManager>.Instance.UnLockArticle(2, 5, true);
                Singleton<GazetteManager>.Instance.UnLockArticle(7, 2, true);
                Vin.SetActive(false);
                bVin = true;
                break;

            //-------------
            //CHAMP EPICE
            case "Poivre":
                Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_POIVRE_LONG, true);
                Poivre.SetActive(false);
                bPoivre = true;
                // Rerunning the level-begin checks lets the Sirenes line fire at once when the
                // riddle is already done.
                OnLevelBegin();
                break;

            //-----------
            //OBJET SUR SOL
            case "Weapon":
                LaunchDialogInGame(m_aDialog[3]);
                Weapon.SetActive(false);
                break;
            //-----------
            //PORTE BLINDEE
            case "Door":
                // Before step 26, while the acouvert dialogue has not yet been reached, the door
                // only gives the porteblindee monologue.
                if (m_iStep < 26)
                {
                    LaunchDialogInGame(m_aDialog[4]);
                }
                else
                {
                    m_bDigicode = true;
                    LaunchMinigame();
                }
                break;

            case "Caisse":
                if (bRiddle == true)
                {
                    bCaisse = true;
                    LaunchDialogInGame(m_aDialog[15]);
                    Singleton<SoundManager>.Instance.PlaySound("Chap2_Restaurant2_SFX_CaisseEnregistreuse", false, 1.0f, 0.0f);
                    objClick.SetActive(false);
                }
                else
                {
                    LaunchDialogInGame(m_aDialog[14]);
                }
                break;

            case "Exit":
                // Both Caisse and Poivre are required; otherwise the NoExit monologue plays.
                if (bCaisse == true && bPoivre == true)
                {
                    Singleton<SoundManager>.Instance.PlaySound("Chap2_restaurant2_SFX_Whistle", false, 1.0f, 0.0f);
                    LaunchPopupYesNo("CIV_Restaurant_Exit");
                    
                }
                else
                {
                    LaunchDialogInGame(m_aDialog[16]);
                }
                break;
        }
    }

    public override void OnMinigameEnd(string strLevelMG)
    {
        // 48 is handled on the next level begin, which saves 49 and changes the camera.
        m_iStep = 48;
        StopMinigame();
    }

    public override void OnChangeCamera(string strCamera)
    {
        // Every camera change crossfades the effects ambience: it is muted, its name is set for
        // the new view, then it is unmuted. Camera02 uses the second restaurant ambience and any
        // other camera the first.
        if (strCamera == "Camera02")
        {
            MuteAmbiance(true,false,1.5f);
            m_strAmbienceSFX = "Chap2_restaurant2_Ambiance";
            UnmuteAmbiance(true, false, 1.5f);
        }
        else
        {
          MuteAmbiance(true,false,1.5f);
            m_strAmbienceSFX = "Chap2_restaurant1_Ambiance";
            UnmuteAmbiance(true, false, 1.5f);
        }
        
        // This runs only on the first arrival at Camera02 after the minigame; moving to 50 stops
        // it repeating, and the cutscene starts one second after the door sound.
        if (strCamera == "Camera02" && m_iStep == 49)
        {
            m_iStep = 50;
            MuteAmbiance(false,true,1.5f);
            Singleton<SoundManager>.Instance.PlaySound("Chap2_Restaurant2_SFX_DoorClose", false, 1.0f, 0.0f);
            WaitAndDo(1.0f, LaunchCutscene2);
        }
    }

    protected override void OnHUDEnd(string strName, int iAnswer)
    {
        // An answer of 0, as from the exit yes/no popup, advances the chapter; the HUD is closed
        // in every case.
        if (iAnswer == 0)
        {
            m_Chapter.Next(true);
        }
        StopHUD(strName);
    }
    void LaunchCutscene2()
    {
        LaunchCutscene(m_aCutscene[1], false);
        // 51 marks the cutscene as running; its end in OnCutsceneEnd sets 53.
        m_iStep = 51;
    }

    public override void OnGetObject(string strName)
    {
        // Step 74 becomes a saved 75 on the next level begin.
        bRiddle = true;
        m_iStep = 74;
        Singleton<GazetteManager>.Instance.UnLockArticle(2, 10, true);
        Singleton<GazetteManager>.Instance.UnLockArticle(7, 4, true);
    }
}//class
