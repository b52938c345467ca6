/*
 * Holds one spoon's dose size and shows selection through its first child's renderer;
 * SwitchSelection flips it and returns the new state.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
public class Well_Spoon : MonoBehaviour {
    public int iQuantity;

	public void SetSelected( bool bSelected )
	{
        transform.GetChild(0).renderer.enabled = bSelected;
	}

    public bool SwitchSelection()
    {
        transform.GetChild(0).renderer.enabled = !transform.GetChild(0).renderer.enabled;
        return transform.GetChild(0).renderer.enabled;
    }
}
