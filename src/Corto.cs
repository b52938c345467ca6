/*
 * Runs the game's top-level flow as a loop of four states. LoadMenu loads the Menu resources and
 * the ITitle scene. Menu waits for the title screen to finish and turns its answer into a stage
 * id. UnloadMenu frees the menu, and Game runs a GameSession on that stage until it stops, which
 * leads back to LoadMenu. The chosen stage passes from Menu to Game through m_strStage, and the
 * title component m_Title is only held from the end of LoadMenu to the end of UnloadMenu. Each
 * frame the shared managers update before the current state does.
 */
using System.Collections.Generic;
using UnityEngine;

public class Corto : StateGraphMB 
{
    #region Attributes
    /// <summary>
    /// Cached singleton instances, assigned in OnStart and driven every frame from OnUpdate and
    /// OnGUI.
    /// </summary>
    SceneManager    scnMng;
    ResManager      resMng;
    FontManager     fontMng;
    SoundManager    soundMng;
    FadeManager     fadeMng;
    PopupManager    popupMng;

    // States
    StateMB         Menu;
    StateMB         Game;
    StateMB         LoadMenu;
    StateMB         UnloadMenu;

    /// <summary>
    /// Full-screen black texture, handed to the fade manager in OnStart and drawn behind the stage
    /// picker.
    /// </summary>
    public Texture texBlack;
    public GUIStyle styleBT;
    /// <summary>
    /// Style used by every button in the stage picker.
    /// </summary>
    public GUIStyle styleBTDev;

    /// <summary>
    /// Picker button size: one fifth of GUIManager's OriginalWidth and one tenth of its
    /// OriginalHeight, so 1000 by 800 gives buttons 200 wide and 80 high.
    /// </summary>
    float           butWidth;
    float           butHeight;

    GameSession     gameSession;
    /// <summary>
    /// Stage id handed to GameSession.Launch. It is reset to empty each time Menu begins, and empty
    /// is also what both Continue choices pass.
    /// </summary>
    protected string m_strStage = "";
    /// <summary>
    /// Selects the picker page: true shows chapters 1 and 2, false shows chapters 3 to 5. The Suite
    /// button flips it.
    /// </summary>
    bool            m_LeftMenu = true;
	float m_fStartTime;
    /// <summary>
    /// When true, Menu skips the title animation and StateMenuGUI draws the stage picker. When
    /// false, StateMenuGUI draws nothing.
    /// </summary>
    bool swithMenu;

    /// <summary>
    /// Title screen component, found by object name in StateLoadMenuEnd and cleared in
    /// StateUnloadMenuEnd, so the Menu state methods can rely on it.
    /// </summary>
    ITitle m_Title;
    #endregion

    protected override void OnStart()
    {
        // Keeps the device screen from dimming or locking while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        butWidth = Singleton<GUIManager>.Instance.OriginalWidth / 5;
        butHeight = Singleton<GUIManager>.Instance.OriginalHeight / 10;

        // Managers
        scnMng = Singleton<SceneManager>.Instance;
        resMng = Singleton<ResManager>.Instance;
        soundMng = Singleton<SoundManager>.Instance;
        fadeMng = Singleton<FadeManager>.Instance;
        fadeMng.Initialize(texBlack);
        fontMng = Singleton<FontManager>.Instance;
        fontMng.Load();

        popupMng = Singleton<PopupManager>.Instance;
        popupMng.Load();

        // LoadingManager is loaded here; StateLoadMenuEnd later calls Stop(false) on it once the
        // title is found.
        Singleton<LoadingManager>.Instance.Load();

        // Create
        LoadMenu = new StateMB(this, "LoadMenu", StateLoadMenuBegin, StateLoadMenuUpdate, StateLoadMenuEnd, null);
        UnloadMenu = new StateMB(this, "UnloadMenu", StateUnloadMenuBegin, StateUnloadMenuUpdate, StateUnloadMenuEnd, null);
        Menu = new StateMB(this, "Menu", StateMenuBegin, StateMenuUpdate, StateMenuEnd, StateMenuGUI);
        Game = new StateMB(this, "Game", StateGameBegin, StateGameUpdate, StateGameEnd, StateGameGUI);

        // The game opens on the menu-loading state rather than on Menu, because Menu needs
        // m_Title, which only exists once the title scene is loaded.
        ChangeState(LoadMenu);
    }

    protected override void OnUpdate()
    {
        // Update
        soundMng.Update();
        // Managers advance before the state update below, so a state's load or unload check sees
        // this frame's progress.
        resMng.Update();
        scnMng.Update();
        popupMng.Update();

        // Update State
        base.OnUpdate();
    }

