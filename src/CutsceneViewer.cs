/*
 * Runs a cutscene browser as two states. Menu draws buttons for five chapters and the gazette, and
 * Game runs a GameSession on the chosen CutsceneViewer stage until it stops, then returns to Menu.
 * No menu scene or resources are loaded or unloaded in between. The stage id passes from Menu to
 * Game through m_strStage, and each frame the shared managers update before the current state.
 * During Game, function keys change the time scale or log the screen size.
 */
using UnityEngine;

public class CutsceneViewer : StateGraphMB 
{
    #region Attributes
    SceneManager scnMng;
    ResManager resMng;
    FontManager fontMng;
    SoundManager soundMng;
    FadeManager fadeMng;
    PopupManager popupMng;

    // States
    StateMB Menu;
    StateMB Game;

    public Texture texBlack;
    public Texture tex;
	public GUIStyle styleBT;
	public GUIStyle styleBTDev;

    float butWidth;
    float butHeight;

    GameSession gameSession;
    protected string m_strStage = "";
    bool m_LeftMenu = true;
	float m_fStartTime;
    bool swithMenu = true;
    #endregion

    protected override void OnStart()
    {
        // Button size is one fifth of GUIManager's original width and one tenth of its original
        // height, which the layout below is built on.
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

        Singleton<LoadingManager>.Instance.Load();

        // Create
        Menu = new StateMB(this, "Menu", StateMenuBegin, StateMenuUpdate, StateMenuEnd, StateMenuGUI);
        Game = new StateMB(this, "Game", StateGameBegin, StateGameUpdate, StateGameEnd, StateGameGUI);

        // Starts straight in Menu, because this menu draws only immediate-mode buttons and needs
        // no scene or resources loaded.
        ChangeState(Menu);
    }

    protected override void OnUpdate()
    {
        // Update
        soundMng.Update();
        // Managers advance before the state, so the session's update sees their progress from this
        // frame.
        resMng.Update();
        scnMng.Update();
        popupMng.Update();

        // Update State
        base.OnUpdate();
    }

    public override void OnGUI()
    {
        // Fade and popups are drawn after the state's GUI so they appear on top.
        base.OnGUI();
        fadeMng.OnGUI();
        popupMng.OnGUI();
    }

#region StateMethod
    private void StateMenuBegin()
    {
        // Clears the id on each return from a session, so no earlier choice carries over.
        m_strStage = "";
    }

    private void StateMenuUpdate()
    {
    }
    
    private void StateMenuEnd()
    {
    }

    private void StateMenuGUI()
    {
        GUIStyle baseStyle = new GUIStyle();
        baseStyle.alignment = TextAnchor.MiddleCenter;
        baseStyle.normal.textColor = Color.white;
        baseStyle.fontSize = 30;

        // The backdrop is drawn in real screen pixels. The label and buttons below are positioned
        // in OriginalWidth by OriginalHeight units between BeginGUI and EndGUI.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texBlack);

        Singleton<GUIManager>.Instance.BeginGUI();

        // The title and six buttons share one column at OriginalWidth/2 minus 150. With an
        // original height of 800 and butHeight 80, the rows fall at y 80, 180, 270, 360, 450, 540
        // and 640.
        GUI.Label(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +200), butWidth, butHeight), "CUTSCENES", baseStyle);
        
        // Each button sets a CutsceneViewer stage id and goes directly to Game.
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +100), butWidth, butHeight), "Chapitre1", styleBTDev))       
        {
            m_strStage = "CutsceneViewer_Chap1";
            ChangeState(Game);
        }
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight*1.5f +10), butWidth, butHeight), "Chapitre2", styleBTDev))       
        {
            m_strStage = "CutsceneViewer_Chap2";
            ChangeState(Game);
        }
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 - (butHeight/2), butWidth, butHeight), "Chapitre3", styleBTDev))       
        {
            m_strStage = "CutsceneViewer_Chap3";
            ChangeState(Game);
        }
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+10), butWidth, butHeight), "Chapitre4", styleBTDev))       
        {
            m_strStage = "CutsceneViewer_Chap4";
            ChangeState(Game);
        }
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+100), butWidth, butHeight), "Chapitre5", styleBTDev))       
        {
            m_strStage = "CutsceneViewer_Chap5";
            ChangeState(Game);
        }
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 150, Singleton<GUIManager>.Instance.OriginalHeight / 2 + (butHeight/2+200), butWidth, butHeight), "Gazette", styleBTDev))       
        {
            m_strStage = "CutsceneViewer_Gazette";
            ChangeState(Game);
        }

        Singleton<GUIManager>.Instance.EndGUI();
    }


    private void StateGameBegin()
    {
        // On démarre une session de gameplay
        gameSession = new GameSession();
        // A new session is built every time Game begins and launched on the id chosen in the menu.
        gameSession.Launch(m_strStage);
    }

    private void StateGameUpdate()
    {
        // The keys are read only while in Game, before the session updates.
        CheatCode();

        gameSession.Update();

        // Returns to Menu when the session stops; StateMenuBegin then clears the id.
        if (gameSession.IsStopped())
        {
            ChangeState(Menu);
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
        // F3 restores a time scale of 1. F4 sets it to 30, so anything driven by scaled time runs
        // thirty times faster.
        if (Input.GetKeyDown(KeyCode.F3))
            Time.timeScale = 1;

        if (Input.GetKeyDown(KeyCode.F4))
            Time.timeScale = 30;

        // F2 writes the current screen size in pixels to the log.
        if (Input.GetKeyDown(KeyCode.F2))
        {
            Debug.Log("W : " + Screen.width + "  H : " + Screen.height);
        }
    }
}
