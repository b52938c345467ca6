using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One language's texts: a text asset of KEY=text lines, split at the first '='. No asset gives
/// an empty dictionary.
/// </summary>
public class FileDictionary
{
    Dictionary<string, string> m_dicTexts = new Dictionary<string, string>();
    string m_strName;

    public FileDictionary(string strPath) : this((TextAsset)Resources.Load(strPath))
    {
        m_strName = System.IO.Path.GetFileName(strPath);
    }

    public FileDictionary(TextAsset asset)
    {
        if (asset == null)
            return;
        m_strName = asset.name;
        foreach (string strLine in asset.text.Split('\n'))
        {
            int iSep = strLine.IndexOf('=');
            if (iSep > 0)
                m_dicTexts[strLine.Substring(0, iSep).Trim()] = strLine.Substring(iSep + 1).TrimEnd('\r');
        }
    }

    public string Name { get { return m_strName; } }

    public void Clear() { m_dicTexts.Clear(); }

    public bool ContainsKey(string strKey) { return m_dicTexts.ContainsKey(strKey); }

    public string this[string strKey] { get { return m_dicTexts[strKey]; } }
}