    public override void OnGUI()
    {
        // The state's GUI is drawn first and the fade overlay and popups after it, so in
        // immediate-mode GUI they appear on top.
        base.OnGUI();
        fadeMng.OnGUI();
        popupMng.OnGUI();
    }

#region StateMethod

    private void StateLoadMenuBegin()
    {
        // Starts both loads; StateLoadMenuUpdate polls them every frame.
        Singleton<ResManager>.Instance.Load("Menu");
        Singleton<SceneManager>.Instance.LoadScene("ITitle", true);
    }

    private void StateLoadMenuUpdate()
    {
        // Menu is entered only when both the Menu resources and the ITitle scene report loaded,
        // because StateLoadMenuEnd looks up the ITitle object that Menu then uses.
        if (Singleton<ResManager>.Instance.IsLoaded("Menu") && Singleton<SceneManager>.Instance.IsSceneLoaded("ITitle"))
            ChangeState(Menu);
    }

    private void StateLoadMenuEnd()
    {
        // Registers the Menu text set; StateUnloadMenuEnd removes it with the same arguments.
        Singleton<TextManager>.Instance.Add("Menu", "");

        // On récupère la référence
        m_Title = GameObject.Find("ITitle").GetComponent<ITitle>();

        Singleton<LoadingManager>.Instance.Stop(false);
    }



    private void StateUnloadMenuBegin()
    {
        // Releases the title scene and the Menu resources that StateLoadMenuBegin loaded.
        Singleton<SceneManager>.Instance.UnloadScene("ITitle");
        Singleton<ResManager>.Instance.Unload("Menu");
    }

    private void StateUnloadMenuUpdate()
    {
        // The state moves on once the Menu resources report unloaded; this check reads only
        // ResManager.
        if (Singleton<ResManager>.Instance.IsUnloaded("Menu"))
            ChangeState(Game);
    }

    private void StateUnloadMenuEnd()
    {
        // On supprime la référence
        m_Title = null;

        Singleton<TextManager>.Instance.Remove("Menu", "");
    }


    private void StateMenuBegin()
    {
        // Clears the stage chosen on the previous pass, so an answer that sets nothing leaves it
        // empty.
        m_strStage = "";

        // Play animation
        if (!swithMenu)
            m_Title.Play();

        // Multi-touch is off while the menu is up and is restored in StateMenuEnd.
        Input.multiTouchEnabled = false;
    }
    
    private void StateMenuUpdate()
    {
        // On verifie si le menu est fini
        if (m_Title.IsStopped())
        {
			// Maps the title's answer to a stage id: New starts at Intro, Continue passes an empty
			// id and Credits plays Generique. Quit returns without any state change. An answer not
			// listed here keeps the empty id and still moves on.
			switch(m_Title.Answer)
			{
			case ETitleAnswer.ITITLE_NEW:
                m_strStage = "Intro";
				break;
			case ETitleAnswer.ITITLE_CONTINUE:
                m_strStage = "";
				break;
			case ETitleAnswer.ITITLE_CREDITS:
                m_strStage = "Generique";
				break;
			case ETitleAnswer.ITITLE_QUIT:
				Application.Quit();
                return;
			}

			// Every answer except Quit goes through UnloadMenu before Game, so the title scene and
			// menu resources are freed first.
			ChangeState(UnloadMenu);
        }
    }
    
    private void StateMenuEnd()
    {
        Input.multiTouchEnabled = true;
    }

