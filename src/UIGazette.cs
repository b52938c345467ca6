/*
 * Drives a zoom view of the gazette that shows one of three contents: an ingredient, an image on a
 * plane, or an article. Initialize fills the ingredient texts and hides everything. A Configure
 * method then picks the content and camera size, and Play shows the view and runs the UIIntro clip
 * forward. Exit runs the clip backward, IsStopped reports when that reverse run has ended, and
 * Stop hides the view and frees the loaded image.
 */
using UnityEngine;

public class UIGazette : MonoBehaviour
{
    public Camera usrCamera;

    public Transform plane;
    private Texture m_Texture;
    private bool bExtro;

    public ArticleMB Article;
    public GameObject[] Ingredients;
    public TextMesh[] IngredientsText;
    public TextMesh[] IngredientsTitle;

    public void Initialize()
    {
        int i = 0;
        foreach (TextMesh t in IngredientsText)
        {
            // Text keys follow array position: the i-th text gets ING_i and the i-th title gets
            // TITLEING_i.
            t.text = Singleton<TextManager>.Instance.GetText("ING_" + i, "Gazette", "Common");
            i++;
        }

        i = 0;
        foreach (TextMesh t in IngredientsTitle)
        {
            t.text = Singleton<TextManager>.Instance.GetText("TITLEING_" + i, "Gazette", "Common");
            i++;
        }

        this.gameObject.SetActive(false);
        plane.gameObject.SetActive(false);
        Article.gameObject.SetActive(false);
    }

    public void ConfigureIngredient(int i)
    {
        // Active en fonction de l'id
        Ingredients[i].SetActive(true);
        // (i+1)%2 picks the other of the first two ingredient objects: i 0 hides 1, and i 1 hides
        // 0.
        Ingredients[(i+1)%2].SetActive(false);

        // Disable
        Article.gameObject.SetActive(false);
        plane.gameObject.SetActive(false);

        usrCamera.orthographicSize = 8f;
    }

    public void ConfigureImage(string t)
    {
        m_Texture = Resources.Load("Common/Standard/Textures/Gazette/" + t) as Texture;
        // Width over height is also used as the plane's x scale, so the image keeps its
        // proportions. A 1920 by 1080 image gives 1.78, above 1.50, so the camera size is 8; a
        // square image gives 1 and a size of 6.
        float fRatio = (float)m_Texture.width / (float)m_Texture.height;
        plane.localScale = new Vector3(fRatio, 1, 1);
        plane.renderer.material.mainTexture = m_Texture;

        if (fRatio > 1.50f)
            usrCamera.orthographicSize = 8f;
        else
            usrCamera.orthographicSize = 6f;
        Article.gameObject.SetActive(false);
        plane.gameObject.SetActive(true);
        Ingredients[0].SetActive(false);
        Ingredients[1].SetActive(false);
    }

    public void ConfigureArticle(string strTitle, string strText, bool bLarge)
    {
        usrCamera.orthographicSize = 8f;

        Article.SetData(strTitle, strText, bLarge);

        Article.gameObject.SetActive(true);
        plane.gameObject.SetActive(false);
        Ingredients[0].SetActive(false);
        Ingredients[1].SetActive(false);
    }

    public void Play()
    {
        this.gameObject.SetActive(true);

        // The article's data is applied only when ConfigureArticle made it the active content.
        if (Article.gameObject.activeSelf)
            Article.ApplyData();

        animation["UIIntro"].speed = 1;
        animation["UIIntro"].time = 0;
        animation.Play("UIIntro");
        bExtro = false;
    }

    public void Exit()
    {
        // Exit plays the intro clip backward from its last frame, and bExtro marks that this run
        // is the exit.
        animation["UIIntro"].speed = -1;
        animation["UIIntro"].time = animation["UIIntro"].length;
        animation.Play("UIIntro");
        bExtro = true;
    }

    public void Stop()
    {
        this.gameObject.SetActive(false);
        animation.Stop();
        // Frees the texture loaded by ConfigureImage.
        Resources.UnloadAsset(m_Texture);
        m_Texture = null;
        bExtro = false;
    }

    public bool IsStopped()
    {
        // True only after Exit's reverse playback has ended. The forward intro finishing does not
        // count, because Play clears bExtro.
        return bExtro && !animation.isPlaying;
    }

    public bool IsInIntro()
    {
        return animation.IsPlaying("UIIntro");
    }
}
