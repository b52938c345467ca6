/*
 * Runs a rotating-disc puzzle in which the player drags discs about their Y axis until all line
 * up, which opens a door and reveals objects to collect. OnIntroBegin picks the easy or hard disc
 * set and its tolerance from the riddle difficulty. OnPlayUpdate turns mouse drags into disc
 * angles and calls CheckAnswer on release. OpenDoor then swaps in the reward objects, and
 * OnInteractiveObject counts those down to the minigame's end. A looping sound plays only while
 * the dragged disc is actually moving.
 */
using UnityEngine;

public class LevelMG_BaronCorvo : LevelMG 
{
	public GameObject discEasy;
	public GameObject discHard;
	public GameObject[] aCustumInteractiveObjectsHard;
	public GameObject[] aCustumInteractiveObjectsEasy;
	public Collider[] discEasyColliders;
	public Collider[] discHardColliders;

	Collider[] m_discColliders;

	bool m_bOpen = false;
	bool m_bIsFingering = false;
	Vector3 m_posInitialMouse = Vector3.zero;
	Vector3 m_posInitialDisc = Vector3.zero;
	GameObject m_objDisc;

	public Camera renderCamera;

	readonly float m_fAnswerToleranceEasy = 8.0f;
	readonly float m_fAnswerToleranceHard = 12.0f;
	float m_fAnswerTolerance;

	int m_iObjectClick;

	protected bool bTuto;


	/* Son P10 corvo */
	float fStartTime;
	/// <summary>
	/// Disc angles from the previous frame, compared with the new ones to tell whether the disc
	/// moved.
	/// </summary>
	Vector3 oldAngles = Vector3.zero;
	string[] strLoopSFX = { "SFX_EnigmeNiche_Loop", "SFX_EnigmeNiche_Loop2", "SFX_EnigmeNiche_Loop3" };

	int iCurrentSFX;

	void RandomRotationY(GameObject go)
	{
		go.transform.localEulerAngles = new Vector3(go.transform.localEulerAngles.x,Random.Range(0,360),go.transform.localEulerAngles.z);
	}
	/// <summary>
	/// Both disc sets get a random whole-degree Y angle from 0 to 359, whichever set is later
	/// shown.
	/// </summary>
	protected override void OnStart ()
	{
		base.OnStart ();


		foreach(Collider col in discEasyColliders)
		{
			RandomRotationY(col.gameObject);
		}

		foreach(Collider col in discHardColliders)
		{
			RandomRotationY(col.gameObject);
		}
	}

	protected override void OnIntroBegin ()
	{
		// If the door is open then the minigame has already been played
		if(m_bOpen)
			return;

		// Discs appear only in the OUT and DOC_OUT phases; in any other phase both sets are
		// hidden.
		if(Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.OUT ||
		   Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.DOC_OUT )
		{
			// bTuto limits the tutorial to the first DOC_OUT entry of this instance.
			if(!bTuto && Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.DOC_OUT)
			{
				bTuto = true;
				Singleton<TutoManager>.Instance.DoAction("Corvo_Tutorial");
			}

			m_iObjectClick = 0;
			Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_Clef");

			// INITIE uses the hard discs with a 12-degree tolerance; every other difficulty uses
			// the easy discs with 8.
			if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
			{
				discEasy.SetActive(false);
				discHard.SetActive(true);

				m_discColliders = discHardColliders;
				m_fAnswerTolerance = m_fAnswerToleranceHard;
			}
			else
			{
				discEasy.SetActive(true);
				discHard.SetActive(false);
				m_discColliders = discEasyColliders;
				m_fAnswerTolerance = m_fAnswerToleranceEasy;
			}
		}
		else
		{
			discEasy.SetActive(false);
			discHard.SetActive(false);
		}
	}

	protected override void OnPlayBegin ()
	{
		base.OnPlayBegin ();

		// Running the intro setup again makes the disc set and tolerance match the phase and
		// difficulty that are current when play begins.
		OnIntroBegin();
	}

