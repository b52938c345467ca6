/*
 * Drives one stage as a step machine: m_iStep moves through fixed values (0, 1, 2, 5, 6, 7, 10,
 * 11, 13, 14, 15, 20, 21, 22, 23, 25, 26, 30, 35, 36, 40, 41, 75), each set when a dialog,
 * cutscene, popup, camera change or click finishes. OnLevelBegin reads the step and starts the
 * next scripted event, and the matching end callback then sets the step it will read next. Two
 * click flags, bVin and bVipere, are kept apart from the step and round-trip through
 * GetTriggers/SetTriggers. SetStep restores objects for saved steps 6 and 25, and SetTriggers must
 * see goVin, goVipere and goEscalier2 already fetched by SetStep.
 */
using UnityEngine;

public class Stage_Maison : Stage
{
	/// <summary>
	/// Current position in the scripted sequence; most handlers act only when it holds one exact
	/// value.
	/// </summary>
	private int m_iStep;

	/// <summary>
	/// While true, OnInteractiveObjectClick ignores every click; it is set during the two-second
	/// waits before the opening dialogs.
	/// </summary>
	private bool m_bWait;

	private GameObject m_goAureliaAngry;

	private GameObject goVin;

	private GameObject goVipere;

	private GameObject goEscalier2;

	/// <summary>
	/// Set once PorteBas is clicked; kept across saves by GetTriggers/SetTriggers, independently of
	/// m_iStep.
	/// </summary>
	private bool bVin;

	private bool bVipere;

	public Stage_Maison(Chapter chap) : base(chap)
	{
		this.m_strLevel = "Maison";
		this.m_strName = "Maison";
		this.m_strAmbienceSFX = "Chap5_Ambiance_Hall";
		this.m_strAmbienceMusic = string.Empty;
		this.m_iPageGazette = 5;
		this.m_iStep = 0;
		// Callbacks match cutscene ends by literal name, so changing an entry here also needs the
		// matching case in OnCutsceneEnd.
		this.m_aCutscene = new string[6];
		this.m_aCutscene[0] = "ACT_Chap5_Aureliapetale";
		this.m_aCutscene[1] = "CUT_Chap5_Incursion3";
		this.m_aCutscene[2] = "ACT_Chap5_Cushfusil";
		this.m_aCutscene[3] = "ACT_Chap5_Fight";
		this.m_aCutscene[4] = "ACT_Chap5_Bagueocchi";
		this.m_aCutscene[5] = "CUT_Chap5_Cut2";
		// Callbacks compare these names as literals, so an entry renamed here must also be renamed
		// in OnDialogEnd or OnDialogInGameEnd.
		this.m_aDialog = new string[12];
		this.m_aDialog[0] = "DIALMonologue_Chap5_Maison";
		this.m_aDialog[1] = "Trigger_Chap5_coffretOff";
		this.m_aDialog[2] = "Trigger_Chap5_effets";
		this.m_aDialog[3] = "DIAL_Chap5_MeetAurelia";
		this.m_aDialog[4] = "DIALMonologue_Chap5_danger";
		this.m_aDialog[5] = "DIALIn_game_Chap5_AureliaWait";
		this.m_aDialog[6] = "DIALIn_game_Chap5_AureliaCush";
		this.m_aDialog[7] = "DIALMonologue_Chap5_Blesse";
		this.m_aDialog[8] = "DIALMonologue_Chap5_AureliaMorte";
		this.m_aDialog[9] = "Trigger_Chap5_coffretOn";
		this.m_aDialog[10] = "DIAL_Chap5_OcchiRevient";
		this.m_aDialog[11] = "DIAL_Mono_MaisonBas";
		this.m_aRiddle = new string[1];
		this.m_aRiddle[0] = this.m_strName;
		this.m_aSoundsDelayed = new string[0];
	}

	protected override int[] GetTriggers()
	{
		// Index 0 is bVin and index 1 is bVipere; SetTriggers reads the same order.
		return new int[]
		{
			(!this.bVin) ? 0 : 1,
			(!this.bVipere) ? 0 : 1
		};
	}

	protected override void SetTriggers(int[] triggers)
	{
		if (triggers == null)
		{
			return;
		}
		// A non-null array is assumed to hold at least two entries; any value other than 1 counts
		// as false.
		this.bVin = (triggers[0] == 1);
		this.bVipere = (triggers[1] == 1);
		if (this.bVin)
		{
			this.m_Level.RemoveInteractiveObject(this.goVin);
		}
		if (this.bVipere)
		{
			this.m_Level.RemoveInteractiveObject(this.goVipere);
			// At step 25 the viper was the last condition for the second staircase.
			if (this.m_iStep == 25)
			{
				this.m_Level.SetScrollLock(false);
				this.goEscalier2.SetActive(true);
			}
		}
	}

