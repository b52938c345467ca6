/*
 * Shows a monologue line looked up by key and chapter in the Dictionary table.
 */
using UnityEngine;

public class IMonologue : UserInterface
{
	public CCText	mText;
	
	public void SetText(string strText, string strChap)
	{
		mText.Text = Singleton<TextManager>.Instance.GetText(strText, "Dictionary", strChap);
	}
}
