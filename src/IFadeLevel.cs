/*
 * Plays a level fade whose intro or extro lasts a time the caller gives.
 */
using UnityEngine;

public enum EFadeLevelAnswer
{
	LEVEL_CHOOSE,
}

public class IFadeLevel : UserInterface {
	
	float m_fTime;
	
	public void Play(float fTime)
	{
		m_fTime = fTime;
		Play();
	}
	
	/// <summary>
	/// Speed is clip length over the time, so a 2 s clip asked to last 4 s plays at 0.5.
	/// </summary>
	protected override void OnIntroBegin()	{ animation["FadeLevel_Intro"].speed = animation["FadeLevel_Intro"].length / m_fTime; }
	protected override void OnExtroBegin()	{ animation["FadeLevel_Extro"].speed = animation["FadeLevel_Intro"].length / m_fTime; }
	
	public void Exit(float fTime)
	{
		m_fTime = fTime;
		Exit();
	}
}
