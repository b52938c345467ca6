/*
 * Exposes the base UserInterface Play, Exit and OnGUI as public methods.
 */
using UnityEngine;

public class IMenu : UserInterface {
	
	public void Play()
	{
		base.Play();
	}
	
	public void Exit()
	{
		base.Exit();
	}
	
	public void OnGUI()
	{
		base.OnGUI();
	}	
}
