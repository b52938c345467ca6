/*
 * Wraps a clue button: its label text, a two-step scale standing for bold, and visibility shared
 * with an optional separator object.
 */
using UnityEngine;

[RequireComponent(typeof(CCText))]
[RequireComponent(typeof(BoxCollider))]
public class IHelp_Button : MonoBehaviour {
	
	public	GameObject	goSeparator;
	
	public void SetText(string strText)
	{
		// Setting text also shows the button, so callers need not call SetVisible first.
		SetVisible(true);
		
		GetComponent<CCText>().Text = strText;
	}
	
	public string GetText()
	{
		return GetComponent<CCText>().Text;
	}
	
	public void SetBold(bool bBold)
	{
		if(bBold)		transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
		else			transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
	}
	
	public void SetVisible(bool bVisible)
	{
		gameObject.SetActive(bVisible);
		
		if(goSeparator != null)
		{
			goSeparator.SetActive(bVisible);
		}
	}
}