    private void StateMenuGUI()
    {
        if (!swithMenu)
            return;

        // A fresh style is built on each GUI call for the chapter labels: white text, centred,
        // size 30.
        GUIStyle baseStyle = new GUIStyle();
        baseStyle.alignment = TextAnchor.MiddleCenter;
        baseStyle.normal.textColor = Color.white;
        baseStyle.fontSize = 30;

        // The black backdrop is drawn in real screen pixels before BeginGUI. Everything between
        // BeginGUI and EndGUI is placed in OriginalWidth by OriginalHeight units.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texBlack);

        Singleton<GUIManager>.Instance.BeginGUI();

        // Suite sits in the bottom-right corner and swaps between the two picker pages.
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth - 60, Singleton<GUIManager>.Instance.OriginalHeight - 40, 60, 40), "Suite", styleBTDev))
            m_LeftMenu = !m_LeftMenu;

        if (m_LeftMenu)
        {
            // Every picker button stores a stage id and enters UnloadMenu. The id is not always
            // the caption: Librairie loads Libreria, and the Canot buttons load Canot4, Canot,
            // Canot2 or Canot3 depending on the chapter.
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth - 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 - butHeight - 50, butWidth, butHeight), "Continuer", styleBTDev))       
            {
                m_strStage = "";
                ChangeState(UnloadMenu);
            }
            
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth - 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 - 40, butWidth, butHeight), "Nouvelle Partie", styleBTDev))       
            {
                m_strStage = "Intro";
                ChangeState(UnloadMenu);
            }

            // Columns sit at OriginalWidth/2 minus butWidth minus 250, minus 150, and plus 150.
            // With 1000 by 800 and 200 by 80 buttons, those are x 50, 350 and 650. The rows are y
            // 80 for the label, then 180, 270, 360 and 450 for the buttons.
            GUI.Label(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +200), butWidth, butHeight), "Chapitre 1", baseStyle);
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +100), butWidth, butHeight), "Introduction", styleBTDev))       
            {
                m_strStage = "Intro";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +10), butWidth, butHeight), "Cafe", styleBTDev))       
            {
                m_strStage = "Cafe";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight/2), butWidth, butHeight), "Librairie", styleBTDev))       
            {
                m_strStage = "Libreria";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+10), butWidth, butHeight), "Cimetiere", styleBTDev))       
            {
                m_strStage = "Cimetiere";
                ChangeState(UnloadMenu);
            }

            GUI.Label(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +200), butWidth, butHeight), "Chapitre 2", baseStyle);
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +100), butWidth, butHeight), "Canot", styleBTDev))       
            {
                m_strStage = "Canot4";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +10), butWidth, butHeight), "SanErasmo", styleBTDev))       
            {
                m_strStage = "SanErasmo";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight/2), butWidth, butHeight), "Restaurant", styleBTDev))       
            {
                m_strStage = "Restaurant";
                ChangeState(UnloadMenu);
            }
        }
        else
        {
            // The second page shows chapters 3 to 5 in the same three columns and the same rows as
            // the first page.
            GUI.Label(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth- 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +200), butWidth, butHeight), "Chapitre 3", baseStyle);
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth- 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +100), butWidth, butHeight), "Canot", styleBTDev))       
            {
                m_strStage = "Canot";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth- 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +10), butWidth, butHeight), "Pharmacie", styleBTDev))       
            {
                m_strStage = "Pharmacie";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth- 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight/2), butWidth, butHeight), "Ruelle", styleBTDev))       
            {
                m_strStage = "Ruelle";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - butWidth- 250, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+10), butWidth, butHeight), "Ghetto", styleBTDev))       
            {
                m_strStage = "Ghetto";
                ChangeState(UnloadMenu);
            }

            GUI.Label(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +200), butWidth, butHeight), "Chapitre 4", baseStyle);
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +100), butWidth, butHeight), "Canot", styleBTDev))       
            {
                m_strStage = "Canot2";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +10), butWidth, butHeight), "Arsenal", styleBTDev))       
            {
                m_strStage = "Arsenal";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight/2), butWidth, butHeight), "Ile Moine", styleBTDev))       
            {
                m_strStage = "Ile_Moine";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+10), butWidth, butHeight), "Arsenal 2", styleBTDev))       
            {
                m_strStage = "Arsenal2";
                ChangeState(UnloadMenu);
            }

            GUI.Label(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +200), butWidth, butHeight), "Chapitre 5", baseStyle);
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +100), butWidth, butHeight), "Canot", styleBTDev))       
            {
                m_strStage = "Canot3";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +10), butWidth, butHeight), "Maison", styleBTDev))       
            {
                m_strStage = "Maison";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight/2), butWidth, butHeight), "Cour", styleBTDev))       
            {
                m_strStage = "Cour";
                ChangeState(UnloadMenu);
            }
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+10), butWidth, butHeight), "Cour2", styleBTDev))       
            {
                m_strStage = "Cour2";
                ChangeState(UnloadMenu);
            }
            // Only chapter 5 has a fifth row, at OriginalHeight/2 plus butHeight/2 plus 100, which
            // is y 540 at a height of 800.
            if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+100), butWidth, butHeight), "Cour3", styleBTDev))       
            {
                m_strStage = "Cour3";
                ChangeState(UnloadMenu);
            }
        }

        Singleton<GUIManager>.Instance.EndGUI();
    }


    private void StateGameBegin()
    {
        // On démarre une session de gameplay
        gameSession = new GameSession();
        // A fresh GameSession is created on each entry to Game and launched on the stage chosen in
        // Menu.
        gameSession.Launch(m_strStage);
    }

    private void StateGameUpdate()
    {
        CheatCode();

        gameSession.Update();

        // When the session stops, the menu is loaded again from scratch, because UnloadMenu freed
        // it.
        if (gameSession.IsStopped())
        {
            ChangeState(LoadMenu);
        }
    }
    
    private void StateGameEnd()
    {
    }

    private void StateGameGUI()
    {
        gameSession.OnGUI();
    }

#endregion

    private void CheatCode()
    {
    }
}
