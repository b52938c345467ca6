/*
 * Wraps a level GameObject together with a hint cursor, a copy of a given cursor template placed
 * under the object's "Dummy" child. SetHelpVisible starts the cursor's intro or outro clip, and
 * three flags track which transition is running. Update completes each transition once its clip
 * stops, hiding the cursor or telling the tutorial "CursorOn". The equality operators let an
 * ObjectLevel be compared directly with its GameObject.
 */
using System;
using UnityEngine;

public class	ObjectLevel
{
	private GameObject	m_Object;
	private GameObject	m_ObjectHelp;
    private GameObject m_ObjectCursor;
    private bool m_bIntro;
    private bool m_bExtro;
    private bool m_bVisible = false;

    public ObjectLevel(GameObject go, Transform aCursor)
    {
        m_Object = go;
        m_ObjectHelp = m_Object.transform.FindChild("Dummy").gameObject;

        // The cursor copy starts inactive and appears only through SetHelpVisible.
        m_ObjectCursor = UnityEngine.Object.Instantiate(aCursor.gameObject, m_ObjectHelp.transform.position, Quaternion.identity) as GameObject;
        m_ObjectCursor.transform.parent = m_ObjectHelp.transform;
        m_ObjectCursor.transform.localScale = Vector3.one;
        m_ObjectCursor.animation["Take 001"].layer = 4;

        m_ObjectCursor.SetActive(false);
    }

    public GameObject MainObject
	{
		get{ return m_Object; }
	}
	public Collider	MainCollider
	{
		get{ return m_Object.collider; }
	}

    public void Clear()
    {
        // Destroys only the cursor copy; the wrapped object stays.
        UnityEngine.Object.DestroyImmediate(m_ObjectCursor);
    }

	/// <summary>
	/// Both overrides keep plain reference equality; the == overloads against GameObject do not
	/// affect them.
	/// </summary>
	public override bool Equals(object obj)
	{
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}



    /// <summary>
    /// Showing is skipped while the intro plays or once fully shown, and hiding is skipped while
    /// the outro plays or when hidden. Reversing mid-transition starts the opposite clip at the
    /// mirrored point, so an outro 0.3 through restarts the intro at 0.7 and the cursor does not
    /// jump.
    /// </summary>
    public void SetHelpVisible(bool bVisible)
    {
        if (bVisible)
        {
            if (m_bIntro || (m_bVisible && !m_bExtro))
            {
                return;
            }
            m_bIntro = true;
            m_bVisible = true;
            if (m_bExtro)
            {
                m_bExtro = false;
                float fRev = 1f - m_ObjectCursor.animation["Cursor_Extro"].normalizedTime;
                m_ObjectCursor.animation.Play("Cursor_Intro");
                m_ObjectCursor.animation["Cursor_Intro"].normalizedTime = fRev;
            }
            else
            {
                m_ObjectCursor.SetActive(true);
                m_ObjectCursor.animation.Play("Cursor_Intro");
            }
        }
        else
        {
            if (m_bExtro || !m_bVisible)
            {
                return;
            }
            m_bExtro = true;
            if (m_bIntro)
            {
                m_bIntro = false;
                float fRev = 1f - m_ObjectCursor.animation["Cursor_Intro"].normalizedTime;
                m_ObjectCursor.animation.Play("Cursor_Extro");
                m_ObjectCursor.animation["Cursor_Extro"].normalizedTime = fRev;
            }
            else
            {
                m_ObjectCursor.animation.Play("Cursor_Extro");
            }
        }
    }

    /// <summary>
    /// A finished outro deactivates the cursor; a finished intro marks it visible and reports
    /// "CursorOn" to the tutorial.
    /// </summary>
    public void Update()
    {
        if (m_bExtro && !m_ObjectCursor.animation.IsPlaying("Cursor_Extro"))
        {
            m_bExtro = false;
            m_bVisible = false;
            m_ObjectCursor.SetActive(false);
        }
        if (m_bIntro && !m_ObjectCursor.animation.IsPlaying("Cursor_Intro"))
        {
            m_bIntro = false;
            m_bVisible = true;
            Singleton<TutoManager>.Instance.DoAction("CursorOn");
        }
    }

    public void SetColliderEnable(bool bEnable)
    {
        m_Object.collider.enabled = bEnable;
    }

    /// <summary>
    /// Compares by the wrapped MainObject, so an ObjectLevel equals the GameObject it was built
    /// from.
    /// </summary>
    public static bool operator == (ObjectLevel c1, GameObject c2) 
	{
		return (c2 == c1.MainObject);
	}
	public static bool operator == (GameObject c2, ObjectLevel c1) 
	{
		return c1 == c2;
	}
	public static bool operator != (ObjectLevel c1, GameObject c2) 
	{
		return (c2 != c1.MainObject);
	}
	public static bool operator != (GameObject c2, ObjectLevel c1) 
	{
		return c1 != c2;
	}
}
