/*
 * Opens an article by asking the gazette to zoom it, keyed by this object's name, with title key
 * name + "_T", or an empty title when bTitle is false.
 */
using UnityEngine;

public class GazetteArticle : GazetteElement {
	
	public bool bLarge;
	public bool bTitle = true;
	
	protected override void Open(){
		
		m_Gazette.ZoomArticle(
			bTitle ? gameObject.name + "_T" : string.Empty,
			gameObject.name,
			bLarge);

				
		base.Open();
	}
	
	protected override void Close(){
		
		base.Close();
	}
	
	protected override void IsClosed(){
		base.IsClosed();
	}
	
}
