using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A start cell that owns the chain of cells the player has drawn from it, grouped by m_iGroup.
/// </summary>
public class MG3ElementStart : MG3Element
{
    private int m_iGroup;
    private List<MG3Element> m_lstElements;

    /// <summary>
    ///  element in cell
    /// </summary>
    public MG3ElementStart(GameObject go,Transform parent, int x, int y, int iGroup)
        : base(go, parent, x, y)
    {
        m_iGroup = iGroup;
    }

    /// <summary>
    /// Get group
    /// </summary>
    public int Group { get { return m_iGroup; } }

    /// <summary>
    /// Get list of element
    /// </summary>
    public List<MG3Element> List { get { return m_lstElements; } }

    /// <summary>
    /// Add element
    /// </summary>
    public void AddElement(MG3Element elt)
    {
        if (m_lstElements == null)
        {
            m_lstElements = new List<MG3Element>();
        }
        m_lstElements.Add(elt);
    }

    /// <summary>
    /// Clear list
    /// </summary>
    public void ClearList()
    {
        if (m_lstElements == null)
            return;
        foreach (MG3Element elt in m_lstElements)
        {
            elt.SetState(true);
        }
        m_lstElements.Clear();
        m_lstElements = null;
    }

    /// <summary>
    /// Test if last element in list is neighbor of new element
    /// </summary>
    public override bool IsNeighbor(MG3Element elt)
    {
        if (!m_bActive)
            return false;
        if (m_lstElements == null)
            return base.IsNeighbor(elt);
        return elt.IsNeighbor(m_lstElements[m_lstElements.Count - 1]);
    }

    /// <summary>
    /// Destroy component
    /// </summary>
    public override void Destroy()
    {
        if (m_lstElements != null)
        {
            foreach (MG3Element elt in m_lstElements)
            {
                elt.Destroy();
            }
        }
        base.Destroy();
    }
}
/// <summary>
/// A cell that carries a checkpoint number.
/// </summary>
public class MG3ElementCheck : MG3Element
{
    private int m_iCheck;

    public MG3ElementCheck(GameObject go, Transform parent, int x, int y, int iCheck)
        : base(go, parent, x, y)
    {
        m_iCheck = iCheck;
    }

    /// <summary>
    /// Get number of check
    /// </summary>
    public int CheckPoint { get { return m_iCheck; } }
}
