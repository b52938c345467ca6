using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bundle table: the resource paths held by the text asset at a path, one a line. No asset
/// gives an empty list.
/// </summary>
public class FileArray
{
    List<string> m_lstPaths = new List<string>();

    public FileArray(string strPath)
    {
        TextAsset asset = (TextAsset)Resources.Load(strPath);
        if (asset == null)
            return;
        foreach (string strLine in asset.text.Split('\n'))
        {
            if (strLine.Trim() != string.Empty)
                m_lstPaths.Add(strLine.Trim());
        }
        Resources.UnloadAsset(asset);
    }

    public int Count { get { return m_lstPaths.Count; } }

    public string this[int i] { get { return m_lstPaths[i]; } }
}
