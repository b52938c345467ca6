using UnityEngine;
using System.Collections;

/// <summary>
/// One colour pair in the linking puzzle: two endpoints, the path the player draws, and its status.
/// </summary>
public class ColorGameItem {

    // Initialization
    public ColorGameItem() {
    }

    // Use this for initialization
    void Start () {
	}

    // Color of the dots
    public Color color{get; set;}
    // Where is lying the starting dot
    public Vector2 startPosition{get; set;}
    // Where is lying the ending dot
    public Vector2 endPosition { get; set; }
    // Which dots we have to cover in order to create a path between the start and the end
    public ArrayList path { get; set; }
    // We know if the player interact with this color or not
    public bool isFocus { get; set; }
    // We know if the start and the end are linked
    public bool isComplete { get; set; }
}
