using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bridges the saved newspaper state to the Gazette component in the "Gazette" scene.
/// </summary>
public class GazetteManager : Singleton<GazetteManager>
{
    Gazette m_Gazette;
    List<int> test;

    public bool IsSceneLoaded()
    {
        return SceneManager.Instance.IsSceneLoaded("Gazette");
    }

    public void SetPause(bool isPaused)
    {
        m_Gazette.Pause(isPaused);
    }

    /// <summary>
    /// Méthode permettant de charger la scène de la gazette
    /// </summary>
    public void LoadScene()
    {
        SceneManager.Instance.LoadScene("Gazette", true);
    }

    /// <summary>
    /// Méthode permettant de charger la Gazette avec les informations de la savedGame
    /// </summary>
    public void Load(string strChap)
    {
        // Requires the Gazette scene loaded; strChap is not used.
        m_Gazette = GameObject.Find("Gazette_World").GetComponent<Gazette>();
        m_Gazette.Load();
        // Restores saved progress before hiding, so unlocks replay through the same paths as live
        // play.
        LoadData(SaveManager.Instance.Pages, SaveManager.Instance.Articles, SaveManager.Instance.Ingredients, SaveManager.Instance.RiddleFinish);
        // Hidden until StartGazette activates it.
        m_Gazette.SetActive(false);
    }

    /// <summary>
    /// Méthode permettant de savoir si la Gazette a fini de se charger
    /// </summary>
    /// <returns> Renvoie true si la Gazette a fini de se charger false sinon</returns>
    public bool IsLoaded()
    {
        return true;
    }

    /// <summary>
    /// Méthode permettant de décharger la Gazette
    /// </summary>
    public void Unload()
    {
        m_Gazette.Unload();
        m_Gazette = null;

        SceneManager.Instance.UnloadScene("Gazette");

        // Clears HUD badges so counts from this Gazette do not carry into the next load.
        Singleton<HUDManager>.Instance.ResetInformationGazette();
    }

    /// <summary>
    /// Méthode permettant de savoir si la Gazette a fini de se décharger
    /// </summary>
    /// <returns> Renvoie true si la Gazette a fini de se décharger false sinon</returns>
    public bool IsUnload()
    {
        return true;
    }

    /// <summary>
    /// Méthode permettant d'arreter la Gazette
    /// </summary>
    public void StopGazette()
    {
        m_Gazette.Stop();
        m_Gazette.SetActive(false);
    }

    /// <summary>
    /// Méthode permettant de démarrer la Gazette à une page
    /// </summary>
    public void StartGazette(int iPage)
    {
        m_Gazette.SetActive(true);
        m_Gazette.Launch(iPage);
    }

    /// <summary>
    /// Déverrouille un article avec la notification ou non
    /// </summary>
    /// <param name="pageId">id de la page de la article</param>
    /// <param name="articleId">id de l'article</param>
    /// <param name="isNew">booléen indiquant si c'est nouveau</param>
    public void UnLockArticle(int pageId, int articleId, bool isNew = true)
    {
        // Sound and HUD alert only when the element was actually newly unlocked and flagged new;
        // re-unlocking stays silent.
        if (m_Gazette.UnlockElement(pageId, articleId, isNew) && isNew)
        {
            Singleton<SoundManager>.Instance.PlaySound("Interface_Apparition_GazetteArticle", false, .75f, 0.5f);
            // cf QA-4.3-6
            Singleton<HUDManager>.Instance.AddInformationGazette(true);
        }
    }
    
    /// <summary>
    /// Méthode permettant de déverrouiller une page de la Gazette
    /// </summary>
    /// <param name="pageId"> Id de la page </param>
    public void UnlockPage(int pageId)
    {
        m_Gazette.UnlockPage(pageId);
    }

    /// <summary>
    /// Méthode permettant de déverrouiller un ingrédient de l'antidote
    /// </summary>
    /// <param name="ing"> Type de l'ingrédient </param>
    public void UnLockIngredient(EIngredients ing, bool bHUD = true)
    {
        if(bHUD)
        {
            Singleton<SoundManager>.Instance.PlaySound("Interface_Apparition_Antidote", false, .75f, 0f);
            // false marks an ingredient alert, which does not bump the vignette counter.
            Singleton<HUDManager>.Instance.AddInformationGazette(false);
        }
        
        m_Gazette.UnlockIngredient(ing);
    }

    /// <summary>
    /// Méthode permettant de déverrouiller une énigme
    /// </summary>
    /// <param name="iPage"> Id de l'énigme </param>
    public void UnlockRiddle(int iPage)
    {
        m_Gazette.UnlockRiddle(iPage);
    }

    public int[] GetPagesData()
    {
        return m_Gazette.GetPagesData();
    }

    public ArticleData[] GetArticlesData()
    {
        return m_Gazette.GetArticlesData();
    }

    public int[] GetIngredientsData()
    {
        return m_Gazette.GetIngredientData();
    }

    public int[] GetRiddleData()
    {
        int[] test = m_Gazette.GetRiddleData();
        return m_Gazette.GetRiddleData();
    }

    /// <summary>
    /// Méthode permettant de charger toutes les données
    /// </summary>
    /// <param name="pages"> Tableau contenant les id des pages verrouillés </param>
    /// <param name="articles"> Tableau contenant les id des articles verrouillés </param>
    /// <param name="ingredients"> Tableau contenant les id des ingrédients verrouillés </param>
    private void LoadData(int[] pages, ArticleData[] articles, int[] ingredients, int[] riddles)
    {
        // Each array may be null when the save holds none; order is pages, articles, ingredients,
        // riddles.
        if (pages != null)
        {
            foreach(int pageId in pages)
            {
                UnlockPage(pageId);
            }
        }

        if (articles != null)
        {
            foreach(ArticleData article in articles)
            {
                // Saved articles keep their New flag, so still-unread ones replay the sound and
                // HUD alert on load.
                UnLockArticle(article.PageId, article.ArticleId, article.New);
            }
        }

        if (ingredients != null)
        {
            foreach (int ingId in ingredients)
            {
                // false suppresses sound and HUD alert for restored ingredients.
                UnLockIngredient((EIngredients)ingId, false);
            }
        }
        if (riddles != null)
        {
            foreach (int riddle in riddles)
            {
                UnlockRiddle(riddle);
            }
        }
    }
}
