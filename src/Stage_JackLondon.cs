/*
 * Runs the bookshop stage as a set of boolean flags. Clicks and HUD answers set some flags, dialog
 * and cutscene end callbacks set others, and each OnLevelBegin call reads them in a fixed order to
 * start the next dialog, cutscene, tutorial or chapter change. Progress is saved through Save as a
 * step from 0 to 3, which SetStep turns back into flags on reload. The opium pick-up is saved
 * separately as trigger 0. Clicks are handled in two phases: a book search while searchBook is
 * true, then the Raspoutine meeting, the ticket act, the opium pick-up and the exit.
 */
using UnityEngine;

public class Stage_JackLondon : Stage
{
	#region field
	/// <summary>
	/// Set when the MeetErnestH dialog ends. OnLevelBegin consumes it by saving step 1, so a reload
	/// skips the opening dialogs.
	/// </summary>
	bool bDialMeetErnestH = false;
	/// <summary>
	/// Set when the CrocBlanc dialog ends and cleared only when the Incursion4 cutscene ends. While
	/// it is true, OnLevelBegin schedules ShowRaspoutine and launches that cutscene.
	/// </summary>
	bool bCrocBlanc = false;
	/// <summary>
	/// While true, OnLevelBegin relaunches the opium monologue and returns. It is set by restored
	/// step 2 or by the end of Incursion4, and cleared when that monologue ends.
	/// </summary>
	bool bMonologue = false;
	/// <summary>
	/// Set by the first "Raspoutin" click or by restored step 3. It gates the ticket act, the opium
	/// pick-up and which Raspoutine dialog plays.
	/// </summary>
	bool bRaspoutine = false;

	// Pour les trois textes du stage :)
	int iRaspoutine = 0;
	/// <summary>
	/// This is the only flag kept as a trigger. GetTriggers reports it as id 0, and SetTriggers
	/// restores it.
	/// </summary>
	bool bTakeOpium = false;
	/// <summary>
	/// Set together with bACTTicket when the ticket act starts. After that, "Raspoutin" clicks fall
	/// through to the generic reply at the end of the click handler.
	/// </summary>
	bool bRaspouCutSceneOver = false;
	/// <summary>
	/// True only on a fresh start. Restoring steps 1 to 3 clears it, so Play skips the delayed
	/// first dialog.
	/// </summary>
	bool bFirstDialog = true;
	/// <summary>
	/// Set when the FirstDialog ends. OnLevelBegin then runs LaunchDialog0 once and clears it.
	/// </summary>
	bool bSecondDialog = false;
	/// <summary>
	/// One-shot request for OnLevelBegin to call SwitchInteractiveObjects(6, 8). It is set by
	/// restored steps 2 and 3.
	/// </summary>
	bool switchLondon = false;
	// True si le joueur cherche le livre
	bool searchBook = true;
	/// <summary>
	/// Set when the TakeOpium monologue ends. On one OnLevelBegin pass the "Ingredient" tutorial
	/// starts and isTutorialBegin is set. On the next pass step 3 is saved and both flags are
	/// cleared.
	/// </summary>
	bool isTutorialNeeded = false;
	bool isTutorialBegin = false;

	// Attribut Wait
	bool bWait = false;

	/// <summary>
	/// True from a book click until its confirmation popup closes. OnLevelBegin returns early while
	/// it is set.
	/// </summary>
	bool bWaitPopUp = false;
	bool isBookFind = false;
	/// <summary>
	/// Set by confirming any of Book2 to Book7. OnLevelBegin then plays the WrongBook dialog
	/// numbered by m_iBookWrong.
	/// </summary>
	bool isBookFail = false;

	/// <summary>
	/// Set after CUT_Chap1_Cut2 ends. OnLevelBegin clears it and launches Incursion5.
	/// </summary>
	bool bTransition = false;
	/// <summary>
	/// Set after Incursion5 ends. Every later OnLevelBegin call then calls m_Chapter.Next(true).
	/// </summary>
	bool bEnd = false;

