/*
 * Keeps text dictionaries in two levels: a base name, such as a chapter or Common, maps to named
 * FileDictionary objects. Load reads them from Resources under a language-specific path, and Add
 * takes objects that ResManager already holds. Both skip names that are already present, so the
 * first copy stored under a name stays. Unload and Remove empty the contents but keep the base
 * entries, and GetText looks a UID up by base and dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextManager : Singleton<TextManager>
{
    /// <summary>
    /// Map from base name to dictionary name to FileDictionary; Load and Add create the inner maps
    /// on demand.
    /// </summary>
    Dictionary<string, Dictionary<string, FileDictionary>> m_Dictionary = new Dictionary<string, Dictionary<string, FileDictionary>>();

    public void Load()
    {
        if (!m_Dictionary.ContainsKey("Common"))
        {
            m_Dictionary.Add("Common", new Dictionary<string, FileDictionary>());
        }

        if (!m_Dictionary["Common"].ContainsKey("Dictionary"))
        {
            // Reads the single file "Common/<current language>/Dictionary/Dictionary".
            m_Dictionary["Common"].Add("Dictionary", new FileDictionary("Common/" + Singleton<LangManager>.Instance.GetLang() + "/Dictionary/" + "Dictionary"));
        }
    }

    public void Unload()
    {
        m_Dictionary.Clear();
        m_Dictionary = null;
    }

    public void Load(string strBase, string strDictionnary = "")
    {
        if (!m_Dictionary.ContainsKey(strBase))
        {
            m_Dictionary.Add(strBase, new Dictionary<string, FileDictionary>());
        }

        // An empty name loads every TextAsset in "<base>/<language>/Dictionary", each keyed by its
        // asset name.
        if (strDictionnary == string.Empty)
        {
            UnityEngine.Object[] aObj = Resources.LoadAll(strBase + "/" + Singleton<LangManager>.Instance.GetLang() + "/Dictionary" , typeof(TextAsset));
            foreach (UnityEngine.Object obj in aObj)
            {
                if (!m_Dictionary[strBase].ContainsKey(obj.name))
                {
                    m_Dictionary[strBase].Add(obj.name, new FileDictionary((TextAsset)obj));
                }
            }            
        }
        else
        {
            if (!m_Dictionary[strBase].ContainsKey(strDictionnary))
            {
                // Loads only the file "<base>/<language>/Dictionary/<name>".
                m_Dictionary[strBase].Add(strDictionnary, new FileDictionary(strBase + "/" + Singleton<LangManager>.Instance.GetLang() + "/Dictionary/" + strDictionnary));
            }
        }
    }

    public void Unload(string strBase, string strDictionnary = "")
    {
        if (!m_Dictionary.ContainsKey(strBase))
        {
            return;
        }

        if (strDictionnary == string.Empty)
        {
            // With no name, every dictionary entry under the base is removed, so a later Load
            // rebuilds them.
            m_Dictionary[strBase].Clear();
        }
        else
        {
            if (!m_Dictionary[strBase].ContainsKey(strDictionnary))
            {
                return;
            }
            
            // Only empties the named FileDictionary and keeps its key, so a later Load or Add with
            // the same name is skipped and it stays empty.
            m_Dictionary[strBase][strDictionnary].Clear();
        }

        // Lets Unity free the text assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }

  

    public void Add(string strBase, string strDictionnary = "")
    {
        if (!m_Dictionary.ContainsKey(strBase))
        {
            m_Dictionary.Add(strBase, new Dictionary<string, FileDictionary>());
        }

        if (strDictionnary == string.Empty)
        {
            // Unlike Load, reads nothing from Resources and takes the dictionaries ResManager
            // returns, keying each by its own Name.
            foreach(FileDictionary fileDico in Singleton<ResManager>.Instance.GetDictionnaries(strBase))
            {
                if (!m_Dictionary[strBase].ContainsKey(fileDico.Name))
                {
                    m_Dictionary[strBase].Add(fileDico.Name, fileDico);
                }
            }
        }
        else
        {
            if (!m_Dictionary[strBase].ContainsKey(strDictionnary))
            {
                m_Dictionary[strBase].Add(strDictionnary, Singleton<ResManager>.Instance.GetDictionnary(strBase, strDictionnary));
            }
        }
    }

    /// <summary>
    /// Same clearing rules as Unload(string, string), but does not ask Unity to unload unused
    /// assets.
    /// </summary>
    public void Remove(string strBase, string strDictionnary = "")
    {
        if (!m_Dictionary.ContainsKey(strBase))
        {
            return;
        }

        if (strDictionnary == string.Empty)
        {
            m_Dictionary[strBase].Clear();
        }
        else
        {
            if (!m_Dictionary[strBase].ContainsKey(strDictionnary))
            {
                return;
            }

            m_Dictionary[strBase][strDictionnary].Clear();
        }
    }
    
    public string GetText(string strUID, string strDictionary, string strBase)
    {
        // The base and dictionary must already be loaded, because these indexers throw
        // KeyNotFoundException otherwise; only a missing UID is logged and handled.
        if (!m_Dictionary[strBase][strDictionary].ContainsKey(strUID))
        {
            Debug.LogWarning("Dictionary[base:" + strBase + "][dictionary:" + strDictionary + "] does not contains key " + strUID + " !");
        }

        if (m_Dictionary != null &&
            m_Dictionary[strBase] != null &&
            m_Dictionary[strBase][strDictionary] != null &&
            m_Dictionary[strBase][strDictionary].ContainsKey(strUID))
        {
            // Both the literal two characters \n and every '#' become real line breaks, so "A#B"
            // returns two lines.
            return m_Dictionary[strBase][strDictionary][strUID].Replace("\\n", "\n").Replace("#", "\n");
        }
        else
        {
            return string.Empty;
        }
    }
}
