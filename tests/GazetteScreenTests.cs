/*
 * Builds the Gazette scene in code and plays it through GazetteManager. BuildGazette is registered
 * as the builder of the "Gazette" scene, so GazetteManager.LoadScene, advanced by
 * SceneManager.Update, creates the objects. Article adds the locked articles, and State reduces
 * the gazette to its state name and current page for the asserts. The test turns a page, tries a
 * locked article, then unlocks and zooms it. It closes the zoom, jumps home and to the end, stops,
 * and checks that no exception was logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GazetteScreenTests : GameTest
{
    /// <summary>
    /// The "Gazette" scene: nine pages, each flipped to the next by a clip and showing the
    /// scene's texture until its own is loaded, one locked article in the middle of page
    /// 1 and eight on page 2, the next and previous corners, twenty ingredients and the zoom screen.
    /// </summary>
    internal static void BuildGazette()
    {
        Transform root = new GameObject("Gazette").transform;
        GameObject world = LevelScene.Child("Gazette_World", root);
        Gazette gazette = world.AddComponent<Gazette>();
        world.AddComponent<Animation>();
        for (int i = 0; i < 8; i++)
            world.animation.AddClip(new AnimationClip { length = 0.5f }, i + "To" + (i + 1));
        gazette.renderCamera = LevelScene.PixelCamera("Camera", world.transform);
        // The numbers given to Box match points the test clicks: 1200,400 on Next starts a page
        // turn.
        gazette.colNext = LevelScene.Box("Next", world.transform, 1200, 400).GetComponent<BoxCollider>();
        gazette.colPrev = LevelScene.Box("Prev", world.transform, 80, 400).GetComponent<BoxCollider>();
        gazette.newPrefab = LevelScene.Child("New", root);

        gazette.aPages = new GazettePage[9];
        for (int i = 0; i < 9; i++)
        {
            GameObject page = LevelScene.Child("Page" + i, world.transform);
            page.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(1, 1);
            gazette.aPages[i] = page.AddComponent<GazettePage>();
            gazette.aPages[i].Name = page.name;
            // Every page starts with no elements, so only pages 1 and 2, filled below, hold
            // articles.
            gazette.aPages[i].Elements = new GazetteElement[0];
        }
        gazette.aPages[1].Elements = new GazetteElement[] { Article(gazette, 1, 0) };
        // San Erasmo's Password reward unlocks article 7 of page 2.
        gazette.aPages[2].Elements = Enumerable.Range(0, 8).Select(i => Article(gazette, 2, i)).ToArray();

        gazette.IngredientTable = LevelScene.Child("Ingredients", world.transform).AddComponent<GazetteIngredientTable>();
        // Both ingredient lists are one 20-slot array, so the loop below fills both at once.
        gazette.IngredientTable.Ingredients = gazette.IngredientTable.Ingredients2 = new GameObject[20];
        for (int i = 0; i < 20; i++)
            gazette.IngredientTable.Ingredients[i] = LevelScene.Child("ING" + i, world.transform);

        GameObject ui = LevelScene.Child("UI", root);
        gazette.IGazette = ui.AddComponent<UIGazette>();
        ui.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "UIIntro");
        gazette.IGazette.usrCamera = LevelScene.Child("UICamera", ui.transform).AddComponent<Camera>();
        gazette.IGazette.plane = LevelScene.Child("Plane", ui.transform).transform;
        gazette.IGazette.Ingredients = new[] { LevelScene.Child("Ing0", ui.transform), LevelScene.Child("Ing1", ui.transform) };
        gazette.IGazette.IngredientsText = new[] { LevelScene.Child("IngText", ui.transform).AddComponent<TextMesh>() };
        gazette.IGazette.IngredientsTitle = new[] { LevelScene.Child("IngTitle", ui.transform).AddComponent<TextMesh>() };
        // The zoom screen that opens on an unlocked article; its text and title objects each get a
        // CCText and a MeshRenderer.
        ArticleMB zoom = LevelScene.Child("Article", ui.transform).AddComponent<ArticleMB>();
        gazette.IGazette.Article = zoom;
        zoom.articleTXT = LevelScene.Child("Text", zoom.transform).AddComponent<CCText>();
        zoom.titleTXT = LevelScene.Child("Title", zoom.transform).AddComponent<CCText>();
        zoom.articleTXT.gameObject.AddComponent<MeshRenderer>();
        zoom.titleTXT.gameObject.AddComponent<MeshRenderer>();
        zoom.articleBKG = LevelScene.Child("TextBKG", zoom.transform);
        zoom.titleBKG = LevelScene.Child("TitleBKG", zoom.transform);
    }

    static GazetteElement Article(Gazette gazette, int iPage, int iArticle)
    {
        // Named ART_page_index and placed under its page with 640 and 400 passed to Child; 640,400
        // is where the test clicks to reach page 1's one article.
        GameObject art = LevelScene.Child("ART_" + iPage + "_" + iArticle, gazette.aPages[iPage].transform, 640, 400);
        art.transform.localScale = new Vector3(200, 200, 1);
        art.AddComponent<MeshRenderer>();
        LevelScene.Child("new", art.transform);
        GazetteArticle article = art.AddComponent<GazetteArticle>();
        // With isFree false the article stays locked until GazetteManager.UnLockArticle: the first
        // click on it leaves the gazette in Wait 1.
        article.isFree = false;
        article.m_Gazette = gazette;
        return article;
    }

    static string State(Gazette gazette)
    {
        // Reads the private m_iCurrentPage through Field, so after one page turn this gives "Wait
        // 1"; once IsStopped holds, it gives "Stopped" whatever the state.
        return gazette.IsStopped() ? "Stopped" : gazette.GetState().Name + " " + Field<int>(gazette, "m_iCurrentPage");
    }

    [Fact]
    public void TheGazetteOpensTurnsPagesZoomsOnAnUnlockedArticleAndCloses()
    {
        // As the session loads it: the Common bundle and texts, then the scene, then the save's pages.
        LoadBundle("Common");
        Singleton<TextManager>.Instance.Add("Common");
        Application.RegisterScene("Gazette", BuildGazette);
        GazetteManager gazetteMng = Singleton<GazetteManager>.Instance;
        gazetteMng.LoadScene();
        // The condition calls SceneManager.Update itself on each check, so the scene load advances
        // as the frames run.
        RunUntil(() => { Singleton<SceneManager>.Instance.Update(); return !Singleton<SceneManager>.Instance.IsLoading(); });
        gazetteMng.Load("Chap1");
        // The true argument includes inactive objects, which is needed because the loaded
        // Gazette_World starts inactive, as the next assert shows.
        Gazette gazette = GameObject.Find("Gazette").GetComponentsInChildren<Gazette>(true)[0];
        Assert.False(gazette.gameObject.activeSelf);
        Assert.False(gazette.aPages[0].IsTextureLoaded());

        gazetteMng.StartGazette(0);
        Assert.Equal("Wait 0", State(gazette));
        // StartGazette leaves it waiting on page 0; the click on Next switches it at once to
        // ChangePage, still on page 0 until the clip ends.
        Engine.Click(new Vector2(1200, 400));
        Assert.Equal("ChangePage 0", State(gazette));
        RunUntil(() => State(gazette) == "Wait 1");
        // Page 0 keeps the scene's texture even after the turn to page 1.
        Assert.False(gazette.aPages[0].IsTextureLoaded());

        // Locked, the article does not open.
        Engine.Click(new Vector2(640, 400));
        Assert.Equal("Wait 1", State(gazette));
        gazetteMng.UnLockArticle(1, 0);
        // Unlocking raises the HUD's numberVignette to 1; opening the article below brings it back
        // to 0.
        Assert.Equal(1, Singleton<HUDManager>.Instance.numberVignette);

        Engine.Click(new Vector2(640, 400));
        Assert.Equal("ImageZoom 1", State(gazette));
        Assert.True(gazette.IGazette.Article.gameObject.activeInHierarchy);
        Assert.Equal(0, Singleton<HUDManager>.Instance.numberVignette);
        // The close click at 100,700 only lands after the UI's intro clip has finished.
        RunUntil(() => !gazette.IGazette.IsInIntro());
        Engine.Click(new Vector2(100, 700));
        RunUntil(() => State(gazette) == "Wait 1");
        Assert.False(gazette.IGazette.gameObject.activeSelf);

        // Home goes back to the first page, playing the 0To1 clip backwards.
        ClickGUI(640 - 96 + 32, 800 - 70 + 32);
        // The Home click above is at 576,762 in the top-left layout, which ClickGUI sends as 576
        // and Screen.height minus 762.
        Assert.Equal(-1f, gazette.animation["0To1"].speed);
        RunUntil(() => State(gazette) == "Wait 0");

        // End goes to the last page, which no clip joins to the first: the pose is the end of 7To8.
        ClickGUI(640 + 32 + 32, 800 - 70 + 32);
        // The End click is at 704,762 in the same layout.
        RunUntil(() => State(gazette) == "Wait 8");

        // StopGazette ends it at once and leaves the world object inactive again.
        gazetteMng.StopGazette();
        Assert.Equal("Stopped", State(gazette));
        Assert.False(gazette.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