	/// <summary>
	/// The last step saved or restored. By SetStep's cases: 0 nothing done, 1 MeetErnestH finished,
	/// 2 book found, 3 opium taken.
	/// </summary>
	int m_iStep = 0;
	#endregion
	#region Constructor
	public Stage_JackLondon(Chapter chap)
		: base(chap)
	{
		m_strLevel = "Libreria";
		m_strName = "JackLondon";
		m_iPageGazette = 1;
		m_strAmbienceSFX = "Ambiance3_Librairie";
		m_strAmbienceMusic = "Musique_Librairie";
		//order is important
		m_aCutscene = new string[5];
		m_aCutscene[0] = "ACT_Chap1_Opium";
		m_aCutscene[1] = "CUT_Chap1_Incursion4";
		m_aCutscene[2] = "ACT_Chap1_Ticket";
		m_aCutscene[3] = "CUT_Chap1_Cut2";
		m_aCutscene[4] = "CUT_Chap1_Incursion5";

		//order is important
		m_aDialog = new string[22];
		m_aDialog[0] = "DIAL_Chap1_MeetErnestH";
		m_aDialog[1] = "DIALinGame_Chap1_CrocBlanc";
		m_aDialog[2] = "DIALinGame_Chap1_Wrong2Book";
		m_aDialog[3] = "DIALinGame_Chap1_WaitBook";
		m_aDialog[4] = "DIALmonologue_Chap1_Opium";
		m_aDialog[5] = "DIALmonologue_Chap1_TakeOpium";
		m_aDialog[6] = "DIALinGame_Chap1_Raspoutine";
		m_aDialog[7] = "DIALinGame_Chap1_RaspoutineEnd";
		m_aDialog[8] = "DIALmonologue_Chap1_NoTakeOpium";
		m_aDialog[9] = "DIALINGAME_NoAction";
		m_aDialog[10] = "DIAL_Chap1_MeetErnestH_FirstDialog";
		m_aDialog[11] = "DIALinGame_Chap1_Raspoutine2";
		m_aDialog[12] = "DIALinGame_Chap1_Raspoutine3";
		m_aDialog[13] = "DIALinGame_Chap1_Raspoutine4";
		m_aDialog[14] = "DIALmonologue_Chap1_BookRaspoutine";
		m_aDialog[15] = "DIALmonologue_Chap1_OpiumRaspoutine";
		m_aDialog[16] = "DIALinGame_Chap1_WrongBook2";
		m_aDialog[17] = "DIALinGame_Chap1_WrongBook3";
		m_aDialog[18] = "DIALinGame_Chap1_WrongBook4";
		m_aDialog[19] = "DIALinGame_Chap1_WrongBook5";
		m_aDialog[20] = "DIALinGame_Chap1_WrongBook6";
		m_aDialog[20] = "DIALinGame_Chap1_WrongBook6";
		m_aDialog[21] = "DIALinGame_Chap1_WrongBook1";

		m_aSoundsDelayed = new string[4];
		m_aSoundsDelayed[0] = "Ambiance3_Librairie_Floorish01";
		m_aSoundsDelayed[1] = "Ambiance3_Librairie_Floorish02";
		m_aSoundsDelayed[2] = "Ambiance3_Librairie_Floorish03";
		m_aSoundsDelayed[3] = "Ambiance3_Librairie_Floorish04";

		// No riddle names are registered for this stage.
		m_aRiddle = new string[0];
	}
	#endregion
	#region triggers
	protected override int[] GetTriggers()
	{
		// Returns null when no opium has been taken, otherwise the single id 0 that SetTriggers
		// reads back.
		int[] result = null;
		if (bTakeOpium)
		{
			result = new int[1];
			result[0] = 0;
		}
		return result;
	}

	protected override void SetTriggers(int[] triggers)
	{
		if (triggers == null)
		{
			return;
		}

		// Only the first entry is read, so a non-null array is expected to hold at least one id.
		if (triggers[0] == 0)
		{
			this.bTakeOpium = true;
			// Hides the already collected opium again after a reload.
			this.m_Level.SetEditableObjectVisible("Opium", false);
		}
	}
	#endregion
	protected override void SetStep(int iStep)
	{
		// Each case sets only the flags its own comment describes. Step 3 clears searchBook and
		// sets bRaspoutine, so clicks go straight to the second phase. Step 2 sets bMonologue so
		// the opium monologue replays. Any other value just stores m_iStep.
		switch (iStep)
		{
			case 0: // Le joueur a fait rien
				break;
			case 3: // Le joueur a pris l'opium
				this.searchBook = false;
				this.bFirstDialog = false;
				this.switchLondon = true;
				this.bRaspoutine = true;
				break;
			case 2: // Le joueur a trouvé le livre
				this.bMonologue = true;
				this.bFirstDialog = false;
				this.switchLondon = true;
				break;
			case 1: // Le joueur a fini le dialogue MeetErnestH
				this.bFirstDialog = false;
				break;
		}

		this.m_iStep = iStep;
	}

