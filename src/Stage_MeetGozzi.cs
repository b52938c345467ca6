/*
 * Drives the café stage with boolean flags. Dialog, cutscene and HUD end callbacks and object
 * clicks set them, and OnLevelBegin tests them in a fixed order, mostly returning after the first
 * one that launches something. Progress is saved as a step from 0 to 3 that SetStep maps back onto
 * the flags. A later step also sets every earlier step's flags, while the cap and coffee pick-ups
 * are saved as triggers 0 and 1. Play either runs the intro act on a fresh start or calls
 * LaunchLevel directly, and the stage ends when CUT_Chap1_Cut1 finishes and the chapter advances.
 */
using UnityEngine;

/// <summary>
/// Définit l'état du niveau suivant l'etat d'avancement Step.
/// Effectue les operations récurrentes sur le niveau.
/// </summary>
public class Stage_MeetGozzi : Stage
{
	#region fields
	protected GameObject m_IntroCutscene;
	/// <summary>
	/// Starts true, so clicks, compass, gazette and most of OnLevelBegin are blocked until
	/// LaunchDialog0 or a restored step clears it.
	/// </summary>
	private bool bWait = true;
	/// <summary>
	/// Set when Incursion2 ends (step 1). While it is true, OnLevelBegin launches the GozziThreat
	/// dialog, and the Digestif click gives a monologue instead of the popup.
	/// </summary>
	private bool bCutsceneInc2 = false;
	private bool bDialogMeetGozzi0 = false;
	private bool bDialogMeetGozzi = false;
	private bool bDialogGozziThreat = false;
	/// <summary>
	/// Set when the Misfortune monologue ends (step 2). It enables the gazette and the riddle
	/// start, and lets the Tableau and Manteau clicks unlock their articles.
	/// </summary>
	private bool bDialogMonoMisfortune = false;
	private bool tabUnlock = false;
	private bool bCasquette = false;
	private bool bCafe = false;
	/// <summary>
	/// Set when the Exit dialog ends. OnLevelBegin then launches Cut1, which advances the chapter.
	/// </summary>
	private bool bDialogExit = false;
	private bool bGetDirection = false;
	/// <summary>
	/// One-shot request set by OnGetObject. OnLevelBegin turns it into bGetDirection and saves step
	/// 3.
	/// </summary>
	private bool bGetDirection1 = false;
	private bool bEngimeBegin = false;
	// True quand la hud Tuto est finie
	private bool bHUDOK = false;
	// True quand le tuto final est fini
	private bool bTuto1 = false;

	// Step du stage
	private int m_iStep = 0;

	// True quand tuto est lancé
	bool bTuto = false;

	/// <summary>
	/// Swapped in by ChangeAmbiance0 and by restored step 3.
	/// </summary>
	private readonly string m_strAmbienceMusic2 = "Cafe_Musique_Voix_Corto";
	#endregion

