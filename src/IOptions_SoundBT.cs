/*
 * Toggles all game sound between full and muted on click and dims its own label to 0.3 alpha while
 * muted.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(CCText))]
public class IOptions_SoundBT : MonoBehaviour 
{
	private CCText mText;
	
	// loading && initialisation
	// ===========================================================================
	void Awake()
	{
		mText = gameObject.GetComponent<CCText>();
		
		UpdateState();
	}
	
	public void UpdateState()
	{
		// Only a volume of exactly 1 counts as on; any other level, such as 0.5, reads as muted.
		m_bActive = (AudioListener.volume == 1.0f);
		
		SetActive(m_bActive);
	}
	
	bool m_bActive = true;
	
	public void SetActive(bool bActive)
	{
		m_bActive = bActive;
		
		mText.Color = new Color(1.0f, 1.0f, 1.0f, bActive ? 1.0f : 0.3f);
	}
	
	// event function
	// ===========================================================================
	void OnMouseDown()
	{
		SetActive(!m_bActive);
		
		AudioListener.volume = m_bActive ? 1.0f : 0.0f;
	}
}
