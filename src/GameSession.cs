/*
 * Runs a whole play session as a state machine. It loads the shared resources and scenes, restores
 * the saved chapter and stage, then loads, plays and unloads the Chapter objects in m_lstChapter
 * one after another. Each Chapter is driven from here: this class calls its Update from
 * LoadingChapter, Playing and UnloadingChapter and polls IsLoaded and IsUnloaded to move on.
 * Chapters call back into Next, Stop and Save, and query IsLoadingChapter and IsUnloadingChapter
 * to decide how their own states end. Next and Stop both go through PrepareToUnload, and m_bNext
 * decides whether unloading a chapter leads to the next chapter or to the end of the session.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSession : StateGraph
{
    protected Compass m_Compass;
    private List<Chapter> m_lstChapter;
    private int m_iChapter;
	private int m_iStage;
    /// <summary>
    /// Set by Next and cleared by Stop. StateUnloadingChapterUpdate reads it to choose between
    /// loading the next chapter and unloading everything.
    /// </summary>
    private bool m_bNext;
	private string m_strSave = "";
    protected State Loading;
    protected State LoadingChapter;
    protected State Playing;
    protected State UnloadingChapter;
    protected State Unloading;
    protected State PrepareToUnload;
	/// <summary>
	/// Assigned only in StateLoadingEnd, so StartUI, StopUI and IsUIStarted need the Loading state
	/// to have completed.
	/// </summary>
	protected IOptions m_UIOptions;


    public GameSession()
    {
        Loading = new State(this, "Loading", StateLoadingBegin, StateLoadingUpdate, StateLoadingEnd);
        LoadingChapter = new State(this, "LoadingChapter", StateLoadingChapterBegin, StateLoadingChapterUpdate, StateLoadingChapterEnd);
        Playing = new State(this, "Playing", StatePlayingBegin, StatePlayingUpdate, StatePlayingEnd, StatePlayingGUI);
        UnloadingChapter = new State(this, "UnloadingChapter", StateUnloadingChapterBegin, StateUnloadingChapterUpdate, StateUnloadingChapterEnd);
        Unloading = new State(this, "Unloading", StateUnloadingBegin, StateUnloadingUpdate, StateUnloadingEnd);
        PrepareToUnload = new State(this, "PrepareToUnload", StatePrepareToUnloadBegin, StatePrepareToUnloadUpdate, StatePrepareToUnloadEnd);

        m_lstChapter = new List<Chapter>();
        // List order is chapter order. The saved chapter number indexes this list, and Next stops
        // after the last entry.
        m_lstChapter.Add(new Chapter0(this));
        m_lstChapter.Add(new Chapter1(this));
        m_lstChapter.Add(new Chapter2(this));
        m_lstChapter.Add(new Chapter3(this));
        m_lstChapter.Add(new Chapter4(this));
        m_lstChapter.Add(new Chapter5(this));
    }

	public Compass GetCompass()
    {
		return m_Compass;
	}

    public bool IsLoadingChapter()
    {
        return (GetState() == LoadingChapter);
    }

    public bool IsUnloadingChapter()
    {
        return (GetState() == UnloadingChapter);
    }
    
    public void Launch(string strSave = "")
    {
		// Zeroing the indices here is provisional; StateLoadingUpdate replaces them with the
		// chapter and stage held by SaveManager after Load.
		m_strSave = strSave;
        m_iChapter = 0;
        m_iStage = 0;
        
        ChangeState(Loading);
    }

    public void Stop()
    {
        m_bNext = false;
        ChangeState(PrepareToUnload);
    }

    public void Next()
    {   
        // Example: with six chapters, Next at m_iChapter 5 behaves like Stop, while at 2 it
        // records the chapter end and unloads towards chapter 3.
        if( m_iChapter == m_lstChapter.Count - 1)
        {
            Stop();
            return;
        }
        Singleton<SaveManager>.Instance.EndChapter();
        m_bNext = true;
        ChangeState(PrepareToUnload);
    }

	public void StartUI(ActionMethod cb)
	{
		// Option clicks are routed to the current stage of the current chapter.
		m_UIOptions.Launch(cb, m_lstChapter[m_iChapter].GetStage().OnOptionClick);
	}

	public void StopUI()
	{
		m_UIOptions.Stop();
	}

	public bool IsUIStarted()
    {
		return m_UIOptions.IsStarted();
	}
	
	public override void Update()
    {
        // Dialogs and cutscenes update every frame in every state, ahead of the active state's
        // update.
        Singleton<DialogManager>.Instance.Update();
        Singleton<CutsceneManager>.Instance.Update();
        
		base.Update();
	}

    // Loading

    bool bSceneLoaded;

    private void StateLoadingBegin()
    {
		Singleton<SoundManager>.Instance.MuteAllImmediate(true);
		Singleton<SaveManager>.Instance.Load(m_strSave);
        // Two-phase flag for StateLoadingUpdate; it stays false until the shared scenes and
        // resources are ready.
        bSceneLoaded = false;
        Singleton<LoadingManager>.Instance.Start(false);
        Singleton<ResManager>.Instance.Load("Common");
        Singleton<DialogManager>.Instance.Load();
        Singleton<SceneManager>.Instance.LoadScene("Compass", true);
        Singleton<GazetteManager>.Instance.LoadScene();
        Singleton<RiddleManager>.Instance.LoadUI();
		Singleton<SceneManager>.Instance.LoadScene("IOptions",true);
    }

    private void StateLoadingUpdate()
    {
        // The first phase runs once: when every scene and resource started in StateLoadingBegin is
        // ready, it reads the saved chapter and stage and starts loading the gazette for that
        // chapter. The second phase waits for that gazette.
        if (!bSceneLoaded 
            && Singleton<SceneManager>.Instance.IsSceneLoaded("Compass")
			&& Singleton<SceneManager>.Instance.IsSceneLoaded("IOptions")
            && Singleton<DialogManager>.Instance.IsLoaded()
            && Singleton<GazetteManager>.Instance.IsSceneLoaded()
			&& Singleton<ResManager>.Instance.IsLoaded("Common")
            && Singleton<RiddleManager>.Instance.IsUILoaded())
        {   
            m_iChapter = Singleton<SaveManager>.Instance.Chapter;
            m_iStage = Singleton<SaveManager>.Instance.Stage;
            Singleton<TextManager>.Instance.Add("Common");
            Singleton<GazetteManager>.Instance.Load(m_lstChapter[m_iChapter].Name);
            bSceneLoaded = true;
        }
        if( bSceneLoaded && Singleton<GazetteManager>.Instance.IsLoaded())
        {
            ChangeState(LoadingChapter);
        }
    }

    private void StateLoadingEnd()
    {
		// These lookups rely on the Compass and IOptions scenes being loaded, which
		// StateLoadingUpdate checked before leaving Loading. The options UI starts stopped and the
		// compass inactive.
		m_UIOptions = GameObject.Find("/IOptions").GetComponent<IOptions>();
		m_UIOptions.Stop();

        m_Compass = GameObject.Find("/Compass/Boussole").GetComponent<Compass>();
        m_Compass.SetActive(false);
        Singleton<HUDManager>.Instance.Initialize();
        Singleton<RiddleManager>.Instance.InitializeUI();
		Singleton<SoundManager>.Instance.MuteAllImmediate(false);

    }

    // LoadingChapter

    private void StateLoadingChapterBegin()
    {
		// Sound stays muted while the chapter loads and is unmuted in StateLoadingChapterEnd.
		Singleton<SoundManager>.Instance.MuteAllImmediate(true);
        m_lstChapter[m_iChapter].Load(m_iStage);
    }
    
    private void StateLoadingChapterUpdate()
    {
        // The chapter's state graph advances only through this call, so it must run every frame of
        // this state.
        m_lstChapter[m_iChapter].Update();  

        if (m_lstChapter[m_iChapter].IsLoaded())
        {
            // Chapter.IsLoaded means it reached Waiting, which it does only because
            // IsLoadingChapter is true here. Playing then calls Launch to start the chapter's
            // stage.
            ChangeState(Playing);
        }
    }

    private void StateLoadingChapterEnd()
    {
		Singleton<SoundManager>.Instance.MuteAllImmediate(false);
        Singleton<LoadingManager>.Instance.Stop();
    }

    // Playing

    private void StatePlayingBegin()
    {
        m_lstChapter[m_iChapter].Launch();
    }

    private void StatePlayingUpdate()
    {
		Singleton<HUDManager>.Instance.Update();
	    m_lstChapter[m_iChapter].Update();    		
    }

    private void StatePlayingEnd()
    {
    }

    private void StatePlayingGUI()
    {
        m_lstChapter[m_iChapter].OnGUI();
        Singleton<HUDManager>.Instance.OnGUI();   
	}

    // UnloadingChapter

    private void StateUnloadingChapterBegin()
    {
        Singleton<LoadingManager>.Instance.Start(false);
        m_lstChapter[m_iChapter].Unload();
    }

    private void StateUnloadingChapterUpdate()
    {
        m_lstChapter[m_iChapter].Update();
        if (m_lstChapter[m_iChapter].IsUnloaded())
        {
			if(m_bNext)
			{
				// Next sets m_bNext only when m_iChapter is not the last index, so this stays in
				// range. The new chapter starts at stage 0.
				m_iChapter++;
                m_iStage = 0;
				ChangeState(LoadingChapter);
			}
            else
            {
              ChangeState(Unloading);              
            }
        }
    }

    private void StateUnloadingChapterEnd()
    {
    }

    // Unloading

    private void StateUnloadingBegin()
    {
        Singleton<TextManager>.Instance.Remove("Common");
        Singleton<SceneManager>.Instance.UnloadScene("Compass");
        Singleton<DialogManager>.Instance.Unload();
        Singleton<ResManager>.Instance.Unload("Common");
        Singleton<GazetteManager>.Instance.Unload();
        Singleton<RiddleManager>.Instance.UnloadUI();
		m_UIOptions.Stop();
		Singleton<SceneManager>.Instance.UnloadScene("IOptions");
    }

    private void StateUnloadingUpdate()
    {  
        // Only the Common resources and the gazette are polled before the session stops.
        if (Singleton<ResManager>.Instance.IsUnloaded("Common") && Singleton<GazetteManager>.Instance.IsUnload())
        {
            StopState();
        }
    }

    private void StateUnloadingEnd()
    {
        Singleton<LoadingManager>.Instance.Stop(false);
    }


    // PrepareToUnload

    private void StatePrepareToUnloadBegin()
    {      
        Singleton<LoadingManager>.Instance.Start(true);
        Singleton<SoundManager>.Instance.Mute(1.0f);
        Singleton<PopupManager>.Instance.Stop();
    }

    private void StatePrepareToUnloadUpdate()
    {
        // Unloading the chapter waits until the loading screen reports that it is playing.
        if (Singleton<LoadingManager>.Instance.IsPlaying())
        {
            ChangeState(UnloadingChapter);
        }
    }

    private void StatePrepareToUnloadEnd()
    {
    }

    // Save

    public void Save(int idStage, int iStep, int[] triggers)
    {
        // SaveManager receives the stage index first, then this session's chapter index.
        Singleton<SaveManager>.Instance.Save(idStage, m_iChapter, iStep, triggers);
    }
}