	protected override void SetStep(int iStep)
	{
		this.m_iStep = iStep;
		// Objects are re-fetched by index on every SetStep call, so SetTriggers and the click
		// handlers depend on this having run first.
		this.m_goAureliaAngry = this.m_Level.GetInteractiveObject(6);
		this.goVin = this.m_Level.GetInteractiveObject(9);
		this.goVipere = this.m_Level.GetInteractiveObject(10);
		this.goEscalier2 = this.m_Level.GetInteractiveObject(12);
		// The second staircase stays hidden until step 25 and the viper have both been reached;
		// SetTriggers restores it on load at step 25 once the viper is known.
		this.goEscalier2.SetActive(false);
		switch (this.m_iStep)
		{
		case 6:
			// Restores the state that OnDialogEnd built at MeetAurelia: index 6 shown and index 2
			// hidden.
			this.m_Level.SetInteractiveObjectActive(6, true);
			this.m_Level.SetInteractiveObjectActive(2, false);
			this.m_Level.ChangeCameraImmediate();
			this.m_Level.SetScrollLock(true);
			break;
		default:
			if (this.m_iStep == 25)
			{
				// Rebuilds the same layout that UpdateLevelWithDead produces after the fight (6
				// and 2 off, 1 and 4 on), with scrolling locked until the viper condition is met.
				this.m_Level.SetInteractiveObjectActive(6, false);
				this.m_Level.SetInteractiveObjectActive(2, false);
				this.m_Level.SetInteractiveObjectActive(1, true);
				this.m_Level.SetInteractiveObjectActive(4, true);
				this.m_Level.RemoveInteractiveObject(6);
				this.m_Level.SetScrollLock(true);
			}
			break;
		}
	}

	protected void LaunchDialog0()
	{
		base.LaunchDialogInGame(this.m_aDialog[0]);
		this.m_iStep = 1;
		this.m_bWait = false;
	}

	protected void LaunchDialog1()
	{
		base.LaunchDialog(this.m_aDialog[3]);
		this.m_iStep = 5;
		this.m_bWait = false;
	}

	public override void Play()
	{
		// Step 0 is a fresh start: the stage saves, locks scrolling and blocks clicks until
		// LaunchDialog0 moves to step 1 two seconds later.
		if (this.m_iStep == 0)
		{
			this.m_bWait = true;
			base.Save(this.m_iStep);
			this.m_Level.SetScrollLock(true);
			base.WaitAndDo(2f, new ActionMethod(this.LaunchDialog0));
		}
		else
		{
			this.m_bWait = false;
		}
		if (this.m_iStep == 25)
		{
			this.m_Level.ChangeCameraImmediate();
		}
		Singleton<SoundManager>.Instance.PlaySound("Chap5_Ambiance_Salon", true, 0f, 0f);
		base.Play();
		base.LaunchLevel();
	}

	protected override void OnLevelBegin()
	{
		// Only the fresh-start state stops the HUD; later steps keep it running.
		if (this.m_iStep < 1)
		{
			Singleton<HUDManager>.Instance.Stop(true);
		}
		switch (this.m_iStep)
		{
		case 6:
			this.m_Level.SetInteractiveObjectActive(6, true);
			this.m_Level.SetInteractiveObjectActive(2, false);
			base.LaunchDialogInGame(this.m_aDialog[4]);
			// Moving to 7 right away stops this branch from running again and enables the
			// Aurelia_Angry and Haut_BKG clicks.
			this.m_iStep = 7;
			break;
		default:
			// Each branch sets the follow-up step (11, 14, 21, 23, 36, 41) at once, so the same
			// event is not started twice; the step that the next event needs is set by the
			// matching end callback.
			if (this.m_iStep != 10)
			{
				if (this.m_iStep != 13)
				{
					if (this.m_iStep == 20)
					{
						base.StopAmbiance(false, true, 1.5f);
						Singleton<SoundManager>.Instance.PlaySound("Chap5_Maison_Musique2", false, 1f, 0f);
						base.LaunchCutscene(this.m_aCutscene[3], false);
						// The object swap runs two seconds after the cutscene starts, and
						// UpdateLevelWithDead refreshes the render texture after the change.
						base.WaitAndDo(2f, new ActionMethod(this.UpdateLevelWithDead));
						this.m_iStep = 21;
					}
					else if (this.m_iStep == 22)
					{
						base.LaunchDialogInGame(this.m_aDialog[7]);
						this.m_iStep = 23;
					}
					else if (this.m_iStep == 35)
					{
						base.LaunchDialog(this.m_aDialog[10]);
						this.m_iStep = 36;
					}
					else if (this.m_iStep == 40)
					{
						this.m_iStep = 41;
						base.LaunchCutscene(this.m_aCutscene[5], true);
					}
				}
				else
				{
					base.LaunchDialogInGame(this.m_aDialog[6]);
					this.m_iStep = 14;
				}
			}
			else
			{
				base.LaunchCutscene(this.m_aCutscene[2], false);
				base.WaitAndDo(2f, new ActionMethod(this.UpdateLevelWithGun));
				this.m_iStep = 11;
			}
			break;
		}
	}

