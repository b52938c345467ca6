/*
 * Runs one playable stage of a chapter as a state graph. It loads the stage's scenes and assets,
 * runs the level or its minigame, and lays dialogs, cutscenes, popups, the compass and the gazette
 * over them, then unloads everything. The owner calls Load, polls IsLoaded, calls LaunchLevel, and
 * finally calls Unload and polls IsUnloaded. All other moves come from the protected Launch and
 * Stop helpers, or from per-state update methods that poll fades and managers. Overlays return to
 * LevelMG or Level according to m_bIsInMinigame. Extro states leave through m_NextState, which
 * must be set before they are entered.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stage : StateGraph
{
	/// <summary>
	/// Waiting is the idle state that loading ends in; IsLoaded reports true only while the graph
	/// sits there.
	/// </summary>
	protected State Loading;
	protected State Waiting;
	protected State Unloading;
	
	/// <summary>
	/// Level and LevelMG are built as StateP with pause and GUI callbacks, so pausing the graph
	/// pauses the level or minigame component itself.
	/// </summary>
	protected State Level;
	protected State LevelMG;

	protected State Gazette;
	protected State GazetteIntro;
	protected State GazetteExtro;
	
	protected State Cutscene;
	protected State CutsceneIntro;
	protected State CutsceneExtro;
	
	protected State Dialog;
	protected State DialogIntro;
	protected State DialogExtro;
	
	protected State CompassIntro;
	protected State ShowCompass;
	protected State CompassExtro;
	
	protected State DialogInGame;
	protected State HUD;
	
	/// <summary>
	/// m_strLevel is used both as the scene name to load and as the name of the root GameObject
	/// searched for once loading ends; m_strLevelMG works the same way for the optional minigame.
	/// </summary>
	protected string m_strLevel;
	protected string m_strLevelMG;
	protected string m_strName;
	protected string m_strCutscene;
	protected string m_strDialog;
	/// <summary>
	/// Last delayed ambience sound picked; RandomDelayedSound avoids picking it twice in a row, and
	/// the stop and volume helpers also act on it.
	/// </summary>
	protected string m_strSoundsDelayed;
	protected string[] m_aCutscene;
	protected string[] m_aDialog;
	protected string[] m_aSoundsDelayed;
	/// <summary>
	/// Riddles load in array order; the first is loaded with bFull false and every later one with
	/// true.
	/// </summary>
	protected string[] m_aRiddle;
	/// <summary>
	/// Target state for CutsceneExtro, CompassExtro and GazetteExtro once their exit finishes; it
	/// must be assigned before those states are entered.
	/// </summary>
	private State m_NextState;
	
	/// <summary>
	/// m_bFadeCutscene is handed to CutsceneManager.PlayCutscene; when m_bTransitionCutscene is
	/// true, the cutscene fade overlay is skipped on intro and its exit animation is played on
	/// extro instead.
	/// </summary>
	private bool m_bFadeCutscene;
	private bool m_bTransitionCutscene;
	
	// Level
	protected GameObject m_RootLevel;
	protected Level m_Level;
	// LevelMG
	protected GameObject m_RootLevelMG;
	protected LevelMG m_LevelMG;
	/// <summary>
	/// Chooses between LevelMG and Level as the return state for every overlay; set on the first
	/// entry into LevelMG and cleared only by StopMinigame.
	/// </summary>
	protected bool m_bIsInMinigame;
	
	protected Chapter m_Chapter;

	/// <summary>
	/// Timed callbacks queued by WaitAndDo; created on first use and advanced by Update while the
	/// stage is not paused.
	/// </summary>
	private List<StageAction> m_lstAction;
	
	protected IFadeLevel m_UIFadeLevel;
	protected IFadeCutscene m_UIFadeCutscene;

	protected string m_strAmbienceSFX;
	protected string m_strAmbienceMusic;
	
	/// <summary>
	/// Pending requests read when LevelMG begins or the compass closes; m_bWantGazette makes a
	/// closing compass open the gazette instead of returning to play.
	/// </summary>
	private bool m_bWantCompass;
	private bool m_bWantGazette;
	
	/// <summary>
	/// Latches that let help and option clicks toggle only once per press; Update clears both on
	/// left mouse button release.
	/// </summary>
	private bool bHelpClick;
	private bool bOptionClick;
	
	protected string m_strHUD;
	protected Vector2 m_v2HUD;
	
	/// <summary>
	/// Makes StateLoadingUpdate request the dialogs only once, after resources and scenes are
	/// ready.
	/// </summary>
	private bool bSceneLoaded;
	

	/// <summary>
	/// Set by CutsceneIntro, which has already started the cutscene, so the following Cutscene
	/// state does not start it a second time.
	/// </summary>
	private bool m_bIntro;
	
	/// <summary>
	/// Only builds the states; no state is entered until Load is called. Every Begin, Update and
	/// End callback is bound here, so a new state needs its own entry in this list.
	/// </summary>
	public Stage(Chapter chapter)
	{
		m_Chapter = chapter;
		
		Waiting = new State(this, "Waiting", StateWaitingBegin, StateWaitingUpdate, StateWaitingEnd);
		Level = new StateP(this, "Level", StateLevelBegin, StateLevelUpdate, StateLevelEnd, StateLevelBeginPause, StateLevelEndPause, StateLevelGUI);
		LevelMG = new StateP(this, "LevelMG", StateLevelMGBegin, StateLevelMGUpdate, StateLevelMGEnd, StateLevelMGBeginPause, StateLevelMGEndPause, StateLevelMGGUI);
		
		Loading = new State(this, "Loading", StateLoadingBegin, StateLoadingUpdate, StateLoadingEnd);
		Unloading = new State(this, "Unloading", StateUnloadingBegin, StateUnloadingUpdate, StateUnloadingEnd);
		
		// Cutscene
		Cutscene = new State(this, "Cutscene", StateCutsceneBegin, StateCutsceneUpdate, StateCutsceneEnd);
		CutsceneExtro = new State(this, "CutsceneExtro", StateCutsceneExtroBegin, StateCutsceneExtroUpdate, StateCutsceneExtroEnd);
		CutsceneIntro = new State(this, "CutsceneIntro", StateCutsceneIntroBegin, StateCutsceneIntroUpdate, StateCutsceneIntroEnd);
		// Dialog
		DialogInGame = new State(this, "DialogInGame", StateDialogInGameBegin, StateDialogInGameUpdate, StateDialogInGameEnd);
		Dialog = new State(this, "Dialog", StateDialogBegin, StateDialogUpdate, StateDialogEnd);
		DialogIntro = new State(this, "DialogIntro", StateDialogIntroBegin, StateDialogIntroUpdate, StateDialogIntroEnd);
		DialogExtro = new State(this, "DialogExtro", StateDialogExtroBegin, StateDialogExtroUpdate, StateDialogExtroEnd);
		// Compass
		ShowCompass = new StateP(this, "ShowCompass", StateShowCompassBegin, StateShowCompassUpdate, StateShowCompassEnd, StateShowCompassBeginPause, StateShowCompassEndPause);
		CompassIntro = new StateP(this, "CompassIntro", StateCompassIntroBegin, StateCompassIntroUpdate, StateCompassIntroEnd, StateCompassIntroBeginPause, StateCompassIntroEndPause);
		CompassExtro = new StateP(this, "CompassExtro", StateCompassExtroBegin, StateCompassExtroUpdate, StateCompassExtroEnd, StateCompassExtroBeginPause, StateCompassExtroEndPause);
		// Gazette
		Gazette = new StateP(this, "Gazette", StateGazetteBegin, StateGazetteUpdate, StateGazetteEnd, StateGazetteBeginPause, StateGazetteEndPause);
		GazetteIntro = new StateP(this, "GazetteIntro", StateGazetteIntroBegin, StateGazetteIntroUpdate, StateGazetteIntroEnd, StateGazetteIntroBeginPause, StateGazetteIntroEndPause);
		GazetteExtro = new StateP(this, "GazetteExtro", StateGazetteExtroBegin, StateGazetteExtroUpdate, StateGazetteExtroEnd, StateGazetteExtroBeginPause, StateGazetteExtroEndPause);
		//
		HUD = new State(this, "HUD", StateHUDBegin, StateHUDUpdate, StateHUDEnd);
	}
	
	protected virtual void OnCompassEnd(string strRiddle)
	{
	}
	
	protected virtual void OnGazetteIntro()
	{
	}
	
	protected virtual void OnLevelBegin()
	{
	}
	
	protected virtual void OnLoadingBegin()
	{
	}
	
	protected virtual void OnLevelMGBegin()
	{
	}
	
	protected virtual void OnLevelEnd()
	{
	}
	
	protected virtual void OnLevelMGEnd()
	{
	}
	
	protected virtual void OnDialogBegin(string strDialog)
	{
	}
	
	protected virtual void OnDialogInGameEnd(string strDialog)
	{
	}
	
	protected virtual void OnDialogEnd(string strDialog)
	{
	}
	
	protected virtual void OnCutsceneBegin(string strCutscene)
	{
	}
	
	protected virtual void OnCutsceneUpdate(string strCutscene)
	{
	}
	
	protected virtual void OnCutsceneMessage(string strCutscene, string strMessage)
	{
	}
	
	protected virtual void OnCutsceneEnd(string strCutscene)
	{
	}
	
	protected virtual void OnActionBegin(string strDialog)
	{
	}
	
	protected virtual void OnActionEnd(string strAct)
	{
	}
	
	protected virtual void OnHUDEnd(string strName, int iAnswer)
	{
	}
	
	public virtual void OnGetObject(string strName)
	{
	}
	
	public virtual void OnChangeCamera(string strCamera)
	{
	}
	
	public virtual void OnInteractiveObjectClick(GameObject objClick)
	{
	}
	
	public virtual void OnMinigameEnd(string strLevelMG)
	{
	}
	
	/// <summary>
	/// Save-state hooks: SetStep and SetTriggers receive the saved values at the end of loading,
	/// and Save passes GetTriggers to the chapter.
	/// </summary>
	protected virtual int GetStep()
	{
		return 0;
	}
	
	protected virtual int[] GetTriggers()
	{
		return null;
	}
	
	protected virtual void SetStep(int iStep)
	{
	}
	
	protected virtual void SetTriggers(int[] iTriggers)
	{
	}
	
	/// <summary>
	/// Clicks are ignored while a compass or gazette intro or extro is running. An open compass
	/// closes without reset, an open gazette switches straight to the compass intro, and any other
	/// state opens the compass.
	/// </summary>
	public virtual void OnCompassClick()
	{
		if (GetState() == CompassExtro || GetState() == CompassIntro || GetState() == GazetteExtro || GetState() == GazetteIntro)
			return ;
		
		if (GetState() == ShowCompass)
			StopCompass(false, false);
			else if (GetState() == Gazette)
				StopGazette(true);
			else
			{
				LaunchShowCompass(m_strName);
			}
	}
	
	/// <summary>
	/// Mirrors OnCompassClick. From an open compass, StopCompass with bWantGazette true leads
	/// CompassExtro to skip its fade-out and go straight to Gazette, without passing through
	/// GazetteIntro.
	/// </summary>
	public virtual void OnGazetteClick()
	{
		if (GetState() == CompassExtro || GetState() == CompassIntro || GetState() == GazetteExtro || GetState() == GazetteIntro)
			return ;
		
		if (GetState() == Gazette)
			StopGazette();
			else if (GetState() == ShowCompass)
				StopCompass(false, true);
			else
			{
				LaunchGazette(0);
			}
	}
	
	/// <summary>
	/// Toggles the riddle UI and the stage pause together, and passes this same method as the
	/// callback given to StartUI.
	/// </summary>
	public virtual void OnHelpClick()
	{
		if (bHelpClick)
			return ;
		
		bHelpClick = true;
		
		if (Singleton<RiddleManager>.Instance.IsUIStarted())
		{
			Singleton<RiddleManager>.Instance.StopUI();
			Pause(false);
		}
			else
			{
				Singleton<RiddleManager>.Instance.StartUI(OnHelpClick);
				Pause(true);
			}
	}
	
	/// <summary>
	/// Closes the riddle UI first if it is open, then toggles the game session UI with the stage
	/// pause; Stop, which stops the chapter, is the callback given to StartUI.
	/// </summary>
	public virtual void OnOptionClick()
	{
		if (bOptionClick)
			return ;
		
		bOptionClick = true;
		
		if (Singleton<RiddleManager>.Instance.IsUIStarted())
			Singleton<RiddleManager>.Instance.StopUI();
		
		if (m_Chapter.GetGameSession().IsUIStarted())
		{
			m_Chapter.GetGameSession().StopUI();
			Pause(false);
		}
			else
			{
				m_Chapter.GetGameSession().StartUI(Stop);
				Pause(true);
			}
	}
	
	/// <summary>
	/// Once Unloading is entered, every later change is dropped, so unloading can only end through
	/// StopState in StateUnloadingUpdate.
	/// </summary>
	public override void ChangeState(State state)
	{
		if (GetState() == Unloading)
			return;
		
		base.ChangeState(state);
	}
	
	public bool IsInOption()
	{
		return m_Chapter.GetGameSession().IsUIStarted();
	}
	
	protected void SetLevelActive(bool isActive)
	{
		m_Level.SetLevelActive(isActive);
	}
	
	public void Load()
	{
		ChangeState(Loading);
	}
	
	public bool IsLoaded()
	{
		return GetState() == Waiting;
	}
	
	public void LaunchLevel()
	{
		ChangeState(Level);
	}
	
	public bool IsUnloaded()
	{
		// Becomes true after StateUnloadingUpdate calls StopState, once the stage resources report
		// as unloaded.
		return IsStopped();
	}
	
	public void Unload()
	{
		ChangeState(Unloading);
	}
	
	// Change interactive object pour affichage
	protected void SwitchInteractiveObjects(int objectActive, int objectDesactive)
	{
		// If both arguments name the same object, the second call wins and the object ends
		// inactive.
		m_Level.SetInteractiveObjectActive(objectActive, true);
		m_Level.SetInteractiveObjectActive(objectDesactive, false);
	}
	
	// Change interactive object pour affichage
	protected void SwitchInteractiveObjects(string objectActive, string objectDesactive)
	{
		m_Level.SetInteractiveObjectActive(m_Level.GetInteractiveObjectIdByName(objectActive), true);
		m_Level.SetInteractiveObjectActive(m_Level.GetInteractiveObjectIdByName(objectDesactive), false);
	}
	
	private string RandomDelayedSound()
	{
		// Random.Range with ints excludes the maximum, so for three sounds iSound is 0, 1 or 2. If
		// the pick equals the last sound and more than one exists, the method calls itself to pick
		// again: with {A, B} and last A, a pick of A rerolls until B. A single sound is always
		// returned.
		int iSound = Random.Range(0, m_aSoundsDelayed.Length);
		
		if (m_aSoundsDelayed != null && m_aSoundsDelayed.Length != 0)
		{
			if (m_aSoundsDelayed[iSound] == m_strSoundsDelayed && m_aSoundsDelayed.Length > 1)
				m_strSoundsDelayed = RandomDelayedSound();
				else
				{
					m_strSoundsDelayed = m_aSoundsDelayed[iSound];
				}
		}
		
		return m_strSoundsDelayed;
	}
	
	private void PlaySoundDelayed()
	{
		// Keeps the delayed-sound loop running only while the ambience SFX plays; the integer
		// delay argument is 3 to 7, because the maximum is excluded.
		if (Singleton<SoundManager>.Instance.IsSoundPlaying(m_strAmbienceSFX) && m_aSoundsDelayed.Length != 0)
			Singleton<SoundManager>.Instance.PlaySoundDelayed(RandomDelayedSound(), false, Random.Range(3, 8), OnSoundDelayedFinish);
	}
	
	protected virtual void OnSoundDelayedFinish(string strSoundDelay)
	{
		// Closes the loop: each finished delayed sound queues PlaySoundDelayed one second later
		// through WaitAndDo.
		WaitAndDo(1.0f, PlaySoundDelayed);
	}
	
	protected void PlayAmbiance(bool bSFX = true, bool bMusic = true, float fFade = 3.0f, float fVolume = 1.0f)
	{
		if (bSFX && m_strAmbienceSFX != null)
		{
			// Starts the delayed-sound loop with a first delay of 0 to 4, then starts the looping
			// ambience itself.
			if (m_aSoundsDelayed.Length > 0)
				Singleton<SoundManager>.Instance.PlaySoundDelayed(RandomDelayedSound(), false, Random.Range(0, 5), OnSoundDelayedFinish);
			
			Singleton<SoundManager>.Instance.PlaySound(m_strAmbienceSFX, true, fVolume, fFade);
		}
		
		if (bMusic && m_strAmbienceMusic != null)
			Singleton<SoundManager>.Instance.PlaySound(m_strAmbienceMusic, true, fVolume, fFade);
	}
	
	protected void StopAmbiance(bool bSFX = true, bool bMusic = true, float fFade = 3.0f)
	{
		if (bSFX && m_strAmbienceSFX != null)
		{
			if (m_strSoundsDelayed != null)
				Singleton<SoundManager>.Instance.StopSound(m_strSoundsDelayed, fFade);
			
			Singleton<SoundManager>.Instance.StopSound(m_strAmbienceSFX, fFade);
		}
		
		if (bMusic && m_strAmbienceMusic != null)
			Singleton<SoundManager>.Instance.StopSound(m_strAmbienceMusic, fFade);
	}
	
	protected void StopImmediateAmbiance(bool bSFX = true, bool bMusic = true)
	{
		if (bSFX && m_strAmbienceSFX != null)
		{
			if (m_strSoundsDelayed != null)
				Singleton<SoundManager>.Instance.StopSound(m_strSoundsDelayed, 0.0f);
			
			Singleton<SoundManager>.Instance.StopSound(m_strAmbienceSFX, 0.0f);
		}
		
		if (bMusic && m_strAmbienceMusic != null)
			Singleton<SoundManager>.Instance.StopSound(m_strAmbienceMusic, 0.0f);
	}
	
	protected void MuteAmbiance(bool bSFX = true, bool bMusic = true, float fFade = 3.0f)
	{
		// Mute and unmute only move the volume to 0 or 1 with a fade; the sounds keep playing.
		ChangeVolumeAmbiance(0.0f, fFade, bSFX, bMusic);
	}
	
	protected void UnmuteAmbiance(bool bSFX = true, bool bMusic = true, float fFade = 3.0f)
	{
		ChangeVolumeAmbiance(1.0f, fFade, bSFX, bMusic);
	}
	
	protected void ChangeVolumeAmbiance(float fVolume, float fFade = 3.0f, bool bSFX = true, bool bMusic = true)
	{
		if (bSFX && m_strAmbienceSFX != null)
		{
			if (m_strSoundsDelayed != null)
				Singleton<SoundManager>.Instance.ChangeVolume(m_strSoundsDelayed, fVolume, fFade);
			
			Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceSFX, fVolume, fFade);
		}
		
		if (bMusic && m_strAmbienceMusic != null)
			Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceMusic, fVolume, fFade);
	}
	
	public virtual void Play()
	{
		PlayAmbiance();
	}
	
	// Lancer minigame
	protected void LaunchMinigame()
	{
		ChangeState(LevelMG);
	}
	
	// Stop minigame
	public void StopMinigame()
	{
		// The flag is cleared first so that StateLevelMGEnd stops the minigame instead of pausing
		// it. When the current state is not LevelMG, that end callback is called by hand, because
		// ChangeState to Level would not run it.
		m_bIsInMinigame = false;
		
		if (GetState() != LevelMG)
			StateLevelMGEnd();
		
		ChangeState(Level);
	}
	
	protected void LaunchShowCompass(string strRiddle)
	{
		ChangeState(CompassIntro);
	}
	
	// Lancer un dialog
	protected void LaunchDialog(string strDialog)
	{
		m_strDialog = strDialog;
		ChangeState(DialogIntro);
	}
	
	// Lancer un dialog In Game
	public void LaunchDialogInGame(string strDialog)
	{
		m_strDialog = strDialog;
		ChangeState(DialogInGame);
	}
	
	// Stop dialog In Game
	protected void StopDialogInGame(string strDialog)
	{
		// An in-game dialog ending after a compass or gazette intro has started must not pull the
		// stage back to play.
		if (GetState() == GazetteIntro || GetState() == CompassIntro)
			return ;
		
		if (m_bIsInMinigame)
			ChangeState(LevelMG);
			else
			{
				ChangeState(Level);
			}
	}
	
	// Stop dialog
	protected void StopDialog(string strDialog)
	{
		ChangeState(DialogExtro);
	}
	
	// Lancer une cinematique
	protected void LaunchCutscene(string strCutscene, bool bIntro = false)
	{
		m_strCutscene = strCutscene;
		
		// A plain launch with bIntro true plays the cutscene fade overlay in CutsceneIntro; with
		// bIntro false the cutscene starts at once in Cutscene.
		m_bTransitionCutscene = false;
		m_bFadeCutscene = bIntro;
		
		if (bIntro)
			ChangeState(CutsceneIntro);
			else
			{
				ChangeState(Cutscene);
			}
	}
	
	protected void LaunchCutsceneTransition(string strCutscene)
	{
		m_strCutscene = strCutscene;
		
		// A transition cutscene goes through CutsceneIntro without playing the fade overlay and
		// only waits for the cutscene to leave its intro.
		m_bTransitionCutscene = true;
		m_bFadeCutscene = true;
		
		ChangeState(CutsceneIntro);
	}
	
	protected void StopCutsceneTransition(string strCutscene, State nextState)
	{
		m_strCutscene = strCutscene;
		
		m_bFadeCutscene = true;
		m_bTransitionCutscene = true;
		
		// Back to the level means back to the minigame while one runs; another state is kept.
		if (m_bIsInMinigame && nextState == Level)
			nextState = LevelMG;
		
		m_NextState = nextState;
		
		ChangeState(CutsceneExtro);
	}
	
	// Lancer un popup
	protected void LaunchPopup(string strText, Vector2 v)
	{
		// Each popup variant reports its result through OnHUDEnd and enters HUD, which locks the
		// HUD until StopHUD leaves it.
		Singleton<PopupManager>.Instance.LaunchPopUp(strText, m_Chapter.Name, OnHUDEnd, v);
		ChangeState(HUD);
	}
	// Lancer un popup
	protected void LaunchPopup(string strText)
	{
		Singleton<PopupManager>.Instance.LaunchPopUp(strText, m_Chapter.Name, OnHUDEnd);
		ChangeState(HUD);
	}
	// Lancer un popup
	protected void LaunchPopupYesNo(string strText, Vector2 v)
	{
		Singleton<PopupManager>.Instance.LaunchPopUpYesNo(strText, m_Chapter.Name, OnHUDEnd, v);
		ChangeState(HUD);
	}
	// Lancer un popup
	protected void LaunchPopupYesNo(string strText)
	{
		Singleton<PopupManager>.Instance.LaunchPopUpYesNo(strText, m_Chapter.Name, OnHUDEnd);
		ChangeState(HUD);
	}
	// Lancer un popup
	protected void LaunchPopupCustom(string strText, Vector2 v, string[] strAnswer)
	{
		Singleton<PopupManager>.Instance.LaunchPopUpCustom(strText, m_Chapter.Name, OnHUDEnd, strAnswer, v);
		ChangeState(HUD);
	}
	// Lancer un popup
	protected void LaunchPopupCustom(string strText, string[] strAnswer)
	{
		Singleton<PopupManager>.Instance.LaunchPopUpCustom(strText, m_Chapter.Name, OnHUDEnd, strAnswer);
		ChangeState(HUD);
	}
	// Stop popup
	protected void StopHUD(string strPopup)
	{
		// Closes the named popup, then returns to the minigame or the level.
		Singleton<PopupManager>.Instance.ExitPopUp(strPopup);
		
		if (m_bIsInMinigame)
			ChangeState(LevelMG);
			else
			{
				ChangeState(Level);
			}
	}
	
	// Lancer un tutoriel
	protected void LaunchTutorial(string strTuto)
	{
		Singleton<TutoManager>.Instance.Start(strTuto);
	}
	
	// Stop une cinematique
	protected void StopCutscene(string strCutscene, State nextState, bool bExtro = false)
	{
		m_strCutscene = strCutscene;
		
		m_bTransitionCutscene = bExtro;
		m_bFadeCutscene = bExtro;
		
		// Back to the level means back to the minigame while one runs; another state is kept.
		if (m_bIsInMinigame && nextState == Level)
			nextState = LevelMG;
		
		// With bExtro, the stop is animated through CutsceneExtro and m_NextState. Without it, the
		// cutscene stops at once, and a null nextState leaves the graph in its current state.
		if (bExtro)
		{
			m_NextState = nextState;
			ChangeState(CutsceneExtro);
		}
			else
			{
				Singleton<CutsceneManager>.Instance.StopCutscene(m_strCutscene);
				
				if (nextState != null)
					ChangeState(nextState);
			}
	}
	
	protected void WaitAndDo(float fTime, ActionMethod action)
	{
		// The list is created on first use, so Update and IsWaitingAction must cope with it being
		// null.
		if (m_lstAction == null)
			m_lstAction = new List<StageAction>();		
		
		m_lstAction.Add(new StageAction(fTime, action));
	}
	
	public override void Update()
	{
		if (Input.GetMouseButtonUp(0))
		{
			bOptionClick = false;
			bHelpClick = false;
		}
		
		// Actions advance only while unpaused, so a pause freezes pending WaitAndDo timers.
		if (!m_bPause && m_lstAction != null)
		{
			StageAction action = null;
			
			// Only the last finished action found in this pass is recorded, so at most one action
			// is removed per frame; others that finished stay in the list until later frames.
			foreach (StageAction a in m_lstAction)
			{
				a.Update();
				
				if (a.IsStopped())
				{
					action = a;
				}
			}
			
			if (action != null)
			{
				// Removal happens after the loop because a List may not be changed while foreach
				// enumerates it.
				m_lstAction.Remove(action);
				action = null;
			}
		}
		
		base.Update();
	}
	
	public virtual void OnGUI()
	{
	}
	
	public override void Pause(bool bPause)
	{
		// The HUD is paused along with the graph so its input stops with the stage.
		Singleton<HUDManager>.Instance.Pause(bPause);
		base.Pause(bPause);
	}
	
	private bool IsDialogLoaded()
	{
		// Returns true for an empty dialog list, so a stage without dialogs leaves loading as soon
		// as its scenes are ready.
		foreach (string dialog in m_aDialog)
		{
			if (!Singleton<DialogManager>.Instance.IsDialogLoaded(dialog))
			{
				return false;
			}
		}
		return true;
	}
	
	// Ressources
	// --------------------------------------------
	
	private void StateLoadingBegin()
	{
		OnLoadingBegin();
		
		// The resource key is the chapter name, an underscore and the stage name; for chapter C1
		// and stage S2 it is C1_S2, and unloading uses the same key.
		Singleton<ResManager>.Instance.Load(m_Chapter.Name + "_" + m_strName);
		Singleton<SceneManager>.Instance.LoadScene(m_strLevel, true);
		Singleton<SceneManager>.Instance.LoadScene("LevelCommon", true);
		
		if (m_strLevelMG != null)
			Singleton<SceneManager>.Instance.LoadScene(m_strLevelMG, true);
		
		bool bFull = false;
		
		// bFull is false only for the first riddle and becomes true after it.
		foreach (string strRiddle in m_aRiddle)
		{
			Singleton<RiddleManager>.Instance.Load(strRiddle, bFull);
			bFull = true;
		}
		
		foreach (string cutscene in m_aCutscene)
		{
			Singleton<CutsceneManager>.Instance.Load(cutscene);
		}
		
		// Reset here so the dialog request in StateLoadingUpdate fires once per load.
		bSceneLoaded = false;
	}
	
	private void StateLoadingUpdate()
	{
		// Dialogs are requested only after the resource set and all scenes are ready, and only
		// once.
		if (Singleton<ResManager>.Instance.IsLoaded(m_Chapter.Name + "_" + m_strName) && !Singleton<SceneManager>.Instance.IsLoading() && !bSceneLoaded)
		{
			bSceneLoaded = true;
			
			foreach (string dialog in m_aDialog)
			{
				Singleton<DialogManager>.Instance.LoadDialog(dialog);
			}
		}
		
		// Waiting is entered only when every listed dialog is loaded.
		if (bSceneLoaded && IsDialogLoaded())
			ChangeState(Waiting);
	}
	
	private void StateLoadingEnd()
	{
		// Riddle data is restored from the save before any riddle UI can open.
		Singleton<RiddleManager>.Instance.SetData(Singleton<SaveManager>.Instance.RiddleData);
		
		// Both fade overlays are looked up by absolute path under the LevelCommon root, so that
		// scene must be loaded, and they start hidden.
		m_UIFadeLevel = GameObject.Find("/LevelCommon/FadeLevel").GetComponent<IFadeLevel>();
		m_UIFadeCutscene = GameObject.Find("/LevelCommon/FadeCutscene").GetComponent<IFadeCutscene>();
		
		m_UIFadeLevel.gameObject.SetActive(false);
		m_UIFadeCutscene.gameObject.SetActive(false);
		
		// Level
		m_RootLevel = GameObject.Find("/" + m_strLevel);
		
		m_Level = m_RootLevel.GetComponent<Level>();
		
		if (m_Level == null)
			m_Level = m_RootLevel.GetComponentInChildren<Level>();
		
		m_Level.SetStage(this);

		// LevelMG
		if (m_strLevelMG != null)
		{
			m_RootLevelMG = GameObject.Find("/" + m_strLevelMG);
			
			m_LevelMG = m_RootLevelMG.GetComponent<LevelMG>();
			
			if (m_LevelMG == null)
				m_LevelMG = m_RootLevelMG.GetComponentInChildren<LevelMG>();
			
			// m_Level must be resolved before this line, because the minigame is given the level
			// camera as its camera parent.
			m_LevelMG.CameraLevelParent = m_Level.m_cameraLevel;
			m_LevelMG.SetStage(this);
		}
		
		// Saved progress is applied after both components are found, so subclass SetStep code can
		// use m_Level and m_LevelMG.
		SetStep(Singleton<SaveManager>.Instance.StageStep);
		SetTriggers(Singleton<SaveManager>.Instance.StageTriggers);
		
		Singleton<HUDManager>.Instance.SetStage(this);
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
	
	// Level
	// --------------------------------------------
	private void StateLevelBeginPause()
	{
		m_Level.Pause(true);
	}
	
	private void StateLevelEndPause()
	{
		m_Level.Play();
	}
	
	private void StateLevelBegin()
	{
		// Each return to play restarts the HUD with the gazette button active, because leaving
		// Level can stop it.
		Singleton<HUDManager>.Instance.Start(true);
		Singleton<HUDManager>.Instance.SetGazetteActive(true);
		
		m_Level.Play();
		OnLevelBegin();
	}
	
	private void StateLevelUpdate()
	{
	}
	
	private void StateLevelGUI()
	{
	}
	
	private void StateLevelEnd()
	{
		// Nothing is paused or stopped while unloading, which tears everything down itself.
		if (m_StateBegin == Unloading)
			return ;
		
		// The level component receives true only when m_StateBegin is DialogInGame or HUD; for any
		// other state it receives false.
		m_Level.Pause(m_StateBegin == DialogInGame || m_StateBegin == HUD);
		
		// The HUD stays up when m_StateBegin is the compass intro, the gazette intro or the
		// minigame, and is stopped for every other state.
		if (m_StateBegin != CompassIntro && m_StateBegin != GazetteIntro && m_StateBegin != LevelMG)
			Singleton<HUDManager>.Instance.Stop(true);
		
		OnLevelEnd();
	}
	
	// Level MG
	// --------------------------------------------
	private void StateLevelMGBeginPause()
	{
		m_LevelMG.Pause(true);
	}
	
	private void StateLevelMGEndPause()
	{
		m_LevelMG.Play();
	}
	
	private void StateLevelMGBegin()
	{
		// A pending compass or gazette request is consumed here and opened instead of resuming the
		// minigame.
		if (m_bWantCompass)
		{
			m_bWantCompass = false;
			LaunchShowCompass(m_strName);
			return ;
		}
		
		if (m_bWantGazette)
		{
			m_bWantGazette = false;
			LaunchGazette(0);
			return ;
		}
		
		// Only the first entry activates the minigame root and sets the flag; later returns from
		// overlays only resume it.
		if (!m_bIsInMinigame)
		{
			m_RootLevelMG.SetActive(true);
			m_bIsInMinigame = true;
		}
		
		Singleton<HUDManager>.Instance.Start(true);
		Singleton<HUDManager>.Instance.SetGazetteActive(true);
		
		m_LevelMG.Play();
		OnLevelMGBegin();
	}
	
	private void StateLevelMGUpdate()
	{
	}
	
	private void StateLevelMGGUI()
	{
	}

	private void StateLevelMGEnd()
	{
		if (m_StateBegin == Unloading)
			return ;
		
		if (m_StateBegin != CompassIntro && m_StateBegin != GazetteIntro && m_StateBegin != Level)
			Singleton<HUDManager>.Instance.Stop(true);
		
		// With the flag cleared by StopMinigame the minigame stops; otherwise it is paused, with
		// true only for DialogInGame or HUD.
		if (!m_bIsInMinigame)
			m_LevelMG.Stop();
			else
			{
				m_LevelMG.Pause(m_StateBegin == DialogInGame || m_StateBegin == HUD);
			}
		
		OnLevelMGEnd();
	}
	
	// HUD
	// -------------------------------------------
	
	private void StateHUDBegin()
	{
		// The HUD stays locked for the whole popup and is unlocked when HUD is left.
		Singleton<HUDManager>.Instance.Lock(true);
	}
	
	private void StateHUDUpdate()
	{
	}
	
	private void StateHUDEnd()
	{
		Singleton<HUDManager>.Instance.Lock(false);
	}

	// Dialog In Game
	// -------------------------------------------
	private void StateDialogInGameBegin()
	{
		// In-game dialogs use no level fade; their end callback decides where play resumes,
		// usually through StopDialogInGame.
		Singleton<DialogManager>.Instance.LaunchDialog(m_strDialog, OnDialogInGameEnd, OnCutsceneMessage);
	}
	
	private void StateDialogInGameUpdate()
	{
	}
	
	private void StateDialogInGameEnd()
	{
	}
	
	// Cutscene
	// -------------------------------------------
	private void StateCutsceneIntroBegin()
	{
		// Tells StateCutsceneBegin that the cutscene is already playing.
		m_bIntro = true;
		
		if (!m_bTransitionCutscene)
		{
			m_UIFadeCutscene.Play();
		}
		
		OnCutsceneBegin(m_strCutscene);
		Singleton<CutsceneManager>.Instance.PlayCutscene(m_strCutscene, OnCutsceneEnd, OnCutsceneMessage, m_bFadeCutscene);
	}
	
	private void StateCutsceneIntroUpdate()
	{
		// A normal intro first waits for the fade overlay to reach its waiting point; a transition
		// skips that wait. Both then wait until the cutscene leaves its intro.
		if (!m_bTransitionCutscene && m_UIFadeCutscene.IsWaiting() || m_bTransitionCutscene)
		{
			if (!Singleton<CutsceneManager>.Instance.IsInIntro(m_strCutscene))
			{
				ChangeState(Cutscene);
			}
		}
	}
	
	private void StateCutsceneIntroEnd()
	{
		// Only a non-transition intro showed the overlay, so only that path hides it here.
		if (!m_bTransitionCutscene)
		{
			m_UIFadeCutscene.gameObject.SetActive(false);
		}
	}
	
	private void StateCutsceneBegin()
	{
		// Reached directly from LaunchCutscene without intro, so the cutscene is started here; the
		// flag is cleared for the next cutscene.
		if (!m_bIntro)
			Singleton<CutsceneManager>.Instance.PlayCutscene(m_strCutscene, OnCutsceneEnd, OnCutsceneMessage, m_bFadeCutscene);
		
		m_bIntro = false;
	}
	
	private void StateCutsceneUpdate()
	{
		OnCutsceneUpdate(m_strCutscene);
	}
	
	private void StateCutsceneEnd()
	{
	}
	
	private void StateCutsceneExtroBegin()
	{
		// The second argument asks the manager for an animated stop; the extro then waits for
		// IsStopped.
		Singleton<CutsceneManager>.Instance.StopCutscene(m_strCutscene, true);
		
		if (m_bTransitionCutscene)
		{
			m_UIFadeCutscene.gameObject.SetActive(true);
			m_UIFadeCutscene.Exit();
		}
	}
	
	private void StateCutsceneExtroUpdate()
	{
		// Without a transition only the cutscene stop is awaited; with one, the fade overlay exit
		// must also finish before moving to m_NextState.
		if (!m_bTransitionCutscene || (m_bTransitionCutscene && m_UIFadeCutscene.IsStopped()))
		{
			if (Singleton<CutsceneManager>.Instance.IsStopped(m_strCutscene))
			{
				ChangeState(m_NextState);
			}
		}
	}
	
	private void StateCutsceneExtroEnd()
	{
		m_UIFadeCutscene.gameObject.SetActive(false);
	}
	
	// Dialog
	// -------------------------------------------
	private void StateDialogIntroBegin()
	{
		// Ambience drops to half volume for the dialog and returns to full in StateDialogEnd.
		ChangeVolumeAmbiance(0.5f);
		OnDialogBegin(m_strDialog);
		m_UIFadeLevel.Play();
	}
	
	private void StateDialogIntroUpdate()
	{
		// The dialog UI starts only once the level fade reaches its waiting point.
		if (m_UIFadeLevel.IsWaiting())
		{
			ChangeState(Dialog);
		}
	}
	
	private void StateDialogIntroEnd()
	{
	}
	
	private void StateDialogBegin()
	{
		Singleton<DialogManager>.Instance.LaunchDialog(m_strDialog, OnDialogEnd, OnCutsceneMessage);
	}
	
	private void StateDialogUpdate()
	{
	}
	
	private void StateDialogEnd()
	{
		ChangeVolumeAmbiance(1.0f);
	}
	
	private void StateDialogExtroBegin()
	{
		// Reached from StopDialog; the fade out must finish before play resumes.
		m_UIFadeLevel.Exit();
	}
	
	private void StateDialogExtroUpdate()
	{
		if (m_UIFadeLevel.IsStopped())
		{
			if (m_bIsInMinigame)
			{
				ChangeState(LevelMG);
			}
				else
				{
					ChangeState(Level);
				}
		}
	}
	
	private void StateDialogExtroEnd()
	{
		// The dialog UI stays visible during the fade out and is hidden only when leaving the
		// extro.
		Singleton<DialogManager>.Instance.GetDialogUI().SetActive(false);
	}
	
	// Unloading
	// --------------------------------------------
	private void StateUnloadingBegin()
	{
		// Unpausing first keeps Pause from being left on; the ChangeState override then blocks any
		// further moves.
		Pause(false);
		Singleton<RiddleManager>.Instance.StopUI();
		
		Singleton<ResManager>.Instance.Unload(m_Chapter.Name + "_" + m_strName);
	
		m_Chapter.GetGameSession().GetCompass().Reset();
		Singleton<RiddleManager>.Instance.StopRiddle();
		Singleton<SoundManager>.Instance.Stop();
		Singleton<PopupManager>.Instance.Stop();
		Singleton<HUDManager>.Instance.StopHelp();
		Singleton<HUDManager>.Instance.StopBackButton();
		Singleton<HUDManager>.Instance.Stop(false);
		
		// Level components unload before their scenes, and the minigame only when one was
		// configured.
		m_Level.Unload();

		if (m_strLevelMG != null)
			m_LevelMG.Unload();
		
		if (m_strLevelMG != null)
			Singleton<SceneManager>.Instance.UnloadScene(m_strLevelMG);
		
		Singleton<SceneManager>.Instance.UnloadScene(m_strLevel);
		Singleton<SceneManager>.Instance.UnloadScene("LevelCommon");
		
		foreach (string cutscene in m_aCutscene)
		{
			Singleton<CutsceneManager>.Instance.Unload(cutscene);
		}
		
		foreach (string dialog in m_aDialog)
		{
			Singleton<DialogManager>.Instance.UnloadDialog(dialog);
		}
	}

	private void StateUnloadingUpdate()
	{
		// StopState marks the graph stopped, which IsUnloaded reports.
		if (Singleton<ResManager>.Instance.IsUnloaded(m_Chapter.Name + "_" + m_strName))
		{
			StopState();
		}
	}

	private void StateUnloadingEnd()
	{
	}
	
	// Compass
	// -------------------------------------------
	private void StateCompassIntroBegin()
	{
		// Ambience dips to 0.3 while the compass is open and comes back to 1.0 in
		// StateCompassExtroBegin.
		ChangeVolumeAmbiance(0.3f);
		
		Singleton<SoundManager>.Instance.PlaySound("Interface_Boussole_Open", false, 1.0f, 0.5f);
		
		m_Chapter.GetGameSession().GetCompass().Launch(OnGetObject);
		
		// The level fade runs for the compass's own intro length, so both animations finish
		// together.
		m_UIFadeLevel.Play(m_Chapter.GetGameSession().GetCompass().GetIntroLenght());
	}
	
	private void StateCompassIntroUpdate()
	{
		if (m_UIFadeLevel.IsWaiting())
		{
			ChangeState(ShowCompass);
		}
	}
	
	private void StateCompassIntroEnd()
	{
	}
	
	private void StateCompassIntroBeginPause()
	{
		PauseCompass(true);
		PauseFade(true);
	}
	
	private void StateCompassIntroEndPause()
	{
		PauseCompass(false);
		PauseFade(false);
	}
	
	private void StateShowCompassBegin()
	{
	}
	
	private void StateShowCompassUpdate()
	{
		// The compass enters its extro after StopCompass calls Exit; the next state is chosen
		// here, with the gazette first, then the minigame, then the level.
		if (m_Chapter.GetGameSession().GetCompass().IsInExtro())
		{
			if (m_bWantGazette)
				m_NextState = Gazette;
			else if (m_bIsInMinigame)
				m_NextState = LevelMG;
			else
				m_NextState = Level;
			
			ChangeState(CompassExtro);
		}
	}
	
	private void StateShowCompassEnd()
	{
	}
	
	private void StateShowCompassBeginPause()
	{
		PauseCompass(true);
	}
	
	private void StateShowCompassEndPause()
	{
		PauseCompass(false);
	}
	
	private void PauseCompass(bool bPause)
	{
		m_Chapter.GetGameSession().GetCompass().Pause(bPause);
	}
	
	private void PauseFade(bool bPause)
	{
		m_UIFadeLevel.Pause(bPause);
	}
	
	private void StateCompassExtroBegin()
	{
		ChangeVolumeAmbiance(1.0f);
		
		Singleton<SoundManager>.Instance.PlaySound("Interface_Boussole_Close", false, 1.0f, 0.5f);
		
		// When the gazette follows, the level fade is left in place so the screen does not fade
		// back between the two overlays.
		if (!m_bWantGazette)
			m_UIFadeLevel.Exit(m_Chapter.GetGameSession().GetCompass().GetExtroLenght());
	}
	
	private void StateCompassExtroUpdate()
	{
		// Without a gazette request the fade must finish; in both cases the compass must also
		// report stopped before leaving.
		if (m_bWantGazette || m_UIFadeLevel.IsStopped())
		{
			if (m_Chapter.GetGameSession().GetCompass().IsStopped())
			{
				// Cleared before the move so the request is used only once.
				m_bWantGazette = false;
				ChangeState(m_NextState);
			}
		}
	}
	
	private void StateCompassExtroEnd()
	{
		m_Chapter.GetGameSession().GetCompass().Stop();
	}
	
	private void StateCompassExtroBeginPause()
	{
		PauseCompass(true);
		PauseFade(true);
	}
	
	private void StateCompassExtroEndPause()
	{
		PauseCompass(false);
		PauseFade(false);
	}
	
	// Gazette
	// -------------------------------------------
	protected int m_iPageGazette;
	
	protected void LaunchGazette(int iPage)
	{
		ChangeState(GazetteIntro);
	}
	
	protected void StopGazette(bool bWantCompass = false)
	{
		// Switching to the compass enters CompassIntro directly, without GazetteExtro.
		if (bWantCompass)
		{
			ChangeState(CompassIntro);
		}
		else
		{
			if (m_bIsInMinigame)
				m_NextState = LevelMG;
			else
				m_NextState = Level;
			
			ChangeState(GazetteExtro);
		}
	}
	
	private void StateGazetteBegin()
	{
		// Opens at the page held in m_iPageGazette.
		Singleton<GazetteManager>.Instance.StartGazette(m_iPageGazette);
		OnGazetteIntro();
	}
	
	private void StateGazetteUpdate()
	{
	}
	
	private void StateGazetteEnd()
	{
		Singleton<GazetteManager>.Instance.StopGazette();
	}
	
	private void StateGazetteBeginPause()
	{
		PauseGazette(true);
	}
	
	private void StateGazetteEndPause()
	{
		PauseGazette(false);
	}
	
	private void PauseGazette(bool bPause)
	{
		Singleton<GazetteManager>.Instance.SetPause(bPause);
	}
	
	private void StateGazetteIntroBegin()
	{
		// Ambience dips to 0.3 under the gazette and is restored to 1.0 in StateGazetteExtroBegin.
		m_UIFadeLevel.Play();
		
		ChangeVolumeAmbiance(0.3f);
	}
	
	private void StateGazetteIntroUpdate()
	{
		if (m_UIFadeLevel.IsWaiting())
		{
			ChangeState(Gazette);
		}
	}
	
	private void StateGazetteIntroEnd()
	{
	}
	
	private void StateGazetteIntroBeginPause()
	{
		PauseFade(true);
	}
	
	private void StateGazetteIntroEndPause()
	{
		PauseFade(false);
	}
	
	private void StateGazetteExtroBegin()
	{
		m_UIFadeLevel.Exit();
		
		ChangeVolumeAmbiance(1.0f);
	}
	
	private void StateGazetteExtroUpdate()
	{
		if (m_UIFadeLevel.IsStopped())
		{
			ChangeState(m_NextState);
		}
	}
	
	private void StateGazetteExtroEnd()
	{
	}
	
	private void StateGazetteExtroBeginPause()
	{
		PauseFade(true);
	}
	
	private void StateGazetteExtroEndPause()
	{
		PauseFade(false);
	}
	
	protected void StopCompass(bool reset = true, bool bWantGazette = false)
	{
		// Stores the gazette request read by StateShowCompassUpdate and StateCompassExtro; Exit
		// moves the compass into its extro, which ShowCompass polls.
		m_bWantGazette = bWantGazette;
		
			if (reset)
				m_Chapter.GetGameSession().GetCompass().Reset();
			
			m_Chapter.GetGameSession().GetCompass().Exit(false);
	}
	
	public void Stop()
	{
		m_Chapter.Stop();
	}
	
	protected void SetScrollLock(bool bLock)
	{
		m_Level.SetScrollLock(bLock);
	}
	
	protected void ChangeCamera()
	{
		m_Level.ChangeCamera();
	}
	
	protected void Save(int iStep)
	{
		// Saves the given step together with the current triggers from GetTriggers.
		m_Chapter.Save(iStep, GetTriggers());
	}
	
	public bool IsWaitingAction()
	{
		if (m_lstAction != null && m_lstAction.Count > 0)
		{
			foreach (StageAction action in m_lstAction)
			{
				// Pending actions are matched by method name, so the delayed-sound loop and
				// anything named WaitDialog never count as waiting; renaming PlaySoundDelayed
				// changes this result.
				if (action.m_Action.Method.Name != "PlaySoundDelayed" && action.m_Action.Method.Name != "WaitDialog")
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
