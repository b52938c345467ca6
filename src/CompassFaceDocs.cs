/*
 * Docs face: shows riddle documents as pages of one texture, scrolled by the material's horizontal
 * offset. A nested state graph (mSG) runs while the face plays. It scrolls one page forward or
 * back over one second, then waits for the previous or next button. On first open it loads the
 * texture and page count and scrolls to page 1. Reset forces that load again.
 */
using UnityEngine;

public class CompassFaceDocs:CompassFace
{
	private bool bInitialize;
	private Collider[] buttonCollider;
	private GameObject documentPage;
	private CCText textPage;
	private Vector2 offsetBegin;

	private int iCurrentPage;
	private int docCountMax;
	
    private float animDocsTimeBegin;
    private float animDocsTime=1.0f;
    private Vector2 animDocsBegin=Vector2.zero;
    private Vector2 animDocsEnd=Vector2.zero;
    private float pageMin;
    private float offset;
	
	/// <summary>
	/// Separate from the base face graph; its Waiting state belongs to this graph, not to the base
	/// class.
	/// </summary>
	private StateGraph mSG;
	private State GoToNextPage;
	private State GoToPreviousPage;
	private State Waiting;
		
	public CompassFaceDocs(Collider faceCollider, CompassCamera faceCamera, GameObject on, Collider[] btCollider,CCText text, GameObject doc):base(faceCollider, faceCamera,on)
	{
		buttonCollider=btCollider;
		documentPage=doc;
		textPage=text;
		bInitialize=false;
		documentPage.SetActive(false);
		
		mSG=new StateGraph();
		GoToNextPage=new StateP(mSG,"GoToNextPage",StateGoToNextPageBegin,StateChangePageUpdate,StateGoToNextPageEnd,StateChangePageBeginPause,StateChangePageEndPause, null);
		GoToPreviousPage=new StateP(mSG,"GoToPreviousPage",StateGoToPreviousPageBegin,StateChangePageUpdate,StateGoToPreviousPageEnd,StateChangePageBeginPause,StateChangePageEndPause, null);
			
		Waiting=new State(mSG,"Waiting",StateWaitingBegin,StateWaitingUpdate,StateWaitingEnd, null);
	}
	
	public override void Pause(bool bPause)
	{
		mSG.Pause(bPause);
		base.Pause(bPause);
	}
	
	public override float GetCameraRotation()
	{
		return -90.0f;
	}
	
	public override void SetEnable(bool bEnable)
	{
		// Toggles the button collider components, while ResetControl and UpdateControl show or
		// hide the button objects.
		foreach(Collider col in buttonCollider)
			col.enabled=bEnable;
	}
	
	public override void Reset()
	{
		documentPage.SetActive(false);
		documentPage.renderer.material.mainTexture=null;
		textPage.Text=string.Empty;
		bInitialize=false;
	}
	
	protected override void OnPlayingBegin ()
	{
		ResetControl();
		
		if(!bInitialize)
		{
			documentPage.SetActive(true);
			documentPage.renderer.material.mainTexture=Singleton<ResManager>.Instance.GetTexture(Singleton<RiddleManager>.Instance.GetFileName());
			docCountMax=Singleton<RiddleManager>.Instance.GetDocumentCount();
			// With 3 documents, the scale is 2/4 = 0.5 and pageMin is -0.25. Offsets then run
			// -0.25 (page 0), 0, 0.25 and 0.5 for pages 1 to 3.
			documentPage.renderer.material.mainTextureScale=new Vector2(2.0f/(docCountMax+1),1.0f);
			pageMin=-1.0f/(docCountMax+1);
			animDocsBegin=new Vector2(pageMin,0.0f);
			documentPage.renderer.material.mainTextureOffset=animDocsBegin;
			iCurrentPage=0;
			bInitialize=true;
			// The first open scrolls from page 0 to page 1, so the player sees the scroll and
			// EndScroll runs.
			mSG.ChangeState(GoToNextPage);
		}
		else
			mSG.ChangeState(Waiting);
		
		// Assumes at least two buttons: index 0 is previous and index 1 is next.
		buttonCollider[0].enabled=true;
		buttonCollider[1].enabled=true;
	}
	