	protected void UpdateLevelWithGun()
	{
		this.m_Level.SetInteractiveObjectActive(3, true);
		this.m_Level.UpdateRenderTexture();
	}

	protected void UpdateLevelWithDead()
	{
		// Relies on m_goAureliaAngry having been fetched by SetStep; the layout matches the one
		// SetStep restores at step 25.
		this.m_goAureliaAngry.SetActive(false);
		this.m_Level.SetInteractiveObjectActive(2, false);
		this.m_Level.SetInteractiveObjectActive(1, true);
		this.m_Level.SetInteractiveObjectActive(3, false);
		this.m_Level.SetInteractiveObjectActive(4, true);
		this.m_Level.UpdateRenderTexture();
	}

	protected override void OnCutsceneEnd(string strCutscene)
	{
		// bWithTransition is passed to StopCutscene; the gun and fight cutscenes pass false, the others true.
		bool bWithTransition = true;
		switch (strCutscene)
		{
		case "CUT_Chap5_Incursion3":
			// Step 10 is picked up by OnLevelBegin, which starts the gun cutscene.
			this.m_iStep = 10;
			break;
		case "ACT_Chap5_Cushfusil":
			this.m_iStep = 13;
			bWithTransition = false;
			break;
		case "ACT_Chap5_Fight":
			this.m_iStep = 22;
			bWithTransition = false;
			break;
		case "CUT_Chap5_Cut2":
			// Returns before StopCutscene, because the chapter moves on with Next instead of going
			// back to this level.
			this.m_iStep = 75;
			base.StopImmediateAmbiance(true, true);
			this.m_Chapter.Next(true);
			return;
		}
		base.StopCutscene(strCutscene, this.Level, bWithTransition);
	}

	protected override void OnDialogInGameEnd(string strDialog)
	{
		switch (strDialog)
		{
		case "DIALMonologue_Chap5_Blesse":
			this.m_iStep = 25;
			// Step 25 is saved before the viper check, so a reload at 25 goes through SetTriggers
			// to reopen the stairs if the viper was already taken.
			base.Save(this.m_iStep);
			if (this.bVipere)
			{
				this.m_Level.SetScrollLock(false);
				this.goEscalier2.SetActive(true);
			}
			break;
		case "DIALIn_game_Chap5_AureliaCush":
			this.m_iStep = 15;
			break;
		}
		base.StopDialogInGame(strDialog);
	}

	protected override void OnDialogEnd(string strDialog)
	{
		switch (strDialog)
		{
		case "DIAL_Chap5_MeetAurelia":
			this.m_iStep = 6;
			// Saved at 6 so that SetStep can rebuild the Aurelia_Angry layout on reload.
			base.Save(6);
			this.m_Level.SetInteractiveObjectActive(6, true);
			this.m_Level.SetInteractiveObjectActive(2, false);
			this.m_Level.UpdateRenderTexture();
			break;
		case "DIAL_Chap5_OcchiRevient":
			this.m_iStep = 40;
			break;
		}
		base.StopDialog(strDialog);
	}

	public override void OnChangeCamera(string strCamera)
	{
		// Both conditions are needed: the first arrival on Camera02 at step 1 starts the
		// MeetAurelia sequence, while the ambience swap below runs on every camera change.
		if (this.m_iStep == 1 && strCamera == "Camera02")
		{
			this.m_iStep = 2;
			this.m_bWait = true;
			this.m_Level.SetScrollLock(true);
			Singleton<HUDManager>.Instance.Stop(true);
			base.WaitAndDo(2f, new ActionMethod(this.LaunchDialog1));
			this.m_strAmbienceMusic = "Chap5_Maison_Musique1";
			base.PlayAmbiance(false, true, 1.5f, 1f);
		}
		if (strCamera == "Camera02")
		{
			base.MuteAmbiance(true, false, 1.5f);
			this.m_strAmbienceSFX = "Chap5_Ambiance_Salon";
			base.UnmuteAmbiance(true, false, 1.5f);
		}
		else if (strCamera == "Camera01Fixe")
		{
			base.MuteAmbiance(true, false, 1.5f);
			this.m_strAmbienceSFX = "Chap5_Ambiance_Hall";
			base.UnmuteAmbiance(true, false, 1.5f);
		}
	}

