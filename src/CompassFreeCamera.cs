using UnityEngine;

/// <summary>
/// The camera that looks at the whole compass in its Free state: a horizontal drag turns the
/// compass around the camera's parent, and SetRotation faces a given face.
/// </summary>
public class CompassFreeCamera : MonoBehaviour
{
	public float fSpeed=0.5f;
	private float fAngle;
	private bool bActive;
	private float fLastMouseX;
	
	public void SetEnable(bool bEnable)
	{
		camera.enabled=bEnable;
	}
	
	public void SetActive(bool bEnable)
	{
		bActive=bEnable;
	}
	
	public void Reset()
	{
		SetRotation(0.0f);
	}
	
	public void SetRotation(float fNewAngle)
	{
		fAngle=fNewAngle;
		Transform pivot=transform.parent!=null?transform.parent:transform;
		pivot.localRotation=Quaternion.Euler(0.0f,fAngle,0.0f);
	}
	
	void Update()
	{
		if(!bActive)
			return;
		if(Input.GetMouseButtonDown(0))
			fLastMouseX=Input.mousePosition.x;
		else if(Input.GetMouseButton(0))
		{
			SetRotation(fAngle+(Input.mousePosition.x-fLastMouseX)*fSpeed);
			fLastMouseX=Input.mousePosition.x;
		}
	}
}
