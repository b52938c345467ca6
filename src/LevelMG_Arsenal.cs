/*
 * Runs a dial puzzle: the player presses on the first disc and drags vertically to turn every disc
 * in m_objDisc together about the Y axis. Releasing within 16 degrees of zero plays a reward
 * animation, after which the riddle phase advances and the stage is told the minigame ended.
 * OnIntroBegin, also run from OnPlayBegin, sets which planes and discs are visible from the
 * riddle's code state, difficulty and phase, and only the OUT phase enables dragging. While
 * dragging, one of three looping sounds is paused whenever the angle has stopped changing.
 */
using UnityEngine;

public class LevelMG_Arsenal : LevelMG 
{
	public GameObject 		planeEasy;
	public GameObject 		planeHard;
	public GameObject 		allObject;
	public GameObject 		objectReward;
	public GameObject[] 	m_objDisc;
	private bool 			m_bOpen = false;
	private	bool			m_bIsFingering = false;
	private	bool			m_bIsRewarding = false;
	private Vector3			m_posInitialMouse = Vector3.zero;
	private Vector3			m_posInitialDisc = Vector3.zero;
	/// <summary>
	/// Accepted distance in degrees from 0/360 when the drag ends.
	/// </summary>
	private readonly float	m_fAnswerTolerance = 16.0f;
	private	float			fStartTime = 0.0f;
	private bool			bPhaseOut;
	private Vector3     	oldAngles = Vector3.zero;
	public  Camera			renderCamera;
	private int 			iCurrentSFX;
	private string[]		strLoopSFX = 
	{
		"SFX_Chap4_EnigmeNiche_Loop",
		"SFX_Chap4_EnigmeNiche_Loop2",
		"SFX_Chap4_EnigmeNiche_Loop3"
	};

	protected override void OnIntroBegin()
	{
		base.OnIntroBegin();

		RemoveInteractiveObject(allObject);
		AddInteractiveObject(allObject);

		if(Singleton<RiddleManager>.Instance.IsCodeEnter())
		{
			// Get difficulty
			if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
			{
				planeHard.SetActive(true);
				animation.Play("Lion_Initie_On");
			}
			else
			{
				planeEasy.SetActive(true);
				animation.Play("Lion_Profane_On");
			}

			// Get Phase
			if(Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.OUT)
			{
				// OUT shows discs 1 and 2 and allows dragging; DOC_ANSWER shows only disc 1; any
				// other phase hides both. Disc 0 is not toggled here.
				m_objDisc[2].SetActive(true);
				m_objDisc[1].SetActive(true);
				bPhaseOut = true;
			}
			else if(Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.DOC_ANSWER)
			{
				m_objDisc[2].SetActive(false);
				m_objDisc[1].SetActive(true);
				bPhaseOut = false;
			}	
			else
			{
				m_objDisc[2].SetActive(false);
				m_objDisc[1].SetActive(false);
				bPhaseOut = false;
			}
				
		}
		else
		{
			foreach(GameObject objChild in m_objDisc)
			{
				// Without an entered code every disc goes back to Y = 135, well outside the
				// accepted range.
				objChild.transform.localRotation = Quaternion.Euler(new Vector3(0, 135, 0));
			}
			objectReward.SetActive(false);
			m_objDisc[2].SetActive(false);
			m_objDisc[1].SetActive(false);
			planeEasy.SetActive(false);
			planeHard.SetActive(false);
		}
	}

	protected override void OnPlayBegin()
	{
		OnIntroBegin();
		base.OnPlayBegin();
	}
	
	protected override void OnInteractiveObject (GameObject go) 
	{
		if (!bPhaseOut)
		{
			m_Stage.LaunchDialogInGame("DIALIG_ArsenalGame_NoAction");
		}
	}
	