	public override void Play()
	{
		base.Play();

		// On a fresh start, step 0 is saved and bWait blocks clicks. The first in-game dialog then
		// starts after 3 seconds. LaunchLevel runs in both branches.
		if (this.bFirstDialog)
		{
			this.bWait = true;
			this.Save(0);
			this.WaitAndDo(3.0f, this.LaunchFirstDialog);
		}
		else
		{
			this.bWait = false;
		}

		this.LaunchLevel();
	}

	private void LaunchFirstDialog()
	{
		// When this dialog ends it sets bSecondDialog, which leads OnLevelBegin to LaunchDialog0.
		this.LaunchDialogInGame(m_aDialog[10]);
	}

	/// <summary>
	/// Launchs the dialog0.
	/// </summary>
	private void LaunchDialog0()
	{
		LaunchDialog(m_aDialog[0]);
		// Clearing bWait here re-enables clicks and the rest of OnLevelBegin after the opening
		// sequence.
		this.bWait = false;
	}

	protected override void OnLevelBegin()
	{
		// Each branch that ends in return lets at most one of the later actions (book found, book
		// failed, monologue, CrocBlanc, MeetErnestH) run per call, in the order written. The HUD
		// stop and the second dialog come first and still run while a popup or the opening wait is
		// pending.
		if (bWait || bEnd || bTransition)
		{
			Singleton<HUDManager>.Instance.Stop(true);
		}

		if (bSecondDialog)
		{
			LaunchDialog0();
			bSecondDialog = false;
		}

		if (bWaitPopUp || bWait)
			return;

		// The tutorial takes two passes. The first launches it, and the next pass saves step 3.
		if (isTutorialNeeded == true)
		{
			if (isTutorialBegin == true)
			{
				this.m_iStep = 3;
				this.Save(this.m_iStep);
				isTutorialNeeded = false;
				isTutorialBegin = false;
			}
			else
			{
				isTutorialBegin = true;
				LaunchTutorial("Ingredient");
			}
		}

		if (switchLondon)
		{
			// Uses the same swap that ShowRaspoutine makes, applied when a restored step asks for
			// it.
			SwitchInteractiveObjects(6, 8);
			switchLondon = false;
		}

		// This branch does not return, so the transition and later checks still run in the same
		// call.
		if (bEnd)
			m_Chapter.Next(true);

		if (bTransition)
		{
			bTransition = false;
			LaunchCutscene(m_aCutscene[4], true);
		}

		if (isBookFind == true)
		{
			// Passing false calls SwitchInteractiveObjects(8, 4) before the CrocBlanc dialog. That
			// dialog's end sets bCrocBlanc.
			this.SwitchJackLondonState(false);
			LaunchDialogInGame("DIALinGame_Chap1_CrocBlanc");
			Singleton<SoundManager>.Instance.PlaySound("Interface_Validation", false, 1f, 0f);
			isBookFind = false;
			return;
		}

		if (isBookFail == true)
		{
			// m_iBookWrong runs from 1 to 6. For example, confirming Book4 sets 3 and plays
			// "DIALinGame_Chap1_WrongBook3".
			this.LaunchDialogInGame("DIALinGame_Chap1_WrongBook" + this.m_iBookWrong);
			isBookFail = false;
			return;
		}

		if (bMonologue)
		{
			LaunchDialogInGame("DIALmonologue_Chap1_Opium");
			return;
		}

		if (bCrocBlanc)
		{
			// ShowRaspoutine is scheduled 10 seconds out while the Incursion4 cutscene plays.
			this.WaitAndDo(10.0f, ShowRaspoutine);
			LaunchCutscene("CUT_Chap1_Incursion4", true);
			return;
		}

		if (bDialMeetErnestH == true)
		{
			m_iStep = 1;
			this.Save(m_iStep);
			bDialMeetErnestH = false;
			return;
		}
	}

