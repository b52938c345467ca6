/*
 * Fills an article panel with localized title and body text, then fits background quads behind
 * them. SetData looks both strings up in the "Gazette"/"Common" text tables and sets a fixed
 * width. ApplyData must come after it: it starts a coroutine that waits two frames and then sizes
 * the backgrounds from the rendered text bounds, correcting for the accumulated parent scale.
 */
using UnityEngine;
using System.Collections;

public class ArticleMB : MonoBehaviour {
	public CCText articleTXT;
	public CCText titleTXT;
	
	public GameObject articleBKG;
	public GameObject titleBKG;
	// Use this for initialization
	void Start () {
		
	}
	
	public void SetData(string strTitle, string strText, bool bLarge = false){
		Debug.Log("Seek title : " + strTitle + "  Seek text : " + strText);
		
		// Update each text
		articleTXT.Text = Singleton<TextManager>.Instance.GetText(strText,"Gazette","Common");
		titleTXT.Text = Singleton<TextManager>.Instance.GetText(strTitle,"Gazette","Common");

		// Check validy
		if(articleTXT.Text == string.Empty || titleTXT.Text == string.Empty) Debug.LogWarning("Text instance of " + articleTXT.Text + " is empty !") ;
					
		// Fix the width!
		articleTXT.Width = 26f;
		titleTXT.Width = 26;
		
	}	
	
	
	public void ApplyData(){
		StartCoroutine(WaitAndScale());
	
	}
	
	
	void UpdateScale(){
			
		float fScale = GetScale(articleBKG.transform.parent);
		articleBKG.transform.position = articleTXT.renderer.bounds.center;
		// The background is centred on the text and scaled from the text's world size divided by
		// ten times the parent scale, plus a 0.1 margin; a text 5 units wide under a total scale
		// of 0.5 gives 5 / (10 * 0.5) + 0.1 = 1.1.
		articleBKG.transform.localScale = new Vector3( (articleTXT.renderer.bounds.max.x - articleTXT.renderer.bounds.min.x) / (10 * fScale ) + 0.1f , 1,(articleTXT.renderer.bounds.max.y - articleTXT.renderer.bounds.min.y) / (10 * fScale ) + 0.1f);
		
		// An empty title hides the title background, and the panel position is left unchanged.
		if(titleTXT.Text != string.Empty ){
			
			titleBKG.SetActive(true);
			
			fScale = GetScale(titleBKG.transform.parent);
			
			titleBKG.transform.position = titleTXT.renderer.bounds.center;
			// The title background reuses the article background's x scale, so both strips have
			// the same width.
			titleBKG.transform.localScale = new Vector3( articleBKG.transform.localScale.x,1,(titleTXT.renderer.bounds.max.y - titleTXT.renderer.bounds.min.y) / (10 * fScale) );
			
			// un peu mieux
			titleBKG.transform.position = new Vector3(0,articleBKG.renderer.bounds.max.y + (titleBKG.renderer.bounds.max.y - titleBKG.renderer.bounds.min.y) / 2,titleBKG.transform.position.z );
			titleTXT.transform.position = titleBKG.transform.position;
			
			// Moves the whole panel down by half the title height, so the article and title
			// together sit centred on the origin.
			gameObject.transform.position = new Vector3(0,-(titleBKG.renderer.bounds.max.y - titleBKG.renderer.bounds.min.y) / 2,0);
	
			
		}else{
			titleBKG.SetActive(false);
		}
	}

	
	IEnumerator WaitAndScale(){
		// Two frames pass before measuring, so the renderer bounds reflect the text that was just
		// set.
		yield return null;
		yield return null;
		
		UpdateScale();
	}
	
	/// <summary>
	/// Multiplies localScale.x up the parent chain, including tf itself; tf at 0.5 under a root at
	/// 2 returns 1.
	/// </summary>
	public float GetScale(Transform tf){
		if(tf.parent == null){
			return tf.localScale.x ;
		}else{
			return tf.localScale.x * GetScale(tf.parent);
		}
	}
		
}
