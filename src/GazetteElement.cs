/*
 * Base for the clickable items of the gazette: it tracks locked, free and read flags, and a
 * clicked, unlocked item opens itself through the virtual Open. An unlocked, unread, non-free item
 * can show a "new" marker, which is removed on its first opening.
 */
using UnityEngine;

public class GazetteElement : MonoBehaviour {
	bool isRead;

	public bool isFree = true;
	
	
	bool isLocked = true;
	public Gazette m_Gazette;
	protected virtual void Open(){
	}
	
	protected virtual void Close(){
	}
	
	protected virtual void IsClosed(){
	}
	
	public virtual void Load(){
	}
	
	public virtual void Unload(){
	}
	
	/// <summary>
	/// True only for items that are unlocked and not free.
	/// </summary>
	public bool IsUnlock(){
		return !isLocked && !isFree;
	}
	
	public bool IsNew(){
		return !isRead;
	}
	
	Material m_Mat;
	GameObject m_newPrefab;

	// Use this for initialization
	void Start () {
		m_Mat = renderer.material;	
	}
	
	private bool m_bPause;

	public void Pause(bool bPause){
		m_bPause = bPause;
	}
	
	void OnMouseDown(){

		if(m_bPause){
			return;
		}
		if(isLocked){
			return;
		}else{
			// The tutorial manager can veto the click; when it does, nothing is marked read.
			if(!Singleton<TutoManager>.Instance.DoAction("Gazette_OpenART_" + gameObject.name)){
				return;				
			}
			
			if(!isRead){
				// Remove gicon
				Singleton<HUDManager>.Instance.RemoveInformationGazette();
				
				isRead = true;
				DestroyImmediate(m_newPrefab);
				m_newPrefab = null;
			}

			// Picks one of three manipulation sounds; Random.Range with integers excludes 4.
			Singleton<SoundManager>.Instance.PlaySound("Interface_Gazette_Manipulation0" + Random.Range(1,4),false,0.75f);
			Open();
		}
	}	
	
	
	public virtual void SetActive(bool bActive){
		if(bActive){
			// The collider is rebuilt each time the item is activated.
			if(collider != null ) DestroyImmediate(collider);
			gameObject.AddComponent<BoxCollider>();
			if(m_newPrefab != null) {
				if(!isFree && !isLocked && !isRead){
					m_newPrefab.SetActive(true);
				}else{
					m_newPrefab.SetActive(false);
				}
			}
		}else{
			Destroy(gameObject.collider);
			if(m_newPrefab != null) m_newPrefab.SetActive(false);
		}

	}

	public bool Unlock(bool bForce, GameObject newPrefab, bool bNew){
		
		if(!isLocked){
			return false;
		}
		
		// This reduces to bForce || isFree: a free item unlocks without forcing, and any item
		// unlocks when forced.
		if(!bForce && isFree || bForce){
			isLocked = false;
			renderer.material.color = new Color(0,0,0,0);
		}
		
		// Only a forced unlock with bNew leaves the item unread, with a hidden marker under the
		// "new" child; SetActive shows it later.
		if(bForce && bNew){
			isRead = false;
			
			m_newPrefab = Instantiate(newPrefab) as GameObject;
			m_newPrefab.transform.parent = transform.FindChild("new");
			m_newPrefab.transform.localPosition = Vector3.zero;
			m_newPrefab.SetActive(false);
		}else{
			isRead = true;
		}
			
	
		return true;
	}
	

	
}
