/*
 * Steps through a carousel of 13 portraits shown on two picture quads. Each Move changes an index
 * with wraparound, shifts the horizontal texture offset of whichever quad takes the new portrait,
 * and plays a matching slide animation on the root object. Start and Stop bracket a session. Reset
 * returns both quads, the index and the root pose to their starting values. IsMoving lets the
 * caller ignore input while any root animation plays.
 */
using UnityEngine;

public class ExplorerManager : StateGraph
{
	private State Waiting;
	private State Moving;

	private GameObject mPicture1 = null;
	private GameObject mPicture2 = null;
	private GameObject mRootPicture = null;
	private int m_iCurrentExplorer = 0;
	/// <summary>
	/// Number of portraits; each one takes a 1/13 slice of the texture width.
	/// </summary>
	private readonly int m_iExplorerCount = 13;
	/// <summary>
	/// Chooses which quad receives the next portrait: false means picture2 and the _01 clips, true
	/// means picture1 and the _02 clips. Move flips it after every step, so the two quads take
	/// turns.
	/// </summary>
	private bool m_bLeftState = false;
	private bool m_bIsStarted = false;

	public ExplorerManager(GameObject picture1, GameObject picture2, GameObject rootPicture)
	{
		Waiting = new State(this, "Waiting", StateWaitingBegin, StateWaitingUpdate, StateWaitingEnd, null);
		Moving = new State(this, "Moving", StateMovingBegin, StateMovingUpdate, StateMovingEnd, null);

		mPicture1 = picture1;
		mPicture2 = picture2;
		mRootPicture = rootPicture;

		m_iCurrentExplorer = 0;
	}

	public int ExplorerIndex
	{
		get
		{
			return m_iCurrentExplorer;
		}
	}

	public bool IsStarted
	{
		get
		{
			return m_bIsStarted;
		}
	}

	//-------------------------------------------------
    protected void StateWaitingBegin() 
    {

    }

	//-------------------------------------------------
    protected void StateWaitingUpdate() 
    {
	}
	
	//-------------------------------------------------
    protected void StateWaitingEnd() 
    {
	}
	
	//-------------------------------------------------
    protected void StateMovingBegin() 
    {
	}

	//-------------------------------------------------
    protected void StateMovingUpdate() 
    {
	}
	
	//-------------------------------------------------
    protected void StateMovingEnd() 
    {
	}

	/// <summary>
	/// Plays the slide clip on layer 2 and ClocheGame_On at double speed on layer 3, so
	/// ClocheGame_On wins where both animate the same properties. With bText the text clip goes on
	/// layer 4, above both.
	/// </summary>
	private void PlayAnimation(string strAnim, bool bText = false)
	{
		mRootPicture.animation[strAnim].layer = 2;
		mRootPicture.animation["ClocheGame_On"].layer = 3;

		mRootPicture.animation["ClocheGame_On"].speed = 2.0f;

		mRootPicture.animation.Play(strAnim);
		mRootPicture.animation.Play("ClocheGame_On");

		if(bText)
		{
			mRootPicture.animation["ClocheGame_TextOn"].layer = 4;
			mRootPicture.animation["ClocheGame_TextOff"].layer = 4;
			mRootPicture.animation.Play("ClocheGame_TextOn");
		}
	}

	public void Move(bool bLeft)
	{
		if(bLeft)
		{
			m_iCurrentExplorer--;
			// Going left from 1 reaches 0 and wraps to 12, and so does going left from 0.
			if(m_iCurrentExplorer == 0)
			{
				m_iCurrentExplorer = m_iExplorerCount - 1;
			}
			// Catches a decrement from 0, which is the index that Start and Reset set.
			if(m_iCurrentExplorer == -1)
			{
				m_iCurrentExplorer = m_iExplorerCount - 1;
			}

			if(m_bLeftState)
			{
				PlayAnimation("Pictures_Left_02", false);
				// The offset is index/13 of the texture width, e.g. index 5 gives 5/13 ≈ 0.385.
				// Writing sharedMaterial changes the material asset itself, so every renderer
				// using that material moves too.
				mPicture1.renderer.sharedMaterial.mainTextureOffset = new Vector2((1.0f / m_iExplorerCount) * m_iCurrentExplorer, 0);
			}
			else
			{
				PlayAnimation("Pictures_Left_01", false);
				mPicture2.renderer.sharedMaterial.mainTextureOffset = new Vector2((1.0f / m_iExplorerCount) * m_iCurrentExplorer, 0);
			}

			m_bLeftState = !m_bLeftState;
		}
		else
		{
			m_iCurrentExplorer++;
			// Going right past 12 wraps to 1, not 0, so once the index leaves 0 it cycles through
			// 1–12 in both directions.
			if(m_iCurrentExplorer >= m_iExplorerCount)
			{
				m_iCurrentExplorer = 1;
			}
			if(m_bLeftState)
			{
				PlayAnimation("Pictures_Right_02", false);
				mPicture1.renderer.sharedMaterial.mainTextureOffset = new Vector2((1.0f / m_iExplorerCount) * m_iCurrentExplorer, 0);
			}
			else
			{
				PlayAnimation("Pictures_Right_01", false);
				mPicture2.renderer.sharedMaterial.mainTextureOffset = new Vector2((1.0f / m_iExplorerCount) * m_iCurrentExplorer, 0);
			}

			m_bLeftState = !m_bLeftState;
		}
	}

	public void Initialize()
	{
		Reset();
	}

	public void Start()
	{
		// Start sets the index to 0 but leaves the quads' texture offsets as they are; Reset is
		// what clears those.
		m_bIsStarted = true;
		m_iCurrentExplorer = 0;
		mRootPicture.animation["ClocheGame_TextOn"].layer = 4;
		mRootPicture.animation.Play("ClocheGame_TextOn");
	}

	public void Stop()
	{
		m_bIsStarted = false;
		Reset();
	}

	public void Reset()
	{
		// Init
		mPicture1.renderer.sharedMaterial.mainTextureOffset = new Vector2(0, 0);
		mPicture2.renderer.sharedMaterial.mainTextureOffset = new Vector2(0, 0);
		m_bLeftState = false;
		m_iCurrentExplorer = 0;

		// Sampling at time 0 poses the root at the start of these clips without starting playback.
		mRootPicture.SampleAnimation(mRootPicture.animation["Pictures_Right_01"].clip, 0);
		mRootPicture.SampleAnimation(mRootPicture.animation["ClocheGame_TextOn"].clip, 0);
	}

	public bool IsMoving()
	{
		// True while any clip on the root's Animation is playing, not only the slide clips, so
		// callers also wait for text and other clips.
		return (mRootPicture.animation.isPlaying);
	}

	public void UpdateText()
	{
	}
}
