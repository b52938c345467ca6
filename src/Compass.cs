/*
 * Runs a 3D compass puzzle screen as a state machine. Launch shows the compass and plays an intro,
 * then enters a free view where the player picks one of five clickable faces. The chosen face
 * (mFace) runs its own zoom-in, play and zoom-out cycle. When it stops, the screen either returns
 * to the free view or, in the riddle's reward phase, plays reward animations and reports results
 * through the callback from Launch. Exit plays the out animation and stops the graph. Which faces
 * accept clicks is recomputed from the riddle phase whenever the intro or free view begins.
 */
using UnityEngine;
using System;
using System.Globalization;

public class Compass:StateGraphMB
{
	public CompassCamera cameraUp;
	public CompassCamera cameraDocs;
	public CompassCamera cameraAnswer;
	public CompassCamera cameraMG1;
	public CompassCamera cameraMG2;
	public Camera cameraRewards;
	public CompassFreeCamera cameraFree;
	public CompassTextField textFieldAnswer;
	
	private CompassFace faceUp;
	private CompassFace faceAnswer;
	private CompassFace faceDocs;
	private CompassFace faceMG1;
	private CompassFace faceMG2;
	/// <summary>
	/// Face picked in the free view. It is set on mouse press, driven by the Face state and cleared
	/// in StateFaceEnd, so it is only valid while the Face state runs.
	/// </summary>
	private CompassFace mFace;
	
	public CompassWheel[] aWheelUp=new CompassWheel[3];
	public GameObject[] aLightsUp;
	
	public GameObject goDocument;
	
	private StateMB Face;
	private StateMB Free;
	private StateMB Rewards;
	private StateMB Intro;
	private StateMB Extro;

	private bool isWaitingPopup;
	
	/// <summary>
	/// Tutorial action name for the face under the last press, such as "Compass_FaceDocs". It is
	/// checked through TutoManager on release and then cleared.
	/// </summary>
	private string strAction=string.Empty;
	
	private Camera camToFade;
	
	public Collider colFaceUp;
	public Collider colFaceDocs;
	public Collider colFaceAnswer;
	public Collider colFaceMG1;
	public Collider colFaceMG2;
	
	public GameObject onFaceUp;
	public GameObject onFaceDocs;
	public GameObject onFaceAnswer;
	public GameObject onFaceMG1;
	public GameObject onFaceMG2;	
	
	public CompassMG game2;
	public CompassMG game1;
	
	/// <summary>
	/// Receives "direction" for a top reward and the spawned item's name for a bottom reward. An
	/// ALL reward calls it twice, item first.
	/// </summary>
	private CallBack endCallback;
	
	/// <summary>
	/// Reward item spawned under dummyReward for the reward animation. It is destroyed once the
	/// compass animations finish.
	/// </summary>
	private GameObject dummyObject;
	public Transform dummyReward;
	
	public CCText docNumbers;
	
	public Collider[] aColliderDocsBT;
	
	private GameObject goRoot;
	
	protected override void OnStart ()
	{
		// The parent object is what SetActive toggles, so the whole compass hierarchy is shown or
		// hidden together.
		goRoot = gameObject.transform.parent.gameObject;
		Intro=new StateMBP(this,"Intro",StateIntroBegin,StateIntroUpdate,StateIntroEnd,StateIntroBeginPause,StateIntroEndPause, null);
		Extro=new StateMBP(this,"Extro",StateExtroBegin,StateExtroUpdate,StateExtroEnd,StateExtroBeginPause,StateExtroEndPause, null);
		
		Face=new StateMBP(this,"Face",StateFaceBegin,StateFaceUpdate,StateFaceEnd,StateFaceBeginPause,StateFaceEndPause,StateFaceGUI);
		Free=new StateMBP(this,"Free",StateFreeBegin,StateFreeUpdate,StateFreeEnd,StateFreeBeginPause,StateFreeEndPause,StateFreeGUI);
		Rewards=new StateMBP(this,"Rewards",StateRewardsBegin,StateRewardsUpdate,StateRewardsEnd,StateRewardsBeginPause,StateRewardsEndPause, null);
	
		// Each face's constructor disables its collider, so nothing is clickable until UnlockFace
		// puts faces into their waiting state.
		faceUp=new CompassFaceUp(colFaceUp,cameraUp,onFaceUp,aWheelUp,aLightsUp,this);
		faceDocs=new CompassFaceDocs(colFaceDocs,cameraDocs,onFaceDocs,aColliderDocsBT,docNumbers,goDocument);
		faceAnswer=new CompassFaceAnswer(colFaceAnswer,cameraAnswer,onFaceAnswer,textFieldAnswer,(CompassFaceDocs)faceDocs,this);
		faceMG1=new CompassFaceMG(colFaceMG1,cameraMG1,onFaceMG1,game1);
		faceMG2=new CompassFaceMG(colFaceMG2,cameraMG2,onFaceMG2,game2);	
	
		// Unity's legacy Play stops other clips only on the same layer, so distinct layers let the
		// ALL reward play RewardUp, RewardDown and EventReward2 at once.
		animation["Boussole_RewardUp"].layer=1;
		animation["Boussole_RewardDown"].layer=2;
		animation["EventReward"].layer=3;
		animation["AnswerRight"].layer=4;
		animation["AnswerWrong"].layer=5;
		animation["EventReward2"].layer=6;
		
		cameraRewards.enabled=false;
		cameraFree.SetEnable(false);
	}
	
