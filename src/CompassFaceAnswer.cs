/*
 * Answer face: polls a text field while playing and sends a new value to the riddle manager. A
 * right answer clears the docs face and the field, then zooms this face out. A wrong answer only
 * plays the failure animation and keeps the field open.
 */
using UnityEngine;

public class CompassFaceAnswer:CompassFace
{
	private CompassTextField textField;
	private CompassWheel[] aWheels;
	
	private CompassFaceDocs docsFace;
	private Compass m_Compass;
	
	public CompassFaceAnswer(Collider faceCollider, CompassCamera faceCamera,GameObject on,CompassTextField text,CompassFaceDocs docs, Compass comp):base(faceCollider,faceCamera,on)
	{
		m_Compass=comp;
		docsFace=docs;
		textField=text;
	}
	
	public override float GetCameraRotation()
	{
		// Free camera yaw used after leaving this face.
		return 90.0f;
	}
	
	public override void Pause(bool bPause)
	{
		// The text field is hidden during pause so it takes no input, and shown again on resume
		// only while the face is playing.
		SetEnable(!bPause && GetState() == Playing);
		base.Pause(bPause);
	}
	
	public override void SetEnable(bool bEnable)
	{
		SetTextFieldEnable(bEnable);
	}
	
	public override void Reset()
	{
		textField.Reset();
	}
	
	private void SetTextFieldEnable(bool bEnable)
	{
		textField.SetActive(bEnable);
	}

	protected override void OnPlayingBegin ()
	{
	}
	
	protected override void OnPlayingUpdate ()
	{
		// Only a changed value is submitted, so the same text is not checked again each frame.
		if(textField.IsValueChanged())
		{	
			if(Singleton<RiddleManager>.Instance.SetAnswer(textField.GetValue()))
			{
				// Resetting the docs face makes it reload the document the next time it opens.
				docsFace.Reset();
				textField.Reset();
				Singleton<SoundManager>.Instance.PlaySound("Interface_Validation",false,0.75f);
				Exit();
				m_Compass.PlayAnswer(true);
			}
			else
			{
				m_Compass.PlayAnswer(false);
			}
		}
	}
}
