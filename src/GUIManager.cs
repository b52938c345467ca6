/*
 * Scales IMGUI drawing from a 1280 by 800 layout to the real screen size.
 */
using UnityEngine;

public class GUIManager : Singleton<GUIManager>
{
    #region Properties
    const int originalWidth = 1280;
    const int originalHeight = 800;
    #endregion

    public int OriginalWidth
    {
        get { return originalWidth; }
    }

    public int OriginalHeight
    {
        get { return originalHeight; }
    }

    public void BeginGUI()
    {
        // On a 1920 by 1200 screen both factors are 1.5; the axes scale separately, so other
        // aspect ratios stretch. EndGUI must follow to restore the identity matrix.
        float resX = Screen.width / (float)originalWidth;
        float resY = Screen.height / (float)originalHeight;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(resX, resY, 1));
    }

    public Matrix4x4 GetMatrix()
    {
        // Builds the same matrix as BeginGUI but returns it without setting GUI.matrix.
        float resX = Screen.width / (float)originalWidth;
        float resY = Screen.height / (float)originalHeight;
        return Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(resX, resY, 1));
    }

    public void EndGUI()
    {
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
    }
}
