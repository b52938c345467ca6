using UnityEngine;

/// <summary>
/// One wheel of the compass's top face: a click turns it to its next digit, 0 to 9.
/// </summary>
public class CompassWheel : MonoBehaviour
{
	private int iValue;
	private bool bActive;
	
	public void SetActive(bool bEnable)
	{
		bActive=bEnable;
	}
	
	public int GetValue()
	{
		return iValue;
	}
	
	public void SetValue(int iNewValue)
	{
		iValue=iNewValue;
		transform.localRotation=Quaternion.Euler(iValue*36.0f,0.0f,0.0f);
	}
	
	void OnMouseDown()
	{
		if(!bActive)
			return;
		SetValue((iValue+1)%10);
	}
}