	// Afficher Raspoutine après la cutscene
	protected void ShowRaspoutine()
	{
		// Calls SwitchInteractiveObjects(6, 8), then updates the level's render texture.
		this.SwitchInteractiveObjects(6, 8);
		this.m_Level.UpdateRenderTexture();
	}

	//called when dialog is ready to stop
	protected override void OnDialogEnd(string strDialog)
	{
		// Matches WrongBook1 to WrongBook6 by substring and switches the state back with true.
		// "Wrong2Book" does not contain this prefix and reaches the switch instead.
		if (strDialog.Contains("DIALinGame_Chap1_WrongBook"))
		{
			this.SwitchJackLondonState(true);
		}
		else
		{
			switch (strDialog)
			{
				case "DIAL_Chap1_MeetErnestH":
					this.SwitchJackLondonState(true);
					bDialMeetErnestH = true;
					break;
				case "DIALinGame_Chap1_CrocBlanc":
					bCrocBlanc = true;
					break;
				case "DIALmonologue_Chap1_Opium":
					// Clearing both flags ends the book phase. OnLevelBegin stops replaying the
					// monologue, and clicks go to the second branch.
					bMonologue = false;
					searchBook = false;
					break;
				case "DIALinGame_Chap1_WaitBook":
					this.SwitchJackLondonState(true);
					break;
				case "DIALINGAME_NoAction":
					break;
				case "DIALmonologue_Chap1_TakeOpium":
					isTutorialNeeded = true;
					break;
				case "DIAL_Chap1_MeetErnestH_FirstDialog":
					this.bSecondDialog = true;
					break;
			}
		}
		// StopDialog runs after the flags are set, for every name including unmatched ones.
		StopDialog(strDialog);
	}

	//called when dialog is ready to stop
	protected override void OnDialogInGameEnd(string strDialog)
	{

		// Uses the same name-to-flag mapping as OnDialogEnd, but for in-game dialogs, and ends
		// with StopDialogInGame.
		if (strDialog.Contains("DIALinGame_Chap1_WrongBook"))
		{
			this.SwitchJackLondonState(true);
		}
		else
		{
			switch (strDialog)
			{
				case "DIAL_Chap1_MeetErnestH":
					this.SwitchJackLondonState(true);
					bDialMeetErnestH = true;
					break;
				case "DIALinGame_Chap1_CrocBlanc":
					bCrocBlanc = true;
					break;
				case "DIALmonologue_Chap1_Opium":
					bMonologue = false;
					searchBook = false;
					break;
				case "DIALinGame_Chap1_WaitBook":
					this.SwitchJackLondonState(true);
					break;
				case "DIALINGAME_NoAction":
					break;
				case "DIALmonologue_Chap1_TakeOpium":
					isTutorialNeeded = true;
					break;
				case "DIAL_Chap1_MeetErnestH_FirstDialog":
					this.bSecondDialog = true;
					break;
			}
		}
		StopDialogInGame(strDialog);
	}

