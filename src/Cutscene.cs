/*
 * Plays a scripted sequence on one animated object, driven by a state graph with Intro, Play and
 * Extro states. Start builds an "event" animation clip whose events fire at given frames to switch
 * cameras, pause, and start or stop sounds. Play resets the clips and cameras and enters Intro or
 * Play. Intro and Extro render every camera into a render texture and fade it in or out with GUI
 * alpha. Play ends when no pause clip is still playing or when the skip button is pressed; callers
 * poll IsFinished and then call Stop.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Globalization;

[System.Serializable]
public class Cutscene : MonoBehaviour {

	// Frame management
	public int iStartFrame;
	
	// Camera management
	public int[] ArrayFrame = new int[0];
	/// <summary>
	/// Camera i hands over to camera i + 1 at ArrayFrame[i], so ArrayFrame needs at least
	/// ArrayCamera.Length - 1 entries.
	/// </summary>
	public Camera[] ArrayCamera = new Camera[1];
	
	// Pause & continue
	public int[] ArrayPauseFrame = new int[0];
	public AnimationClip[] ArrayPauseAnimation;
	public AnimationClip[] ArrayLoopAnimation;
	public BubbleText[] ArrayBubbles;
	
	// Sound
	public int[] ArrayPlaySFXFrame = new int[0];
	/// <summary>
	/// Each entry is "name:loop:volume", in the same order as ArrayPlaySFXFrame.
	/// </summary>
	public string[] ArrayPlaySFXParam = new string[0];
	public int[] ArrayStopSFXFrame = new int[0];
	/// <summary>
	/// Each entry is "name:fadeTime", in the same order as ArrayStopSFXFrame.
	/// </summary>
	public string[] ArrayStopSFXParam = new string[0];
	public AudioClip[] m_AudioClip;
	
	// Meta-data
	public string strChap;
	public string strStage;
	public bool mIsFinished;

	// State Machine
	StateGraph m_SG;
	State SIntro;
	State SPlay;
	State SExtro;
	
	// CallBack
	CallBackCutscene m_CallBack;

	// RT 
	RenderTexture texRender;

	// Plugin
	int m_iCurrentCamera;
	bool m_bPause;
	bool m_bAllowSkip;
	float m_fStartTime;
	protected float m_fAlpha;
	/// <summary>
	/// Length in seconds of the intro fade; it also serves as the extro length and the sound fade
	/// time when skipping is not allowed.
	/// </summary>
	readonly float m_fTimeIntro = 5f;
	float m_fSkipDelay = 2.0f;
	Texture2D m_texSkip;
	Texture2D m_texPlay;
	float m_fButtonWidth;
	public bool isDevMode = true;


	#region Unity Behaviour
	void Start(){
		m_fButtonWidth = Screen.height/12;
		m_SG = new StateGraph();
		SIntro = new State(m_SG, "Intro", StateIntroBegin, StateIntroUpdate, StateIntroEnd, StateIntroGUI);
		SPlay = new State(m_SG,"Play", StatePlayBegin, StatePlayUpdate, StatePlayEnd, StatePlayGUI);
		SExtro = new State(m_SG, "Extro", StateExtroBegin, StateExtroUpdate, StateExtroEnd, StateExtroGUI);

		m_texPlay = Resources.Load<Texture2D>("Common/Standard/Textures/PLAY");
		// Objects whose name begins with "ACT" get no skip button.
		if(gameObject.name.IndexOf("ACT",0,3) == -1){
			m_bAllowSkip = true;
			m_texSkip = Resources.Load<Texture2D>("Common/Standard/Textures/SKIP");
		}
		
		// Camera Animation
		if(gameObject.animation.GetClip("event") != null){
			gameObject.animation.RemoveClip("event");
		}
		AnimationClip anim = new AnimationClip();
		if(ArrayCamera.Length > 1){
				// One camera-change event per camera except the last; every camera with an event
				// is disabled here, and Reset turns the first one back on.
				for(int i=0;i<ArrayCamera.Length-1;i++){
				AnimationEvent animEvent=new AnimationEvent();
				animEvent.time = (float)ArrayFrame[i] / anim.frameRate;
				animEvent.functionName = "ChangeCamera";
				ArrayCamera[i].targetTexture=null;
				ArrayCamera[i].enabled = false;
				anim.AddEvent(animEvent);
				 			}
		}

		// Force camera OFF
		ArrayCamera[ArrayCamera.Length-1].targetTexture=null;

		// Each pause frame triggers PauseAnim, which freezes playback until the player clicks.
		for(int i=0;i<ArrayPauseFrame.Length;i++){
			AnimationEvent animEvent=new AnimationEvent();
			animEvent.time = (float)ArrayPauseFrame[i] / anim.frameRate;
			animEvent.functionName = "PauseAnim";
			anim.AddEvent(animEvent);
		}

		for(int i=0;i<ArrayPlaySFXFrame.Length;i++){
			AnimationEvent animEvent=new AnimationEvent();
			animEvent.time = (float)ArrayPlaySFXFrame[i] / anim.frameRate;
			animEvent.functionName = "PlaySound";
			animEvent.stringParameter = ArrayPlaySFXParam[i];
			anim.AddEvent(animEvent);
		}

		for(int i=0;i<ArrayStopSFXFrame.Length;i++){
			AnimationEvent animEvent=new AnimationEvent();
			animEvent.time = (float)ArrayStopSFXFrame[i] / anim.frameRate;
			animEvent.functionName = "StopSound";
			animEvent.stringParameter = ArrayStopSFXParam[i];
			anim.AddEvent(animEvent);
		}
		
		gameObject.animation.AddClip(anim,"event");
		// The event clip runs at half speed; PauseAnim sets it to 0 and UnPauseAnim back to 0.5,
		// so events after a pause wait for the click.
		gameObject.animation["event"].speed = 0.5f;
		gameObject.animation["event"].layer = 5;

		// In dev mode playback starts at once, with no intro.
		if(isDevMode) {
			Play();
		}
	}

	void Update(){
		if(m_SG!=null){
			m_SG.Update();
		}
	}

	void OnGUI(){
		if(m_SG != null){
			m_SG.OnGUI();
		}
	}
	#endregion

	#region Public Behaviour
	public void SetCallback(CallBackCutscene cb){
		m_CallBack = cb;
	}

	public bool IsStopped(){
		return m_SG.IsStopped();
	}

	public bool IsInIntro(){
		return m_SG.GetState() == SIntro;
	}

	public void Load(){
	}

	public bool IsLoaded(){return true;}

	public void Unload(){
	}

	public bool IsUnloaded(){return true;}
	#endregion
	
	#region State Machine
	protected void StateIntroBegin(){
		texRender = Singleton<RTManager>.Instance.GetRT(gameObject.name + "_Intro");
		
		m_fStartTime = Time.time;
		m_fAlpha = 0;
		
		UpdateTargetTexture(texRender);
	}

	protected void StateIntroUpdate(){
		// Alpha rises linearly with elapsed time; 2 seconds in gives 2 / 5 = 0.4, and after 5
		// seconds the graph moves to Play.
		if(Time.time - m_fStartTime > m_fTimeIntro){
			m_fAlpha = 1f;
			m_SG.ChangeState(SPlay);
		}else{
			m_fAlpha = (Time.time-m_fStartTime)/m_fTimeIntro;
		}
	}

	protected void StateIntroGUI(){
		// Draws the render texture over the full screen at the current alpha, then sets alpha back
		// to 1 so other GUI is unaffected.
		GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,m_fAlpha);
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),texRender);
		GUI.color = new Color(GUI.color.r,GUI.color.g, GUI.color.b,1f);
	}

	protected void StateIntroEnd(){
		UpdateTargetTexture(null);
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
	}

	/// <summary>
	/// The loop covers every camera but the last, and the next line sets the last, so all cameras
	/// get the texture.
	/// </summary>
	void UpdateTargetTexture(RenderTexture tex){
		if(ArrayCamera.Length> 1){
			for(int i = 0;i<ArrayCamera.Length-1;i++){
				ArrayCamera[i].targetTexture = tex;
			}
		}
		ArrayCamera[ArrayCamera.Length-1].targetTexture = tex;	
	}


	protected void StatePlayBegin(){
		// Reset RT
		UpdateTargetTexture(null);
		
	}

	protected void StatePlayUpdate(){
		if(mIsFinished){
			return;
		}
		if(!m_bPause){
			// Play counts as finished as soon as no pause clip is playing; with no pause clips,
			// that happens on the first unpaused update.
			bool bPauseAnimEnded = true;
			foreach(AnimationClip ac in ArrayPauseAnimation){
				if(gameObject.animation.IsPlaying(ac.name)){
					bPauseAnimEnded = false;
				}
			}
			mIsFinished = bPauseAnimEnded;
		}else{
			// While paused, a left click resumes every paused clip.
			if(Input.GetMouseButtonDown(0)){
				UnPauseAnim();
			}
		}
	}

	protected void StatePlayGUI(){
		if(m_bPause){
			GUI.DrawTexture(new Rect(Screen.width - (m_fButtonWidth + 5f)*2, 5f,m_fButtonWidth,m_fButtonWidth), m_texPlay);
		}
		
		if(m_bAllowSkip && GUI.Button(new Rect(Screen.width - (m_fButtonWidth + 5f), 5f,m_fButtonWidth,m_fButtonWidth), m_texSkip,new GUIStyle())){
			mIsFinished = true;
		}
	}

	protected void StatePlayEnd(){
	}

	protected void StateExtroBegin(){
		// The extro lasts 2 seconds when skipping is allowed and 5 otherwise; sounds fade out over
		// the same time.
		StopAllSound(m_bAllowSkip ? 2f : m_fTimeIntro);

		m_fStartTime = Time.time;
		
		texRender = Singleton<RTManager>.Instance.GetRT(gameObject.name + "_Extro");
		UpdateTargetTexture(texRender);
		
		m_fAlpha = 1f;
	}

	protected void StateExtroUpdate(){
		if(Time.time - m_fStartTime > (m_bAllowSkip ? 2f : m_fTimeIntro)){
			m_SG.StopState();
			m_fAlpha = 0;
		}else{
			// Alpha falls from 1 to 0; 0.5 seconds into a 2-second extro gives 1 - 0.25 = 0.75.
			m_fAlpha = 1f - (Time.time-m_fStartTime)/(m_bAllowSkip ? 2f : m_fTimeIntro);
		}
		if(m_fAlpha < 0) m_fAlpha = 0;
	}

	protected void StateExtroGUI(){
		GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,m_fAlpha);
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),texRender);
		GUI.color = new Color(GUI.color.r,GUI.color.g, GUI.color.b,1f);
	}

	protected void StateExtroEnd(){
		UpdateTargetTexture(null);
		Singleton<RTManager>.Instance.RemoveRT(ref texRender);
	}
	#endregion

	#region Functional
	private void Reset(){

		StopAllSound(m_fTimeIntro);

		foreach(Camera cam in ArrayCamera){
			cam.enabled =false;
		}
		m_iCurrentCamera = 0;
		ArrayCamera[m_iCurrentCamera].enabled = true;

		// Skip ChangeCamera per frame 
 		foreach(int i in ArrayFrame){
			if( i<=iStartFrame){
				ChangeCamera();
			}
		}

		// Pause / Unpause amount of ArrayPauseAnimation
		int iLayer = 1;
		// Each pause clip gets its own layer from 1 upward and starts at the time matching
		// iStartFrame; loop clips take the layers after them.
		foreach(AnimationClip ac in ArrayPauseAnimation){
			gameObject.animation[ac.name].layer = iLayer;
			gameObject.animation[ac.name].time = (float)(iStartFrame / ac.frameRate);
			gameObject.animation[ac.name].speed = 1f;
			gameObject.animation.Play(ac.name);
			++iLayer;
		}

		foreach(AnimationClip ac in ArrayLoopAnimation){
			gameObject.animation[ac.name].layer = iLayer;
			gameObject.animation.Play(ac.name);
			++iLayer;
		}
		
		// The event clip is positioned at iStartFrame / 60 seconds.
		gameObject.animation["event"].time = (float)(iStartFrame) / 60f;
		gameObject.animation.Play("event");
		
		foreach(BubbleText bt in ArrayBubbles){
			bt.Play();
		}
		
		m_bPause = false;
		mIsFinished = false;
	}

	public void Play(bool bIntro = false){
		if(bIntro){
			// An intro fade mutes current sounds for its duration; Reset runs before the state
			// change, so the animations are already playing behind the fade.
			Singleton<SoundManager>.Instance.MuteAllAndStore(m_fTimeIntro);	
		}
		
		Reset();
		if(bIntro){
			m_SG.ChangeState(SIntro);
		}else{
			m_SG.ChangeState(SPlay);
		}
	}

	public void Stop(bool bExtro = false){

		if(bExtro){
			// Only an extro restores the sounds muted by Play(true); Stop() without it cuts
			// straight to StopImmediate.
			Singleton<SoundManager>.Instance.Restore(m_fTimeIntro);
		}
		
		if(bExtro){
			m_SG.ChangeState(SExtro);
		}else{
			StopImmediate();
		}
	}

	void StopImmediate(){
		m_SG.StopState();
		gameObject.animation.Stop();

		StopAllSound(1f);
		
	}

	void StopAllSound(float fFade){
		// Sounds are stopped by the name part of every play parameter, whether or not that sound
		// has started.
		foreach(string str in ArrayPlaySFXParam){
			Singleton<SoundManager>.Instance.StopSound( str.Split(':')[0],fFade);
		}
		
	}

	/// <summary>
	/// Called by the camera-change events and by Reset; each call moves on to the next camera in
	/// ArrayCamera.
	/// </summary>
	public void ChangeCamera(){
		ArrayCamera[m_iCurrentCamera].enabled = false;
		m_iCurrentCamera+= 1;
		ArrayCamera[m_iCurrentCamera].enabled = true;
	}

	public bool IsPaused(){
		return m_bPause;
	}

	public void PauseAnim(){
		m_bPause = true;
		// Loop clips keep running while paused; only the pause clips, the bubbles and the event
		// clip stop.
		foreach(AnimationClip ac in ArrayPauseAnimation){
			gameObject.animation[ac.name].speed = 0;
		}
		foreach(BubbleText bt in ArrayBubbles){
			bt.Pause();
		}
		gameObject.animation["event"].speed = 0f;
	}

	public void UnPauseAnim(){
		m_bPause = false;
		foreach(AnimationClip ac in ArrayPauseAnimation){
			gameObject.animation[ac.name].speed = 1f;
		}
		foreach(BubbleText bt in ArrayBubbles){
			bt.UnPause();
		}
		gameObject.animation["event"].speed = 0.5f;
	}

	public void SendCallBack(string strMessage){
		if(m_CallBack != null){
			m_CallBack(gameObject.name,strMessage);
		}
	}

	public void PlaySound(string strParam){
		// For "Door:false:0.8", the clip named Door is taken from m_AudioClip if present,
		// otherwise the sound is played by name, with loop false and volume 0.8 parsed in the
		// invariant culture.
		string[] split = strParam.Split(':');
		AudioClip ac = GetSound(split[0]);
		if(ac != null){
			Singleton<SoundManager>.Instance.PlaySound(
				ac,bool.Parse(split[1]),float.Parse(split[2], CultureInfo.InvariantCulture));
		}else{
			Singleton<SoundManager>.Instance.PlaySound(
				split[0],bool.Parse(split[1]),float.Parse(split[2], CultureInfo.InvariantCulture));
		}
	}

	AudioClip GetSound(string strName){
		if(m_AudioClip == null) return null;
		foreach(AudioClip ac in m_AudioClip){
			if(ac.name == strName){
				return ac;
			}
		}
		return null;
	}

	public void StopSound(string strParam){
		// In dev mode, stop-sound events are ignored.
		if(isDevMode) {
			return;
		}
		string[] split = strParam.Split(':');
		Singleton<SoundManager>.Instance.StopSound(split[0],float.Parse(split[1], CultureInfo.InvariantCulture));	
	}
	#endregion

	public bool IsFinished(){
		return mIsFinished;
	}

	
}
