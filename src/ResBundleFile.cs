using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a file ResBundle
/// </summary>
public class ResBundleFile : ResBundle
{
    #region States

    /// <summary>
    /// Each load state reads one file per Update call and moves on to the next state once its array
    /// is exhausted, so loading runs XML, Dic, Tex, Item, Sound in that fixed order.
    /// </summary>
    State LoadingXML;
    State LoadingDic;
    State LoadingTex;
    State LoadingItem;
    State LoadingSound;

    /// <summary>
    /// Unloading runs in the same order as loading, one state per Update call, and ends with
    /// StopState after sounds.
    /// </summary>
    State UnloadingXML;
    State UnloadingDic;
    State UnloadingTex;
    State UnloadingItem;
    State UnloadingSound;

    /// <summary>
    /// Current index of file array that is loading
    /// </summary>
    protected int m_iLoadingArrayID;
    /// <summary>
    /// Current index of loaded file
    /// </summary>
    protected int m_iLoadingID;
    /// <summary>
    /// Path of file array that is loading
    /// </summary>
    protected FileArray m_aLoadingFile;

    /// <summary>
    /// Instantiates a new instance of ResBundleFile
    /// </summary>
    /// <param name="strName">Name of file relative to root path wihtout extension</param>
    public ResBundleFile(string strName) : base(strName)
    {
        // States must exist before ChangeState below, since the constructor starts loading
        // immediately.
        LoadingXML = new State(this, "LoadingXML", StateLoadingXMLBegin, StateLoadingXMLUpdate, StateLoadingXMLEnd, null);
        LoadingDic = new State(this, "LoadingDic", StateLoadingDicBegin, StateLoadingDicUpdate, StateLoadingDicEnd, null);
        LoadingTex = new State(this, "LoadingTex", StateLoadingTexBegin, StateLoadingTexUpdate, StateLoadingTexEnd, null);
        LoadingItem = new State(this, "LoadingItem", StateLoadingItemBegin, StateLoadingItemUpdate, StateLoadingItemEnd, null);
        LoadingSound = new State(this, "LoadingSound", StateLoadingSoundBegin, StateLoadingSoundUpdate, StateLoadingSoundEnd, null);

        UnloadingXML = new State(this, "UnloadingXML", StateUnloadingXMLBegin, StateUnloadingXMLUpdate, StateUnloadingXMLEnd, null);
        UnloadingDic = new State(this, "UnloadingDic", StateUnloadingDicBegin, StateUnloadingDicUpdate, StateUnloadingDicEnd, null);
        UnloadingTex = new State(this, "UnloadingTex", StateUnloadingTexBegin, StateUnloadingTexUpdate, StateUnloadingTexEnd, null);
        UnloadingItem = new State(this, "UnloadingItem", StateUnloadingItemBegin, StateUnloadingItemUpdate, StateUnloadingItemEnd, null);
        UnloadingSound = new State(this, "UnloadingSound", StateUnloadingSoundBegin, StateUnloadingSoundUpdate, StateUnloadingSoundEnd, null);

        // The dictionaries are created here, so the Contain methods in ResBundle see non-null maps
        // as soon as construction ends.
        m_dicXML = new Dictionary<string, XmlDocument>();
        m_dicDic = new Dictionary<string, FileDictionary>();
        m_dicTex = new Dictionary<string, Texture>();
        m_dicItem = new Dictionary<string, GameObject>();
        m_dicSound = new Dictionary<string, AudioClip>();

        // Loading begins on construction; callers do not trigger it separately.
        ChangeState(LoadingXML);
    }

    /// <summary>
    /// Starts unloading object
    /// </summary>
    public override void Unload()
    {
        // Unload always restarts at the XML step whatever state the bundle is in, so calling it
        // mid-load drops any loading still pending.
        ChangeState(UnloadingXML);
    }

    /// <summary>
    /// Update loading file array with the path
    /// </summary>
    /// <param name="strPath">File path</param>
    private void UpdateLoadingArray(string strPath)
    { 
        // The array path is the bundle name followed by the type-specific suffix from ResManager,
        // for example the name plus aXMLPath.
        m_aLoadingFile = new FileArray(m_strName + strPath);
    }

    /// <summary>
    /// Initializes loading state for XML
    /// </summary>
    private void StateLoadingXMLBegin()
    {
        UpdateLoadingArray(ResManager.aXMLPath);
        m_iLoadingID = 0;
    }