	protected override void OnPlayUpdate ()
	{
		// Once the door is open, the discs no longer respond.
		if(m_bOpen)
			return;

		if(Input.GetMouseButtonUp(0) && m_bIsFingering)
		{
			CheckAnswer();
			StopFingering();
		}

		if (Input.GetMouseButton(0) && m_bIsFingering)
		{
			// One pixel of vertical mouse movement gives one degree: for a disc at 90 pressed at y
			// 100, moving the pointer to y 130 gives 90 - (100 - 130) = 120.
			Vector3 newAngles = new Vector3(m_posInitialDisc.x,m_posInitialDisc.y - (m_posInitialMouse.y - Input.mousePosition.y),m_posInitialDisc.z);

			// After a detected move, the next sound check waits half a second; while the disc
			// stays still, the check runs every frame.
			if (Time.time-fStartTime > 0.5f)
			{
				// C# % keeps the sign, so -30 stays -30 and is then shifted to 330, matching the 0
				// to 360 range of localEulerAngles.
				newAngles.y = newAngles.y % 360.0f;
				
				if (newAngles.y < 0.0f)
				{
					newAngles.y = 360.0f+newAngles.y;
				}
				bool bSameAngle = Mathf.Abs(newAngles.y-oldAngles.y)<0.01f;

				// Pauses the loop when the disc has not moved since the last frame and resumes it
				// when it has.
				Singleton<SoundManager>.Instance.PauseSound(strLoopSFX[iCurrentSFX],bSameAngle);
				
				if (!bSameAngle)
				{
					fStartTime = Time.time;
				}

			}
			oldAngles = m_objDisc.transform.localEulerAngles;

			m_objDisc.transform.localEulerAngles = newAngles;
		}

		if(Input.GetMouseButtonDown(0) && !m_bIsFingering)
		{
			RaycastHit hit;

			Ray ray = renderCamera.ScreenPointToRay (Input.mousePosition);

			if(m_discColliders != null)
			{
				foreach(Collider col in m_discColliders)
				{
					if(col.Raycast(ray,out hit,1000f))
					{
						// Backdating the start by 0.6 s puts it past the 0.5 s threshold, so the
						// sound check runs on the first drag frame.
						fStartTime = Time.time-0.6f;
						BeginFingering(col.gameObject);
						// Only the first disc the ray hits is grabbed.
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each reward object is removed from interaction when clicked. Every object except CG_Urne is
	/// hidden; the urn stays visible and unlocks an ingredient instead. The minigame ends when the
	/// click count equals the size of the reward array for the current difficulty; only INITIE and
	/// PROFANE are tested.
	/// </summary>
	protected override void OnInteractiveObject (GameObject go)
	{
		//Nettoyage des clés
		Singleton<SoundManager>.Instance.PlaySound("Interface_Objet_Inventaire");
		RemoveInteractiveObject(go);
		if(go.name != "CG_Urne")
		{
			go.SetActive(false);
		}
		else
		{
			Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_CENDRE, true);
		}
		m_iObjectClick ++;

		if((Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE && m_iObjectClick == aCustumInteractiveObjectsHard.Length) ||
		   (Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.PROFANE && m_iObjectClick == aCustumInteractiveObjectsEasy.Length))
		{
			m_Stage.OnMinigameEnd(GetType().Name);		
		}
	}

	void BeginFingering(GameObject go)
	{
		m_objDisc = go;
		m_bIsFingering = true;
		m_posInitialMouse = Input.mousePosition;
		m_posInitialDisc = go.transform.localEulerAngles;
		oldAngles = m_objDisc.transform.localEulerAngles;

		// Picks one of the three loop sounds; it is started and paused at once, so it is heard
		// only after the disc moves.
		iCurrentSFX = Random.Range(0,3);

		Singleton<SoundManager>.Instance.PlaySound(strLoopSFX[iCurrentSFX],true,1f,0f);
		Singleton<SoundManager>.Instance.PauseSound(strLoopSFX[iCurrentSFX],true);
	}

	void StopFingering()
	{
		// Stops the loop that BeginFingering picked and clears the drag state, so the next press
		// can start a new drag.
		Singleton<SoundManager>.Instance.StopSound(strLoopSFX[iCurrentSFX]);

		m_objDisc = null;
		m_bIsFingering = false;
		m_posInitialMouse = Vector3.zero;
		m_posInitialDisc = Vector3.zero;
	}

	/// <summary>
	/// Checks the active set's discs in order and stops at the first misaligned one. The first hard
	/// disc is also accepted near 180: with a tolerance of 12, an angle of 175 fails the zero test
	/// but is reset to aligned. Success opens the door; failure triggers a tutorial hint.
	/// </summary>
	void CheckAnswer()
	{
		bool bBad = false;
		// Here bBad being true means some disc is out of place. With a tolerance of 8, a disc at
		// 5 or 355 counts as aligned and one at 20 does not.
		for(int i = 0;!bBad && i<m_discColliders.Length;i++)
		{
			float curratedY = m_discColliders[i].gameObject.transform.localEulerAngles.y % 360;
			if(curratedY > m_fAnswerTolerance && Mathf.Abs(curratedY-360) > m_fAnswerTolerance)
			{
				bBad = true;
			}
			if(m_discColliders[i] == discHardColliders[0] && curratedY < 180.0f+m_fAnswerTolerance && curratedY > 180.0f-m_fAnswerTolerance)
			{
				bBad = false;
			}
		}

		if(!bBad)
		{
			Singleton<SoundManager>.Instance.PlaySound("SFX_EnigmeNiche_Ok");
			//Show l'objet dans la salle
			OpenDoor();
		}
		else
		{
			Singleton<TutoManager>.Instance.DoAction("CortoMG_DiscMove");
		}
	}

	void OpenDoor()
	{
		// Advancing the phase and setting m_bOpen stop further disc input and make later
		// OnIntroBegin calls return early.
		Singleton<RiddleManager>.Instance.ChangePhase();

		m_bOpen = true;

		animation.Play("CGPorte_I");

		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_OuvertureNiche");
		// Existing interactive objects are cleared, then the reward set for the current difficulty
		// is enabled and registered; OnInteractiveObject counts clicks against that same set.
		ClearInteractiveObject();
		if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
		{
			foreach(var item in aCustumInteractiveObjectsHard)
			{
				item.SetActive(true);
				AddInteractiveObject(item);
			}
		}
		else
		{
			foreach(var item in aCustumInteractiveObjectsEasy)
			{
				item.SetActive(true);
				AddInteractiveObject(item);
			}
		}
		SetHelpVisible(true);
	}

}
