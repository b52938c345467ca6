/*
 * Opens an image by asking the gazette to zoom it under this object's name.
 */
using UnityEngine;

public class GazetteImage : GazetteElement {
	
	protected override void Open(){
		
		m_Gazette.ZoomImage(gameObject.name);
		
				
		base.Open();
	}
	
	protected override void Close(){
		
		base.Close();
	}
	
	protected override void IsClosed(){
		base.IsClosed();
	}
	
}
