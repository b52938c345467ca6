/*
 * Fits a background to a text field's world bounds on its first Update, keeping it hidden from
 * Start until then.
 */
using UnityEngine;

public class IDialogBKG : MonoBehaviour {
	
	public	GameObject	textField;
	
	bool bInitialized;
	
	// Use this for initialization
	void Start () 
	{
		bInitialized = false;
		this.gameObject.renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!bInitialized)	{
			UpdateScale();
			this.gameObject.renderer.enabled = true;
			bInitialized = true;}
	}
	
	void UpdateScale()
	{
		float fScale = GetScale(this.transform.parent);
		// on copie la position du textfield
		transform.position = textField.renderer.bounds.center;
		// Bounds are in world units, so they are divided by the parents' combined scale; a
		// 4-unit-wide text under a 0.2 scale gives x = 4 / (10 × 0.2) = 2.
		transform.localScale = new Vector3((textField.renderer.bounds.max.x-textField.renderer.bounds.min.x) / (10.0f * fScale), 1.0f,
			(textField.renderer.bounds.max.y-textField.renderer.bounds.min.y) / (10.0f * fScale));
	}
	
	public float GetScale(Transform tf)
	{
		if(tf.parent == null)
		{
			return tf.localScale.x;
		}
		else
		{
			return tf.localScale.x * GetScale(tf.parent);
		}
	}
}
