/// <summary>
/// Runs a UI screen through three animation-driven states, Intro, Wait and Extro, on the inherited
/// state machine. OnStart builds these states from the State* handlers. Play enters Intro, Intro
/// moves to Wait when its clip stops, and Exit leads to Extro or a stop. Clip names are the cached
/// object name plus a state suffix. The pause handlers share m_fSpeed to freeze and restore a clip.
/// </summary>
public class UserInterface : StateGraphMB
{
	public string m_strName;
	protected System.Collections.Generic.List< UIButton > m_Buttons;

	private   int 		m_iLayer;

	protected StateMB	Intro;
	protected StateMB	Wait;
	protected StateMB	Extro;
	
	/// <summary>
	/// Holds a single saved clip speed, which each BeginPause handler overwrites and the matching
	/// EndPause handler writes back.
	/// </summary>
	protected float		m_fSpeed;

	
	// --------------------------------------------------------------	

	protected 	virtual void    OnIntroBegin() 	{ }
	protected 	virtual void    OnIntroUpdate() 	{ }
	protected 	virtual void    OnIntroEnd() 	{ }
	
	protected 	virtual void    OnWaitBegin() 	{ }
	protected 	virtual void    OnWaitUpdate() 	{ }
	protected 	virtual void    OnWaitEnd() 	{ }
	
	protected 	virtual void    OnExtroBegin() 	{ }
	protected 	virtual void    OnExtroUpdate() 	{ }
	protected 	virtual void    OnExtroEnd() 	{ }
	
	protected	virtual void	OnButtonClick( string s ) {}

	protected	override void OnStart()
	{		
		// The name is cached here, so every clip name and the scene passed to Load keep this value
		// even if the object is renamed later.
		m_strName = name;
		
		// These three states must exist before Play, Exit or IsWaiting compare the current state
		// against them.
		Intro = new StateMBP( this, "Intro", 		new StateMethod( StateIntroBegin ), 	new StateMethod( StateIntroUpdate ), 	new StateMethod( StateIntroEnd ), 		new StateMethod( StateIntroBeginPause ), 		new StateMethod( StateIntroEndPause ), 		null );
		Wait = new StateMBP( this, "Wait", 			new StateMethod( StateWaitBegin ), 		new StateMethod( StateWaitUpdate ), 	new StateMethod( StateWaitEnd ), 		new StateMethod( StateWaitBeginPause ), 		new StateMethod( StateWaitEndPause ), 		null );
		Extro = new StateMBP( this, "Extro", 		new StateMethod( StateExtroBegin ), 	new StateMethod( StateExtroUpdate ), 	new StateMethod( StateExtroEnd ), 		new StateMethod( StateExtroBeginPause ), 		new StateMethod( StateExtroEndPause ), 		null );
	}
	
	public void SetAspectRatio( float fRatio )
	{
	}
	
	public void SetDepth( float fDepth )
	{
	}
	
	// --------------------------------------------------------------
	
	virtual public void	Load()					{ Singleton<SceneManager>.Instance.LoadScene( m_strName, true ); }
	virtual public void	Unload()				{ Singleton<SceneManager>.Instance.UnloadScene( m_strName );     }
			
	
	public void Play()
	{		
		// A running screen ignores Play, so calling it again does not restart Intro.
		if( IsStopped()  )
			ChangeState( Intro );
	}


    public void StateIntroBegin()
    {
    	SetActive( true );
    	OnIntroBegin();
    	
		if( animation.GetClip( m_strName + "_Intro" ) != null )
		{
			// Sampling frame zero before playing puts the object in the clip's first pose right
			// away.
			gameObject.SampleAnimation( animation.GetClip( m_strName + "_Intro" ), 0.0f );
			animation.Play( m_strName + "_Intro" );
		}
    }
    
    public void StateIntroUpdate()
    {
    	OnIntroUpdate();
    	
		// If no Intro clip exists, IsPlaying reports false, so the screen moves to Wait on its
		// first update.
		if( !animation.IsPlaying( m_strName + "_Intro" ) )
			ChangeState( Wait );
    }

    public void StateIntroEnd()
    {
    	OnIntroEnd();
    }
    
    public void StateIntroBeginPause()
    {
		// The speed is saved because zeroing it freezes the clip, and StateIntroEndPause needs the
		// old value to resume it.
		m_fSpeed				= animation[ m_strName + "_Intro" ].speed;
    	animation[ m_strName + "_Intro" ].speed = 0.0f;
    }
    
    public void StateIntroEndPause()
    {
    	animation[ m_strName + "_Intro" ].speed = m_fSpeed;
    }
    
   
    public void StateWaitBegin()
    {
    	OnWaitBegin();
    	
		if( animation.GetClip( m_strName + "_Wait" ) != null )
			animation.Play( m_strName + "_Wait" );
    }
    
    public void StateWaitUpdate()
    {
    	OnWaitUpdate();
    }

    public void StateWaitEnd()
    {
    	OnWaitEnd();
    }
    
    public void StateWaitBeginPause()
    {
		// A screen without a waiting clip has nothing to hold.
		if( animation[ m_strName + "_Wait" ] == null )
			return;
		m_fSpeed				= animation[ m_strName + "_Wait" ].speed;
    	animation[ m_strName + "_Wait" ].normalizedSpeed = 0.0f;
    }
    
    public void StateWaitEndPause()
    {
		if( animation[ m_strName + "_Wait" ] == null )
			return;
    	animation[ m_strName + "_Wait" ].speed = m_fSpeed;
    }

    public void StateExtroBegin()
    {
    	OnExtroBegin();
    	
    	if( animation.GetClip( m_strName + "_Extro" ) != null )
			animation.Play( m_strName + "_Extro" );
	}
	
	public void StateExtroUpdate()
	{
		OnExtroUpdate();
		
		// This checks whether any clip is playing, not only the Extro clip, so the screen stops
		// once the whole component goes idle.
		if( !animation.isPlaying )
			Stop();
    }

    public void StateExtroEnd()
    {
    	OnExtroEnd();
    	
    	SetActive( false );
    }

    public void StateExtroBeginPause()
    {
		m_fSpeed				= animation[ m_strName + "_Extro" ].speed;
    	animation[ m_strName + "_Extro" ].normalizedSpeed = 0.0f;
    }
    
    public void StateExtroEndPause()
    {
    	animation[ m_strName + "_Extro" ].speed = m_fSpeed;
    }
    
    public void Exit()
    {
    	// Only a waiting screen plays its Extro, and from any other state the screen stops at once
    	// with no outgoing clip.
    	if( GetState() == Wait  )
			ChangeState( Extro );
		else
			Stop();
    }
    
    public void Stop()
    {
    	StopState();
    	Reset();
    }
	
	private void Reset()
	{		
	}
		
	public bool IsWaiting()
	{
		return GetState() == Wait;
	}

	public	void SetActive( bool bActive )
	{
		gameObject.SetActive( bActive );
	}
}
