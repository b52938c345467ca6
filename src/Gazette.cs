/*
 * A Unity component that runs an in-game newspaper through a state graph with Wait, ChangePage,
 * Busy and ImageZoom states. Launch plays an opening sound and routes to a page. In Wait the
 * current page is shown, and clicks on the next/previous colliders or the home/end buttons move
 * pages only when TutoManager allows that action. ChangePage loads the target page's texture and
 * plays a "<from>To<to>" transition clip, or the reverse clip backwards; when it ends, the old
 * texture is freed and the current index advances. Zoom calls configure the UIGazette overlay and
 * return to Wait once it stops. Getters report unlocked pages, riddle wins and articles by page
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gazette : StateGraphMB
{
	public BoxCollider colNext;
	public BoxCollider colPrev;

	public Camera renderCamera;

	/// <summary>
	/// Index of the page on screen; it changes only in StateChangePageEnd, so during a transition
	/// it still names the page being left.
	/// </summary>
	private int m_iCurrentPage;
	/// <summary>
	/// Target of the pending move, set by GoToPage before ChangeState so StateChangePageBegin can
	/// read it.
	/// </summary>
	private int m_iWantedPage;

	/// <summary>
	/// Clip chosen by StateChangePageBegin; StateChangePageUpdate polls it to know when the
	/// transition is over.
	/// </summary>
	private string strAnim = string.Empty;

	private StateMB Wait;
	private StateMB ChangePage;
	private StateMB Busy;
	private StateMB ImageZoom;

	public GazettePage[] aPages;
	
	public GameObject newPrefab;
	
	public UIGazette IGazette;
	public GazetteIngredientTable IngredientTable;
	
	public Texture2D texHome;
	public Texture2D texEnd;

	public void Launch(int iPage = 0)
	{
		Singleton<SoundManager>.Instance.PlaySound("Interface_Gazette_Open", false, 0.75f);
		GoToPage(iPage);
	}

	public void Reset()
	{
		IngredientTable.Reset();
	}

	void Start()
	{
		// The states are built here, so ChangeState calls from Launch or the zoom methods need
		// Start to have run first.
		Wait = new StateMB(this, "Wait", StateWaitBegin, StateWaitUpdate, StateWaitEnd, StateWaitGUI);
		ChangePage = new StateMB(this, "ChangePage", StateChangePageBegin, StateChangePageUpdate, StateChangePageEnd);
		Busy = new StateMB(this, "Busy", StateBusyBegin, StateBusyUpdate, StateBusyEnd);
		ImageZoom = new StateMB(this, "ImageZoom", StateImageZoomBegin, StateImageZoomUpdate, StateImageZoomEnd);
	}

	public void Load()
	{
		IngredientTable.Reset();
		
		IGazette.Initialize();

		// Pages 0 and 7 are unlocked on every Load, before each page runs its own Load.
		UnlockPage(0);
		UnlockPage(7);

		foreach(GazettePage a in aPages)
			a.Load();
	}

	public void Unload()
	{
		foreach(GazettePage a in aPages)
			a.Unload();
	}

	public void Stop()
	{
		Singleton<SoundManager>.Instance.PlaySound("Interface_Gazette_Close", false, 0.75f);
		StopState();
	}

	bool m_bPause = false;
	public void Pause(bool bPause)
	{
		m_bPause = bPause;

		foreach(GazettePage a in aPages)
			a.Pause(m_bPause);
	}

	/// <summary>
	/// Returns indices into aPages, e.g. {0, 7} when only those two pages are unlocked.
	/// </summary>
	public int[] GetPagesData()
	{
		List<int> list = new List<int>();
		int i = 0;
		foreach(GazettePage a in aPages)
		{
			if(a.IsUnlock())
				list.Add(i);

			++i;
		}

		return list.ToArray();
	}

	public int[] GetIngredientData()
	{
		return IngredientTable.GetIngredientData();
	}

	public ArticleData[] GetArticlesData()
	{
		List<ArticleData> list = new List<ArticleData>();
		int i = 0;
		foreach(GazettePage a in aPages)
		{
			// Each page gets its own index, and the results are joined in page order.
			list.AddRange(a.GetArticlesData(i));
			
			++i;
		}
		
		return list.ToArray();
	}
	public int[] GetRiddleData()
	{
		List<int> list = new List<int>();
		int i = 0;
		foreach(GazettePage a in aPages)
		{
			if(a.IsRiddleWin())
				list.Add(i);
			
			++i;
		}
		
		return list.ToArray();
	}
	
	public void DoWait()
	{
		if(GetState() != Wait)
			ChangeState(Wait);
	}
	
	public void DoBusy()
	{
		if(GetState() != Busy)
			ChangeState(Busy);
	}

	public void ZoomArticle(string strTitle, string strText, bool bLarge)
	{
		IGazette.ConfigureArticle(strTitle, strText, bLarge);
		ChangeState(ImageZoom);
	}
	
	public void ZoomImage(string t)
	{
		IGazette.ConfigureImage(t);
		ChangeState(ImageZoom);
	}

	public void ZoomIngredient(int i)
	{
		IGazette.ConfigureIngredient(i);
		ChangeState(ImageZoom);
	}

	public void SetActive(bool b)
	{
		gameObject.SetActive(b);
	}

	public void UnlockPage(int iPage)
	{
		aPages[iPage].Unlock();
	}

	public bool UnlockElement(int iPage, int iElement, bool bNew = true)
	{
		return aPages[iPage].UnlockElement(iElement, newPrefab, bNew);
	}
	
	public void UnlockIngredient(EIngredients ing)
	{
		IngredientTable.UnlockIngredient((int)ing);
	}
	
	public void UnlockRiddle(int iPage)
	{
		aPages[iPage].UnlockRiddle();
	}
	
	void NextPage()
	{
		// Page 8 is treated as the last page, the same bound the end button uses.
		if(m_iCurrentPage < 8)
			GoToPage(m_iCurrentPage + 1);
	}

	void PreviousPage()
	{
		if(m_iCurrentPage > 0)
			GoToPage(m_iCurrentPage - 1);
	}
	
	void GoToPage(int iPage)
	{
		m_iWantedPage = iPage;
		
		// Asking for the page already shown skips the transition and re-enters Wait, which shows
		// that page again.
		if(m_iWantedPage != m_iCurrentPage)
			ChangeState(ChangePage);
		else
			ChangeState(Wait);
	}

	void StateWaitBegin()
	{
		// The texture is loaded on demand because leaving ChangePage frees the previous page's
		// texture.
		if(!aPages[m_iCurrentPage].IsTextureLoaded())
			aPages[m_iCurrentPage].LoadTexture();
		
		aPages[m_iCurrentPage].SetActive(true);
	}

	void StateWaitUpdate()
	{
		if(m_bPause)
			return;

		if(Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = renderCamera.ScreenPointToRay(Input.mousePosition);
			
			if(colNext.Raycast(ray, out hit, 1000.0f))
			{
				// The move happens only when TutoManager.DoAction returns true for this action
				// name.
				if(Singleton<TutoManager>.Instance.DoAction("Gazette_PageNext"))
					NextPage();
			}

			if(colPrev.Raycast(ray, out hit, 1000.0f))
			{
				if(Singleton<TutoManager>.Instance.DoAction("Gazette_PagePrevious"))
					PreviousPage();
			}
		}
	}

	void StateWaitEnd()
	{
		// The page is hidden when Wait is left, so it is inactive during transitions and zooms.
		aPages[m_iCurrentPage].SetActive(false);
	}

	void StateWaitGUI()
	{
		Singleton<GUIManager>.Instance.BeginGUI();
		
		Color color = GUI.color;
		// Buttons are drawn at 75% alpha, and the previous color is restored afterwards.
		GUI.color = new Color(1f, 1f, 1f, 0.75f);
		
		if(m_iCurrentPage > 0)
			if(GUI.Button(new Rect((float)(Singleton<GUIManager>.Instance.OriginalWidth / 2 - 96), (float)(Singleton<GUIManager>.Instance.OriginalHeight - 70), 64.0f, 64.0f), texHome, new GUIStyle()) )
				if(Singleton<TutoManager>.Instance.DoAction("Gazette_PageFirst"))
					GoToPage(0);
		
		if(m_iCurrentPage < 8)
			if(GUI.Button(new Rect((float)(Singleton<GUIManager>.Instance.OriginalWidth / 2 + 32), (float)(Singleton<GUIManager>.Instance.OriginalHeight - 70), 64.0f, 64.0f), texEnd, new GUIStyle()) )
				if(Singleton<TutoManager>.Instance.DoAction("Gazette_PageLast"))
					GoToPage(8);
		
		GUI.color = color;
		
		Singleton<GUIManager>.Instance.EndGUI();
	}
	
	void StateBusyBegin()
	{
	}
	
	void StateBusyUpdate()
	{
	}
	
	void StateBusyEnd()
	{
	}
	
	void StateImageZoomBegin()
	{
		IGazette.Play();
	}
	
	void StateImageZoomUpdate()
	{
		// Clicks are ignored while paused or during the overlay's intro. Exit starts the overlay
		// closing, and Wait resumes once IsStopped reports true.
		if(!m_bPause && !IGazette.IsInIntro() && Input.GetMouseButtonDown(0))
			if(Singleton<TutoManager>.Instance.DoAction("Gazette_CloseART"))
				IGazette.Exit();
		
		if(IGazette.IsStopped())
		{
			ChangeState(Wait);
		}
	}
	
	void StateImageZoomEnd()
	{
		IGazette.Stop ();
	}

	void StateChangePageBegin()
	{
		// Random.Range with ints excludes its maximum, so one of four sounds, Page01 to Page04, is
		// picked.
		Singleton<SoundManager>.Instance.PlaySound("Interface_Gazette_Page0" + Random.Range(1, 5).ToString(), false, 0.75f);
		
		aPages[m_iWantedPage].LoadTexture();

		// Going from 3 to 2 tries "3To2" first; if that clip is missing, "2To3" is played at speed
		// -1 from its end.
		strAnim = m_iCurrentPage.ToString() + "To" + m_iWantedPage.ToString();

		if(animation[strAnim] != null)
		{
			animation[strAnim].speed = 1.0f;
			animation[strAnim].time = 0.0f;
		}
		else
		{
			strAnim = m_iWantedPage.ToString() + "To" + m_iCurrentPage.ToString();
			if(animation[strAnim] != null)
			{
				animation[strAnim].speed = -1.0f;
				animation[strAnim].time = animation[strAnim].length;
			}
			else
			{
				// With neither clip, the pose is snapped to the start of "<wanted>To<wanted+1>", or
				// for the last page to the end of "<wanted-1>To<wanted>", and nothing plays, so the
				// next update goes straight to Wait.
				AnimationState stateWanted = animation[m_iWantedPage.ToString() + "To" + (m_iWantedPage+1).ToString()];
				if(stateWanted != null)
					gameObject.SampleAnimation(stateWanted.clip, 0.0f);
				else
				{
					stateWanted = animation[(m_iWantedPage-1).ToString() + "To" + m_iWantedPage.ToString()];
					gameObject.SampleAnimation(stateWanted.clip, stateWanted.length);
				}
				return;
			}
		}
		
		animation.Play(strAnim);
	}
	
	void StateChangePageUpdate()
	{
		if(!animation.IsPlaying(strAnim))
			ChangeState(Wait);
	}
	
	void StateChangePageEnd()
	{
		// The texture of the page being left is freed; the new page's texture was loaded in
		// StateChangePageBegin.
		aPages[m_iCurrentPage].UnloadTexture();
		// StateWaitBegin reads m_iCurrentPage, so the new page is shown once it is updated here.
		m_iCurrentPage = m_iWantedPage;
	}
}
