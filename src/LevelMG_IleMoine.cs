/*
 * Runs a three-step bell puzzle. In the OUT or DOC_OUT phase the player browses portraits with
 * ButtonLeft and ButtonRight through an ExplorerManager that animates this same object, then
 * presses ButtonValide. On PROFANE difficulty only the portrait index is checked against the
 * current step's answer; otherwise the date and country wheels must match as well. Each correct
 * step lights one lamp and the third plays the opening clips, after which tapping objReward1
 * advances and resets the riddle and ends the minigame. Initialize picks one of two answer sets,
 * and OnTextOn loads the riddle text for the current step.
 */
using UnityEngine;

public class LevelMG_IleMoine : LevelMG 
{
	private bool bFirst = true;
	public CompassWheel dateWheel;
	public CompassWheel countryWheel;

	/// <summary>
	/// Per-step answers indexed by m_iStep: portrait values are ExplorerManager indices, and the
	/// other arrays are compared with each wheel's GetValue.
	/// </summary>
	public static readonly int[] iAnswerProfane_1 		= new int[] {9, 10, 6};
	public static readonly int[] iAnswerInitie_1 		= new int[] {2, 6, 1};
	public static readonly int[] iAnswerInitieCountry_1 = new int[] {2, 0, 3};
	public static readonly int[] iAnswerInitiedate_1 	= new int[] {4, 4, 7};

	public static readonly int[] iAnswerProfane_2 		= new int[] {9, 10, 6};
	public static readonly int[] iAnswerInitie_2 		= new int[] {8, 12, 9};
	public static readonly int[] iAnswerInitieCountry_2 = new int[] {0, 0, 3};
	public static readonly int[] iAnswerInitiedate_2 	= new int[] {4, 5, 9};

	/// <summary>
	/// These point at one of the static sets once Initialize runs; the check methods index them, so
	/// Initialize must come before ButtonValide is pressed.
	/// </summary>
	private int[] m_iAnswerProfane = null;
	private int[] m_iAnswerInitie = null;

	private int[] m_iAnswerInitieCountry = null;
	private int[] m_iAnswerInitiedate = null;

	public GameObject gearsObject;
	
	private int m_iStep = 0;
	private bool m_bIsOpen = false;

	private EDifficultyType m_eDifficulty = EDifficultyType.NONE;

	public CCText 			riddleText;
	public GameObject[] 	aCustumInteractiveObjects;
	private ExplorerManager mExplorerMng = null;
	public GameObject 		picture1;
	public GameObject 		picture2;

	public void PlaySoundOpen()
	{
		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_OuvertureCloche", false, 1.0f, 0);
	}

	protected override void OnStart()
	{
		base.OnStart();
		
		// Passing this gameObject as the root makes the manager play its clips on the same
		// Animation component as the lamps and buttons here.
		mExplorerMng = new ExplorerManager(picture1, picture2, gameObject);
		mExplorerMng.Initialize();
		m_eDifficulty = EDifficultyType.NONE;

		m_iStep = 0;

		// Each lamp gets its own high layer, above layers 2–5 used elsewhere, so a lit lamp is not
		// overridden by later button, text or opening clips.
		animation["Loupiotelight_On1"].layer = 10;
		animation["Loupiotelight_On2"].layer = 11;
		animation["Loupiotelight_On3"].layer = 12;
	}

	public void Initialize(int i)
	{
		if(i == 0)
		{
			bFirst = true;
			m_iAnswerProfane = iAnswerProfane_1;
			m_iAnswerInitie = iAnswerInitie_1;		
			m_iAnswerInitieCountry = iAnswerInitieCountry_1;		
			m_iAnswerInitiedate = iAnswerInitiedate_1;		
		}
		else
		{
			bFirst = false;
			m_iAnswerProfane = iAnswerProfane_2;
			m_iAnswerInitie = iAnswerInitie_2;	
			m_iAnswerInitieCountry = iAnswerInitieCountry_2;		
			m_iAnswerInitiedate = iAnswerInitiedate_2;	
		}
	}

