using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Represents a ResBundle to organize loading and unloading of ressource
/// </summary>
public abstract class ResBundle : StateGraph
{
    #region Variables

    /// <summary>
    /// Name of ResBundle (can be a file name or a scene name)
    /// </summary>
    protected string m_strName;

    /// <summary>
    /// Have been XML loaded
    /// </summary>
    protected bool m_bLoadingXML;

    /// <summary>
    /// Have been Dictionary loaded
    /// </summary>
    protected bool m_bLoadingDic;

    /// <summary>
    /// Have been Texture loaded
    /// </summary>
    protected bool m_bLoadingTex;

    /// <summary>
    /// Have been Item loaded
    /// </summary>
    protected bool m_bLoadingItem;

    /// <summary>
    /// Guard that say that this ResBundle if ready for graphical destroy
    /// </summary>
    protected bool m_bWaitDispose;

    /// <summary>
    /// List of all loaded XML
    /// </summary>
    protected Dictionary<string, XmlDocument> m_dicXML;
    /// <summary>
    /// List of all loaded Dictionary data
    /// </summary>
    protected Dictionary<string, FileDictionary> m_dicDic;
    /// <summary>
    /// List of all loaded Texture
    /// </summary>
    protected Dictionary<string, Texture> m_dicTex;
    /// <summary>
    /// List of all loaded Item
    /// </summary>
    protected Dictionary<string, GameObject> m_dicItem;
    /// <summary>
    /// List of all loaded Sound
    /// </summary>
    protected Dictionary<string, AudioClip> m_dicSound;
    #endregion

    #region ResBundle Methods

    /// <summary>
    /// Instantiates a new instance of ResBundle
    /// </summary>
    /// <param name="strName">Name of ResBundle (can be a file name or a scene name)</param>
    public ResBundle(string strName)
    {
        // The resource dictionaries are left null here, and the subclass creates them.
        m_strName = strName;
        m_bWaitDispose = false;
    }

    /// <summary>
    /// Property access to the Name of ResBundle
    /// </summary>
    /// <value>Name of ResBundle (can be a file name or a scene name)</value>
    public string Name { get { return m_strName; } }

    /// <summary>
    /// Property access to the WaitDispose guard
    /// </summary>
    /// <value>Guard that say that this ResBundle if ready for graphical destroy</value>
    public bool WaitDispose { get { return m_bWaitDispose; } }

    /// <summary>
    /// Initializes unloading state
    /// </summary>
    public abstract void Unload();

    /// <summary>
    /// The Contain methods return false while the maps are null, so they are safe to use before the
    /// subclass creates them.
    /// </summary>
    public bool ContainXML(string strName) { return m_dicXML != null && m_dicXML.ContainsKey(strName); }
    public bool ContainDictionnary(string strName) { return m_dicDic != null && m_dicDic.ContainsKey(strName); }
    public bool ContainTexture(string strName) { return m_dicTex != null && m_dicTex.ContainsKey(strName); }
    public bool ContainItem(string strName) { return m_dicItem != null && m_dicItem.ContainsKey(strName); }
    public bool ContainSound(string strName) { return m_dicSound != null && m_dicSound.ContainsKey(strName); }

    /// <summary>
    /// Gets a XmlDocument
    /// </summary>
    /// <param name="strName">Name of the XML objet</param>
    public XmlDocument GetXML(string strName) { return m_dicXML[strName]; }
    /// <summary>
    /// The Get methods use the indexer and throw KeyNotFoundException for an unknown name; check
    /// with the Contain methods first.
    /// </summary>
    public AudioClip GetSound(string strName) { return m_dicSound[strName]; }
    public FileDictionary GetDictionnary(string strName) { return m_dicDic[strName]; }
    /// <summary>
    /// This returns a snapshot array in dictionary value order. It has zero length when nothing is
    /// loaded, and it throws if m_dicDic is null.
    /// </summary>
    public FileDictionary[] GetDictionnaries() {
        FileDictionary[] aDicDummy = new FileDictionary[m_dicDic.Count];
        int i = 0;
        foreach (FileDictionary dicDummy in m_dicDic.Values)
        {
            aDicDummy[i] = dicDummy;
            i++;
        }

        return aDicDummy;
    }
    public Texture GetTexture(string strName) { return m_dicTex[strName]; }
    public GameObject GetItem(string strName) { return m_dicItem[strName]; }

    #endregion
}
