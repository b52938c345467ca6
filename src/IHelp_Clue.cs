/*
 * Holds the clue panel's title and description fields and sets their text.
 */
using UnityEngine;

public class IHelp_Clue : MonoBehaviour {
	
	public CCText	titleText;
	public CCText	descText;
	
	public void SetTitle(string strText)
	{
		titleText.Text = strText;
	}
	
	public void SetDesc(string strText)
	{
		descText.Text = strText;
	}
}
