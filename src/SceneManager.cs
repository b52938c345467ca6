/*
 * Loads scenes one at a time from a first-in, first-out queue and records each scene's top-level
 * GameObject as its root, keyed by name. LoadScene only enqueues an order. Update, called every
 * frame, starts the order at the head and later completes it once the async load is done and a
 * root object named after the scene exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : Singleton<SceneManager>
{
    /// <summary>
    /// Root objects by scene name, filled only when a load completes.
    /// </summary>
    Dictionary<string, GameObject> mScenes = new Dictionary<string, GameObject>();

    /// <summary>
    /// The order at index 0 is the one currently loading.
    /// </summary>
    List<SceneLoadingOrder> mLoadingScenes = new List<SceneLoadingOrder>();

    AsyncOperation async = null;
    bool m_bLoad = false;

    public void LoadScene(string strScene, bool bAdditive = true)
    {
        mLoadingScenes.Add(new SceneLoadingOrder(strScene, bAdditive));
    }

    public void UnloadScene(string strScene)
    {
        if (mScenes.ContainsKey(strScene) == false)
        {
            return;
        }

        Object.DestroyImmediate(mScenes[strScene]);
        mScenes.Remove(strScene);

        Resources.UnloadUnusedAssets();
    }

    public void Update()
    {
        if (m_bLoad)
        {
            // The leading slash matches only a top-level object, so the scene must contain a root
            // named exactly like the scene. Until both conditions hold, the head order stays
            // queued and every later order waits.
            GameObject SceneRoot = GameObject.Find("/" + mLoadingScenes[0].Scene);
            if (async != null && async.isDone && SceneRoot != null)
            {
                m_bLoad = false;
                // A name loaded again takes its new root.
                mScenes[SceneRoot.name] = SceneRoot;

                mLoadingScenes.RemoveAt(0);

                async = null;
            }
        }

        if (m_bLoad == false && mLoadingScenes.Count > 0)
        {
            m_bLoad = true;

            if (mLoadingScenes[0].Additive == true)
            {
                async = UnityEngine.Application.LoadLevelAdditiveAsync(mLoadingScenes[0].Scene);
            }
            else
            {
                async = UnityEngine.Application.LoadLevelAsync(mLoadingScenes[0].Scene);
            }

            // The new operation is first checked on the next frame.
            return;
        }
    }

    public bool IsLoading()
    {
        return mLoadingScenes.Count > 0;
    }

    /// <summary>
    /// Returns true for any name with no pending order, including names that were never queued.
    /// </summary>
    public bool IsSceneLoaded(string strName)
    {
        foreach (SceneLoadingOrder loadOrder in mLoadingScenes)
        {
            if (loadOrder.Scene == strName)
            {
                return false;
            }
        }

        return true;
    }

    public GameObject GetSceneRoot(string strScene)
    {
        // Throws KeyNotFoundException for a scene whose root has not been recorded.
        return mScenes[strScene];
    }
}


public class SceneLoadingOrder
{
    public SceneLoadingOrder(string strScene, bool bAdditive)
    {
        Scene = strScene;
        Additive = bAdditive;
    }

    public string Scene
    {
        get;
        set;
    }

    public bool Additive
    {
        get;
        set;
    }
}
