/*
 * Tracks one ingredient's dose in the mix, the order stamp of its latest addition and whether it
 * is rare; its own renderer is shown only while selected, acting as a highlight.
 */
using UnityEngine;
using System;

[RequireComponent (typeof ( BoxCollider ))]
[RequireComponent(typeof(MeshRenderer))]
public class Well_Ingredient : MonoBehaviour
{
	public string 	strDescID;
	public string 	strName;
    public int      iQuantityNeeded = 0;
    public int      iQuantityUsed = 0;
    private int     iOrder;
    public bool     bRare = false;
	public bool 	bSolid = true;

    void Start()
    {
        ResetOrder();
    }

	public void SetSelected(bool bSelected)
	{
        gameObject.renderer.enabled = bSelected;
	}

    public int GetOrder()
    {
        return iOrder;
    }

    /// <summary>
    /// Overwrites the order with the latest stamp and, for positive doses, plays a solid or liquid
    /// sound; integer Random.Range excludes its top bound, so variants 1 to 3 are picked.
    /// </summary>
    public void Add(int i, int order)
    {
		if ( i > 0 )
		{
		    if( bSolid )
            {
                Singleton<SoundManager>.Instance.PlaySound("Chap5_EnigmePuits_Epice" + UnityEngine.Random.Range(1, 4));
            }
            else
            {
                Singleton<SoundManager>.Instance.PlaySound("Chap5_EnigmePuits_Liquide" + UnityEngine.Random.Range(1, 4));
            }
		}

        iOrder = order;
        iQuantityUsed += i;
    }

    public void Remove(int i)
    {
        iQuantityUsed -= i;
        if (iQuantityUsed < 0)
        {
            iQuantityUsed = 0;
        }
    }

    public bool IsRare()
    {
        return bRare;
    }

    public bool IsUsed()
    {
        return (iQuantityUsed > 0);
    }

    public void Reset()
    {
        iQuantityUsed = 0;
        ResetOrder();
    }

    /// <summary>
    /// Unused rare ingredients get int.MaxValue and unused normal ones 0, so the minigame's order
    /// check ignores them.
    /// </summary>
    private void ResetOrder()
    {
        if (bRare)
        {
            iOrder = int.MaxValue;
        }
        else
        {
            iOrder = 0;
        }
    }

}