	public override void OnInteractiveObjectClick(GameObject objClick)
	{
		if (this.m_bWait)
		{
			return;
		}
		switch (objClick.name)
		{
		case "Aurelia_Angry":
			if (this.m_iStep == 7)
			{
				// The step stays 7, so this dialog can be repeated until Haut_BKG is clicked.
				this.LaunchDialogInGame(this.m_aDialog[5]);
			}
			break;
		case "Aurelia_Dead":
			if (this.m_iStep == 25)
			{
				this.LaunchDialogInGame(this.m_aDialog[8]);
				this.m_iStep = 26;
				Singleton<GazetteManager>.Instance.UnLockArticle(5, 8, true);
				Singleton<GazetteManager>.Instance.UnLockArticle(7, 9, true);
				Singleton<SoundManager>.Instance.PlaySound("Interface_Apparition_Objet", false, 1f, 0f);
			}
			break;
		case "Haut_BKG":
			if (this.m_iStep == 7)
			{
				// Clicking Haut_BKG removes index 6 and the clicked object itself before the
				// cutscene; OnCutsceneEnd then moves the step to 10.
				this.m_Level.RemoveInteractiveObject(6);
				this.m_Level.RemoveInteractiveObject(objClick);
				Singleton<GazetteManager>.Instance.UnLockArticle(5, 9, true);
				base.LaunchCutscene(this.m_aCutscene[1], true);
			}
			break;
		case "Mur_Fusil":
			if (this.m_iStep == 15)
			{
				base.LaunchPopupYesNo("CIV_FUSIL");
			}
			break;
		case "PorteBas":
			// A repeated click after the first does nothing, and the unlocks below happen only
			// once.
			if (this.bVin)
			{
				return;
			}
			Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_AGARIC, true);
			Singleton<GazetteManager>.Instance.UnLockArticle(5, 6, true);
			this.m_Level.RemoveInteractiveObject(objClick);
			this.LaunchDialogInGame(this.m_aDialog[2]);
			this.m_Level.SetScrollLock(false);
			this.bVin = true;
			break;
		case "Ing_Vipere":
			if (this.bVipere)
			{
				return;
			}
			this.m_Level.RemoveInteractiveObject(objClick);
			Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_TROCHISQUES_VIPERES, true);
			this.bVipere = true;
			// Uses >= 25 so a viper found after the wounded monologue reopens the stairs straight
			// away; before 25, OnDialogInGameEnd does it later.
			if (this.m_iStep >= 25)
			{
				this.m_Level.SetScrollLock(false);
				this.goEscalier2.SetActive(true);
			}
			break;
		case "Coffre":
			// Strictly after 25, that is once Aurelia_Dead has been clicked (step 26); earlier
			// clicks only play the locked dialog.
			if (this.m_iStep > 25)
			{
				Singleton<SoundManager>.Instance.PlaySound("chap5_Maison1_SFX_Coffre", false, 1f, 0f);
				Singleton<SoundManager>.Instance.PlaySound("Interface_Apparition_GazetteArticle", false, 1f, 0f);
				Singleton<GazetteManager>.Instance.UnlockPage(6);
				this.m_iPageGazette = 6;
				this.LaunchDialogInGame(this.m_aDialog[9]);
				this.m_Level.RemoveInteractiveObject(objClick);
				Singleton<RiddleManager>.Instance.StartRiddle(false);
				// Step 30 waits for OnGetObject with "direction", which moves the step to 35.
				this.m_iStep = 30;
			}
			else
			{
				this.LaunchDialogInGame(this.m_aDialog[1]);
			}
			break;
		case "Escalier":
			// Scroll lock stands in for "stairs blocked": while locked, the click plays the
			// MaisonBas monologue instead of changing camera.
			if (!this.m_Level.GetScrollLock())
			{
				this.ChangeCamera();
			}
			else
			{
				this.LaunchDialogInGame(this.m_aDialog[11]);
			}
			break;
		case "Escalier2":
			if (!this.m_Level.GetScrollLock())
			{
				this.ChangeCamera();
			}
			break;
		}
	}

	protected override void OnHUDEnd(string strName, int iAnswer)
	{
		if (strName == "CIV_FUSIL" && iAnswer == 0)
		{
			// Only answer 0 moves to step 20; any other answer leaves step 15, so the popup can be
			// reopened.
			this.m_iStep = 20;
		}
		base.StopHUD(strName);
	}

	public override void OnGetObject(string strName)
	{
		if (strName == "direction")
		{
			Singleton<GazetteManager>.Instance.UnlockRiddle(6);
			// Saved at 35 so a reload resumes with OnLevelBegin launching OcchiRevient.
			this.m_iStep = 35;
			base.Save(35);
		}
	}
}