	protected override void OnPlayUpdate ()
	{
		// Once the reward has started, input is ignored; each frame waits for ArsenalGame_Reward
		// to finish before advancing the phase and ending the minigame.
		if (m_bIsRewarding) 
		{
			if(!animation.IsPlaying("ArsenalGame_Reward"))
			{
				Singleton<RiddleManager>.Instance.ChangePhase();
				m_Stage.OnMinigameEnd(GetType().Name);
			}
			return;
		}

		if(!bPhaseOut)
		{
			return;
		}

		// Release is handled before the drag and press checks, so the frame that ends a drag
		// neither rotates the discs nor starts a new drag.
		if (Input.GetMouseButtonUp(0) && m_bIsFingering)
		{
			CheckAnswer();
			StopFingering();
		}

		if (Input.GetMouseButton(0) && m_bIsFingering)
		{		
			// Rotate
			Vector3 newAngles = new Vector3(m_posInitialDisc.x, 
			                                  m_posInitialDisc.y - (m_posInitialMouse.y - Input.mousePosition.y), 
			                                  m_posInitialDisc.z);
 			// The angle follows vertical mouse travel at one degree per pixel: starting at 90 and
 			// moving the mouse down 30 pixels gives 60. The sound check runs only after 0.5 s have
 			// passed since fStartTime.
 			if(Time.time - fStartTime > 0.5f)
			{
				newAngles.y = newAngles.y % 360.0f;
				if(newAngles.y < 0)
				{
					// Maps a negative remainder into 0–360 so it can be compared with
					// localEulerAngles, e.g. -30 becomes 330.
					newAngles.y = 360 + newAngles.y;
				}
			
				// Pauses the loop when the angle has not changed since the last frame. Any change
				// unpauses it and restarts the 0.5 s wait, so once the disc moves the sound plays
				// for at least that long.
				bool bSameAngle = Mathf.Abs(newAngles.y - oldAngles.y) < 0.01f;
				Singleton<SoundManager>.Instance.PauseSound(strLoopSFX[iCurrentSFX], bSameAngle);
				if(!bSameAngle)
				{
					fStartTime = Time.time;
				}
			}

			// oldAngles keeps the previous frame's angle because it is read before the new angle
			// is applied.
			oldAngles = m_objDisc[0].transform.localEulerAngles;
			foreach(GameObject objChild in m_objDisc)
			{
				objChild.transform.localEulerAngles = newAngles;
			}
		}

		if (Input.GetMouseButtonDown(0) && !m_bIsFingering)
		{
			RaycastHit hitObject;
			Ray r = renderCamera.ScreenPointToRay(Input.mousePosition);
			Collider c = m_objDisc[0].collider;

			if (c.Raycast(r, out hitObject, 1000))
			{
				// Backdating by 0.6 s lets the first drag frame pass the 0.5 s check at once.
				fStartTime = Time.time - 0.6f;
				BeginFingering();
			}
		}
	}
	
	private void BeginFingering()
	{
		m_bIsFingering = true;
		m_posInitialMouse = Input.mousePosition;
		m_posInitialDisc = m_objDisc[0].transform.localEulerAngles;
		oldAngles = m_objDisc[0].transform.localEulerAngles;

		// The int overload returns 0, 1 or 2, which picks one of the three loop names. The loop
		// starts paused and only becomes audible once the disc turns.
		iCurrentSFX = Random.Range(0, 3);

		Singleton<SoundManager>.Instance.PlaySound(strLoopSFX[iCurrentSFX], true, 1, 0);
		Singleton<SoundManager>.Instance.PauseSound(strLoopSFX[iCurrentSFX], true);
	}
	
	private void StopFingering()
	{
		Singleton<SoundManager>.Instance.StopSound(strLoopSFX[iCurrentSFX], 0);
		
		m_bIsFingering = false;
		m_posInitialMouse = Vector3.zero;
		m_posInitialDisc = Vector3.zero;
	}

	private void CheckAnswer()
	{
		bool bBad = false;
		float fInc = m_objDisc[0].transform.localEulerAngles.y % 360.0f;
		// Accepts 0–16 and 344–360: for 350, |350 - 360| = 10 and it passes; 20 fails both tests.
		// A miss does nothing, and the disc stays where it was released.
		if(fInc > m_fAnswerTolerance && Mathf.Abs(fInc - 360) > m_fAnswerTolerance)
		{
			bBad = true;
		}

		if(!bBad)
		{
			LaunchReward();
		}
	}

	private void LaunchReward()
	{
		objectReward.SetActive(true);
		animation.Play("ArsenalGame_Reward");

		m_bIsRewarding = true;
	}

	private void SetPlaneVisible()
	{
		if(Singleton<RiddleManager>.Instance.IsCodeEnter())
		{
			// Get difficulty
			if(Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.PROFANE)
			{
				planeEasy.SetActive(true);
				planeHard.SetActive(false);
			}
			else
			{			
				planeHard.SetActive(true);
				planeEasy.SetActive(false);
			}				
		}
	}
}