	protected override void OnPlayingUpdate ()
	{
		mSG.Update();
	}
	
	protected override void OnPlayingEnd ()
	{
		mSG.StopState();
	}
	
	private void StateWaitingBegin()
	{
		// Landscape autorotation is off while the player reads a page and is turned back on when
		// scrolling starts or the face stops.
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		UpdateControl();		
	}
	private void StateWaitingUpdate()
	{
		if(Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray=mCamera.unityCamera.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray,out hit,1000.0f))
			{
				// Pages run from 1 to docCountMax, so previous needs page 2 or more and next needs
				// a page below the count.
				if(hit.collider==buttonCollider[0]&&iCurrentPage>1)
					mSG.ChangeState(GoToPreviousPage);
				if(hit.collider==buttonCollider[1]&&iCurrentPage<docCountMax)
					mSG.ChangeState(GoToNextPage);
			}
		}
	}	
	private void StateWaitingEnd()
	{
		ResetControl();
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
	}
	private void BeginScroll()
	{		
		// This equals pageMin*(1-iCurrentPage); with pageMin -0.25, page 2 gives -0.25+0.5 = 0.25.
		// The scroll starts from the current offset, not from the previous page's slot.
		offset=pageMin-iCurrentPage*pageMin;
		animDocsBegin=documentPage.renderer.material.mainTextureOffset;
		animDocsEnd=new Vector2(offset,0.0f);
		animDocsTimeBegin=Time.time;
		textPage.Text=iCurrentPage.ToString()+"/"+docCountMax.ToString();
		Singleton<SoundManager>.Instance.PlaySound("Interface_Boussole_Paper",false,0.5f);
		
	}
	
	private void EndScroll()
	{
		// In the DOC phase, finishing any scroll advances the riddle phase, which UnlockFace then
		// reads.
		if(Singleton<RiddleManager>.Instance.GetPhaseType()==EPhaseType.DOC)
			Singleton<RiddleManager>.Instance.ChangePhase();
	}
	
	private void StateGoToNextPageBegin()
	{
		iCurrentPage++;		
		BeginScroll();
	}
	private void StateGoToPreviousPageBegin()
	{
		iCurrentPage--;
		BeginScroll();
	}
	
	private void StateChangePageUpdate()
	{
		// t is the elapsed time over one second. Once it passes the end, the End handler snaps the
		// offset exactly to the target page.
		if(Time.time-animDocsTimeBegin<=animDocsTime)
		{
			documentPage.renderer.material.mainTextureOffset=Vector2.Lerp(animDocsBegin, animDocsEnd, (Time.time-animDocsTimeBegin)/animDocsTime);
		}
		else
		{
			mSG.ChangeState(Waiting);
		}
	}
	private void StateGoToNextPageEnd()
	{
		documentPage.renderer.material.mainTextureOffset=animDocsEnd;
		EndScroll();
	}
	private void StateGoToPreviousPageEnd()
	{
		documentPage.renderer.material.mainTextureOffset=animDocsEnd;
		EndScroll();
	}
	
	private float m_fPauseTime;
	public void StateChangePageBeginPause()
	{
		// Paused from 10.3 s to 12.3 s with a scroll begun at 10.0 s, the start moves to 12.0 s,
		// so the scroll resumes at 0.3 of its length.
		m_fPauseTime=Time.time;
	}
	public void StateChangePageEndPause()
	{
		animDocsTimeBegin+=Time.time-m_fPauseTime;
	}
	
	public void ResetControl()
	{
		buttonCollider[0].gameObject.SetActive(false);
		buttonCollider[1].gameObject.SetActive(false);
	}
	
	public void UpdateControl()
	{
		// The previous button shows only past page 1, and the next button only before the last
		// page.
		ResetControl();
		
		if(iCurrentPage>1)
			buttonCollider[0].gameObject.SetActive(true);
		if(docCountMax-iCurrentPage>0)
			buttonCollider[1].gameObject.SetActive(true);
	}
}
