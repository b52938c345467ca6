using UnityEngine;

/// <summary>
/// Runs one callback once after a delay measured from construction; the owner must call Update each
/// frame and may drop it once IsStopped is true.
/// </summary>
public class StageAction  {
	// liste d'actions a effectuer
	
	private float m_fTime;
	private float m_fStartTime;
	public ActionMethod m_Action;
	private bool m_bStop;
	
	// Use this for initialization
	public StageAction(float fTime, ActionMethod action) 
	{
		m_fTime = fTime;
		m_Action = action;
		
		m_fStartTime = Time.time;
		
		m_bStop = false;
	}
	
	// Update is called once per frame
	public void Update () 
	{
		if(!m_bStop)
		{
			// Strict comparison, so a zero delay still waits until Time.time has moved past the
			// start time.
			if(Time.time - m_fStartTime > m_fTime)
			{
				// l'action a lancer 
				m_bStop = true;
				
				m_Action();
			}
		}
	}
	
	public bool IsStopped()
	{
		return m_bStop;
	}
}
