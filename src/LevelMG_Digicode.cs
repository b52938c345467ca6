/*
 * Runs a keypad minigame in which each click on a key collider appends that key's GameObject name
 * to a text display. A seven-character entry either matches the fixed code, lighting the green
 * light and ending the minigame, or clears the display with a red light.
 */
using UnityEngine;

public class LevelMG_Digicode : LevelMG {
	public Collider[] touches;
	public TextMesh textMesh;
	public Camera renderCamera;
	bool bWin;

	protected override void OnPlayUpdate ()
	{
		base.OnPlayUpdate ();

		// Input is ignored while a light animation plays, so a win is reported only after the
		// green light has finished.
		if(animation.isPlaying)
			return;

		if(bWin) 
		{
			m_Stage.OnMinigameEnd(GetType().Name);	
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			
			Ray ray = renderCamera.ScreenPointToRay (Input.mousePosition);
			
			if(touches != null)
			{
				foreach(Collider col in touches)
				{
					if(col.Raycast(ray,out hit,1000f))
					{
						Singleton<SoundManager>.Instance.PlaySound("Interface_Menu_Bouton");
						if(col.gameObject.name == "a" || col.gameObject.name == "b")
							return;

						AddNumber(col.gameObject.name);

						break;
					}
				}
			}
		}
	}


	void AddNumber(string strDigit)
	{
		Singleton<SoundManager>.Instance.PlaySound("Chap2_Restaurant1_SFX_Code" + Random.Range(1,4));

		textMesh.text += strDigit;

		if(textMesh.text.Length >= 7)
		{
			if(textMesh.text == "5537018")
			{
				Singleton<SoundManager>.Instance.PlaySound("Chap2_Restaurant1_SFX_DoorOpen");
				
				animation.Play("Greenlight_On");

				bWin = true;
			}
			else
			{
				textMesh.text = string.Empty;
				animation.Play("Redlight_On");
			}
		}
	}
}
