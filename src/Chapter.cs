/*
 * Drives one chapter of the game as a state machine over an ordered list of stages. It steps
 * through Loading, LoadingStage, Playing, PrepareToUnload, UnloadingStage and Unloading as the
 * owning GameSession and the stages report progress. Each state's Update polls a manager or the
 * current stage and calls ChangeState once it reports ready, so the chapter only advances when its
 * Update is called. m_iStage indexes m_lstStage and is the stage that is loaded, played, unloaded
 * and saved; Next moves it forward by one to continue within the same chapter. The subclasses at
 * the end fill in the chapter's resource name and its stage list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chapter : StateGraph
{
    protected string m_strName;
    protected List<Stage> m_lstStage;
    /// <summary>
    /// Index into m_lstStage of the current stage. It is set by Load and incremented only in
    /// StateUnloadingStageUpdate when m_bNext is set.
    /// </summary>
    protected int m_iStage;
    /// <summary>
    /// Set by Next so that the following stage loads after the current one unloads. Stop clears it
    /// so that unloading ends the chapter instead.
    /// </summary>
    protected bool m_bNext;
    /// <summary>
    /// Minimum number of seconds the stage loading screen stays up, even if the stage is ready
    /// sooner.
    /// </summary>
    protected float m_fLoadingTimeMin = 1.0f;
    protected float m_fLoadingTimeStart;
    protected GameSession m_gameSession;

    private State Loading;
    private State LoadingStage;
    private State Playing;
    private State UnloadingStage;
    private State Unloading;
    private State PrepareToUnload;
    /// <summary>
    /// Reached after a stage loads while the session is itself loading the chapter. IsLoaded
    /// reports only this state, and Launch moves on from it to Playing.
    /// </summary>
    private State Waiting;
  
    public Chapter(GameSession game)
    {  
        Waiting = new State(this, "Waiting", StateWaitingBegin, StateWaitingUpdate, StateWaitingEnd);
        Loading = new State(this, "Loading", StateLoadingBegin, StateLoadingUpdate, StateLoadingEnd);
        LoadingStage = new State(this, "LoadingStage", StateLoadingStageBegin, StateLoadingStageUpdate, StateLoadingStageEnd);
        Playing = new State(this, "Playing", StatePlayingBegin, StatePlayingUpdate, StatePlayingEnd, StatePlayingGUI);
        UnloadingStage = new State(this, "UnloadingStage", StateUnloadingStageBegin, StateUnloadingStageUpdate, StateUnloadingStageEnd);
        Unloading = new State(this, "Unloading", StateUnloadingBegin, StateUnloadingUpdate, StateUnloadingEnd);
        PrepareToUnload = new State(this, "PrepareToUnload", StatePrepareToUnloadBegin, StatePrepareToUnloadUpdate, StatePrepareToUnloadEnd);
        m_gameSession = game;
    }

    // Properties

    public string Name
    {
        get
        {
            return m_strName;
        }
    }

    public Stage GetStage()
    {
        // Assumes m_iStage lies within the list. GameSession uses this to route option clicks to
        // the current stage.
        return m_lstStage[m_iStage];
    }

    public GameSession GetGameSession()
    {
        return m_gameSession;
    }

    /// <summary>
    /// Loading first loads the chapter's resources, then LoadingStage loads the stage at iStage, so
    /// the caller must pass an index within m_lstStage.
    /// </summary>
    public void Load(int iStage)
    {
        m_iStage = iStage;
        ChangeState(Loading);
    }

    public bool IsLoaded()
    {
        return (GetState() == Waiting);
    }

    public bool IsUnloaded()
    {
        // True once Unloading has called StopState, after ResManager reports the chapter's
        // resources unloaded.
        return IsStopped();
    }

    public void Unload()
    {
        // Unloads the current stage first. Because GameSession is then in UnloadingChapter, the
        // stage unload leads into Unloading rather than into loading another stage.
        ChangeState(UnloadingStage);
    }

    public virtual void Play()
    {
    }

    public void Launch()
    {
        ChangeState(Playing);
    }

    public void Next(bool bStage = true)
    {   
		// On the last stage, or when bStage is false, the session moves on to the next chapter.
		// Example: Chapter1 holds four stages, so at m_iStage 3 Next defers to GameSession.Next,
		// while at 0 it goes through PrepareToUnload to stage 1.
		if( !bStage || m_iStage == m_lstStage.Count - 1 )
        { 
			m_gameSession.Next();
		}
		else
        {
			Singleton<SaveManager>.Instance.EndStage();
			m_bNext = true;
			ChangeState(PrepareToUnload);
		}
    }

    public void Stop()
    {
        // Cleared before the session unloads this chapter, so that StateUnloadingStageUpdate does
        // not advance to another stage.
        m_bNext = false;
        m_gameSession.Stop();
    }

    // Loading

    private void StateLoadingBegin()
    {
        Singleton<ResManager>.Instance.Load(m_strName);
        Singleton<TutoManager>.Instance.LoadScene();
    }

    private void StateLoadingUpdate()
    {
        // Both the chapter's resources and the tutorial scene must be ready before any stage
        // loads.
        if (Singleton<ResManager>.Instance.IsLoaded(m_strName) && Singleton<TutoManager>.Instance.IsSceneLoaded())
        {
            ChangeState(LoadingStage);
        }
    }

    private void StateLoadingEnd()
    {
        // Runs when leaving Loading, so text, dialogs and tutorials are set up only after
        // ResManager and TutoManager have finished loading.
        Singleton<TextManager>.Instance.Add(m_strName);
        Singleton<DialogManager>.Instance.Initialize();
        Singleton<TutoManager>.Instance.Load();
    }

    private void StateLoadingStageBegin()
    {
        Singleton<LoadingManager>.Instance.Start(false);
        // Start time for the minimum display check in StateLoadingStageUpdate.
        m_fLoadingTimeStart = Time.time;
        m_lstStage[m_iStage].Load();
    }

    private void StateLoadingStageUpdate()
    {
        m_lstStage[m_iStage].Update();

        // Example: a stage that is ready 0.3 s after StateLoadingStageBegin keeps loading until
        // more than 1.0 s have passed, since the comparison is strict.
        if (m_lstStage[m_iStage].IsLoaded() && (Time.time - m_fLoadingTimeStart) > m_fLoadingTimeMin)
        {
            // Within a running chapter the next stage starts playing at once. During the session's
            // chapter load it waits instead, so the session can detect IsLoaded and call Launch.
            if (!m_gameSession.IsLoadingChapter())
            {
                ChangeState(Playing);
            }
            else
            {
                ChangeState(Waiting);
            }
        }
    }

    private void StateLoadingStageEnd()
    {
        Singleton<LoadingManager>.Instance.Stop();
    }

    // Playing
    private void StatePlayingBegin()
    {
        m_lstStage[m_iStage].Play();
    }

    private void StatePlayingUpdate()
    {
        m_lstStage[m_iStage].Update();
        Singleton<TutoManager>.Instance.Update();
    }

    private void StatePlayingGUI()
    {
        // Tutorial GUI is drawn before the stage's GUI.
        Singleton<TutoManager>.Instance.OnGUI();
        m_lstStage[m_iStage].OnGUI();
    }

    private void StatePlayingEnd()
    {
    }

    // Unloading

    private void StateUnloadingStageBegin()
    {
        Singleton<LoadingManager>.Instance.Start(false);
        m_lstStage[m_iStage].Unload();
    }

    private void StateUnloadingStageUpdate()
    {
        m_lstStage[m_iStage].Update();

        if (m_lstStage[m_iStage].IsUnloaded())
        {
            // When the whole chapter is being unloaded, the chapter's resources are unloaded too.
            // Otherwise m_bNext chooses between loading the following stage and unloading the
            // chapter.
            if( m_gameSession.IsUnloadingChapter() )
            {
				ChangeState(Unloading);
			}
			else
            {
				if(m_bNext)
				{
                    // Advances to the next stage and reloads through LoadingStage. Next sets
                    // m_bNext only when the current stage is not the last, so the index stays in
                    // range.
                    m_iStage++;;
					ChangeState(LoadingStage);
				}
				else
				{
					ChangeState(Unloading);				
				}
			}
        }
    }

    private void StateUnloadingStageEnd()
    {
    }

    private void StateUnloadingBegin()
    {
        Singleton<TextManager>.Instance.Remove(m_strName);
        Singleton<ResManager>.Instance.Unload(m_strName);
        Singleton<TutoManager>.Instance.Unload();
    }
    private void StateUnloadingUpdate()
    {
        // Completion is judged by ResManager alone. StopState ends the graph, which makes
        // IsUnloaded true.
        if (Singleton<ResManager>.Instance.IsUnloaded(m_strName))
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
        // Hides the HUD, starts the loading screen, calls Mute with 1.0 and closes popups before
        // the stage unloads.
        Singleton<HUDManager>.Instance.Stop(true); 
        Singleton<LoadingManager>.Instance.Start(true);
        Singleton<SoundManager>.Instance.Mute(1.0f);
        Singleton<PopupManager>.Instance.Stop(); 
    }

    private void StatePrepareToUnloadUpdate()
    {
        // The stage is unloaded only once the loading screen reports that it is playing.
        if (Singleton<LoadingManager>.Instance.IsPlaying())
        {
            ChangeState(UnloadingStage);
        }
    }

    private void StatePrepareToUnloadEnd()
    {
    }

    // Waiting

    private void StateWaitingBegin()
    {
    }

    private void StateWaitingUpdate()
    {
    }

    private void StateWaitingEnd()
    {
    }

    // Save

    public void Save(int iStep, int[] triggers)
    {
        // Passes the current stage index along with the step and triggers; GameSession adds the
        // chapter index.
        m_gameSession.Save(m_iStage, iStep, triggers);
    }
}

public class Chapter0 : Chapter
{
    public Chapter0(GameSession gs)
        : base(gs)
    {
        // Used as the key for the ResManager and TextManager calls and for the session's gazette
        // load. The base constructor does not read it, so setting it here is in time.
        m_strName = "Chap0";
        // Stages play in list order, and m_iStage and saved stage numbers index this list.
        m_lstStage = new List<Stage>();
        m_lstStage.Add(new Stage_CV_Chap1(this));
        m_lstStage.Add(new Stage_CV_Chap3(this));
        m_lstStage.Add(new Stage_CV_Chap4(this));
        m_lstStage.Add(new Stage_CV_Chap5(this));
        m_lstStage.Add(new Stage_CV_Chap2(this));
        m_lstStage.Add(new Stage_CV_Gazette(this));
        m_lstStage.Add(new Stage_RiddleViewer(this));
    }
}

public class Chapter1 : Chapter
{
    public Chapter1(GameSession gs)
        : base(gs)
    {
        m_strName = "Chap1";
        m_lstStage = new List<Stage>();
        m_lstStage.Add(new Stage_IntroChap1(this));
        m_lstStage.Add(new Stage_MeetGozzi(this));
        m_lstStage.Add(new Stage_JackLondon(this));    
        m_lstStage.Add(new Stage_BaronCorvo(this));
     
    }
}

public class Chapter2 : Chapter
{
    public Chapter2(GameSession gs)
        : base(gs)
    {
        m_strName = "Chap2";
        m_lstStage = new List<Stage>();
        m_lstStage.Add(new Stage_Canot4(this));
        m_lstStage.Add(new Stage_SanErasmo(this));
        m_lstStage.Add(new Stage_Restaurant(this));
    }
}

public class Chapter3 : Chapter
{
    public Chapter3(GameSession gs)
        : base(gs)
    {
        m_strName = "Chap3";
        m_lstStage = new List<Stage>();
        m_lstStage.Add(new Stage_Canot(this));
        m_lstStage.Add(new Stage_Pharmacie(this));    
        m_lstStage.Add(new Stage_Ruelle(this));    
        m_lstStage.Add(new Stage_Ghetto(this));  
	}
}

public class Chapter4 : Chapter
{
    public Chapter4(GameSession gs)
        : base(gs)
    {
        m_strName = "Chap4";
        m_lstStage = new List<Stage>();
        m_lstStage.Add(new Stage_Canot2(this));
        m_lstStage.Add(new Stage_Arsenal(this));    
        m_lstStage.Add(new Stage_IleMoine(this));    
        m_lstStage.Add(new Stage_Arsenal2(this));  
	}
}

public class Chapter5 : Chapter
{
    public Chapter5(GameSession gs)
        : base(gs)
    {
        m_strName = "Chap5";
        m_lstStage = new List<Stage>();
        m_lstStage.Add(new Stage_Canot3(this));
        m_lstStage.Add(new Stage_Maison(this));    
        m_lstStage.Add(new Stage_Cour(this));    
        m_lstStage.Add(new Stage_Cour2(this));  
		m_lstStage.Add(new Stage_Cour3(this));     
        m_lstStage.Add(new Stage_Generique(this));
	}
}