	/// <summary>
	/// The right animation and the wrong animation each sit on their own layer, so they can overlap
	/// reward or face animations; only the wrong answer plays a sound here.
	/// </summary>
	public void PlayAnswer(bool bGood)
	{
		if(bGood)
			animation.Play("AnswerRight");
		else
		{
			animation.Play("AnswerWrong");
			Singleton<SoundManager>.Instance.PlaySound("Interface_Boussole_Wrong",false,0.75f);
		}
	}
	
	/// <summary>
	/// The callback must be stored before Intro begins, because the Rewards state later calls it
	/// without a null check.
	/// </summary>
	public void Launch(CallBack cb)
	{
		SetActive(true);
		endCallback=cb;
		((CompassFaceUp) faceUp).RestoreCode();
		ChangeState(Intro);
	}
	
	public void SetActive(bool bActive)
	{
		goRoot.SetActive(bActive);
	}
	
	public void Reset()
	{
		faceUp.Reset();
		faceAnswer.Reset();
		faceDocs.Reset();
		faceMG1.Reset();
		faceMG2.Reset();
	}
	
	public void Stop()
	{
		SetActive(false);
	}
	
	#region IO button
	/// <summary>
	/// Without bForce, a back press during rewards is ignored, so the reward sequence can't be cut
	/// short; CheckExit forces it.
	/// </summary>
	public void Exit(bool bForce=false)
	{
		if(!bForce&&GetState()==Rewards)
			return;
		ChangeState(Extro);
	}
	
	/// <summary>
	/// Inside a face, back only zooms that face out, and the Face state then returns to Free;
	/// elsewhere it leaves the compass.
	/// </summary>
	private void CBBackButton()
	{
		if(GetState()==Face)
			mFace.Exit();
		else
			Exit();
	}
	#endregion
	
	#region Rewards
	private void LinkRewardItem()
	{
		// Samples RewardDown at its first frame so the compass is in the pose the reward starts
		// from before the item is attached.
		gameObject.SampleAnimation(animation["Boussole_RewardDown"].clip,0.0f);
		dummyObject=Instantiate(Singleton<ResManager>.Instance.GetItem(Singleton<RiddleManager>.Instance.GetItem()), dummyReward.position, Quaternion.identity) as GameObject;
		// Instantiate appends a clone suffix to the name; renaming to the riddle item id makes the
		// name passed to endCallback match that id.
		dummyObject.name=Singleton<RiddleManager>.Instance.GetItem();
		// Puts the item and all its children on layer 10.
		Utils.SetLayerRecursively(dummyObject, 10);
		dummyObject.transform.parent=dummyReward;
	}
	#endregion
	
	#region State
	
