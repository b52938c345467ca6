/*
 * Runs a door puzzle. Entering in the OUT phase shows the key, opens the door, advances the riddle
 * phase and makes the petal and letter interactive; the OpenDoor message instead jumps straight to
 * the open state. Once the door is open, each tapped object is removed, and collecting both BKG
 * and objReward1, in either order, ends the minigame.
 */
using UnityEngine;

public class LevelMG_Salomon : LevelMG 
{
	private bool m_bOpen = false;

	public GameObject m_goKey;
	public GameObject goPetal;
	public GameObject m_goLetter;

	private bool bBKG = false;
	private bool bReward = false;

	protected override void OnStart()
	{
		base.OnStart();
	}
	
	public override void SetMessage (string strMessage) 
	{	
		if (strMessage == "OpenDoor") 
		{
			AddInteractiveObject(m_goLetter);
			m_bOpen = true;
			// Sampling at the clip's length poses the door fully open without playing the clip.
			gameObject.SampleAnimation(gameObject.animation["Door_On"].clip, gameObject.animation["Door_On"].clip.length);
			goPetal.SetActive(false);
			SetHelpVisible(true);
		} 
	}

	protected override void OnIntroBegin()
	{
		// After the door has opened, later intro and play begins skip this block, so ChangePhase
		// runs only once.
		if(m_bOpen)
		{
			return;
		}

		if(Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.OUT)
		{
			Singleton<SoundManager>.Instance.PlaySound("Chap5_SFX_Cimetiere_Clef", false, 1f, 0);
			m_goKey.SetActive(true);
			OpenDoor();
		}
		else
		{
			m_goKey.SetActive(false);
		}
	}

	protected override void OnPlayBegin()
	{
		base.OnPlayBegin();
		OnIntroBegin();
	}
	
	protected override void OnInteractiveObject (GameObject go) 
	{
		if (!m_bOpen)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySound("Interface_Objet_Inventaire", false, 1f, 0);

		RemoveInteractiveObject(go);

		if(!bBKG && go.name == "BKG")
		{
			bBKG = true;
			// The end argument records which object was taken last: "0" when BKG completes the
			// pair, "1" when objReward1 does.
			if (bReward)
			{
				m_Stage.OnMinigameEnd("0");
			}
			m_Stage.LaunchDialogInGame("ENIGME_Chap5_Lettre");
		}

		if(!bReward && go.name == "objReward1")
		{
			goPetal.SetActive(false);
			bReward = true;
			if (bBKG)
			{
				m_Stage.OnMinigameEnd("1");
			}
		}
	}

	private void OpenDoor()
	{
		Singleton<SoundManager>.Instance.PlaySound("Chap5_SFX_EnigmeNiche_Ok", false, 1f, 0);

		AddInteractiveObject(goPetal);
		AddInteractiveObject(m_goLetter);
		Singleton<RiddleManager>.Instance.ChangePhase();
		m_bOpen = true;
		animation.Play("Door_On");
		SetHelpVisible(true);
	}
	
}
