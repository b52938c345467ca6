/*
 * Runs the title menu. Play fills the button labels and title texture; Update, while playing,
 * highlights the hovered button and turns a click into an Answer. The caller polls IsStopped,
 * which turns true once play has stopped with an answer other than NONE. A new game over an
 * existing save, and quit, first ask for confirmation through a popup whose callback either sets
 * the answer or resumes play.
 */
using UnityEngine;

public enum ETitleAnswer
{
	ITITLE_NONE = 0,
	ITITLE_NEW = 1,
	ITITLE_CONTINUE = 2,
	ITITLE_MULTIPLE = 3,
	ITITLE_CREDITS = 4,
	ITITLE_QUIT = 5,
	
	ITITLE_SIZE = 6,
};

public class ITitle : MonoBehaviour 
{
	public TextMesh	newGameBT;
	public TextMesh	continueBT;
	public TextMesh	creditsBT;
	public TextMesh	quitGameBT;
	
	public MeshRenderer	titleRenderer;
	
	public Camera		usrCamera;
	
	bool m_bIsPlaying;
	
	Color	m_activeColor;
	
	public ETitleAnswer Answer;
	
	// Use this for initialization
	public void Play () 
	{
		m_bIsPlaying = true;
		
		newGameBT.text = Singleton<TextManager>.Instance.GetText("newGameBT", "Dictionary", "Menu"); 
		continueBT.text = Singleton<TextManager>.Instance.GetText("continueBT", "Dictionary", "Menu"); 
		creditsBT.text = Singleton<TextManager>.Instance.GetText("creditsBT", "Dictionary", "Menu"); 
		quitGameBT.gameObject.SetActive(false);
		
		titleRenderer.material.mainTexture = Singleton<ResManager>.Instance.GetTexture("Title");
		
		m_activeColor = new Color(0.91f, 0.30f, 0.08f);
	}
	
	public bool IsStopped()
	{
		// A confirmation popup stops play while leaving Answer at NONE, so the screen does not
		// count as stopped until the popup is answered.
		return !m_bIsPlaying && Answer != ETitleAnswer.ITITLE_NONE;
	}

	void OnHUDEnd(string strName, int iAnswer)
	{
		Singleton<PopupManager>.Instance.Stop();
		
		// Answer index 0 is the first custom string, the yes label, so yes starts a new game and
		// any other answer resumes the menu.
		if(iAnswer == 0)
		{
			Answer = ETitleAnswer.ITITLE_NEW;
		}
		else
		{
			m_bIsPlaying = true;
		}
	}
	
	void OnQuitAnswer(string strName, int iAnswer)
	{
		Singleton<PopupManager>.Instance.Stop();

		if(iAnswer == 0)
		{
			Answer = ETitleAnswer.ITITLE_QUIT;
		}
		else
		{
			m_bIsPlaying = true;			
		}
}
	
	public void Reset()
	{
		m_bIsPlaying = true;
	}
	
	public void Stop()
	{
		m_bIsPlaying = false;
	}
	
	// Update is called once per frame
	void Update () {
	
		// The play flag gates all hover and click handling, which stays off while a confirmation
		// popup is up.
		if(!m_bIsPlaying) 	return;
		
		// Every label is reset to white each frame so that only the button under the cursor keeps
		// the highlight colour.
		newGameBT.color = Color.white;
		continueBT.color = Color.white;
		creditsBT.color = Color.white;
		quitGameBT.color = Color.white;
		
		RaycastHit hit;
		Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);
		
		if(Physics.Raycast(ray, out hit, 1000.0f))
		{
			// on check si on est sur un bouton
			
			// on check si on est sur le begin
			if(hit.collider == newGameBT.gameObject.collider)
			{
				newGameBT.color = m_activeColor;
				
				if(Input.GetMouseButtonDown(0))
				{
					// A save file in persistent data means starting over needs confirmation;
					// without one the answer is set at once.
					m_bIsPlaying = false;
									
					// on lance une fenetre en mode Popup
					if(System.IO.File.Exists(Application.persistentDataPath+"/Save.txt")) // on check si on a deje sauvegarde
					{
						Answer = ETitleAnswer.ITITLE_NONE;
				
						string[] strings = {Singleton<TextManager>.Instance.GetText("MENU_YES", "Dictionary", "Menu"), Singleton<TextManager>.Instance.GetText("MENU_NO", "Dictionary", "Menu")};
						Singleton<PopupManager>.Instance.LaunchPopUpCustom("MENU_CONFIRM", "Menu", new CallBackPopup(OnHUDEnd), strings, EPopupAnchor.ANCHOR_MIDDLECENTER, true, true);
						// Returning here skips the checks on the other buttons for this frame.
						return;
					}
					else 	Answer = ETitleAnswer.ITITLE_NEW;
				}
			}
			
			if(hit.collider == continueBT.gameObject.collider)
			{
				continueBT.color = m_activeColor;
				
				if(Input.GetMouseButtonDown(0))
				{
					// on switch sur le niveau
					m_bIsPlaying = false;
					
					Answer = ETitleAnswer.ITITLE_CONTINUE;
				}
			}
			
			if(hit.collider == creditsBT.gameObject.collider)
			{
				creditsBT.color = m_activeColor;
				
				if(Input.GetMouseButtonDown(0))
				{
					// on switch sur le niveau
					m_bIsPlaying = false;
					
					Answer = ETitleAnswer.ITITLE_CREDITS;
				}
			}
			
			if(hit.collider == quitGameBT.gameObject.collider)
			{
				quitGameBT.color = m_activeColor;
				
				if(Input.GetMouseButtonDown(0))
				{
					// on switch sur le niveau
					m_bIsPlaying = false;
					
					// Answer stays NONE until OnQuitAnswer runs, so IsStopped stays false while
					// the quit popup is shown.
					Answer = ETitleAnswer.ITITLE_NONE;
					
					string[] strings = {Singleton<TextManager>.Instance.GetText("MENU_YES", "Dictionary", "Menu"), Singleton<TextManager>.Instance.GetText("MENU_NO", "Dictionary", "Menu")};
					Singleton<PopupManager>.Instance.LaunchPopUpCustom("MENU_QUIT_CONFIRM", "Menu", new CallBackPopup(OnQuitAnswer), strings, EPopupAnchor.ANCHOR_MIDDLECENTER, true, true);
				}
			}
		}
	}
}