	protected override void OnIntroBegin()
	{
		base.OnIntroBegin();

		if(Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.OUT 
		|| Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.DOC_OUT)
		{
			// m_eDifficulty starts as NONE, so the first entry into these phases always resets.
			// After that, a change of difficulty also resets puzzle progress.
			if(m_eDifficulty != Singleton<RiddleManager>.Instance.GetRiddleDifficulty())
			{
				m_eDifficulty = Singleton<RiddleManager>.Instance.GetRiddleDifficulty();
				Reset();
			}
			// An inactive gearsObject marks the first entry since the last reset, so the gear
			// sound and the tutorial play once. Range(1, 4) picks the suffix 1, 2 or 3.
			if(!gearsObject.activeSelf)
			{
				Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_IncrustionEngrenage" + UnityEngine.Random.Range(1, 4), false, 1.0f, 0);
				if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
				{
					Singleton<TutoManager>.Instance.Start("Cloche_I");
				}
				else
				{
					Singleton<TutoManager>.Instance.Start("Cloche_P");
				}

			}
			gearsObject.SetActive(true);
			if(!mExplorerMng.IsStarted)
			{
				mExplorerMng.Start();
			}
			// The buttons are added again on every intro and play begin, because Reset removes
			// them.
			foreach(GameObject objChild in aCustumInteractiveObjects)
			{
				objChild.SetActive(true);
				AddInteractiveObject(objChild);
			}

			if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
			{
				dateWheel.SetActive(true);
				countryWheel.SetActive(true);
			}
			else
			{
				dateWheel.SetActive(false);
				countryWheel.SetActive(false);
			}
		}
		else
		{
			// Any other phase puts the bell back into its closed starting state.
			Reset();
		}
	}
	
	protected void Reset()
	{
		// Sampling each clip at time 0 closes the bell and turns the lamps off without playing
		// anything.
		gameObject.SampleAnimation(animation["ClocheGame_Open"].clip, 0);
		gameObject.SampleAnimation(animation["ClocheGame_Open2"].clip, 0);
		gameObject.SampleAnimation(animation["Loupiotelight_On1"].clip, 0);
		gameObject.SampleAnimation(animation["Loupiotelight_On2"].clip, 0);
		gameObject.SampleAnimation(animation["Loupiotelight_On3"].clip, 0);
		
		dateWheel.SetActive(false);
		countryWheel.SetActive(false);
		
		gearsObject.SetActive(false);

		m_iStep = 0;
		foreach(GameObject objChild in aCustumInteractiveObjects)
		{
			RemoveInteractiveObject(objChild);
		}

		// Stop also sets the portrait textures and the index back to 0.
		mExplorerMng.Stop();
	}

	
	protected override void OnPlayBegin()
	{
		OnIntroBegin();
		base.OnPlayBegin();
	}
	
	protected override void OnPlayUpdate ()
	{
	
	}
	
