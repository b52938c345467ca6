/*
 * Groups the elements of one gazette page and forwards visibility, loading, pausing and unlocking
 * to each of them. The page texture is loaded from a resource path built from Name and is shared
 * with addPage when one is set. Unloading puts back the texture the page had at Start and frees
 * the loaded one. GetArticlesData reports the unlocked elements by page and position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GazettePage : MonoBehaviour
{
    public GazetteElement[] Elements;
    public string Name;
    public GazetteRiddle RiddleElement;
    public GameObject addPage;

    private Texture m_resetTexture;
    private bool m_bIsUnlock;

    private Texture m_Texture;
    private Texture m_addTexture;

    void Start()
    {
        // The texture the page starts with is what UnloadTexture restores.
        m_resetTexture = renderer.material.mainTexture;
    }

#region Visibility
    public void SetActive(bool bActive)
    {
        foreach (GazetteElement p in Elements)
            p.SetActive(bActive);
    }

    public void Load()
    {
        foreach (GazetteElement p in Elements)
            p.Load();
    }

    public void Unload()
    {
        foreach (GazetteElement p in Elements)
            p.Unload();
    }

    /// <summary>
    /// iElt counts every element, locked or not, so each ArticleData holds the element's real index
    /// in Elements. If only elements 0 and 2 are unlocked, indices 0 and 2 are reported.
    /// </summary>
    public ArticleData[] GetArticlesData(int iPage)
    {
        List<ArticleData> tListElt = new List<ArticleData>();
        int iElt = 0;
        foreach (GazetteElement p in Elements)
        {
            if (p.IsUnlock())
                tListElt.Add(new ArticleData(iPage, iElt, p.IsNew()));

            iElt++;
        }

        return tListElt.ToArray();
    }
#endregion

#region
    public bool IsUnlock()
    {
        return m_bIsUnlock;
    }

    public bool IsTextureLoaded()
    {
        // Null before LoadTexture has run and again after UnloadTexture.
        return m_Texture != null;
    }

    public void Pause(bool bPause)
    {
        foreach (GazetteElement p in Elements)
            p.Pause(bPause);
    }

    public void LoadTexture()
    {
        m_Texture = Resources.Load("Common/Standard/Objects/Gazette/Textures/" + Name) as Texture;
        this.renderer.material.mainTexture = m_Texture;

        if (addPage != null)
            addPage.renderer.material.mainTexture = m_Texture;
    }

    public void UnloadTexture()
    {
        // The original texture goes back on the page and on addPage before the loaded one is
        // released.
        this.renderer.material.mainTexture = m_resetTexture;

        if (addPage != null)
            addPage.renderer.material.mainTexture = m_resetTexture;

        Resources.UnloadAsset(m_Texture);
        m_Texture = null;
    }
    #endregion

    #region Elements
    public void Unlock()
    {
        // This flag is what IsUnlock reports. UnlockElement does not set it.
        m_bIsUnlock = true;
        foreach (GazetteElement p in Elements)
            p.Unlock(false, null, false);
    }

    public void UnlockRiddle()
    {
        RiddleElement.Win();
    }

    public bool IsRiddleWin()
    {
        // Pages without a riddle report false.
        return RiddleElement != null && RiddleElement.IsWin();
    }

    public bool UnlockElement(int iElt, GameObject newPrefab, bool bNew)
    {
        return Elements[iElt].Unlock(true, newPrefab, bNew);
    }
    #endregion
}