    /// <summary>
    /// Update loading task for XML
    /// </summary>
    private void StateLoadingXMLUpdate()
    {
        // A null array or an empty one skips straight to the next state on the first update.
        // m_iLoadingID only grows, so each file is read once.
        if (m_aLoadingFile != null && m_aLoadingFile.Count > m_iLoadingID)
        {
            // Lad XML
            XmlDocument xmlDoc = new XmlDocument();
            // Load only one file per frame so that the player don't feel the UI freeze
            TextAsset xmlAsset = (TextAsset)Resources.Load(m_aLoadingFile[m_iLoadingID].Replace("$LANG$", Singleton<LangManager>.Instance.GetLang()));
            // Resources.Load returns null when no asset exists at the path: the file is skipped,
            // so GetXML finds no document of that name.
            if (xmlAsset == null)
            {
                m_iLoadingID++;
                return;
            }
            string strXML = xmlAsset.text;

            // LoadXml throws on malformed text, which stops this step before the key is added.
            xmlDoc.LoadXml(strXML);

            // The XML file is usually not used after the load
            Resources.UnloadAsset(xmlAsset); // http://forum.unity3d.com/threads/157829-Resources.UnloadAsset()-does-not-free-memory-reliably

            // The key is the file name taken from the path before $LANG$ is replaced, so keys stay
            // the same across languages and a reload after a language change finds the same names.
            // Two paths with the same file name make Add throw.
            m_dicXML.Add(Path.GetFileName(m_aLoadingFile[m_iLoadingID]), xmlDoc);
            // The index advances only after a successful add, so a throw above retries the same
            // file on the next update.
            m_iLoadingID++;
        }
        else
        {
            // The move to the next state happens on the update after the last file, so each type
            // costs one extra frame.
            ChangeState(LoadingDic);
        }
    }

    /// <summary>
    /// Finish loading state for XML
    /// </summary>
    private void StateLoadingXMLEnd()
    {

    }

    /// <summary>
    /// Initializes loading state for Dictionary
    /// </summary>
    private void StateLoadingDicBegin()
    {
        UpdateLoadingArray(ResManager.aDicPath);
        m_iLoadingID = 0;
    }

    /// <summary>
    /// Update loading task for Dictionary
    /// </summary>
    private void StateLoadingDicUpdate()
    {
        if (m_aLoadingFile != null && m_aLoadingFile.Count > m_iLoadingID)
        {
            // Load dictionnary
            // Load only one file per frame so that the player don't feel the UI freeze
            m_dicDic.Add(Path.GetFileName(m_aLoadingFile[m_iLoadingID]), new FileDictionary(m_aLoadingFile[m_iLoadingID].Replace("$LANG$", Singleton<LangManager>.Instance.GetLang()))); // Add $LANG$ here and not in the application, like that we are sure $LANG$ won't be in the key and we can reload
            m_iLoadingID++;
        }
        else
        {
            // Textures are loaded after dictionaries are complete.
            ChangeState(LoadingTex);
        }
    }

    /// <summary>
    /// Finish loading state for Dictionary
    /// </summary>
    private void StateLoadingDicEnd()
    {
    }

    /// <summary>
    /// Initializes loading state for Texture
    /// </summary>
    private void StateLoadingTexBegin()
    {
        UpdateLoadingArray(ResManager.aTexPath);
        m_iLoadingID = 0;
    }

    /// <summary>
    /// Update loading task for Texture
    /// </summary>
    private void StateLoadingTexUpdate()
    {
        if (m_aLoadingFile != null && m_aLoadingFile.Count > m_iLoadingID)
        {
            // Load Texture
            // Load only one file per frame so that the player don't feel the UI freeze
            Texture texDummy = (Texture)Resources.Load(m_aLoadingFile[m_iLoadingID].Replace("$LANG$", Singleton<LangManager>.Instance.GetLang()));
            // A null result from Resources.Load or a wrong asset type is not checked here. A
            // failed cast throws, while a null is stored as is.
            m_dicTex.Add(Path.GetFileName(m_aLoadingFile[m_iLoadingID]), texDummy);
            m_iLoadingID++;
        }
        else
        {
            ChangeState(LoadingItem);
        }
    }

    /// <summary>
    /// Finish loading state for Texture
    /// </summary>
    private void StateLoadingTexEnd()
    {

    }

    /// <summary>
    /// Initializes loading state for Item
    /// </summary>
    private void StateLoadingItemBegin()
    {
        UpdateLoadingArray(ResManager.aItemPath);
        m_iLoadingID = 0;
    }

    /// <summary>
    /// Update loading task for Item
    /// </summary>
    private void StateLoadingItemUpdate()
    {
        if (m_aLoadingFile != null && m_aLoadingFile.Count > m_iLoadingID)
        {
            // Prefabs are stored as loaded assets and are not instantiated here.
            GameObject itemDummy =  (GameObject)Resources.Load(m_aLoadingFile[m_iLoadingID].Replace("$LANG$", Singleton<LangManager>.Instance.GetLang()));
            m_dicItem.Add(Path.GetFileName(m_aLoadingFile[m_iLoadingID]), itemDummy);
            m_iLoadingID++;
        }
        else
        {
            ChangeState(LoadingSound);
        }
    }

    /// <summary>
    /// Finish loading state for Item
    /// </summary>
    private void StateLoadingItemEnd()
    {

    }

    /// <summary>
    /// Initializes loading state for Sound
    /// </summary>
    private void StateLoadingSoundBegin()
    {
        UpdateLoadingArray(ResManager.aSoundPath);
        m_iLoadingID = 0;
    }

