/*
 * One piece on the minigame 3 grid: constructing it clones a prefab under a grid cell transform
 * and records the piece's integer grid coordinates. Two pieces count as adjacent when their
 * coordinates differ by one step horizontally or vertically, and an inactive piece neither reports
 * neighbours nor catches raycasts.
 */
using UnityEngine;

public class MG3Element
{
    protected int m_iX;
    protected int m_iY;
    protected GameObject m_go;
    protected bool m_bActive = true;
	
	public MG3Element(GameObject go, Transform parent, int x, int y)
	{
        m_go = Object.Instantiate(go) as GameObject;
        m_go.transform.parent = parent;
        m_go.transform.localPosition = Vector3.zero;
        m_iX = x;
        m_iY = y;
	}

    public int X { get { return m_iX; } }
    public int Y { get { return m_iY; } }
    public GameObject Go { get { return m_go; } }
    public Transform Parent { get { return m_go.transform.parent; } }

    public virtual bool IsNeighbor(MG3Element elt)
    {
        // A Manhattan distance of exactly 1 is required: (2,3) and (2,4) are neighbours, but (2,3)
        // and (3,4) are not.
        return m_bActive && Mathf.Abs(elt.X - m_iX) + Mathf.Abs(elt.Y - m_iY) == 1;
    }

    public void SetActive(bool b)
    {
        m_bActive = b;
        m_go.SetActive(b);
    }

    public void SetState(bool b, int iColor)
    {
        // Group 0 and group 1 map to fixed tints; any other group value leaves the piece
        // unchanged.
        switch (iColor)
        {
            case 0:
                SetState(b, new Color(0.93f, 0.49f, 0.19f, 1.0f));
                break;
            case 1:
                SetState(b, new Color(0.19f, 0.59f, 0.93f, 1.0f));
                break;
            default:
                break;
        }
    }

    public void SetState(bool b)
    {
        SetState(b, new Color(0.58f, 0.58f, 0.58f, 1.0f));
    }

    public void SetState(bool b, Color color)
    {
        m_go.SetActive(true);
        m_go.renderer.material.color = color;
    }

    public virtual void Destroy()
    {
        Object.DestroyImmediate(m_go);
    }

    public bool IsRayCast(Ray ray)
    {
        RaycastHit rayInfo;
        // The hit is tested on the parent grid cell's collider rather than on the cloned piece,
        // within 1000 units.
        return m_bActive && m_go.transform.parent.collider.Raycast(ray, out rayInfo, 1000);
    }
}
