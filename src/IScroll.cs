using UnityEngine;

public class IScroll : MonoBehaviour {
		
	public	Texture	texScroll;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		// Draws a 64-pixel strip on the right edge, full screen height, every GUI pass.
		GUI.DrawTexture(new Rect(Screen.width - 64, 0, 64, Screen.height), Singleton<ResManager>.Instance.GetTexture("IScroll"));
	}
}
