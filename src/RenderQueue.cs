using UnityEngine;

/// <summary>
/// The render queue that objects instantiated under this one take for their material.
/// </summary>
public class RenderQueue : MonoBehaviour
{
    public int queue;
}
