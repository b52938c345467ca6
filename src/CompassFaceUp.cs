using UnityEngine;

/// <summary>
/// The top face: the player turns the three wheels to enter a riddle's code. A code that a loaded
/// riddle holds starts it, lights the face and zooms out; the wheels then stay on that code.
/// </summary>
public class CompassFaceUp:CompassFace
{
	private CompassWheel[] aWheels;
	private GameObject[] aLights;
	private Compass m_Compass;
	private int iLastCode=-1;
	
	public CompassFaceUp(Collider faceCollider, CompassCamera faceCamera, GameObject on, CompassWheel[] wheels, GameObject[] lights, Compass comp):base(faceCollider,faceCamera,on)
	{
		aWheels=wheels;
		aLights=lights;
		m_Compass=comp;
	}
	
	public override float GetCameraRotation()
	{
		return 0.0f;
	}
	
	/// <summary>
	/// The wheels turn only while no code is in play.
	/// </summary>
	public override void SetEnable(bool bEnable)
	{
		foreach(CompassWheel wheel in aWheels)
			wheel.SetActive(bEnable&&!Singleton<RiddleManager>.Instance.IsCodeEnter());
	}
	
	public override void Reset()
	{
		foreach(CompassWheel wheel in aWheels)
			wheel.SetValue(0);
		SetLights(false);
		iLastCode=-1;
	}
	
	/// <summary>
	/// Puts the wheels and lights back on the code in play, if any.
	/// </summary>
	public void RestoreCode()
	{
		int iCode=Singleton<RiddleManager>.Instance.GetCode();
		if(!Singleton<RiddleManager>.Instance.IsCodeEnter())
		{
			SetLights(false);
			return;
		}
		for(int i=aWheels.Length-1;i>=0;i--)
		{
			aWheels[i].SetValue(iCode%10);
			iCode/=10;
		}
		SetLights(true);
	}
	
	protected override void OnPlayingUpdate ()
	{
		if(Singleton<RiddleManager>.Instance.IsCodeEnter())
			return;
		int iCode=0;
		foreach(CompassWheel wheel in aWheels)
			iCode=iCode*10+wheel.GetValue();
		if(iCode==iLastCode)
			return;
		iLastCode=iCode;
		// A new code starts from the riddle's first phase.
		Singleton<RiddleManager>.Instance.ResetRiddle();
		if(Singleton<RiddleManager>.Instance.SetCode(iCode))
		{
			SetEnable(false);
			SetLights(true);
			m_Compass.PlayAnswer(true);
			Exit();
		}
	}
	
	private void SetLights(bool bOn)
	{
		foreach(GameObject light in aLights)
			light.SetActive(bOn);
	}
}