	#region Intro
	private void StateIntroBegin()
	{
		// The free camera is reset so each launch starts from the same view. It is only enabled
		// for the length of the intro.
		cameraFree.SetEnable(true);
		cameraFree.Reset();
		gameObject.animation.Play("Boussole_Enter");
		UnlockFace();
	}
	private void StateIntroUpdate()
	{
		// Free begins only after Boussole_Enter has finished.
		if(!gameObject.animation.IsPlaying("Boussole_Enter"))
			ChangeState(Free);
	}
	private void StateIntroEnd()
	{
		cameraFree.SetEnable(false);
	}
	private void StateIntroBeginPause()
	{
		// normalizedSpeed 0 freezes the clip in place and 1 resumes it, so pausing the game holds
		// the animation where it was.
		gameObject.animation["Boussole_Enter"].normalizedSpeed=0.0f;
	}
	private void StateIntroEndPause()
	{
		gameObject.animation["Boussole_Enter"].normalizedSpeed=1.0f;
	}
	#endregion

	#region Extro
	private void StateExtroBegin()
	{
		cameraFree.SetEnable(true);
		gameObject.animation.Play("Boussole_Out");
	}
	private void StateExtroUpdate()
	{
		// StopState ends the compass graph itself, which leaves the compass with no running state.
		if(!gameObject.animation.IsPlaying("Boussole_Out"))
			StopState();
	}
	private void StateExtroEnd()
	{
		cameraFree.SetEnable(false);
	}
	private void StateExtroBeginPause()
	{
		gameObject.animation["Boussole_Out"].normalizedSpeed=0.0f;
	}
	
	private void StateExtroEndPause()
	{
		gameObject.animation["Boussole_Out"].normalizedSpeed=1.0f;
	}
	#endregion

	#region Face
	private void StateFaceBegin()
	{
		mFace.Start();
		Singleton<HUDManager>.Instance.StartBackButton(CBBackButton);
	}
	private void StateFaceUpdate()
	{
		mFace.Update();
		// Face graphs stop themselves after zooming out, so this is the only path out of the Face
		// state apart from Exit.
		if(mFace.IsStopped())
		{
			if(Singleton<RiddleManager>.Instance.GetPhaseType()==EPhaseType.REWARD)
				ChangeState(Rewards);
			else
				ChangeState(Free);
		}	
	}
	private void StateFaceGUI()
	{
	}
	private void StateFaceEnd()
	{
		Singleton<HUDManager>.Instance.StopBackButton();
		mFace.Stop();
		// The free camera takes the rotation of the face just left (90 for answer, -90 for docs),
		// so the view stays pointed at that face.
		cameraFree.SetRotation(mFace.GetCameraRotation());
		mFace=null;
	}
	private void StateFaceBeginPause()
	{
		Singleton<HUDManager>.Instance.PauseBackButton(true);
		mFace.Pause(true);
	}
	private void StateFaceEndPause()
	{
		Singleton<HUDManager>.Instance.PauseBackButton(false);
		mFace.Pause(false);
	}
	/// <summary>
	/// False while the compass reward animations play; true once the reward camera moves back
	/// toward the user.
	/// </summary>
	private bool bRewardExtro;
	#endregion

	#region Rewards
	private void StateRewardsBegin()
	{
		// The reward camera's parent is posed at the first frame of CamRewardToUser. That clip is
		// only played after the compass animations end.
		cameraRewards.enabled=true;
		
		cameraRewards.transform.parent.gameObject.SampleAnimation(cameraRewards.transform.parent.gameObject.animation["CamRewardToUser"].clip,0.0f);
		
		animation.Play("EventReward");
		// Any other reward type plays only EventReward and makes no callback.
		switch (Singleton<RiddleManager>.Instance.GetRewardType())
		{
			case ERiddleRewardType.RIDDLE_REWARD_TOP:
				animation.Play("Boussole_RewardUp");
				animation.Play("EventReward2");
				endCallback("direction");
			break;
			case ERiddleRewardType.RIDDLE_REWARD_BOTTOM:
				LinkRewardItem();
				animation.Play("Boussole_RewardDown");
				endCallback(dummyObject.name);
				break;
			case ERiddleRewardType.RIDDLE_REWARD_ALL:
				LinkRewardItem();
	            animation.Play("Boussole_RewardUp");
				animation.Play("Boussole_RewardDown");
				animation.Play("EventReward2");
				endCallback(dummyObject.name);
				endCallback("direction");
				break;
		}
		// Every reward type starts in the first phase of StateRewardsUpdate.
		bRewardExtro=false;
	}
	