	public Stage_MeetGozzi(Chapter chap)
		: base(chap)
	{
		m_strLevel = "Cafe";
		m_strName = "MeetGozzi";
		m_iPageGazette = 0;
		m_strAmbienceSFX = "Ambiance2_Cafe";
		m_strAmbienceMusic = "Cafe_Musique_Seule";
		// Only indexes 0, 3 and 4 of m_aCutscene and 0, 1, 11 and 12 of m_aDialog are read by
		// index. The rest are launched by literal name.
		m_aCutscene = new string[5];
		m_aCutscene[0] = "CUT_Chap1_Incursion2";
		m_aCutscene[1] = "ACT_Chap1_Consos";
		m_aCutscene[2] = "ACT_Chap1_Gazette";
		m_aCutscene[3] = "CUT_Chap1_Cut1";
		m_aCutscene[4] = "ACT_Chap1_Intro";
		m_aDialog = new string[15];
		m_aDialog[0] = "Dial_Chap1_MeetGozzi";
		m_aDialog[1] = "Dial_Chap1_GozziThreat";
		m_aDialog[2] = "DIALmonologue_Chap1_Misfortune";
		m_aDialog[3] = "DialMonologue_Chap1_NoDigestive";
		m_aDialog[4] = "DIALmonologue_Chap1_Cafe";
		m_aDialog[5] = "DialInGame_Chap1_GozziDigestive";
		m_aDialog[6] = "DialInGame_Chap1_GozziWait";
		m_aDialog[7] = "DIALinGAME_Chap1_Exit";
		m_aDialog[8] = "DIALINGAME_NoAction";
		m_aDialog[9] = "DialMonologue_Chap1_Tableau";
		m_aDialog[10] = "DialMonologue_Chap1_Casquette";
		m_aDialog[11] = "DIALINGAME_Compass";
		m_aDialog[12] = "DialIG_Chap1_MeetGozzi";
		m_aDialog[13] = "DIALmonologue_Chap1_Cafe2";
		m_aDialog[14] = "DIALINGAME_GozziAfter";

		m_aSoundsDelayed = new string[7];
		m_aSoundsDelayed[0] = "Ambiance2_Cafe_Floorish01";
		m_aSoundsDelayed[1] = "Ambiance2_Cafe_Floorish02";
		m_aSoundsDelayed[2] = "Ambiance2_Cafe_Floorish03";
		m_aSoundsDelayed[3] = "Ambiance2_Cafe_Floorish04";
		m_aSoundsDelayed[4] = "Ambiance2_Cafe_Floorish05";
		m_aSoundsDelayed[5] = "Ambiance2_Cafe_Floorish06";
		m_aSoundsDelayed[6] = "Ambiance2_Cafe_Floorish07";
		m_aRiddle = new string[1];
		m_aRiddle[0] = m_strName;
	}

	#region triggers
	protected override int[] GetTriggers()
	{
		int[] result = null;

		// Trigger 0 is the cap and 1 is the coffee. Both give [0, 1], one gives a single id, and
		// none gives null.
		if (this.bCasquette && this.bCafe)
		{
			result = new int[2];
			result[0] = 0;
			result[1] = 1;
			return result;
		}
		else
		{
			if (this.bCasquette)
			{
				result = new int[1];
				result[0] = 0;
				return result;
			}
			if (this.bCafe)
			{
				result = new int[1];
				result[0] = 1;
				return result;
			}
		}

		return result;
	}

	protected override void SetTriggers(int[] triggers)
	{
		if (triggers == null)
		{
			return;
		}

		// Ids are applied in any order, and unknown ids are ignored.
		foreach (int i in triggers)
		{
			switch (i)
			{
				case 0:
					this.bCasquette = true;
					break;
				case 1:
					this.bCafe = true;
					break;
				default:
					break;
			}
		}
	}
	#endregion

	protected override void SetStep(int iStep)
	{
		// Steps are cumulative. Step 3 sets everything step 2 does plus the riddle, direction and
		// tutorial flags and the second music, and step 2 extends step 1. Every non-zero step
		// clears bWait.
		switch (iStep)
		{
			// Le joueur est au début du stage
			case 0:
				break;

			// Le joueur a récupéré la direction
			case 3:
				this.bEngimeBegin = true;
				this.bGetDirection = true;
				this.bTuto = true;
				this.bDialogMonoMisfortune = true;
				this.bDialogGozziThreat = true;
				this.bDialogMeetGozzi = true;
				this.bDialogMeetGozzi0 = true;
				this.bHUDOK = true;
				this.bCutsceneInc2 = true;
				this.bWait = false;
				this.bTuto1 = true;
				this.m_strAmbienceMusic = m_strAmbienceMusic2;
				break;
			case 2:
				this.bDialogMonoMisfortune = true;
				this.bDialogGozziThreat = true;
				this.bDialogMeetGozzi = true;
				this.bDialogMeetGozzi0 = true;
				this.bHUDOK = true;
				this.bCutsceneInc2 = true;
				this.bWait = false;
				this.bTuto1 = true;
				break;
			case 1:
				this.bDialogMeetGozzi = true;
				this.bDialogMeetGozzi0 = true;
				this.bHUDOK = true;
				this.bCutsceneInc2 = true;
				this.bWait = false;
				this.bTuto1 = true;
				break;
		}

		this.m_iStep = iStep;
	}

