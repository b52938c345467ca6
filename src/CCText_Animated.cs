using UnityEngine;

public class CCText_Animated : MonoBehaviour {
	
	CCText text;
	
	public GameObject	mat;
	
	// Use this for initialization
	void Start () 
	{
		text = GetComponent<CCText>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Copies only the alpha of the material, so the text always stays white while fading with
		// it.
		text.Color = new Color(1.0f, 1.0f, 1.0f, mat.renderer.material.color.a);
	}
}
