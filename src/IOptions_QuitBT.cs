using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class IOptions_QuitBT : MonoBehaviour 
{
	// la fonction a retourner e l'interface parent
	ActionMethod	m_Callback;
	
	public void SetCallback(ActionMethod cb)
	{
		m_Callback = cb;
	}
	
	/// <summary>
	/// Throws if SetCallback was never called.
	/// </summary>
	void OnMouseDown()
	{
		// on appelle le retour
		m_Callback();
	}
}