	protected override void OnLevelBegin()
	{
		// The gazette is hidden first and re-enabled only after Misfortune. On a fresh run the
		// passes go: MeetGozzi dialog, Level tutorial, Incursion2 after the HUD is answered,
		// GozziThreat, Misfortune, then the Riddle tutorial.
		Singleton<HUDManager>.Instance.SetGazetteActive(false);

		if (this.bWait == true)
			return;

		if (this.bDialogMonoMisfortune == true)
			Singleton<HUDManager>.Instance.SetGazetteActive(true);

		// Dialog de Monologue Exit
		if (bDialogExit == true)
		{
			// on lance la cutscene 1
			this.LaunchCutscene(m_aCutscene[3], true);
			return;
		}

		// When the compass is obtained, the music changes, the gazette moves to page 1, the
		// Compass dialog starts and step 3 is saved.
		if (this.bGetDirection1 == true)
		{
			this.ChangeAmbiance0();
			this.m_iPageGazette = 1;
			this.bGetDirection = true;
			this.bGetDirection1 = false;
			this.LaunchDialogInGame(this.m_aDialog[11]);
			this.m_iStep = 3;
			this.Save(3);
			return;
		}

		// Once the riddle tutorial has started, only the exit and direction branches above can
		// still fire.
		if (this.bTuto == true)
			return;

		if (bDialogMonoMisfortune == true)
		{
			Singleton<HUDManager>.Instance.SetGazetteActive(true);
			Singleton<GazetteManager>.Instance.UnlockPage(1);
			Singleton<RiddleManager>.Instance.StartRiddle(false);
			// bTuto keeps the Riddle tutorial from starting again on later passes.
			LaunchTutorial("Riddle");
			this.bTuto = true;
			return;
		}

		// crocodile noir a gagné
		if (bDialogGozziThreat == true)
		{
			this.LaunchDialogInGame("DIALmonologue_Chap1_Misfortune");
			return;
		}

		if (bCutsceneInc2 == true)
		{
			// on lance le dialogue
			this.LaunchDialog(m_aDialog[1]);
			return;
		}

		// Hud shown
		if (this.bHUDOK == true)
		{
			this.LaunchCutscene0();
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cafe_Verre_boire", false, 1f, 0f);
		}

		if (this.bDialogMeetGozzi == true)
		{
			// bTuto1 makes the "Level" tutorial launch once, after the MeetGozzi dialog.
			if (this.bTuto1 == false)
			{
				bTuto1 = true;
				this.LaunchTutorial("Level");
			}
		}
		else
		{
			// Before the intro in-game dialog ends nothing starts. After it, the MeetGozzi dialog
			// is relaunched on each pass until its end sets bDialogMeetGozzi.
			if (bDialogMeetGozzi0 == false)
				return;

			this.LaunchDialog(m_aDialog[0]);
		}
	}