	private void StateRewardsUpdate()
	{
		if(!bRewardExtro)
		{
			// isPlaying covers every clip on every layer, so this waits for the longest of the
			// reward animations.
			if(!animation.isPlaying)
			{
				if(dummyObject!=null)
					Destroy(dummyObject);
				bRewardExtro=true;
				cameraRewards.transform.parent.gameObject.animation.Play("CamRewardToUser");
				// The riddle phase advances once per reward, just before the camera returns.
				Singleton<RiddleManager>.Instance.ChangePhase();
			}
		}
		else
		{
			if(!cameraRewards.transform.parent.animation.IsPlaying("CamRewardToUser"))
			{
				// With bDocOutExit true, an OUT or DOC_OUT phase after the reward also closes the
				// compass, using a forced Exit that bypasses the Rewards guard.
				if(CheckExit(true))
					return;
				ChangeState(Free);
			}
		}
			
	}
	
	private void StateRewardsEnd()
	{
		cameraFree.Reset();
		cameraRewards.enabled=false;
		Singleton<TutoManager>.Instance.DoAction("Compass_FaceReward_End");
	}
	
	/// <summary>
	/// Only the clip that is running in the current phase is frozen: the camera return while
	/// bRewardExtro is true, otherwise the two reward clips.
	/// </summary>
	private void StateRewardsBeginPause()
	{
		if(bRewardExtro)
		{
			cameraRewards.transform.parent.animation["CamRewardToUser"].normalizedSpeed=0.0f;
		}
		else
		{
			animation["Boussole_RewardUp"].normalizedSpeed=0.0f;
			animation["Boussole_RewardDown"].normalizedSpeed=0.0f;
		}
	}
	
	private void StateRewardsEndPause()
	{
		if(bRewardExtro)
		{
			cameraRewards.transform.parent.animation["CamRewardToUser"].normalizedSpeed=1.0f;
		}
		else
		{
			animation["Boussole_RewardUp"].normalizedSpeed=1.0f;
			animation["Boussole_RewardDown"].normalizedSpeed=1.0f;
		}	
	}
	#endregion

	#region Free
	private void StateFreeBegin()
	{
		Singleton<HUDManager>.Instance.StartBackButton(CBBackButton);
		// With the default argument this leaves only when the riddle is finished.
		CheckExit();
		cameraFree.SetEnable(true);
		cameraFree.SetActive(true);		
		// Faces are unlocked again for the current phase, because StateFreeEnd stopped them all.
		UnlockFace();
	}
	
	private void StateFreeGUI()
	{		
	}

	/// <summary>
	/// mClick marks a press that landed on a face collider; mTimeClick is the time of that press.
	/// </summary>
	private bool mClick;
	private float mTimeClick;
	private void StateFreeUpdate()
	{
		// A face is chosen in two steps, a press on a face and then a quick release.
		if(!mClick&&Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray=cameraFree.camera.ScreenPointToRay(Input.mousePosition);
			// Faces are tested in a fixed order, and mClick stops later tests once one matches.
			// Only faces whose collider UnlockFace enabled can be hit.
			if(Physics.Raycast(ray,out hit,1000.0f))
			{
				if(hit.collider==faceUp.GetCollider())
				{
					strAction="Compass_FaceUp";
					mFace=faceUp;
					mTimeClick=Time.time;
					mClick=true;
				}
				if(!mClick&&hit.collider==faceDocs.GetCollider())
				{
					strAction="Compass_FaceDocs";
					mFace=faceDocs;
					mClick=true;
					mTimeClick=Time.time;
				}
				
				if(!mClick&&hit.collider==faceAnswer.GetCollider())
				{
					strAction="Compass_FaceAnswer";
					mFace=faceAnswer;
					mClick=true;
					mTimeClick=Time.time;
				}
				
				
				if(!mClick&&hit.collider==faceMG1.GetCollider())
				{
					strAction="Compass_FaceMG1";
					mFace=faceMG1;
					mClick=true;
					mTimeClick=Time.time;
				}
				
				if(!mClick&&hit.collider==faceMG2.GetCollider())
				{
					strAction="Compass_FaceMG2";
					mFace=faceMG2;
					mClick=true;
					mTimeClick=Time.time;
				}
			}
		}
		
		if(mClick&&Input.GetMouseButtonUp(0))
		{
			mClick=false;
			// A press at 3.0 s released at 3.4 s gives 0.4 < 0.5 and can open the face; a release
			// at 3.6 s is ignored. TutoManager can still veto the action.
			if(Time.time-mTimeClick<0.5f)
				if(Singleton<TutoManager>.Instance.DoAction(strAction))
					ChangeState(Face);
			strAction=string.Empty;
		}
	}

