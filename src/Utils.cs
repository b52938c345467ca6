using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Puts the object and all its children on the layer.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, int iLayer)
    {
        obj.layer = iLayer;
        foreach (Transform child in obj.transform)
            SetLayerRecursively(child.gameObject, iLayer);
    }
}
