using UnityEngine;

/// <summary>
/// Reports each frame whether the cursor is over its collider while enabled.
/// </summary>
public class UIButton : MonoBehaviour
{
	// This is to overwrite the default camera if the user interface is no rendered by main camera
	// For example for teddy interface, the camera renders only the layer Teddy, so we have to overwrite the camera	
	public Camera usrCamera;
	public string strName;
	
	private bool m_bEnable;
	private bool m_bClick;
	
	private BoxCollider m_Collider;
	
	// on attend ce nouveau booleen
	public bool	Enable {
		get { return m_bEnable; }
		set { m_bEnable = value; } 
	}
	// il est en m_bClick sur le frame courant
	public bool Click {
		get { return m_bClick; }
	}
	
	// le nom du bouton
	public string Name {
		get { return strName; }
	}
	
	// Use this for initialization
	void Start () 
	{
		m_Collider = GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Cleared every frame, so Click reflects only the current frame.
		m_bClick = false;
		
		if(m_bEnable)
		{		
			RaycastHit hit;
			Ray ray = (usrCamera != null ? usrCamera : Camera.main).ScreenPointToRay(Input.mousePosition);
		
			if(Physics.Raycast(ray, out hit, 1000.0f))
			{
				// True on hover alone; the mouse button is not checked here.
				if(hit.collider == m_Collider)
				{
					// on check si on a clique sur le game object
					m_bClick = true;
				}
			}
		}
	}
}
