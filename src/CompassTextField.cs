using UnityEngine;

/// <summary>
/// The answer field of the compass: while active it takes the typed characters, and Return
/// hands the answer on once.
/// </summary>
public class CompassTextField : MonoBehaviour
{
	public TextMesh textMesh;
	private string strValue=string.Empty;
	private bool bActive;
	private bool bChanged;
	
	public void Reset()
	{
		strValue=string.Empty;
		bChanged=false;
		Show();
	}
	
	public void SetActive(bool bEnable)
	{
		bActive=bEnable;
	}
	
	/// <summary>
	/// True once after each Return.
	/// </summary>
	public bool IsValueChanged()
	{
		bool bResult=bChanged;
		bChanged=false;
		return bResult;
	}
	
	public string GetValue()
	{
		return strValue;
	}
	
	void Update()
	{
		if(!bActive)
			return;
		foreach(char c in Input.inputString)
		{
			if(c=='\b')
			{
				if(strValue.Length>0)
					strValue=strValue.Substring(0,strValue.Length-1);
			}
			else if(c=='\n'||c=='\r')
				bChanged=true;
			else
				strValue+=c;
		}
		Show();
	}
	
	private void Show()
	{
		if(textMesh!=null)
			textMesh.text=strValue;
	}
}
