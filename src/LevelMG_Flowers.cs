/*
 * Runs a petal puzzle with two modes chosen by difficulty. In easy mode RoseManager blinks a
 * longer petal sequence each round and the player repeats it by clicking; each round won lights a
 * Leaf, and five rounds win the game. In hard mode the player switches petals on in a fixed order
 * matched by GameObject name. Winning reveals reward objects, and collecting all of those for the
 * current difficulty ends the minigame. Petal compares by name through its operators, and Leaf and
 * Petal play animations named after their GameObject.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the clip named after its GameObject with the suffix _Unity_On, _Unity_Off or _Unity_Error
/// at speed 1; the game lights one leaf per easy round won and uses Error to flag mistakes.
/// </summary>
public class Leaf : MonoBehaviour 
{
	public void On()
	{
		animation[gameObject.name+"_Unity_On"].speed = 1;
		animation.Play(gameObject.name+"_Unity_On");
	}
	
	public void Off()
	{
		animation[gameObject.name+"_Unity_Off"].speed = 1;
		animation.Play(gameObject.name+"_Unity_Off");
	}

	public void Error()
	{
		animation[gameObject.name+"_Unity_Error"].speed = 1;
		animation.Play(gameObject.name+"_Unity_Error");
	}
}

/// <summary>
/// Builds and plays the easy-mode sequences: FillArray fills one round's petal list from seqRules,
/// LaunchShow starts blinking it, and Update, called each frame, moves on to the next petal once
/// the current one has finished blinking.
/// </summary>
public class RoseManager
{
	Petal[] aPetalToFind;
	public Petal[] aPetal;

	/// <summary>
	/// One pattern per round, with lengths from 3 to 7. A true slot gets a petal different from
	/// every other true slot, and a false slot gets a petal outside those, possibly repeating
	/// another false slot. Round 1, {true,false,true,true}, might give A, D, B, C.
	/// </summary>
	readonly bool[][] seqRules = 
	{new bool[] {true,true,true},
	 new bool[] {true,false,true,true},
	 new bool[] {true,false,false,false,true},
	 new bool[] {true,false,false,true,false,true},
	 new bool[] {true,false,false,false,false,false,true}};

	readonly float waitTime = 0.5f;
	int m_iCurrentStep;
	bool bIsPlayingShow;

	public RoseManager(Petal[] petals)
	{
		aPetal = petals;
	}

	public bool IsPlayingShow {
		get {
			return bIsPlayingShow;
		}
	}

	public void LaunchShow(int iIndex)
	{
		FillArray(iIndex);
		m_iCurrentStep = 0;
		PlayStep();
		bIsPlayingShow = true;
	}

	public void Update()
	{
		// A step ends when its petal is neither waiting nor playing its On or Off clip; the next
		// petal then blinks after waitTime.
		if(bIsPlayingShow && !aPetalToFind[m_iCurrentStep].IsOnOff())
		{
			m_iCurrentStep ++;
			if(m_iCurrentStep == aPetalToFind.Length) {
				OnShowEnd();
			} else {
				aPetalToFind[m_iCurrentStep].OnOff(waitTime);
			}
		}
	}

	/// <summary>
	/// Uses Petal's == operator, so a click matches by GameObject name.
	/// </summary>
	public bool IsAnswerCorrect(int iIndex,Petal petal)
	{
		return aPetalToFind[iIndex] == petal;
	}

	public int GetLenghtShow()
	{
		return aPetalToFind.Length;
	}

	public int GetShowCount()
	{
		return seqRules.Length;
	}

	void OnShowEnd()
	{
		bIsPlayingShow = false;
	}

	void PlayStep()
	{
		aPetalToFind[m_iCurrentStep].OnOff(waitTime);
	}

	/// <summary>
	/// The chosen rule needs more petals than it has true slots, or the second loop finds no free
	/// petal and never ends; no rule has more than three true slots.
	/// </summary>
	private void FillArray(int iIndex)
	{
		System.Collections.Generic.List<int> lstTakenIndex = new System.Collections.Generic.List<int>();
		int iPetalIndex = 0;
		Debug.Log(seqRules[iIndex].Length);
		aPetalToFind = new Petal[seqRules[iIndex].Length];
		int iSlot = 0;
		foreach(bool isToTake in seqRules[iIndex])
		{
			if(isToTake)
			{
				do
				{
					iPetalIndex = Random.Range(0,aPetal.Length);
				}while(lstTakenIndex.Contains(iPetalIndex));
				lstTakenIndex.Add(iPetalIndex);
				aPetalToFind[iSlot] = aPetal[iPetalIndex];
			}
			iSlot++;
		}
		
		iSlot = 0;
		foreach(bool isToTake in seqRules[iIndex])
		{
			if(!isToTake)
			{
				do
				{
					iPetalIndex = Random.Range(0,aPetal.Length);
				}while(lstTakenIndex.Contains(iPetalIndex));
				aPetalToFind[iSlot] = aPetal[iPetalIndex];
			}
			iSlot++;
		}
		
	}
}

public class LevelMG_GhettoGame : LevelMG 
{
	public Petal[] aPetal;
	public Leaf[] aLeaf;
	public GameObject[] aCustumInteractiveObjectsHard;
	public GameObject[] aCustumInteractiveObjectsEasy;
	public GameObject goHeart;

	/// <summary>
	/// Set from the difficulty when play begins; INITIE means hard mode.
	/// </summary>
	bool m_bHard;
	/// <summary>
	/// Easy-mode round, used as an index into both seqRules and aLeaf.
	/// </summary>
	int m_iCurrentStep;
	/// <summary>
	/// Position in the current sequence that the next click must match.
	/// </summary>
	int m_iCurrentAnswer;
	int m_iObjectClick;
	/// <summary>
	/// Petals switched on in hard mode, in click order.
	/// </summary>
	System.Collections.Generic.List<Petal> aPetalAnswer;
	RoseManager m_roseManager;
	bool m_bWin = false;
	bool m_bBegin = false;
	/// <summary>
	/// True during the 2 s pause after a round ends, and blocks clicks while it lasts.
	/// </summary>
	bool m_bWait = false;

	/// <summary>
	/// Hard-mode answer: the petal names in the order they must be switched on.
	/// </summary>
	readonly string[] hardRules = {"AllPetale3","AllPetale5","AllPetale1","AllPetale4","AllPetale2"};

	protected override void OnStart()
	{		
		base.OnStart ();

		aPetalAnswer = new System.Collections.Generic.List<Petal>();
		m_roseManager = new RoseManager(aPetal);
		m_iCurrentStep = 0;
		m_iObjectClick = 0;
		m_bWin = false;
	}

	protected override void OnIntroBegin()
	{
		if(m_bWin)
			return;

		// The heart and petals are active only in the OUT and DOC_OUT phases; the key sound plays
		// only if the heart was hidden before.
		if(Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.OUT ||
		   Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.DOC_OUT )
		{
			if(!goHeart.active)
			{
				Singleton<SoundManager>.Instance.PlaySound("SFX_Chap1_Cimetiere_Clef");
			}
			goHeart.SetActive(true);
			m_bBegin = true;

			foreach(var petal in aPetal)
			{
				RemoveInteractiveObject(petal.RealCollider.gameObject);
				AddInteractiveObject(petal.RealCollider.gameObject);
			}
		}
		else
		{
			m_bBegin = false;
			goHeart.SetActive(false);

			foreach(var petal in aPetal)
			{
				RemoveInteractiveObject(petal.RealCollider.gameObject);
			}
		}
	}

	protected override void OnPlayBegin()
	{
		OnIntroBegin();
		// An easy show starts here only in an active phase and before a win, and it replays the
		// current round.
		if(m_bBegin)
		{
			m_bHard = Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE;

			if(!m_bWin && !m_bHard)
			{
				m_iCurrentAnswer = 0;
				m_roseManager.LaunchShow(m_iCurrentStep);
			}
		}

		base.OnPlayBegin ();
	}

	protected override void OnPlayUpdate ()
	{

		if(!m_bWin && m_bBegin)
		{
			m_roseManager.Update();
		}
	}

	protected override void OnInteractiveObject (GameObject go)
	{

		// If we are waiting for the puzzle to end, we just return;
		if(m_bWait)
			return;

		if(IsBusy())
			return;
		
		if(m_bWin)
		{
			RemoveInteractiveObject(go);
			go.SetActive(false);
			m_iObjectClick ++;

			if((Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE && m_iObjectClick == aCustumInteractiveObjectsHard.Length) ||
			   (Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.PROFANE && m_iObjectClick == aCustumInteractiveObjectsEasy.Length))
			{
				m_Stage.OnMinigameEnd(GetType().Name);	
			}
		}
		else
		{
			// The clicked object is the petal's RealCollider, two levels below the Petal
			// component.
			Petal go_petal = go.transform.parent.parent.GetComponent<Petal>();
			if(m_bHard)
			{
				// A petal that is off is switched on and appended. Only the most recently selected
				// petal can be switched back off; clicking an earlier one does nothing.
				int iPetalIndex = aPetalAnswer.IndexOf(go_petal);

			if(iPetalIndex == -1)
			{
				go_petal.On();
				aPetalAnswer.Add(go_petal);
			}
			else if(iPetalIndex == aPetalAnswer.Count-1)
			{
				go_petal.Off();
				aPetalAnswer.RemoveAt(iPetalIndex);
			}

			// Checked once five petals are on; a wrong order resets them all.
			if(aPetalAnswer.Count >= hardRules.Length)
			{
				CheckHardAnswers();
			}
		}
		else
		{
			// Clicks during the show are ignored. Each click blinks the petal at once and is
			// matched against the next expected slot.
			if(!m_roseManager.IsPlayingShow)
			{
				go_petal.OnOff(0f);
				if(m_roseManager.IsAnswerCorrect(m_iCurrentAnswer,go_petal)) {
					m_iCurrentAnswer ++;
					// A complete sequence lights the round's leaf. After the fifth round the game
					// is won; otherwise the next, longer show starts after 2 s.
					if(m_iCurrentAnswer == m_roseManager.GetLenghtShow()) {
						aLeaf[m_iCurrentStep].On();
						m_iCurrentStep++;
						if(m_iCurrentStep == m_roseManager.GetShowCount()) {
							OnWin();
						} else {
							m_bWait = true;
							Singleton<SoundManager>.Instance.PlaySound("SFX_Chap3_Puits_PetaleRight");
							StartCoroutine(WaitAndDoShow(2f));
						}
					}
				} else {
					// A wrong petal flags the current leaf with its error clip and replays the
					// same round from its start after 2 s.
					aLeaf[m_iCurrentStep].Error();
					m_bWait = true;
					Singleton<SoundManager>.Instance.PlaySound("SFX_Chap3_Puits_PetaleWrong");
					StartCoroutine(WaitAndDoShow(2));
				}
			}
		}
		}		
	}

	/// <summary>
	/// True while any petal is blinking, so clicks wait until every blink has finished.
	/// </summary>
	bool IsBusy() {
		foreach(Petal petalWork in aPetal)
		{
			if(petalWork.IsOnOff())
				return true;
		}
		return false;
	}
	
	IEnumerator WaitAndDoShow(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		m_iCurrentAnswer = 0;
		m_roseManager.LaunchShow(m_iCurrentStep);
		m_bWait = false;
	}

	/// <summary>
	/// Both modes end here. Easy mode has already lit each leaf, and hard mode lights them all at
	/// this point. The petals stop being interactive and the reward set for the difficulty takes
	/// their place.
	/// </summary>
	void OnWin()
	{
		Singleton<RiddleManager>.Instance.ChangePhase();
		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap3_Puits_PetaleMouvement");
		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap3_Puits_PetaleRight");

		foreach(Petal petal in aPetal)
		{
			RemoveInteractiveObject(petal.RealCollider.gameObject);
		}
		if(m_bHard)
		{
			foreach(Leaf leaf in aLeaf)
				leaf.On();
		}

		m_bWin = true;
		animation.Play("Reward");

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

	protected void CheckHardAnswers()
	{
		bool bWin = true;
		int iIndex = 0;

		foreach(var petalAnwser in aPetalAnswer)
		{
			// Uses Petal's != operator with a string, so each selected petal's GameObject name
			// must equal the rule at the same index.
			if(petalAnwser != hardRules[iIndex])
				bWin = false;
			iIndex ++;
		}

		if(bWin)
			OnWin();
		else
			ResetPetal();
	}

	/// <summary>
	/// Turns off the selected petals, plays every leaf's error clip and empties the list, so the
	/// order must be entered again from the start.
	/// </summary>
	void ResetPetal()
	{
		foreach(var petal in aPetalAnswer)
		{
			petal.Off();
		}
		
		foreach(var leaf in aLeaf)
		{
			leaf.Error();
		}
		aPetalAnswer.Clear();
		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap3_Puits_PetaleWrong");

	}
}

public class Petal : MonoBehaviour
{
	bool m_bIsFinished;
	bool m_bIsWaiting;
	public Collider RealCollider;
	public Camera cam;
	readonly float timeOnOff;
	void Start () {
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Plays a sound chosen by the last character of the GameObject name, then the On clip at four
	/// times speed.
	/// </summary>
	public void On()
	{
		Singleton<SoundManager>.Instance.PlaySound("SFX_Chap3_Puits_Petale"+gameObject.name[gameObject.name.Length-1]);
		animation[gameObject.name+"_Unity_On"].speed = 4;
		animation.Play(gameObject.name+"_Unity_On");
	}
	
	public void Off()
	{
		animation[gameObject.name+"_Unity_Off"].speed = 4;
		animation.Play(gameObject.name+"_Unity_Off");
	}

	/// <summary>
	/// IsOnOff becomes true at once, before the delay, so callers treat the petal as busy from the
	/// moment of the call.
	/// </summary>
	public void OnOff(float fTime)
	{
		m_bIsWaiting = true;
		StartCoroutine(WaitPlayOnOff(fTime));
	}

	IEnumerator WaitPlayOnOff(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		On();
		// The petal stays lit for a third of the On clip's length plus timeOnOff before it turns
		// off.
		yield return new WaitForSeconds((animation[gameObject.name+"_Unity_On"].length/3)+timeOnOff);
		Off();
		m_bIsWaiting = false;
	}

	public bool IsOnOff()
	{
		return (m_bIsWaiting || animation.IsPlaying(gameObject.name+"_Unity_On") || animation.IsPlaying(gameObject.name+"_Unity_Off"));
	}

	/// <summary>
	/// These operators compare GameObject names only, so two petals that share a name are equal,
	/// and a petal equals a string holding its name.
	/// </summary>
	public static bool operator == (string c1, Petal c2)
	{
		return (c2.gameObject.name == c1);
	}
	

	public static bool operator == (Petal c2, string c1)
	{
		return (c1 == c2.gameObject.name);
	}

	public static bool operator != (Petal c1, string c2)
	{
		return (c2 != c1.gameObject.name);
	}

	public static bool operator != (string c2, Petal c1)
	{
		return (c1.gameObject.name != c2);
	}

	public static bool operator == (Petal c1 , Petal c2)
	{
		return (c2.gameObject.name == c1.gameObject.name);
	}
	
	public static bool operator != (Petal c1, Petal c2)
	{
		return (c2.gameObject.name != c1.gameObject.name);
	}
}