	protected override void OnDialogEnd(string strDialog)
	{
		switch (strDialog)
		{
			case "Dial_Chap1_MeetGozzi":
				bDialogMeetGozzi = true;
				break;
			case "DialIG_Chap1_MeetGozzi":
				bDialogMeetGozzi0 = true;
				break;
			case "Dial_Chap1_GozziThreat":
				bDialogGozziThreat = true;
				break;
			case "DIALmonologue_Chap1_Cafe":
				break;
			case "DIALmonologue_Chap1_Misfortune":
				bDialogMonoMisfortune = true;
				// Save receives 2 directly, before m_iStep is updated.
				this.Save(2);
				this.m_iStep = 2;
				break;
			case "DialMonologue_Chap1_NoDigestive":
				break;
			case "DialInGame_Chap1_GozziDigestive":
				break;
			case "DIALinGAME_Chap1_Exit":
				bDialogExit = true;
				break;
			default:
				break;
		}
		// Ambience SFX volume is changed after every dialog end, matched or not.
		Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceSFX, 1f, 2f);
		StopDialog(strDialog);
	}

	protected override void OnDialogInGameEnd(string strDialog)
	{
		switch (strDialog)
		{
			case "Dial_Chap1_MeetGozzi":
				bDialogMeetGozzi = true;
				break;
			case "DialIG_Chap1_MeetGozzi":
				bDialogMeetGozzi0 = true;
				break;
			case "Dial_Chap1_GozziThreat":
				bDialogGozziThreat = true;
				break;
			case "DIALmonologue_Chap1_Cafe":
				break;
			case "DIALmonologue_Chap1_Misfortune":
				bDialogMonoMisfortune = true;
				this.Save(2);
				this.m_iStep = 2;
				break;
			case "DialMonologue_Chap1_NoDigestive":
				break;
			case "DialInGame_Chap1_GozziDigestive":
				break;
			case "DIALinGAME_Chap1_Exit":
				bDialogExit = true;
				break;
			default:
				break;
		}
		Singleton<SoundManager>.Instance.ChangeVolume(m_strAmbienceSFX, 1f, 2f);
		StopDialogInGame(strDialog);
	}

	public override void Play()
	{
		base.Play();

		// C'est la premieère fois qu'on jour ce stage on lance la petite intro
		if (this.m_iStep == 0)
		{
			this.Save(this.m_iStep);
			this.LaunchCutscene(m_aCutscene[4], false);
			this.bWait = true;
		}
		else
		{
			this.bWait = false;
			LaunchLevel();
		}
	}

	// on lance le dialog0
	private void LaunchDialog0()
	{
		// Runs 2 seconds after the intro act ends and reopens input.
		this.bWait = false;
		this.LaunchDialogInGame(this.m_aDialog[12]);
	}

	/// <summary>
	/// Lance launchcutscene0
	/// </summary>
	protected void LaunchCutscene0()
	{
		// on lance la cutscene
		LaunchCutscene(m_aCutscene[0], true);
	}

	protected override void OnCutsceneEnd(string strCutscene)
	{
		switch (strCutscene)
		{
			case "CUT_Chap1_Incursion2":
				bCutsceneInc2 = true;
				// Saves step 1 before stopping the cutscene.
				this.Save(1);
				this.m_iStep = 1;
				this.StopCutscene(strCutscene, this.Level, true);
				break;
			case "CUT_Chap1_Cut1":
				// on fermer l'ambiance on tous cas
				this.StopImmediateAmbiance(true, true);
				m_Chapter.Next(true);
				break;
			case "ACT_Chap1_Intro":
				this.StopCutscene(strCutscene, this.Level, false);
				this.WaitAndDo(2, LaunchDialog0);
				break;
			default:
				break;
		}
	}

	public override void OnCompassClick()
	{
		if (this.bWait)
			return;

		// The first compass or gazette click marks the riddle as begun before the base handling
		// runs.
		if (this.bEngimeBegin == false)
			this.SetEnigmeBegin();
		base.OnCompassClick();
	}

	public override void OnGazetteClick()
	{
		if (this.bWait)
			return;

		if (this.bEngimeBegin == false)
			this.SetEnigmeBegin();
		base.OnGazetteClick();
	}

	/// <summary>
	/// Marks the riddle as begun.
	/// </summary>
	private void SetEnigmeBegin()
	{
		this.bEngimeBegin = true;
	}

	/// <summary>
	/// Changes the ambiance.
	/// </summary>
	private void ChangeAmbiance0()
	{
		// Stops the current music, switches to the second track, and plays it with the same 3f
		// value.
		this.StopAmbiance(false, true, 3f);
		this.m_strAmbienceMusic = m_strAmbienceMusic2;
		this.PlayAmbiance(false, true, 3f, 1f);
	}

	# region HUD End
	/// <summary>
	/// Figure out what to do in response to a particular HUD closing.
	/// </summary>
	/// <param name="strName">The name of the hud you're concerned about.</param>
	protected override void OnHUDEnd(string strName, int iAnswer)
	{
		// HUD Tuto Original
		if (iAnswer == 0)
		{
			// on change là où c'est nécéssaire
			this.bHUDOK = true;
		}
		this.StopHUD(strName);
	}
	#endregion

	#region ClickFunction
	/// <summary>
	/// Response to a click on an interactive object.
	/// </summary>
	/// <param name="objClick">The object that got clicked.</param>
	public override void OnInteractiveObjectClick(GameObject objClick)
	{
		if (this.bWait)
		{
			return;
		}

		switch (objClick.name)
		{
			case "OBJ_Cafe":

				// The first coffee click sets trigger 1. The second plays another monologue and
				// removes the object.
				if (this.bCafe == false)
				{
					this.bCafe = true;
					this.LaunchDialogInGame("DIALmonologue_Chap1_Cafe");
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cafe_Boire", false, 1f, 0f);
				}
				else
				{
					this.LaunchDialogInGame("DIALmonologue_Chap1_Cafe2");
					this.m_Level.RemoveInteractiveObject(objClick);
				}
				break;
			case "OBJ_Digestif":
				// Before Incursion2 the digestif opens a yes/no popup at a fixed position. After
				// it, a monologue plays and the object is removed.
				if (bCutsceneInc2 == false) // Trigger Crocblanc
				{
					LaunchPopupYesNo("HUD_Digestif", new Vector2(275, 550));
				}
				else // Digestive avant casquette
				{
					this.LaunchDialogInGame("DialMonologue_Chap1_NoDigestive");
					this.m_Level.RemoveInteractiveObject(objClick);
				}
				break;
			case "Gozzi":
				// Gozzi's reply follows the most advanced flag first: direction, then Misfortune,
				// then MeetGozzi.
				if (bGetDirection == true)
				{
					LaunchDialogInGame("DIALINGAME_GozziAfter");
				}
				// Croc blanc en arrière plan
				else if (bDialogMonoMisfortune == true)
				{
					this.LaunchDialogInGame("DialInGame_Chap1_GozziWait");
				}
				// gazette ouverte
				else if (bDialogMeetGozzi == true)
				{
					this.LaunchDialogInGame("DialInGame_Chap1_GozziDigestive");
				}
				else
				{
					LaunchDialogInGame("DIALINGAME_NoAction");
				}
				break;
			case "Door":
				// Only after the direction is obtained does the door start the Exit dialog that
				// leads to Cut1.
				if (bGetDirection == true)
				{
					LaunchDialogInGame("DIALinGAME_Chap1_Exit");
				}
				else
				{
					if (bDialogGozziThreat == true)
					{
						this.LaunchDialogInGame("DialInGame_Chap1_GozziWait");
					}
					else
					{
						LaunchDialogInGame("DIALINGAME_NoAction");
					}
				}
				break;
			case "Tableau":
				if (tabUnlock == true)
				{
					this.LaunchDialogInGame("DialMonologue_Chap1_Tableau");
				}
				else
				{
					if (bDialogMonoMisfortune == true)
					{
						Singleton<GazetteManager>.Instance.UnLockArticle(1, 18, true);
						this.LaunchDialogInGame("DialMonologue_Chap1_Tableau");
						this.tabUnlock = true;
						this.m_Level.RemoveInteractiveObject(objClick);
					}
					else
					{
						this.LaunchDialogInGame("DIALINGAME_NoAction");
					}
				}
				break;
			case "Manteau":
				if (bCasquette)
				{
					this.LaunchDialogInGame("DialMonologue_Chap1_Casquette");
				}
				else
				{
					if (bDialogMonoMisfortune == true)
					{
						Singleton<GazetteManager>.Instance.UnLockArticle(0, 1, true);
						this.LaunchDialogInGame("DialMonologue_Chap1_Casquette");
						this.bCasquette = true;
						// Save is called with the current step right after the cap is taken. The
						// coffee pick-up makes no such call.
						Save(m_iStep);
						this.m_Level.RemoveInteractiveObject(objClick);
					}
					else
					{
						this.LaunchDialogInGame("DIALINGAME_NoAction");
					}
				}
				break;
			default:
				break;

		}
	}
	#endregion

	/// <summary>
	/// Lancement quand l'objecit Compas est recupéré
	/// </summary>
	/// <param name="strName"></param>
	public override void OnGetObject(string strName)
	{
		switch (strName)
		{
			// Only "direction" is handled. It sets the one-shot flag, unlocks riddle 1, and at
			// INITIE difficulty also article (1, 4).
			case "direction":
				this.bGetDirection1 = true;
				Singleton<GazetteManager>.Instance.UnlockRiddle(1);
				if (Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
				{
					Singleton<GazetteManager>.Instance.UnLockArticle(1, 4, true);
				}
				break;
		}
	}



	private void LaunchCompass0()
	{
		this.LaunchShowCompass("Enigme_Chap1");
	}

	protected override void OnGazetteIntro()
	{
		// Sets the gazette page to 1, the same page OnLevelBegin sets after the direction is
		// obtained.
		m_iPageGazette = 1;
	}
}
