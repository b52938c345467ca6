/*
 * Drives a two-state viewer: a menu with a single button, and a game state that runs a GameSession
 * for the chosen stage. OnStart caches and initialises the manager singletons, builds both states
 * and enters the menu. Each frame ticks those managers ahead of the current state, and the GUI
 * draws fades and popups after the state's own GUI.
 */
using UnityEngine;

public class RiddleViewer : StateGraphMB
{
	// refs
	SceneManager scnMng;
	ResManager resMng;
	FontManager fontMng;
	SoundManager soundMng;
	FadeManager fadeMng;
	PopupManager popupMng;//!< ref of PopupManager

	public Texture texBlack;

	public GUIStyle styleBT;

	StateMB Menu;
	StateMB Game;

	float butWidth;
	float butHeight;

	protected string m_strStage = string.Empty;
	GameSession gameSession;

	float m_fStartTime;

	protected override void OnStart()
	{
		butWidth = Singleton<GUIManager>.Instance.OriginalWidth/5;
		butHeight = Singleton<GUIManager>.Instance.OriginalHeight/10;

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

		Menu = new StateMB(this, "Menu", StateMenuBegin, StateMenuUpdate, StateMenuEnd, StateMenuGUI);
		Game = new StateMB(this, "Game", StateGameBegin, StateGameUpdate, StateGameEnd, StateGameGUI);

		ChangeState(Menu);
	}
	
	protected override void OnUpdate()
	{
		soundMng.Update();
		resMng.Update();
		scnMng.Update();
		popupMng.Update();

		base.OnUpdate();
	}
	
	public override void OnGUI()
	{
		base.OnGUI();
		
		fadeMng.OnGUI();
		popupMng.OnGUI();
	}
	
	//---------//
	// Selecte //
	//---------//
	void StateMenuBegin()
	{
		m_strStage = string.Empty;
	}
	
	void StateMenuUpdate()
	{
	}
	
	void StateMenuEnd()
	{
	}
	
	void StateMenuGUI()
	{
		// Background
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack);
		Singleton<GUIManager>.Instance.BeginGUI();

		// The button is centred and sized a fifth by a tenth of GUIManager's original resolution;
		// choosing it sets the stage name before entering the game state, which launches that
		// stage.
		if (GUI.Button(new Rect(Singleton<GUIManager>.Instance.OriginalWidth/2 - butWidth/2,  Singleton<GUIManager>.Instance.OriginalHeight/2 - butHeight/2 , butWidth, butHeight), "RiddleViewer", styleBT))
		{
			m_strStage = "RiddleViewer";
			ChangeState(Game);
		}

		Singleton<GUIManager>.Instance.EndGUI();
	}
	
	void StateGameBegin()
	{
		// A new GameSession is created on every entry into the game state.
		gameSession = new GameSession();
		gameSession.Launch(m_strStage);
	}
	
	void StateGameUpdate()
	{
		CheatCode();

		gameSession.Update();

		// A stopped session returns to the menu, whose begin step clears the stage name.
		if (gameSession.IsStopped())
		{
			ChangeState(Menu);
		}
	}
	
	void StateGameEnd()
	{
	}
	
	void StateGameGUI()
	{
		gameSession.OnGUI();
	}
	
	/// <summary>
	/// Debug keys: F11 restores normal speed, F12 runs time 30 times faster, and F10 logs the
	/// screen size.
	/// </summary>
	void CheatCode()
	{
		if (Input.GetKeyDown(KeyCode.F11))
		{
			Time.timeScale = 1.0f;
		}
		
		if (Input.GetKeyDown(KeyCode.F12))
		{
			Time.timeScale = 30.0f;
		}

		if (Input.GetKeyDown(KeyCode.F10))
		{
			Debug.Log("W : "+Screen.width+"  H : "+Screen.height);
		}
	}
}