	protected override void OnInteractiveObject (GameObject go) 
	{
		// Once the bell is open, objReward1 finishes the riddle. Its name matches no case in the
		// switch below, so nothing else runs for it.
		if(m_bIsOpen && go.name == "objReward1")
		{
			go.SetActive(false);
			Singleton<RiddleManager>.Instance.ChangePhase();
			Singleton<RiddleManager>.Instance.ResetRiddle();
			m_Stage.OnMinigameEnd(GetType().Name);
		}
		else if(mExplorerMng.IsMoving() || !mExplorerMng.IsStarted)
		{
			// Button presses are ignored until a session has started, and also while any clip on
			// this object plays, including lamp and validation clips, because IsMoving checks the
			// whole Animation component.
			return;
		}

		switch(go.name)
		{
		case "ButtonLeft":
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_FlechesPortrait" + UnityEngine.Random.Range(1, 4), false, 1.0f, 0);
			mExplorerMng.Move(true);
			break;
		case "ButtonRight":
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_FlechesPortrait" + UnityEngine.Random.Range(1, 4), false, 1.0f, 0);
			mExplorerMng.Move(false);
			break;
		case "ButtonValide":
			if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.PROFANE)
			{
				CheckProfaneAnswer();
			}
			else
			{
				CheckInitieAnswer();
			}
			break;
		}
	}

	private void CheckInitieAnswer()
	{
		// Once the three steps are solved the bell is open and there is nothing left to check.
		if(m_iStep == m_iAnswerInitie.Length)
			return;
		// With the first set, step 0 needs portrait 2, date wheel 4 and country wheel 2, all
		// matching at the same time.
		if(mExplorerMng.ExplorerIndex == m_iAnswerInitie[m_iStep] && dateWheel.GetValue() == m_iAnswerInitiedate[m_iStep] && countryWheel.GetValue() == m_iAnswerInitieCountry[m_iStep])
		{
			animation["ButtonValide_On"].layer = 2;
			animation["ClocheGame_TextOff"].layer = 3;
			animation["ClocheGame_TextOn"].layer = 3;
			
			animation.Play("ButtonValide_On");
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_ValidationRight", false, 1.0f, 0);
			
			// The text fades out on every success and is queued back in only when another step
			// remains, so the opened bell shows no riddle text.
			animation.Play("ClocheGame_TextOff");

			// m_iStep is 0–2 here, which names lamps 1–3, whose layers were set in OnStart.
			animation.Play("Loupiotelight_On" + (m_iStep + 1));

			m_iStep++;
			if(m_iStep == m_iAnswerInitie.Length)
			{
				Open();
			}
			else
			{
				animation.PlayQueued("ClocheGame_TextOn");
			}
		}
		else
		{
			// A wrong answer leaves m_iStep unchanged, so the same step can be tried again.
			animation.Play("ButtonValide_Error");
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_ValidationWrong", false, 1.0f, 0);
		}
	}

	private void Open()
	{
		SetHelpVisible(true);
		
		// ClocheGame_Open on layer 5 wins over ClocheGame_Open2 on layer 4 where both animate the
		// same properties.
		animation["ClocheGame_Open2"].layer = 4;
		animation["ClocheGame_Open"].layer = 5;
		
		animation.Play("ClocheGame_Open2");
		animation.Play("ClocheGame_Open");

		m_bIsOpen = true;
	}

	private void CheckProfaneAnswer()
	{
		// Profane mode checks only the portrait. Both profane sets are {9, 10, 6}, so the set
		// chosen in Initialize does not change these answers.
		if(m_iStep == m_iAnswerProfane.Length)
			return;
		if(mExplorerMng.ExplorerIndex == m_iAnswerProfane[m_iStep])
		{
			animation["ButtonValide_On"].layer = 2;
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_ValidationRight", false, 1.0f, 0);
			animation["ClocheGame_TextOff"].layer = 3;
			animation["ClocheGame_TextOn"].layer = 3;

			animation.Play("ButtonValide_On");
			animation.Play("ClocheGame_TextOff");
			animation.Play("Loupiotelight_On" + (m_iStep + 1));

			m_iStep++;
			if(m_iStep == m_iAnswerProfane.Length)
			{
				Open();
			}
			else
			{
				animation.PlayQueued("ClocheGame_TextOn");
			}
		}
		else
		{
			animation.Play("ButtonValide_Error");
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap4_Cabane_ValidationWrong", false, 1.0f, 0);
		}
	}

	public void OnTextOn()
	{
		if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
		{
			// Initie texts for the second set come after the first set's: step 1 with bFirst false
			// loads Enigme_Cloche_I_4. Profane texts use the step number alone.
			int iIndexUsed = m_iStep + (bFirst ? 0 : 3);
			riddleText.Text = Singleton<TextManager>.Instance.GetText("Enigme_Cloche_I_" + iIndexUsed, "Dictionary", "Chap4");
		}
		else		
		{
			riddleText.Text = Singleton<TextManager>.Instance.GetText("Enigme_Cloche_P_" + m_iStep, "Dictionary", "Chap4");
		}
	}

}
