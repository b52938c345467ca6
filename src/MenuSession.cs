/*
 * Draws the title menu as a small state machine. Launch passes through Loading straight to Playing
 * on the next Update, and Playing's GUI callback draws the background and the buttons every frame.
 * Clicking New Game or Continue records the choice in isClicked and m_strStage for other code to
 * read. Stop clears isClicked and moves to Unloading, whose end stops the loading screen.
 */
using UnityEngine;

public class MenuSession : StateGraph
{
    protected State Loading;
    protected State Playing;
    protected State Unloading;

    // Main background of this UI page
    public Texture texMenu;
    
    private float butWidth, butHeight;
    /// <summary>
    /// Set by the New Game and Continue buttons and cleared only by Stop.
    /// </summary>
    public bool isClicked;
    protected IMenu menu;

    /// <summary>
    /// Holds "Intro" after New Game and stays empty after Continue.
    /// </summary>
    public string m_strStage = "";
	// Style
    private GUIStyle style;

	public MenuSession(Texture tex, GUIStyle gs)
    {
        this.style = gs;
        this.texMenu = tex;

        // Button size comes from the GUIManager's original resolution. For example, 1920 by 1080
        // gives 384 by 108, and the buttons are drawn at half that height, 54.
        butWidth = Singleton<GUIManager>.Instance.OriginalWidth / 5;
        butHeight = Singleton<GUIManager>.Instance.OriginalHeight / 10;

        Loading = new State(this, "Loading", StateLoadingBegin, StateLoadingUpdate, StateLoadingEnd);
        Playing = new State(this, "Playing", StatePlayingBegin, StatePlayingUpdate, StatePlayingEnd, StatePlayingGUI);
        Unloading = new State(this, "Unloading", StateUnloadingBegin, StateUnloadingUpdate, StateUnloadingEnd);
    }


    public void Launch()
    {
        ChangeState(Loading);
    }

    public void Stop()
    {
        this.isClicked = false;
        ChangeState(Unloading);
    }

    public override void Update()
    {
        base.Update();
    }

    // Loading

    private void StateLoadingBegin()
    {
    }

    private void StateLoadingUpdate()
    {
        ChangeState(Playing);
    }

    private void StateLoadingEnd()
    {
    }

    // Playing

    private void StatePlayingBegin()
    {
    }

    private void StatePlayingUpdate()
    {
    }

    private void StatePlayingEnd()
    {
    }

    private void StatePlayingGUI()
    {
        // The background fills the real screen size and is drawn before BeginGUI. The buttons use
        // original-resolution coordinates and are drawn between BeginGUI and EndGUI.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texMenu);

        Singleton<GUIManager>.Instance.BeginGUI();

		//1) "New Game" Button
		if(GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth/2 - 130, Singleton<GUIManager>.Instance.OriginalHeight / 2 + 70, butWidth*1.3f, butHeight/2), "NOUVELLE PARTIE", style))
        {
            this.m_strStage = "Intro";
            isClicked = true;
        }

        //2) Continue button
        if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 100, Singleton<GUIManager>.Instance.OriginalHeight / 2 + 125, butWidth, butHeight/2), "CONTINUER", style))
        {
            this.m_strStage = "";
            this.isClicked = true;
        }

		//3) "Options" Button
		if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 100, Singleton<GUIManager>.Instance.OriginalHeight / 2 + 180,  butWidth, butHeight/2), "OPTIONS", style))
        {
        }
		
		//4) "Extra" Button 
		if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 100, Singleton<GUIManager>.Instance.OriginalHeight / 2 + 235 ,  butWidth, butHeight/2), "EXTRAS", style))
        {
        }

        Singleton<GUIManager>.Instance.EndGUI();
    }


    private void StateUnloadingBegin()
    {
    }

    private void StateUnloadingUpdate()
    {
    }

    private void StateUnloadingEnd()
    {
        Singleton<LoadingManager>.Instance.Stop(false);
    }

}