	private void StateFreeEnd()
	{
		Singleton<HUDManager>.Instance.StopBackButton();
		// Stops every face graph, which also stops each face camera, before a face or the exit
		// takes over.
		LockFace();
		cameraFree.SetEnable(false);
		cameraFree.SetActive(false);
	}
	private void StateFreeBeginPause()
	{
		cameraFree.SetActive(false);
	}
	
	private void StateFreeEndPause()
	{
		cameraFree.SetActive(true);
	}
	
	private void LockFace()
	{
		faceUp.Stop();
		faceDocs.Stop();
		faceAnswer.Stop();
		faceMG1.Stop();	
		faceMG2.Stop();
	}
	
	private void UnlockFace()
	{
		// The up face is always clickable; the others are locked first, and then the phase switch
		// unlocks some of them. Phases not listed leave only the up face open.
		faceUp.Wait(true);
		faceMG1.Wait(false);
		faceDocs.Wait(false);
		faceAnswer.Wait(false);
		faceMG2.Wait(false);
		
		switch (Singleton<RiddleManager>.Instance.GetPhaseType())
		{
			case EPhaseType.DOC_ANSWER:
				faceDocs.Wait(true);
				faceAnswer.Wait(true);
				faceMG1.Wait(false);
				faceMG2.Wait(false);
				break;
			case EPhaseType.DOC_OUT:
			case EPhaseType.DOC:
				faceDocs.Wait(true);
				faceAnswer.Wait(false);
				faceMG1.Wait(false);
				faceMG2.Wait(false);
				break;
			case EPhaseType.MINIGAME:
				// Any minigame type other than RIDDLE_MiniGame_1 opens the second minigame face.
				if(Singleton<RiddleManager>.Instance.GetMiniGameType()==EMiniGameType.RIDDLE_MiniGame_1)
				{
					faceMG1.Wait(true);
					faceDocs.Wait(false);
					faceAnswer.Wait(false);
					faceMG2.Wait(false);
				}
				else
				{
					faceMG1.Wait(false);
					faceDocs.Wait(false);
					faceAnswer.Wait(false);
					faceMG2.Wait(true);
				}
				break;
		}
	}
	
	/// <summary>
	/// Returns true when it has already started the exit, so callers must stop their own
	/// transitions.
	/// </summary>
	private bool CheckExit(bool bDocOutExit=false)
	{
		if(Singleton<RiddleManager>.Instance.IsRiddleFinish()||
		(                                                 
				(Singleton<RiddleManager>.Instance.GetPhaseType()==EPhaseType.OUT||
				Singleton<RiddleManager>.Instance.GetPhaseType()==EPhaseType.DOC_OUT)&&
				bDocOutExit))
		{		
			Exit(true);
			return true;
		}
		return false;
	}
	#endregion
	#endregion
	
	#region Intro/Extrofaces	
	public bool IsInIntro()
	{
		return GetState()==Intro;
	}
	
	public bool IsInExtro()
	{
		return GetState()==Extro;
	}
	/// <summary>
	/// Clip lengths in seconds, read straight from the animation component.
	/// </summary>
	public float GetIntroLenght()
	{
		return animation["Boussole_Enter"].length;
	}

	public float GetExtroLenght()
	{
		return animation["Boussole_Out"].length;
	}
	#endregion

	#region Tuto Methods
	public void PlaySound(string strParam)
	{
		// Expects "name:bool:volume:float", for example "name:true:0.75:1.5". The floats parse
		// with the invariant culture, so the decimal point is always '.'. Fewer than four fields
		// throws.
		string[] paramSplit=strParam.Split(new char[]{':'});
		Singleton<SoundManager>.Instance.PlaySound(paramSplit[0],bool.Parse(paramSplit[1]),float.Parse(paramSplit[2], CultureInfo.InvariantCulture),float.Parse(paramSplit[3], CultureInfo.InvariantCulture));
	}
	#endregion
	#region Tuto Methods
	public void StopSound(string strParam)
	{
		// Stops the named sound with a fade time of 0.
		Singleton<SoundManager>.Instance.StopSound(strParam,0.0f);	
	}
	#endregion
}
