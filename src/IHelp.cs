/*
 * Shows up to five help clues for a riddle and a panel that displays one of them. UpdateData finds
 * which clue texts exist, shows one button for each and rewinds the panel animation; Update opens,
 * switches or closes the panel on button clicks and calls the return callback when an out collider
 * is hit. The two out colliders alternate: index 0 is enabled while the panel is closed, index 1
 * while a clue is open.
 */
using UnityEngine;

public class IHelp : MonoBehaviour {
	
	public	IHelp_Button[]	m_aButtons;
	public	IHelp_Clue		m_Clue;
	
	public	Camera	renderCamera;
	
	string	m_strRiddle;
	string	m_strChapter;
	
	int		m_iClueCount;
	
	/// <summary>
	/// -1 means no clue is open; any other value is the index of the open button.
	/// </summary>
	int	m_iCurrentClue = -1;
	
	public Collider[]	outCollider;
	
	public Camera		cam;
	
	ActionMethod	cbReturn = null;
	
	// Use this for initialization
	void Start () 
	{
		outCollider[1].enabled = false;
		outCollider[0].enabled = true;
	}
	
	public void SetCB(ActionMethod cb)
	{
		cbReturn = cb;
		
		// With exactly one clue there is nothing to choose, so clue 0 opens as soon as the
		// callback is set.
		if(m_iClueCount == 1)
		{
			m_iCurrentClue = 0;
			
			Open(false);
		}
	}
	
	public void UpdateData(string strRiddle, string strChapter)
	{
		m_strRiddle = strRiddle.ToUpper();
		m_strChapter = strChapter;
		
		m_iClueCount = 0;
		
		for(int i=0; i<5; i++)
		{
			string strHelpText = Singleton<TextManager>.Instance.GetText("HELP_"+m_strRiddle+"_"+i, "Help", m_strChapter);
			
			// Button i stays tied to the key HELP_<riddle>_<i> even when earlier clues are
			// missing, and OnOpen relies on that mapping.
			if(strHelpText != string.Empty)
			{
				m_aButtons[i].SetText(Singleton<TextManager>.Instance.GetText("CLUE_"+i, "Dictionary", "Common"));
				m_aButtons[i].SetVisible(true);
				
				m_iClueCount ++;
			}
			else
			{
				m_aButtons[i].SetVisible(false);
			}
		}
		
		animation.Stop();
		animation.cullingType = AnimationCullingType.BasedOnRenderers;
		gameObject.SampleAnimation(animation["IHelp_In"].clip, 0.0f);
		
		outCollider[1].enabled = false;
		outCollider[0].enabled = true;
	}
	
	public int GetClueCount()
	{
		return m_iClueCount;
	}
	
	public void Launch()
	{
	}
	
	public void Stop()
	{
		m_iCurrentClue = -1;
		gameObject.SampleAnimation(animation["IHelp_Out"].clip, animation["IHelp_Out"].clip.length);
		
		outCollider[1].enabled = false;
		outCollider[0].enabled = true;
	}
	
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Ray aRay = renderCamera.ScreenPointToRay(Input.mousePosition);
		
			bool bFound = false;
			for(int i=0; i < m_aButtons.Length && !bFound; i++)
			{
				RaycastHit hit;
				if(m_aButtons[i].collider.Raycast(aRay,out hit,1000.0f))
				{
					if(i == m_iCurrentClue)
					{
						// on check si on clique la croix
						Close();
					}
					else
					{
						// On lance les animations
						if(m_iCurrentClue >= 0)
						{
							// Switching from one open clue to another plays the out animation,
							// then queues the intro.
							Open(true);
						}
						else
						{
							Open(false);
						}
						m_iCurrentClue = i;
					}
					
					bFound = true;
				}
			}
		}
		
		// This runs on the same click as the button loop above, so one click can both change the
		// clue and call the return callback.
		if (Input.GetMouseButtonDown(0)) 
     	{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        	RaycastHit hit;
        	if(Physics.Raycast(ray, out hit, 1000.0f)) 
			{
				foreach(Collider button in outCollider) 
				{
					if(hit.collider == button && cbReturn != null) 
					{
						cbReturn();
					}
				}
			}
     	}
	}
	
	void Open(bool bClose)
	{
		outCollider[0].enabled = false;
		outCollider[1].enabled = true;
		
		if(bClose)
		{
			animation.Play("IHelp_Out", PlayMode.StopAll);
			animation.PlayQueued("IHelp_In");
		}
		else
		{
			animation.Play("IHelp_In", PlayMode.StopAll);
		}
	}
	
	void Close()
	{
		outCollider[1].enabled = false;
		outCollider[0].enabled = true;
		animation.Play("IHelp_Out");
		
		m_iCurrentClue = -1;
	}
	
	/// <summary>
	/// Reads m_iCurrentClue as an array index, so it must only run while a clue is open, not at -1.
	/// </summary>
	public void OnOpen()
	{
		m_Clue.SetTitle(m_aButtons[m_iCurrentClue].GetText());
		m_Clue.SetDesc(Singleton<TextManager>.Instance.GetText("HELP_"+m_strRiddle+"_"+m_iCurrentClue, "Help", m_strChapter));
	}
}