    /// <summary>
    /// Update loading task for Sound
    /// </summary>
    private void StateLoadingSoundUpdate()
    {
        if (m_aLoadingFile != null && m_aLoadingFile.Count > m_iLoadingID)
        {
            AudioClip sndDummy = (AudioClip)Resources.Load(m_aLoadingFile[m_iLoadingID].Replace("$LANG$", Singleton<LangManager>.Instance.GetLang()));
            m_dicSound.Add(Path.GetFileName(m_aLoadingFile[m_iLoadingID]), sndDummy);
            m_iLoadingID++;
        }
        else
        {
            // Sound is the last load step, and stopping the graph here marks loading as finished.
            StopState();
        }
    }

    /// <summary>
    /// Finish loading state for Sound
    /// </summary>
    private void StateLoadingSoundEnd()
    {

    }

    /// <summary>
    /// Initializes unloading state for XML
    /// </summary>
    private void StateUnloadingXMLBegin()
    {
        // XML content is emptied before the map is cleared, so documents still referenced
        // elsewhere are left empty.
        foreach (XmlDocument xmlDoc in m_dicXML.Values)
        {
            xmlDoc.RemoveAll();
        }

        // Reset dictionnary
        m_dicXML.Clear();
    }

    /// <summary>
    /// Update unload task for XML
    /// </summary>
    private void StateUnloadingXMLUpdate()
    {
        // Each unload step clears everything in its Begin call, so Update only hands over to the
        // next state.
        ChangeState(UnloadingDic);
    }

    /// <summary>
    /// Finish unloading state for XML
    /// </summary>
    private void StateUnloadingXMLEnd()
    {

    }

    /// <summary>
    /// Initializes unloading state for Dictionary
    /// </summary>
    private void StateUnloadingDicBegin()
    {
        // Each FileDictionary is cleared in place, so anyone still holding one sees it empty.
        foreach (FileDictionary dicDummy in m_dicDic.Values)
        {
            dicDummy.Clear();
        }

        m_dicDic.Clear();
    }

    /// <summary>
    /// Update unload task for Dictionary
    /// </summary>
    private void StateUnloadingDicUpdate()
    {
        ChangeState(UnloadingTex);
    }

    /// <summary>
    /// Finish unloading state for Dictionary
    /// </summary>
    private void StateUnloadingDicEnd()
    {

    }

    /// <summary>
    /// Initializes unloading state for Texture
    /// </summary>
    private void StateUnloadingTexBegin()
    {
        // Only assets from Resources.Load are unloaded here. Null entries stored during loading
        // are passed as they are.
        foreach (Texture texDummy in m_dicTex.Values)
        {
            // A texture must not be destroyed by Destroy(), You must use Resources.UnloadAsset() instead.
            Resources.UnloadAsset(texDummy);
        }

        m_dicTex.Clear();
    }

    /// <summary>
    /// Update unload task for Texture
    /// </summary>
    private void StateUnloadingTexUpdate()
    {
        // Items come next. Their unload ends with UnloadUnusedAssets, which needs the references
        // in m_dicItem dropped first.
        ChangeState(UnloadingItem);
    }

    /// <summary>
    /// Finish unloading state for Texture
    /// </summary>
    private void StateUnloadingTexEnd()
    {

    }

    /// <summary>
    /// Initializes unloading state for Item
    /// </summary>
    private void StateUnloadingItemBegin()
    {
        // An item can be a prefab (not in memory) or an instance (in memory)
        // Instances are not created with Resources.Load() but with Instantiate() so there's no need to unload them with Resources.UnloadAsset()
        // • Resources.UnloadAsset only works if you use the Resources folder, since it needs it to find the resource.
        // • If your Resource is an Object created with Resources.Load() then you must call Resources.UnloadAsset()
        // • If your Resource is a GameObject instantiated with Instantiate() then you must call Object.Destroy()
        m_dicItem.Clear();
    }

    /// <summary>
    ///Update unload task for Item
    /// </summary>
    private void StateUnloadingItemUpdate()
    {
        // The prefabs dropped from m_dicItem are reclaimed only in the End call, after the map no
        // longer holds them.
        ChangeState(UnloadingSound);
    }

    /// <summary>
    /// Finish unloading state for Item
    /// </summary>
    private void StateUnloadingItemEnd()
    {
        // UnloadUnusedAssets releases prefabs that no longer have references, after m_dicItem is
        // cleared.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Initializes unloading state for Sound
    /// </summary>
    private void StateUnloadingSoundBegin()
    {
        foreach (AudioClip sndDummy in m_dicSound.Values)
        {
            Resources.UnloadAsset(sndDummy);
        }

        // Clearing the map leaves the Contain methods false for every sound.
        m_dicSound.Clear();
    }

    /// <summary>
    /// Update unload task for Sound
    /// </summary>
    private void StateUnloadingSoundUpdate()
    {
        // Sound is the final unload step, and stopping here triggers the End call below.
        StopState();
    }

    /// <summary>
    /// Finish unloading state for Sound
    /// </summary>
    private void StateUnloadingSoundEnd()
    {
        // The dispose flag is set only after every type is cleared, so owners can destroy the
        // bundle once WaitDispose is true.
        m_bWaitDispose = true;
        Resources.UnloadUnusedAssets();
    }
    #endregion
}