	//called when cutscene is ready to stop
	protected override void OnCutsceneEnd(string strCutscene)
	{
		switch (strCutscene)
		{
			case "CUT_Chap1_Incursion4":
				// Ending Incursion4 saves step 2. bCrocBlanc is cleared so OnLevelBegin stops
				// relaunching the cutscene, and bMonologue makes the next pass play the opium
				// monologue.
				this.bCrocBlanc = false;
				this.StopCutscene(strCutscene, this.Level, true);
				this.bMonologue = true;
				this.Save(2);
				this.m_iStep = 2;
				break;
			case "ACT_Chap1_Ticket":
				// The ticket act is stopped with false, then the closing Raspoutine dialog starts.
				this.StopCutscene(strCutscene, this.Level, false);
				LaunchDialogInGame("DIALinGame_Chap1_RaspoutineEnd");
				break;
			case "CUT_Chap1_Cut2":
				this.StopImmediateAmbiance(true, true);
				// The ambience names are emptied after the immediate stop, and the level is
				// deactivated before bTransition hands over to Incursion5.
				m_strAmbienceMusic = string.Empty;
				m_strAmbienceSFX = string.Empty;
				this.SetLevelActive(false);
				this.bTransition = true;
				this.StopCutscene(strCutscene, this.Level, true);
				break;
			case "CUT_Chap1_Incursion5":
				this.bEnd = true;
				this.StopCutscene(strCutscene, this.Level, true);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Figure out what to do in response to the HUD closing.
	/// </summary>
	/// <param name="strName">The name of the hud that's closing.</param>
	/// <param name="iAnswer">0 for OK, 1 for cancel.</param>
	protected override void OnHUDEnd(string strName, int iAnswer)
	{
		// Cancel only closes the popup; the book search carries on with the state the click switched.
		if (iAnswer == 1)
		{
			// Cancel clears the popup wait and calls SwitchJackLondonState(true), the reverse of
			// the call made on the click.
			this.bWaitPopUp = false;
			this.SwitchJackLondonState(true);
		}
		else
		{
			// With answer 0, BookN_Confirm for N from 2 to 7 sets m_iBookWrong to N-1. Book1 is
			// the book that counts as found, and it also unlocks article (1, 9). Other names leave
			// bWaitPopUp unchanged.
			switch (strName)
			{
				// le livre est trouvé
				case "Book1_Confirm":
					this.bWaitPopUp = false;
					this.isBookFind = true;
					Singleton<GazetteManager>.Instance.UnLockArticle(1, 9, true);
					break;
				// le livre est faux
				case "Book2_Confirm":
					this.bWaitPopUp = false;
					this.isBookFail = true;
					this.m_iBookWrong = 1;
					break;
				case "Book3_Confirm":
					this.bWaitPopUp = false;
					this.isBookFail = true;
					this.m_iBookWrong = 2;
					break;
				case "Book4_Confirm":
					this.bWaitPopUp = false;
					this.isBookFail = true;
					this.m_iBookWrong = 3;
					break;
				case "Book5_Confirm":
					this.bWaitPopUp = false;
					this.isBookFail = true;
					this.m_iBookWrong = 4;
					break;
				case "Book6_Confirm":
					this.bWaitPopUp = false;
					this.isBookFail = true;
					this.m_iBookWrong = 5;
					break;
				case "Book7_Confirm":
					this.bWaitPopUp = false;
					this.isBookFail = true;
					this.m_iBookWrong = 6;
					break;
				default:
					break;
			}
		}
		// StopHUD runs for every answer and name.
		this.StopHUD(strName);
	}

	#region clicks

	// quand le ticket est donné par le joueur
	protected bool bACTTicket = false;
	/// <summary>
	/// Set by OnHUDEnd and read by OnLevelBegin to build the WrongBook dialog name.
	/// </summary>
	protected int m_iBookWrong = 0;

	public override void OnInteractiveObjectClick(GameObject objClick)
	{
		// All clicks are ignored until LaunchDialog0 clears bWait.
		if (bWait)
			return;

		// le joueur cherche le livre
		if (searchBook == true)
		{
			// Every click during the search first calls SwitchJackLondonState(false), even on
			// non-book objects. A dialog end or a cancel later switches it back.
			this.SwitchJackLondonState(false);
			switch (objClick.name)
			{
				case "Livre_CrocBlanc":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book1_Confirm");
					// With int arguments, Unity's Random.Range excludes the maximum, so the sound
					// suffix is 1 or 2.
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					break;
				case "Livre_2":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book2_Confirm");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					break;
				case "Livre_3":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book3_Confirm");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					break;
				case "Livre_4":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book4_Confirm");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					break;
				case "Livre_5":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book5_Confirm");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					// Only Livre_5 also unlocks a gazette article, and it does so at click time,
					// before the popup is answered.
					Singleton<GazetteManager>.Instance.UnLockArticle(1, 3, true);
					break;
				case "Livre_6":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book6_Confirm");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					break;
				case "Livre_7":
					bWaitPopUp = true;
					LaunchPopupYesNo("Book7_Confirm");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Librairie_Livre" + Random.Range(1, 3), false, 1f, 0f);
					break;
				case "Jacklondon":
					LaunchDialogInGame("DIALinGame_Chap1_WaitBook");
					break;
				default:
					LaunchDialogInGame("DIALINGAME_NoAction");
					break;
			}
		}
		// le joueur cherche Raspoutine
		else
		{
			switch (objClick.name)
			{
				// livre du croc blanc
				case "Livre_CrocBlanc":
					// The ticket act can run only once, after meeting Raspoutine.
					// bRaspouCutSceneOver also ends the Raspoutine dialog sequence.
					if (this.bRaspoutine && this.bACTTicket == false)
					{
						this.LaunchCutscene("ACT_Chap1_Ticket", false);
						this.bACTTicket = true;
						this.bRaspouCutSceneOver = true;
						return;
					}
					break;
				case "Opium":
					// The pick-up needs Raspoutine met and no opium yet. It hides the object,
					// unlocks the opium ingredient and sets the trigger flag that GetTriggers
					// saves.
					if (this.bRaspoutine == true && this.bTakeOpium == false)
					{
						objClick.SetActive(false);
						LaunchDialogInGame("DIALmonologue_Chap1_TakeOpium");
						Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_OPIUM, true);
						this.bTakeOpium = true;
						return;
					}

					// Before meeting Raspoutine the opium gives its own monologue. After it is
					// taken, the click reaches the generic reply below.
					if (!this.bRaspoutine)
					{
						LaunchDialogInGame("DIALmonologue_Chap1_OpiumRaspoutine");
						return;
					}
					break;
				case "Raspoutin":
					// The first click unlocks gazette page 8 and sets bRaspoutine. Later clicks
					// step iRaspoutine 0→1→2, playing Raspoutine2, then Raspoutine3, then
					// Raspoutine4 on every further click.
					if (!bRaspouCutSceneOver && !this.bRaspoutine)
					{
						Singleton<GazetteManager>.Instance.UnlockPage(8);
						LaunchDialogInGame("DIALinGame_Chap1_Raspoutine");
						this.bRaspoutine = true;
						return;
					}
					else if (!bRaspouCutSceneOver && this.bRaspoutine)
					{
						if (this.iRaspoutine == 0)
						{
							LaunchDialogInGame("DIALinGame_Chap1_Raspoutine2");
							this.iRaspoutine++;
							return;
						}
						else if (this.iRaspoutine == 1)
						{
							LaunchDialogInGame("DIALinGame_Chap1_Raspoutine3");
							this.iRaspoutine++;
							return;
						}
						else if (this.iRaspoutine == 2)
						{
							LaunchDialogInGame("DIALinGame_Chap1_Raspoutine4");
							return;
						}
					}
					break;
				// fin du stage
				case "Exit":
					// The exit needs both the opium and the ticket act. Both outcomes return,
					// skipping the generic reply.
					if (bTakeOpium == true && bACTTicket == true)
					{
						LaunchCutsceneTransition("CUT_Chap1_Cut2");
					}
					else
					{
						this.LaunchDialogInGame("DIALmonologue_Chap1_NoTakeOpium");
					}
					return;
				default:
					break;
			}

			// Fallback for clicks no case answered. A book gives a monologue before Raspoutine is
			// met and Wrong2Book before the ticket act; anything else gives NoAction.
			if (objClick.name.Contains("Livre"))
			{
				if (!bRaspoutine)
					this.LaunchDialogInGame("DIALmonologue_Chap1_BookRaspoutine");
				else if (bACTTicket == false)
					this.LaunchDialogInGame("DIALinGame_Chap1_Wrong2Book");
				else
					this.LaunchDialogInGame("DIALINGAME_NoAction");
			}
			else
				this.LaunchDialogInGame("DIALINGAME_NoAction");
		}
	}
	#endregion
	// =======================
	// UTILITY FUNCTIONS
	private void SwitchJackLondonState(bool isWait)
	{
		// True passes (4, 8) and false passes the same pair reversed, so the two calls mirror each
		// other.
		if (isWait)
			this.SwitchInteractiveObjects(4, 8);
		else
			this.SwitchInteractiveObjects(8, 4);
	}
}
