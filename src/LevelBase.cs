/*
 * Runs one level scene. Start sets the camera's field of view or orthographic size from the screen
 * aspect ratio, then builds a small state machine with Play, Paused, Scrolling and Moving states.
 * In Play, a tap becomes a raycast against the registered interactive objects, and a hit goes to
 * the level hook and then to the Stage. A press on the scroll bar enters Scrolling, which drags
 * the camera between two anchor positions. Release enters Moving, which eases the camera and the
 * bar onto an anchor and returns to Play. Paused renders the camera once into a render texture for
 * the CameraLevel view, then freezes animations and colliders until it ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Subclasses customise behaviour through the virtual On* hooks. Start must run before Play, Pause
/// or ChangeCamera, because the four states are created there.
/// </summary>
public abstract class LevelBase : StateGraphMB
{
    /// <summary>
    /// When true, Start calls Play as its last step, so the level enters Play without an outside
    /// call.
    /// </summary>
    public bool PlayAuto = false;
    /// <summary>
    /// Each value becomes fieldOfView for a perspective camera or orthographicSize for an
    /// orthographic one. FOV_IOS is used at or below 4:3, FOV_16_9 at or above 16:9, and
    /// FOV_Android at exactly 16:10. Ratios in between are interpolated by LerpScreenRatio.
    /// </summary>
    public float 		FOV_Android, FOV_IOS, FOV_16_9;
	/// <summary>
	/// Sets where the scroll bar starts. Horizontally, true puts it at m_fScrollXEnd near the right
	/// edge and false at m_fScrollXBegin. Vertically, true puts it at m_fScrollXBegin at the top
	/// and false at m_fScrollXEnd.
	/// </summary>
	public bool bBeginLeft = true;
    // Public members
	public Camera		usrCamera;		
	[Header("Camera movement")]
	public Transform	usrTargetCamera1;		// The object we are going to look at
	public Transform	usrTargetCamera2;		// The object we are going to look at
	/// <summary>
	/// Copied unchanged into LookAtGyro.arrayContraint, both in Start and when
	/// ChangeCameraImmediate rebuilds the component.
	/// </summary>
	public Vector4		v4ConstraintCamera;		// Constraint camera x1, x2, y1, y2 (angles is degrees)
	// [0, 360] can view any area
	// [0, 180] can only view one part of the level 
	// [0, 270] can only view 3/4 of the level 
	public bool bScrollHorizontal = true;
	
	/// <summary>
	/// Position in this list is the id used by GetInteractiveObject, SetInteractiveObjectActive and
	/// RemoveInteractiveObject(int). Removing an entry shifts every later id down by one. Tap
	/// handling walks the list in order and stops at the first collider match.
	/// </summary>
	List<ObjectLevel> m_lstInteractiveObjects = new List<ObjectLevel>();		// The interactive object (unique)
	/// <summary>
	/// When true, Start attaches a LookAtGyro. The Play state turns it on and off, and tap handling
	/// uses its IsGyroHasMoved to tell a drag from a tap.
	/// </summary>
	public bool bLookAtGyro = true;

    [Header("EditableObject")]
    public GameObject[] aEditableObject;
    /// <summary>
    /// Passed into every ObjectLevel that AddInteractiveObject creates.
    /// </summary>
    public Transform  aCursor;
	// Protected members
	protected Stage m_Stage;

    /// <summary>
    /// Taken from RTManager when entering Paused. Released when leaving Paused or in Unload.
    /// </summary>
    protected RenderTexture texRender;
    /// <summary>
    /// Shows texRender while the level is paused. Start copies both the field of view and the
    /// orthographic size of usrCamera into it.
    /// </summary>
    public CameraLevel  m_cameraLevel;
    /// <summary>
    /// Created in Start only when bLookAtGyro or bScroll is set. ChangeCameraImmediate and the
    /// Moving state use it without a null check, so they need one of those flags.
    /// </summary>
    LookAtGyro          lookAtGyro;
    /// <summary>
    /// Turns on the scroll bar and the Scrolling and Moving states. When true, Start reads
    /// posCamera1 and posCamera2, so both must be assigned.
    /// </summary>
    public bool         bScroll = false;

    /// <summary>
    /// Saved when entering Paused and restored when leaving. RenderToTexure reapplies them briefly
    /// for its one-off render.
    /// </summary>
    int                 m_oldCullingMask;
    CameraClearFlags    m_oldCameraClearFlags;
    Texture             m_texScroll;
    public Texture      m_texScrollDetail;
    public Texture      m_texScrollDetailLock;
    /// <summary>
    /// GUI-space rect of the scroll bar, with origin at the top left and y pointing down.
    /// Horizontally only x changes after Start; vertically only y does.
    /// </summary>
    Rect                m_rectScroll;
    /// <summary>
    /// In vertical mode these hold y values in spite of their names. m_fDistXCamera is the anchor
    /// separation along the scroll axis. m_fStepX is the world distance per pixel of bar travel.
    /// </summary>
    float               m_fInitialMousePosX, m_fInitialCamPosX, m_fDistXCamera, m_fStepX;
    /// <summary>
    /// Resting bar positions along the scroll axis. For a bar of thickness T, Begin is -T/5, so a
    /// fifth of the bar hangs off the starting edge. End is the screen size minus 4T/5, so a fifth
    /// hangs off the far edge.
    /// </summary>
    protected          float    m_fScrollXBegin, m_fScrollXEnd;
	/// <summary>
	/// OnGUI draws nothing while this is false. Play sets it true and Pause sets it false.
	/// </summary>
	protected bool 		m_bIsScrollVisible = true;
    /// <summary>
    /// While true, a press on the bar doesn't start scrolling, and OnGUI draws the lock icon
    /// instead of the detail icon.
    /// </summary>
    bool                m_bIsScrollLock = false;
    /// <summary>
    /// Set by Pause(true). The state stays Play, but StatePlayUpdate returns before any hook or
    /// input handling.
    /// </summary>
    protected bool      m_bSoftPause = false;
    /// <summary>
    /// The two camera anchors. The camera starts on posCamera1, and Scrolling and Moving travel
    /// between the two.
    /// </summary>
    public Transform    posCamera1;
    public Transform    posCamera2;
    /// <summary>
    /// Local euler rotation captured at the end of Start. The Moving state eases the camera
    /// rotation back to this value.
    /// </summary>
    protected Vector3   m_initRot;
    // States
    protected StateMB           SPlay;
    protected StateMB           SPaused;
    protected StateMB           SScroll;
    protected StateMB           SMove;

	// Methods 
	protected virtual void      OnSetStage()            { }
	/// <summary>
	/// OnPlay and OnPause run at the top of Play and Pause, before flags or state change. The
	/// Begin, Update and End hooks are called from the state callbacks below.
	/// </summary>
	protected virtual void      OnPlay()                { }
	protected virtual void      OnPause()               { }
    protected virtual void      OnPlayBegin()           { }
    protected virtual void      OnPlayUpdate()          { }
    protected virtual void      OnPlayEnd()             { }
    protected virtual void      OnPausedBegin()         { }
    protected virtual void      OnPausedUpdate()        { }
    protected virtual void      OnPausedEnd()           { }

    // On object interactive
	protected virtual void 		OnInteractiveObject(GameObject go)  { } 

	// Mono
    void Start()
    {
        // Width over height. For example, 2340x1080 gives about 2.17, which takes the 16:9 branch.
        // The branches below are tested in order and the first match wins, tracked by
        // bScreenMatch.
        float fScreeenRatio = (float)Screen.width / (float)Screen.height;
        bool bScreenMatch = false;
        if (fScreeenRatio <= 4f / 3f)
        {
            if (usrCamera.orthographic == true)
                usrCamera.orthographicSize = FOV_IOS;
            else
                usrCamera.fieldOfView = FOV_IOS;
            bScreenMatch = true;
        }
        if (!bScreenMatch && fScreeenRatio >= 16f / 9f)
        {
            if (usrCamera.orthographic == true)
                usrCamera.orthographicSize = FOV_16_9;
            else
                usrCamera.fieldOfView = FOV_16_9;
            bScreenMatch = true;
        }
        // Exact float comparison, so only ratios that evaluate to 16f/10f match. 1280x800 gives
        // 1.6 and uses FOV_Android directly.
        if (!bScreenMatch && fScreeenRatio == 16f / 10f)
        {
            if (usrCamera.orthographic == true)
                usrCamera.orthographicSize = FOV_Android;
            else
                usrCamera.fieldOfView = FOV_Android;
            bScreenMatch = true;
        }
        // Ratios at or below 4:3 were handled above, so this covers the range between 4:3 and
        // 16:10.
        if (!bScreenMatch && fScreeenRatio <= 16f / 10f)
        {
            if (usrCamera.orthographic == true)
                usrCamera.orthographicSize = LerpScreenRatio(fScreeenRatio, true);
            else
                usrCamera.fieldOfView = LerpScreenRatio(fScreeenRatio, true);
            bScreenMatch = true;
        }
        // Whatever is left lies between 16:10 and 16:9 and is interpolated between FOV_16_9 and
        // FOV_Android.
        if (!bScreenMatch)
        {
            if (usrCamera.orthographic == true)
                usrCamera.orthographicSize = LerpScreenRatio(fScreeenRatio, false);
            else
                usrCamera.fieldOfView = LerpScreenRatio(fScreeenRatio, false);
            bScreenMatch = true;
        }

        // Both values are copied whatever the projection mode, so the pause view matches either
        // kind of camera.
        m_cameraLevel.SetFOV(usrCamera.fieldOfView);
        m_cameraLevel.SetSize(usrCamera.orthographicSize);

        // Each StateMB is given its Begin, Update and End callbacks. ChangeState elsewhere only
        // switches between these four objects.
        SPlay       = new StateMB(this, "Play",     StatePlayBegin,     StatePlayUpdate,    StatePlayEnd, null);
        SPaused     = new StateMB(this, "Paused",   StatePausedBegin,   StatePausedUpdate,  StatePausedEnd, null);
        SScroll     = new StateMB(this, "Scrolling",StateScrollingBegin,StateScrollingUpdate,StateScrollingEnd, null);
        SMove       = new StateMB(this, "Moving",   StateMovingBegin,   StateMovingUpdate,  StateMovingEnd, null);

        if(usrCamera != null)
        {
            usrCamera.depthTextureMode = DepthTextureMode.None;
            usrCamera.transparencySortMode = TransparencySortMode.Orthographic;
            usrCamera.useOcclusionCulling = false;
        }

        // A scrolling level keeps its viewpoint in the look-at component even without the gyro.
        if(bLookAtGyro || bScroll)
        {
            // The camera is placed on anchor 1 before the look-at component is attached and aimed
            // at target 1.
            if (posCamera1 != null && usrCamera != null)
                usrCamera.transform.position = posCamera1.position;
            
            lookAtGyro = usrCamera.gameObject.AddComponent(typeof(LookAtGyro)) as LookAtGyro;
            lookAtGyro.target = usrTargetCamera1;
            lookAtGyro.arrayContraint = v4ConstraintCamera;
        }
        if (bScroll)
        {
            if (bScrollHorizontal)
            {
                m_texScroll = Singleton<ResManager>.Instance.GetTexture("IScroll");
                m_texScrollDetail = Singleton<ResManager>.Instance.GetTexture("IScroll_Detail");
            }
            else
            {
                m_texScroll = Singleton<ResManager>.Instance.GetTexture("IScroll_H");
                m_texScrollDetail = Singleton<ResManager>.Instance.GetTexture("IScroll_Detail_H");

            }
            m_texScrollDetailLock = Singleton<ResManager>.Instance.GetTexture("IScroll_DetailLock");
            if (bScrollHorizontal)
            {
                // Bar thickness is 64 GUI units, scaled from GUIManager.OriginalWidth to the real
                // width. With OriginalWidth 1024 and a 2048-wide screen: T = 128, Begin = -25.6,
                // End = 2048 - 102.4 = 1945.6.
                float fTextureSize = 64 * Screen.width / Singleton<GUIManager>.Instance.OriginalWidth;
                m_fScrollXBegin = -fTextureSize / 5;
                m_fScrollXEnd = Screen.width - (fTextureSize - fTextureSize / 5);
                if (bBeginLeft)
                    m_rectScroll = new Rect(m_fScrollXEnd, 0, fTextureSize, Screen.height);
                else
                    m_rectScroll = new Rect(m_fScrollXBegin, 0, fTextureSize, Screen.height);

                // World distance the bar drag covers, measured along x between the two anchors.
                m_fDistXCamera = Mathf.Abs(posCamera1.transform.position.x - posCamera2.transform.position.x);
            }
            else
            {
                // Vertical mode still scales thickness by width, but End is measured from the
                // screen height and the anchor distance along y.
                float fTextureSize = 64 * Screen.width / Singleton<GUIManager>.Instance.OriginalWidth;
                m_fScrollXBegin = -fTextureSize / 5;
                m_fScrollXEnd = Screen.height - (fTextureSize - fTextureSize / 5);
                if (bBeginLeft)
                    m_rectScroll = new Rect(0, m_fScrollXBegin, Screen.width, fTextureSize);
                else
                    m_rectScroll = new Rect(0, m_fScrollXEnd, Screen.width, fTextureSize);

                m_fDistXCamera = Mathf.Abs(posCamera1.transform.position.y - posCamera2.transform.position.y);
            }
        }

        // Captured after the field of view and anchor placement, as the rotation the Moving state
        // returns to.
        m_initRot = usrCamera.transform.localRotation.eulerAngles;
        // Subclass start logic runs here, after the camera and states are ready and before any
        // automatic Play.
        OnStart();
        if (PlayAuto)
            Play();
    }

    /// <summary>
    /// Tween the fov for some screenRatio
    /// </summary>
    /// <param name="screenRatio"></param>
    /// <param name="bLow"></param>
    /// <returns></returns>
    protected float LerpScreenRatio(float screenRatio, bool bLow)
    {
        // Linear in the ratio through the points (fStart, fFov1) and (fEnd, fFov2). With bLow,
        // FOV_Android 60 and FOV_IOS 70: fDelta = 10 / (1.333 - 1.6) = -37.5 and fInitial = 60 +
        // 37.5 * 1.6 = 120. A ratio of 1.5 then gives 63.75. Ratios outside the two points
        // extrapolate along the same line.
        float fStart, fEnd, fFov1, fFov2, fDelta,fInitial;
        if (bLow)
        {
            fStart = 16f / 10f;
            fEnd = 4f / 3f;

            fFov1 = FOV_Android;
            fFov2 = FOV_IOS;
        }
        else
        {
            fStart = 16f / 9f;
            fEnd = 16f / 10f;

            fFov1 = FOV_16_9;
            fFov2 = FOV_Android;
        }

        fDelta = (fFov2 - fFov1) / (fEnd - fStart);
        fInitial = fFov1 - (fDelta * fStart);
        return fDelta * screenRatio + fInitial;
    }


    public        GameObject        GetInteractiveObject(int i)
	{
        // No bounds check. The -1 that GetInteractiveObjectIdByName returns for an unknown name
        // must not be passed here.
        return m_lstInteractiveObjects[i].MainObject;
	}
	public         int        GetInteractiveObjectIdByName(string strName)
	{
		// Linear scan by GameObject name. If two entries share a name, the lower index is
		// returned.
		for(int i=0; i<m_lstInteractiveObjects.Count; i++)
		{
			if(m_lstInteractiveObjects[i].MainObject.name == strName)
				return i;
		}
		return -1;
	}
	
	// Add an interactive object after start
	public void         AddInteractiveObject(GameObject go)
	{
        // A new wrapper is built on every call, and nothing checks for an existing entry. Adding
        // the same GameObject twice gives two entries.
        ObjectLevel obj = new ObjectLevel(go, aCursor);
		m_lstInteractiveObjects.Add(obj);
        obj.SetColliderEnable(true);
	}

    // Remove an interactive
	public void RemoveInteractiveObject(int index)
	{
        // Help is hidden before the entry is dropped, because this list is the only path through
        // which later SetHelpVisible calls reach it.
        m_lstInteractiveObjects[index].SetHelpVisible(false);
		m_lstInteractiveObjects.RemoveAt(index);
	}

    // Remove an interactive
    public void RemoveInteractiveObject(GameObject go)
    {
        int idx = -1;
        // The loop condition stops at the first match, so only one entry is removed. If nothing
        // matches, the list is unchanged.
        for (int i = 0; idx == -1 && i < m_lstInteractiveObjects.Count; i++)
        {
            if (m_lstInteractiveObjects[i] == go)
            {
                idx = i;
            }
        }
        if (idx != -1)
        {
            m_lstInteractiveObjects[idx].SetHelpVisible(false);
            m_lstInteractiveObjects.RemoveAt(idx);
        }
    }

	// Clear logic and ui of an element
	public void ClearInteractiveObject()
	{
		// Each element clears its own logic and UI before the list is emptied.
		foreach(ObjectLevel obj in m_lstInteractiveObjects)
		{
			obj.Clear();
		}
		m_lstInteractiveObjects.Clear();
	}
	
	// Sets ui visible
	public void SetHelpVisible(bool bVisible)
	{
		foreach(ObjectLevel obj in m_lstInteractiveObjects)
		{
			obj.SetHelpVisible(bVisible);
		}
	}

    public void SetScroolVisible(bool bVisible)
    {
        // Only sets the flag. Play turns it on and Pause turns it off again.
        m_bIsScrollVisible = bVisible;
    }

    public virtual void Play()
    {
        OnPlay();
        m_bIsScrollVisible = true;
        m_bSoftPause = false;
        // If the state is already Play, it isn't re-entered. Calling Play after a soft pause then
        // only clears m_bSoftPause and re-shows the bar.
        if (GetState() != SPlay)
            ChangeState(SPlay);
    }

    /// <summary>
    /// Sets active a target, useful for Tuto otherwise don't need to be used
    /// </summary>
    /// <param name="id">Index of the desired target (see it in editor inspector)</param>
    /// <param name="isActive">Isn't it obvious?</param>
    public void SetInteractiveObjectActive(int id, bool isActive)
    {
        m_lstInteractiveObjects[id].MainObject.SetActive(isActive);
    }

    public override void Pause(bool bSoftPause)
    {
        // A soft pause only sets flags and keeps the current state. A hard pause switches to
        // Paused. iFrameToWait is reset so Play skips two more updates when it resumes.
        OnPause();
        m_bIsScrollVisible = false;
        m_bSoftPause = bSoftPause;
        iFrameToWait = 0;
        if (bSoftPause == false)
            ChangeState(SPaused);
    }

    public virtual void       Stop()                  {  }
	/// <summary>
	/// True only for a hard pause. A soft pause leaves the state at Play.
	/// </summary>
	public        bool        IsInPause()             { return GetState() == SPaused; }

    public override void OnGUI()
    {
        // Both the bar and its icon are hidden while the flag is off.
        if (!m_bIsScrollVisible)
            return;
        if (bScroll)
        {
            GUI.DrawTexture(m_rectScroll, m_texScroll);
            if (bScrollHorizontal)
            {
                if (m_bIsScrollLock)
                {
                    // The icon is 32 GUI units wide, scaled like the bar, and its height keeps the
                    // texture's aspect ratio. It is centred across the bar and centred vertically
                    // on the screen.
                    float fTextureSize = 32 * Screen.width / Singleton<GUIManager>.Instance.OriginalWidth;
                    float fTextureSize2 = m_texScrollDetailLock.height * fTextureSize / m_texScrollDetailLock.width;
                    GUI.DrawTexture(new Rect(m_rectScroll.x + (m_rectScroll.width - fTextureSize) / 2, Screen.height / 2 - fTextureSize2 / 2, fTextureSize, fTextureSize2), m_texScrollDetailLock);
                }
                else
                {
                    float fTextureSize = 32 * Screen.width / Singleton<GUIManager>.Instance.OriginalWidth;
                    float fTextureSize2 = m_texScrollDetail.height * fTextureSize / m_texScrollDetail.width;
                    GUI.DrawTexture(new Rect(m_rectScroll.x + (m_rectScroll.width - fTextureSize) / 2, Screen.height / 2 - fTextureSize2 / 2, fTextureSize, fTextureSize2), m_texScrollDetail);
                }
            }
            else
            {
                if (m_bIsScrollLock)
                {
                    // Vertical mode scales the icon from screen height and OriginalHeight,
                    // centring it horizontally on screen and across the bar's thickness.
                    float fTextureSize = 32 * Screen.height / Singleton<GUIManager>.Instance.OriginalHeight;
                    float fTextureSize2 = m_texScrollDetailLock.width * fTextureSize / m_texScrollDetailLock.height;
                    GUI.DrawTexture(new Rect(Screen.width/2 - fTextureSize2 / 2, m_rectScroll.y + (m_rectScroll.height - fTextureSize) / 2, fTextureSize2, fTextureSize), m_texScrollDetailLock);
                }
                else
                {
                    float fTextureSize = 32 * Screen.height / Singleton<GUIManager>.Instance.OriginalHeight;
                    float fTextureSize2 = m_texScrollDetail.width * fTextureSize / m_texScrollDetail.height;
                    GUI.DrawTexture(new Rect(Screen.width / 2 - fTextureSize2 / 2, m_rectScroll.y + (m_rectScroll.height - fTextureSize) / 2, fTextureSize2, fTextureSize), m_texScrollDetail);
                }
            }
        }
    }

    protected override void OnUpdate()
    {
        // Every interactive object is updated before the base update.
        foreach (ObjectLevel obj in m_lstInteractiveObjects)
        {
            obj.Update();
        }
        base.OnUpdate();
    }

    public void SetGyroActive(bool bActive)
    {
        // Does nothing when the level has no gyro camera.
        if (bLookAtGyro)
            lookAtGyro.SetGyroActive(bActive);
    }

    public void SetStage(Stage stage)
    {
        // Tap handling and camera changes call into this Stage, so it must be set before the level
        // is played.
        m_Stage = stage;
        OnSetStage();
    }

    public void SetLevelActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void SetEditableObjectVisible(string objectName, bool isVisible)
    {
        // Every entry whose name matches is toggled, not only the first.
        foreach (GameObject go in aEditableObject)
        {
            if (go.name == objectName)
                go.SetActive(isVisible);
        }
    }

    public void SetScrollLock(bool bLock)
    {
        m_bIsScrollLock = bLock;
    }

    public bool GetScrollLock()
    {
        return m_bIsScrollLock;
    }

    void StatePlayBegin()
	{
        // Entering Play clears any pending press and restarts the two-frame wait, so the input
        // that caused the change is not read as a tap.
        SetHelpVisible(false);
        OnPlayBegin();
        iFrameToWait = 0;
        isOnClick = false;
        if (bLookAtGyro)
        {
            lookAtGyro.SetActive(true);
        }
	}
    /// <summary>
    /// isOnClick is true between a press outside the bar and its release. isMoved marks that press
    /// as a drag. iFrameToWait counts the frames skipped after entering Play.
    /// </summary>
    bool isOnClick = false;
    bool isMoved = false;
    int iFrameToWait = 0;

    void StatePlayUpdate()
    {
        if (iFrameToWait < 2)               // On change, wait for update to be sure to make down make on really visible
        {
            // The counts 0 and 1 return early, so input is first read on the third update.
            iFrameToWait++;
            return;
        }
        // A soft pause also stops OnPlayUpdate, not only input.
        if (m_bSoftPause)
            return;
        OnPlayUpdate();
        // Only if we are making a new click
        if (!isOnClick && Input.GetMouseButtonDown(0))
        {
            isMoved = false;
            // Input.mousePosition has its origin at the bottom left. It is flipped into GUI space
            // to compare with m_rectScroll and the HUD menu rect. With a screen height of 1080, a
            // mouse y of 1000 becomes 80.
            Vector2 vMouse = new Vector2(Input.mousePosition.x, Mathf.Abs(Screen.height - Input.mousePosition.y));
            // Scrolling needs all of these: the bar is enabled and unlocked, the press is inside
            // it, and the tutorial allows "Level_Scroll". A bar press that also lands in the HUD
            // menu rect takes this branch but does nothing, so it is neither a scroll nor a tap.
            if (bScroll && !m_bIsScrollLock && m_rectScroll.Contains(vMouse) &&  Singleton<TutoManager>.Instance.DoAction("Level_Scroll"))
            {
                if (Singleton<HUDManager>.Instance == null ||
                    (Singleton<HUDManager>.Instance != null && !Singleton<HUDManager>.Instance.GetMenuRect().Contains(vMouse)))
                {
                    ChangeState(SScroll);
                }
            }
            else
                isOnClick = true;
        }

        // This flag is set by the last condition, so we just check if the mouse went up while pressed earlier
        if (isOnClick)
        {
            // If the first touch
            if (!isMoved && bLookAtGyro &&                      // if the camera is a dynamic camera 
                lookAtGyro.IsGyroHasMoved)                      // If the gyro move since the beginning of the move (as we look for a touch not a drag)
            {
                // With a gyro camera, any gyro movement while the finger is down shows the help
                // and marks the press as a drag. Without one, isMoved stays false.
                SetHelpVisible(true);
                isMoved = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Release ends the press whatever happens next, and the help shown during a drag
                // is hidden again.
                isOnClick = false;
                if (bLookAtGyro)
                    SetHelpVisible(false);
                // A raycast happens only for a real tap, and only while the Stage reports nothing
                // pending and at least one object is registered.
                if (!isMoved && !m_Stage.IsWaitingAction() &&                // We need that nothing is pending (no character and popup for example)
                     m_lstInteractiveObjects != null && m_lstInteractiveObjects.Count > 0)
                {
                    RaycastHit hit;
                    Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);
                    // Only the nearest collider within 1000 units is tested.
                    if (Physics.Raycast(ray, out hit, 1000.0f))
                    {
                        foreach (ObjectLevel obj in m_lstInteractiveObjects)
                        {
                            // The tutorial can refuse a specific object through the key
                            // "Level_Interactive_" plus its name. The break means at most one
                            // object is handled per tap.
                            if (hit.collider == obj.MainCollider &&                                 // Ray hit an object that is interactive
                                Singleton<TutoManager>.Instance.DoAction("Level_Interactive_" + obj.MainObject.name))       // Tuto is authorizing it
                            {
                                // Call level-specific method so we can check special conditions
                                OnInteractiveObject(obj.MainObject);

                                // Call the stage object
                                // Prevent multiple click
                                m_Stage.OnInteractiveObjectClick(obj.MainObject);
                                break;
                            }
                        }
                    }
                }
            }
        }
	}
	void StatePlayEnd()
	{
        // Help is hidden and the gyro turned off on leaving Play, so neither stays active in
        // Paused, Scrolling or Moving.
        OnPlayEnd();
        SetHelpVisible(false);
        if (bLookAtGyro)
        {
            lookAtGyro.SetActive(false);
        }
	}

    // Start a corout to rende the camera to a RenderTexture
    public void UpdateRenderTexture()
    {
        // The render happens in the coroutine on a later frame, not during this call.
        StartCoroutine(RenderToTexure());
    }
    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, if we are paused, we have to re-render the pause texture
        if (!pauseStatus)
        {
            // After the application resumes, the paused snapshot is rendered again, but only in a
            // hard pause.
            if (GetState() == SPaused)
            {
                UpdateRenderTexture();
            }
        }
    }
    IEnumerator RenderToTexure()
    {
        // Waits one frame, then briefly restores the saved clear flags and mask so the full scene
        // renders into texRender. It then returns to depth-only clearing with an empty mask, so
        // the disabled camera draws nothing.
        yield return 0;
        usrCamera.clearFlags = m_oldCameraClearFlags;
        usrCamera.cullingMask = m_oldCullingMask;
        usrCamera.targetTexture = texRender;
        usrCamera.Render();
        usrCamera.targetTexture = null;
        usrCamera.enabled = false;

        // Stop rendering background with gyro
        if (lookAtGyro != null)
            lookAtGyro.StopFingering();
        usrCamera.clearFlags = CameraClearFlags.Depth;
        usrCamera.cullingMask = 0;

        m_cameraLevel.renderTexture = texRender;
    }

    void StatePausedBegin()
	{
        // The render texture is keyed by this object's name plus "_Pause".
        texRender = Singleton<RTManager>.Instance.GetRT(gameObject.name + "_Pause");
        if (m_cameraLevel != null)
        {
            m_cameraLevel.renderTexture = texRender;
        }

        // The snapshot is taken with the camera's current settings before they are changed below.
        // The camera is then disabled so it stops rendering live.
        usrCamera.targetTexture = texRender;
        usrCamera.Render();
        usrCamera.targetTexture = null;
        usrCamera.enabled = false;

        // Stop rendering background with gyro
        if (lookAtGyro != null)
            lookAtGyro.StopFingering();
        m_cameraLevel.gameObject.SetActive(true);

        // The real mask and clear flags are saved only after the snapshot, then blanked.
        // StatePausedEnd and RenderToTexure rely on these saved values.
        m_oldCullingMask = usrCamera.cullingMask;
        m_oldCameraClearFlags = usrCamera.clearFlags;
        usrCamera.clearFlags = CameraClearFlags.Depth;
        usrCamera.cullingMask = 0;
        
        // Animations freeze and colliders turn off, so nothing in the level moves or can be hit
        // while paused.
        PauseAnims(true);
        EnableColliders(false);
        OnPausedBegin();
    }

    void StatePausedUpdate()
	{
	
	}

    void StatePausedEnd()
    {
        if (m_cameraLevel != null)
        {
            // The pause view drops its texture and renders once before it is hidden.
            m_cameraLevel.renderTexture = null;
            m_cameraLevel.camera.Render();
        }

        m_cameraLevel.gameObject.SetActive(false);
        // Re-enables the live camera with the settings saved when Paused began, then returns the
        // render texture to RTManager.
        usrCamera.enabled = true;
        usrCamera.targetTexture = null;
        usrCamera.clearFlags = m_oldCameraClearFlags;
        usrCamera.cullingMask = m_oldCullingMask;

        Singleton<RTManager>.Instance.RemoveRT(ref texRender);

        // Every animation state is set back to speed 1, so any other speed set before the pause is
        // not kept.
        PauseAnims(false);
        EnableColliders(true);
        OnPausedEnd();
    }

    public void Unload()
    {
        // Both cameras drop their targets and render once before the pause texture, if any, is
        // released.
        m_cameraLevel.renderTexture = null;
        usrCamera.targetTexture = null;
        m_cameraLevel.camera.Render();
        usrCamera.Render();

        if (texRender != null)
            Singleton<RTManager>.Instance.RemoveRT(ref texRender);
    }

    void StateScrollingBegin()
    {
        // vMouse is only used in vertical mode. x has the same origin in both coordinate systems.
        Vector2 vMouse = new Vector2(Input.mousePosition.x, Mathf.Abs(Screen.height - Input.mousePosition.y));
        if (bScrollHorizontal)
        {
            m_fInitialMousePosX = Input.mousePosition.x;
            m_fInitialCamPosX = usrCamera.transform.position.x;
            // Bar travel spans the screen minus the bar width. With anchors 10 units apart, a
            // 1000-pixel screen and a 100-pixel bar, the step is 10 / 900, about 0.011 world units
            // per pixel.
            m_fStepX = m_fDistXCamera / (Screen.width - m_rectScroll.width);       // distance to move / screen size;
        }
        else
        {
            m_fInitialMousePosX = vMouse.y;
            m_fInitialCamPosX = usrCamera.transform.position.y;
            m_fStepX = m_fDistXCamera / (Screen.height - m_rectScroll.height);       // distance to move / screen size;
        }
    }

    void StateScrollingUpdate()
    {
        // Release hands over to Moving with m_bChangeCamera false, so the camera settles on the
        // nearer anchor.
        if (Input.GetMouseButtonUp(0))
        {
            m_bChangeCamera = false;
            ChangeState(SMove);
        }
        else
        {
            if (!bScrollHorizontal)
            {
                // The bar only follows the finger while it would stay fully on screen. Beyond
                // that, both bar and camera hold still. The test is symmetric, so bottom-origin y
                // gives the same result as GUI y.
                if (Input.mousePosition.y - (m_rectScroll.height / 2) > 0)
                {
                    if (Input.mousePosition.y + (m_rectScroll.height / 2) < Screen.height)
                    {
                        Vector2 vMouse = new Vector2(Input.mousePosition.x, Mathf.Abs(Screen.height - Input.mousePosition.y));
                        Debug.Log(vMouse.y);
                        m_rectScroll.y = vMouse.y - (m_rectScroll.height / 2);
                        Vector3 vPos = usrCamera.transform.position;
                        // The camera moves by the pixel offset from the press times the step.
                        // Dragging 90 pixels down in GUI space with a step of 0.011 raises the
                        // camera y by about 1.
                        vPos.y = m_fInitialCamPosX + (vMouse.y - m_fInitialMousePosX) * m_fStepX; ;
                        usrCamera.transform.position = vPos;
                    }
                }
            }
            else
            {
                // The bar stays within the screen's left edge.
                if (Input.mousePosition.x - (m_rectScroll.width / 2) > 0)
                {
                    if (Input.mousePosition.x + (m_rectScroll.width / 2) < Screen.width)
                    {
                        m_rectScroll.x = Input.mousePosition.x - (m_rectScroll.width / 2);
                        Vector3 vPos = usrCamera.transform.position;

                        // Dragging 450 pixels right with a step of 0.011 shifts the camera x by
                        // about 5 from where it started.
                        vPos.x = m_fInitialCamPosX + (Input.mousePosition.x - m_fInitialMousePosX) * m_fStepX;
                        usrCamera.transform.position = vPos;
                    }
                }
            }
        }
    }
    void StateScrollingEnd()
    {

    }

    public void ChangeCamera()
    {
        // Only for scrolling levels. Moving then switches to the other anchor over one second.
        if (bScroll)
        {
            m_bChangeCamera = true;
            ChangeState(SMove);
        }
    }

    public void ChangeCameraImmediate()
    {
        // Save gyro state
        bool bActiveGyro = lookAtGyro.IsGyroActive();
        bool bActive = lookAtGyro.IsActive();
        Transform currTransform = lookAtGyro.target;

        // DestroyImmediate removes the old component before the new one is added, so only one
        // LookAtGyro stays on the camera.
        DestroyImmediate(usrCamera.gameObject.GetComponent(typeof(LookAtGyro)));
        lookAtGyro = usrCamera.gameObject.AddComponent(typeof(LookAtGyro)) as LookAtGyro;
        lookAtGyro.arrayContraint = v4ConstraintCamera;
        lookAtGyro.SetGyroActive(bActiveGyro);
        lookAtGyro.SetActive(bActive);

        // Jumping to anchor 2 puts the bar at Begin horizontally but at End vertically, matching
        // the pairs used by the Moving state.
        if (currTransform == usrTargetCamera1)
        {
            usrCamera.transform.position = posCamera2.position;
            lookAtGyro.target = usrTargetCamera2;
            
            if (bScrollHorizontal)
                m_rectScroll.x = m_fScrollXBegin;
            else
                m_rectScroll.y = m_fScrollXEnd;
            m_Stage.OnChangeCamera(posCamera2.gameObject.name); 
        }
        else
        {
            usrCamera.transform.position = posCamera1.position;
            lookAtGyro.target = usrTargetCamera1;

            if (bScrollHorizontal)
                m_rectScroll.x = m_fScrollXEnd;
            else
                m_rectScroll.y = m_fScrollXBegin;
            m_Stage.OnChangeCamera(posCamera1.gameObject.name); 
        }
    }
    /// <summary>
    /// When true, the Moving state switches to the other anchor over 1 second. When false, it
    /// settles on the nearer anchor over 0.5 seconds.
    /// </summary>
    bool m_bChangeCamera = false;
    float   m_fMovingTime;
    float   m_fMovingStartTime;
    Vector3 m_fLerpStart, m_fLerpEnd;
    /// <summary>
    /// Only the x component is used. It holds the bar's x or y, depending on the scroll direction.
    /// </summary>
    Vector3 m_fLerpStartRect, m_fLerpEndRect;
    /// <summary>
    /// Destination anchor. StateMovingEnd reports its name to the Stage and passes its
    /// localPosition to lookAtGyro.Reset.
    /// </summary>
    Transform m_currCamera;

    Vector3 m_fLerpStartRot, m_fLerpEndRot;
    void StateMovingBegin()
    {
        m_fLerpStart = usrCamera.transform.position;
        if (bScrollHorizontal)
            m_fLerpStartRect = new Vector3(m_rectScroll.x, 0, 0);

        else
            m_fLerpStartRect = new Vector3(m_rectScroll.y, 0, 0);

        // Starts from the camera's world euler angles. Only the pitch is unwrapped below; yaw and
        // roll interpolate their raw values.
        m_fLerpStartRot = usrCamera.transform.rotation.eulerAngles;
        m_fLerpEndRot = m_initRot;

        // Unwraps the pitch so the lerp takes the short way. With a start of 350 and an end of 10,
        // the start becomes -10; with a start of 10 and an end of 350, it becomes 370.
        if (m_fLerpStartRot.x - m_fLerpEndRot.x > 180)
        {
            m_fLerpStartRot.x = -(360 - m_fLerpStartRot.x);
        }
        else if (m_fLerpEndRot.x - m_fLerpStartRot.x > 180)
        {
            m_fLerpStartRot.x += 360;
        }

        if (m_bChangeCamera)
        {
            // The target is switched at the start, so the look-at component aims at the new
            // anchor's target during the move.
            m_fMovingTime = 1.0f;
            if (bScrollHorizontal)
            {
                if (lookAtGyro.target == usrTargetCamera1)
                {
                    m_fLerpEnd = posCamera2.position;
                    m_currCamera = posCamera2;
                    lookAtGyro.target = usrTargetCamera2;
                    m_fLerpEndRect = new Vector3(m_fScrollXBegin, 0, 0);
                }
                else
                {
                    m_fLerpEnd = posCamera1.position;
                    m_currCamera = posCamera1;
                    lookAtGyro.target = usrTargetCamera1;
                    m_fLerpEndRect = new Vector3(m_fScrollXEnd, 0, 0);
                }
            }
            else
            {
                if (lookAtGyro.target == usrTargetCamera1)
                {
                    m_fLerpEnd = posCamera2.position;
                    m_currCamera = posCamera2;
                    lookAtGyro.target = usrTargetCamera2;
                    m_fLerpEndRect = new Vector3(m_fScrollXEnd, 0, 0);
                }
                else
                {
                    m_fLerpEnd = posCamera1.position;
                    m_currCamera = posCamera1;
                    lookAtGyro.target = usrTargetCamera1;
                    m_fLerpEndRect = new Vector3(m_fScrollXBegin, 0, 0);
                }
            }
        }
        else
        {
            m_fMovingTime = 0.5f;
            if (bScrollHorizontal)
            {
                // Nearer anchor by distance along the scroll axis. On a tie, anchor 2 is chosen.
                if (Mathf.Abs(usrCamera.transform.position.x - posCamera1.position.x) <
                   Mathf.Abs(usrCamera.transform.position.x - posCamera2.position.x))
                {
                    m_fLerpEnd = posCamera1.position;
                    m_currCamera = posCamera1;
                    lookAtGyro.target = usrTargetCamera1;
                    m_fLerpEndRect = new Vector3(m_fScrollXEnd, 0, 0);
                }
                else
                {
                    m_currCamera = posCamera2;
                    m_fLerpEnd = posCamera2.position;
                    lookAtGyro.target = usrTargetCamera2;
                    m_fLerpEndRect = new Vector3(m_fScrollXBegin, 0, 0);
                }
            }
            else
            {
                if (Mathf.Abs(usrCamera.transform.position.y - posCamera1.position.y) <
                   Mathf.Abs(usrCamera.transform.position.y - posCamera2.position.y))
                {
                    m_fLerpEnd = posCamera1.position;
                    m_currCamera = posCamera1;
                    lookAtGyro.target = usrTargetCamera1;
                    m_fLerpEndRect = new Vector3(m_fScrollXBegin, 0, 0);
                }
                else
                {
                    m_currCamera = posCamera2;
                    m_fLerpEnd = posCamera2.position;
                    lookAtGyro.target = usrTargetCamera2;
                    m_fLerpEndRect = new Vector3(m_fScrollXEnd, 0, 0);
                }
            }
        }
        // Every later frame measures progress from this time.
        m_fMovingStartTime = Time.time;
    }
    void StateMovingUpdate()
    {
        // Progress is the elapsed time over the duration. Once it reaches 1, the camera stops
        // interpolating and the state returns to Play.
        if (Time.time - m_fMovingStartTime < m_fMovingTime)
        {
            usrCamera.transform.position = Vector3.Lerp(m_fLerpStart, m_fLerpEnd, (Time.time - m_fMovingStartTime) / m_fMovingTime);
            usrCamera.transform.rotation = Quaternion.Euler(Vector3.Lerp(m_fLerpStartRot, m_fLerpEndRot, (Time.time - m_fMovingStartTime) / m_fMovingTime));
        }
        else
        {
            ChangeState(SPlay);
        }

        // Vector3.Lerp clamps t to 0 to 1, so on the final frame the bar lands exactly on its end
        // position.
        if (bScrollHorizontal)
            m_rectScroll.x = Vector3.Lerp(m_fLerpStartRect, m_fLerpEndRect, (Time.time - m_fMovingStartTime) / m_fMovingTime).x;
        else
            m_rectScroll.y = Vector3.Lerp(m_fLerpStartRect, m_fLerpEndRect, (Time.time - m_fMovingStartTime) / m_fMovingTime).x;
    }
    void StateMovingEnd()
    {
        // Snaps the camera to the exact anchor position, since the last interpolated frame may
        // stop short. The gyro is then reset with the anchor's local position.
        m_Stage.OnChangeCamera(m_currCamera.gameObject.name); 
        usrCamera.transform.position = m_fLerpEnd;
        lookAtGyro.Reset(m_currCamera.localPosition);
    }
    
    void EnableColliders(bool bEnable)
    {
        foreach (ObjectLevel obj in m_lstInteractiveObjects)
        {
            obj.SetColliderEnable(bEnable);
        }
    }

    void PauseAnims(bool bPause)
    {
        // Speed 0 freezes and speed 1 resumes every state on this object's Animation and on any
        // Animation found by GetComponentsInChildren.
        float fSpeed = bPause ? 0.0f : 1.0f;
        if (animation != null)
        {
            foreach (AnimationState state in animation)
            {
                state.speed = fSpeed;
            }
        }

        Animation[] arChildren = transform.GetComponentsInChildren<Animation>();
        foreach (Animation anim in arChildren)
        {
            foreach (AnimationState state in anim)
            {
                state.speed = fSpeed;
            }
        }
    }
    public void PlayAnimationWorld(string strAnim, float fSpeed)
    {
        // Layer 10 lets this clip blend over clips on lower layers. The clip must exist on this
        // object's Animation.
        animation[strAnim].layer = 10;
        animation[strAnim].speed = fSpeed;
        Debug.Log(animation[strAnim].name + " spped : " + animation[strAnim].speed);
        animation.Play(strAnim);
    }
}
