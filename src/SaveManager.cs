/*
 * Keeps the player's progress in a DES-encrypted XML file under the persistent data path, and
 * mirrors it in fields that the properties expose. Save takes the stage values from its arguments
 * and the gazette and riddle data from the gazette and riddle managers. It builds one document
 * with stage, gazette and riddle sections, copies the previous file to a backup, then writes the
 * encrypted text. Load reads either that file or a named resource and hands each section to its
 * parser; on any failure it falls back to the backup, or to a fresh start in chapter 1. OnCreate
 * must run first, since it sets the key and both paths.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Text;

public class SaveManager : Singleton<SaveManager>
{
    /// <summary>
    /// Path of the encrypted save. It is set in OnCreate and used by Load, Save and both crypto
    /// helpers.
    /// </summary>
    string m_strFileName;
    /// <summary>
    /// Holds the previous save. Save copies the main file here before overwriting it, and Load
    /// reads it when the main file cannot be parsed.
    /// </summary>
    string m_strBackupFileName;

    /// <summary>
    /// The ASCII bytes of this string serve as both the DES key and the IV, so the string must stay
    /// exactly eight ASCII characters, the only key size DES accepts.
    /// </summary>
    string m_strKey;
    /// <summary>
    /// Non-null only while Load runs; it is cleared once parsing ends.
    /// </summary>
    XmlDocument m_XMLDoc;

    int m_iStageID;
    int m_iChapterID;
    int m_iStageStep;
    /// <summary>
    /// Trigger ids read from the stage section. Null when the save lists none.
    /// </summary>
    int[] m_aTriggers;

    /// <summary>
    /// The page, article and ingredient arrays are filled only by LoadGazette. Save does not read
    /// them; it takes fresh values from GazetteManager instead.
    /// </summary>
    int[] m_aPages;
    ArticleData[] m_aArticles;
    int[] m_aIngredients;

    /// <summary>
    /// Two entries, code then step, or null when the save has no riddle section.
    /// </summary>
    int[] m_aRiddleData;
    int[] m_aRiddleFinish;

    public int Stage
    {
        get { return m_iStageID; }
    }

    public int Chapter
    {
        get { return m_iChapterID; }
    }

    public int StageStep
    {
        get { return m_iStageStep; }
    }

    /// <summary>
    /// Returns the stored array itself, so a caller that changes it changes the loaded state.
    /// </summary>
    public int[] StageTriggers
    {
        get { return m_aTriggers; }
    }

    public int[] Pages
    {
        get { return m_aPages; }
    }

    public ArticleData[] Articles
    {
        get { return m_aArticles; }
    }

    public int[] Ingredients
    {
        get { return m_aIngredients; }
    }

    public int[] RiddleFinish
    {
        get { return m_aRiddleFinish; }
    }

    public int[] RiddleData
    {
        get { return m_aRiddleData; }
    }

    /// <summary>
    /// Returns a fixed eight-character string whose ASCII bytes become the DES key and IV in both
    /// crypto helpers.
    /// </summary>
    string GetKey()
    {
        string strResult = "67195334";

        return strResult;
    }

    /// <summary>
    /// Must run before Load or Save, because both rely on the key and the two paths set here.
    /// </summary>
    protected override void OnCreate()
    {
        m_strKey = GetKey();

        m_strFileName = Application.persistentDataPath + "/Save.txt";
        m_strBackupFileName = Application.persistentDataPath + "/Backup.txt";

        Debug.Log("LicenseFile : " + m_strFileName);
    }

    public void Load(string strSaveFile = "")
    {

        // If only the backup exists, the main read below throws because the file is missing. The
        // catch then deletes nothing, since File.Delete ignores a missing file, and recovers from
        // the backup.
        if (File.Exists(m_strFileName) || File.Exists(m_strBackupFileName) || strSaveFile != string.Empty)
        {
            m_XMLDoc = new XmlDocument();
            // With no resolver, external resources referenced by the XML text are not fetched.
            m_XMLDoc.XmlResolver = null;
            try
            {
                if (strSaveFile != string.Empty)
                {
                    // A missing resource makes Resources.Load return null, so reading .text
                    // throws. The catch then logs the named save as corrupt and touches no files.
                    TextAsset xmlAsset = (TextAsset)Resources.Load("Save/" + strSaveFile);
                    string strContent = xmlAsset.text;
                    m_XMLDoc.LoadXml(strContent);
                    // The asset is released once its text has been parsed into the document.
                    Resources.UnloadAsset(xmlAsset);
                }
                else
                {
                    // On load le stage
                    using (StreamReader reader = DecryptLicenseFile())
                    {
                        m_XMLDoc.Load(reader);
                    }
                }


                // Sections are matched anywhere below the root. A missing stage node makes
                // LoadStage throw, while a missing gazette or riddle node only leaves those arrays
                // null.
                LoadStage(m_XMLDoc.DocumentElement.SelectSingleNode("descendant::stage"));
                LoadGazette(m_XMLDoc.DocumentElement.SelectSingleNode("descendant::gazette"));
                LoadRiddle(m_XMLDoc.DocumentElement.SelectSingleNode("descendant::riddle"));

                // After a bundled save loads, the player's current file is copied over the backup.
                if (strSaveFile != string.Empty && File.Exists(m_strFileName))
                {
                    File.Copy(m_strFileName, m_strBackupFileName, true);
                }
            }
            catch
            {
                // A failed bundled load leaves the save files alone, and fields set before the
                // failure keep their new values.
                if (strSaveFile == string.Empty)
                {
                    // The unreadable main file is removed, so the next Save starts a new one.
                    File.Delete(m_strFileName);

                    if (File.Exists(m_strBackupFileName))
                    {
                        Debug.LogError("Tentative de recuperation de la derni??re sauvegarde");

                        try
                        {
                            // The backup is decrypted with the same key and IV as the main file.
                            using (StreamReader reader = DecryptLicenseFile(m_strBackupFileName))
                            {
                                m_XMLDoc.Load(reader);
                            }
                            LoadStage(m_XMLDoc.DocumentElement.SelectSingleNode("descendant::stage"));
                            LoadGazette(m_XMLDoc.DocumentElement.SelectSingleNode("descendant::gazette"));
                            LoadRiddle(m_XMLDoc.DocumentElement.SelectSingleNode("descendant::riddle"));
                        }
                        catch
                        {
                            Debug.LogError("Fichiers de sauvegarde et de backup corrompus");
                            // Both copies are unreadable, so the backup is removed too and the
                            // game starts from chapter 1.
                            File.Delete(m_strBackupFileName);
                            m_iStageID = 0;
                            m_iChapterID = 1;
                            m_iStageStep = 0;
                        }
                    }
                    else
                    {
                        Debug.LogError("Fichier de sauvegarde corrompu et pas de backup");
                        m_iStageID = 0;
                        m_iChapterID = 1;
                        m_iStageStep = 0;
                    }
                }
                else
                {
                    Debug.LogError("Fichier de sauvegarde " + strSaveFile + " corrompu");
                }
            }

            // The document is dropped after parsing. Save builds its own document each time.
            m_XMLDoc = null;
        }
        else
        {
            // With no save file and no resource name, play starts at stage 0, chapter 1, step 0,
            // and the gazette and riddle arrays keep their previous values.
            m_iStageID = 0;
            m_iChapterID = 1;
            m_iStageStep = 0;
        }
    }

    /// <summary>
    /// Parses id, chapter and step as integers. A missing attribute or non-numeric text throws,
    /// which sends Load to its catch. The first child of the stage node is taken as the trigger
    /// list whatever its name, which matches SaveStage, where triggers is the only child.
    /// </summary>
    void LoadStage(XmlNode nodeStage)
    {
        // On load le stage
        m_iStageID = int.Parse(nodeStage.Attributes["id"].InnerText);
        m_iChapterID = int.Parse(nodeStage.Attributes["chapter"].InnerText);
        m_iStageStep = int.Parse(nodeStage.Attributes["step"].InnerText);

        XmlNode nodeTriggers = null;
        if (nodeStage.ChildNodes != null)
        {
            nodeTriggers = nodeStage.ChildNodes[0];
        }

        // On load les triggers
        if (nodeTriggers != null && nodeTriggers.ChildNodes != null && nodeTriggers.ChildNodes.Count > 0)
        {
            // One slot per trigger element. Each trigger must carry an id attribute.
            m_aTriggers = new int[nodeStage.ChildNodes[0].ChildNodes.Count];

            int a_idx = 0;
            foreach (XmlNode node in nodeTriggers.ChildNodes)
            {
                m_aTriggers[a_idx] = int.Parse(node.Attributes["id"].InnerText);
                ++a_idx;
            }
        }
        else
        {
            // An empty triggers element reloads as null, not as an empty array.
            m_aTriggers = null;
        }
    }
    /// <summary>
    /// Reads the code then the step, in the order SaveRiddle writes them. A missing riddle node
    /// leaves the field null.
    /// </summary>
    void LoadRiddle(XmlNode nodeRiddle)
    {
        m_aRiddleData = null;

        if (nodeRiddle == null)
        {
            return;
        }

        m_aRiddleData = new int[2];
        m_aRiddleData[0] = int.Parse(nodeRiddle.Attributes["code"].InnerText);
        m_aRiddleData[1] = int.Parse(nodeRiddle.Attributes["step"].InnerText);
    }

    /// <summary>
    /// All four arrays are reset first, so no data from an earlier load survives. A section with no
    /// matching nodes yields a zero-length array rather than null.
    /// </summary>
    void LoadGazette(XmlNode nodeGazette)
    {
        m_aPages = null;
        m_aArticles = null;
        m_aIngredients = null;
        m_aRiddleFinish = null;

        if (nodeGazette == null)
        {
            return;
        }

        //  ----------------
        // |      PAGES     |
        //  ----------------
        int a_idx = 0;
        XmlNodeList nodesPage = nodeGazette.SelectNodes("pages/page");
        if (nodesPage != null)
        {
            m_aPages = new int[nodesPage.Count];
            a_idx = 0;
            foreach (XmlNode nodePage in nodesPage)
            {
                // Page
                m_aPages[a_idx] = int.Parse(nodePage.Attributes["id"].InnerText);
                a_idx++;
            }
        }
        //  ----------------
        // |    ARTICLES    |
        //  ----------------
        XmlNodeList nodesArticle = nodeGazette.SelectNodes("pages/page/article");
        if (nodesArticle != null)
        {
            m_aArticles = new ArticleData[nodesArticle.Count];
            a_idx = 0;
            foreach (XmlNode nodeArticle in nodesArticle)
            {
                // The page id comes from the enclosing page element. For example, <page
                // id="3"><article id="7" new="True"/></page> becomes ArticleData(3, 7, true).
                // bool.Parse accepts the "True" and "False" that SaveGazette writes.
                m_aArticles[a_idx] = new ArticleData(int.Parse(nodeArticle.ParentNode.Attributes["id"].InnerText), // Page id
                                                      int.Parse(nodeArticle.Attributes["id"].InnerText), // Article id
                                                      bool.Parse(nodeArticle.Attributes["new"].InnerText)); // New
                a_idx++;
            }
        }

        //  ----------------
        // |  INGREDIENTS   |
        //  ----------------
        XmlNodeList nodesIngredient = nodeGazette.SelectNodes("ingredients/ingredient");
        if (nodesIngredient != null)
        {
            m_aIngredients = new int[nodesIngredient.Count];
            a_idx = 0;
            foreach (XmlNode nodeIngredient in nodesIngredient)
            {
                m_aIngredients[a_idx] = int.Parse(nodeIngredient.Attributes["id"].InnerText);
                a_idx++;
            }
        }


        //  ---------------------
        // |    RIDDLES FINISH   |
        //  ---------------------
        XmlNodeList nodesRiddlesFinish = nodeGazette.SelectNodes("riddlesFinish/riddleFinish");
        if (nodesRiddlesFinish != null)
        {
            m_aRiddleFinish = new int[nodesRiddlesFinish.Count];
            a_idx = 0;
            foreach (XmlNode nodeRiddleFinish in nodesRiddlesFinish)
            {
                m_aRiddleFinish[a_idx] = int.Parse(nodeRiddleFinish.Attributes["id"].InnerText);
                a_idx++;
            }
        }
    }

    /// <summary>
    /// Builds &lt;stage id chapter step&gt;&lt;triggers&gt;&lt;trigger
    /// id/&gt;…&lt;/triggers&gt;&lt;/stage&gt; under the save node. Null triggers give an empty
    /// triggers element, which LoadStage turns back into null.
    /// </summary>
    void SaveStage(XmlDocument doc, XmlNode saveNode, int idStage, int idChapter, int idStep, int[] idTriggers)
    {
        XmlNode stageNode = doc.CreateElement("stage");
        XmlAttribute StageIdAttribute = doc.CreateAttribute("id");
        StageIdAttribute.Value = idStage.ToString();
        XmlAttribute StageChapterAttribute = doc.CreateAttribute("chapter");
        StageChapterAttribute.Value = idChapter.ToString();
        XmlAttribute StageStepAttribute = doc.CreateAttribute("step");
        StageStepAttribute.Value = idStep.ToString();

        // On Attribut
        stageNode.Attributes.Append(StageIdAttribute);
        stageNode.Attributes.Append(StageChapterAttribute);
        stageNode.Attributes.Append(StageStepAttribute);

        saveNode.AppendChild(stageNode);

        //  -----------------
        // |    TRIGGERS     |
        //  -----------------
        XmlNode triggersNode = doc.CreateElement("triggers");

        stageNode.AppendChild(triggersNode);

        if (idTriggers != null)
        {
            foreach (int iTriggerId in idTriggers)
            {
                XmlNode triggerNode = doc.CreateElement("trigger");
                XmlAttribute TriggerIdAttribute = doc.CreateAttribute("id");
                TriggerIdAttribute.Value = iTriggerId.ToString();

                // On Attribut
                triggerNode.Attributes.Append(TriggerIdAttribute);

                triggersNode.AppendChild(triggerNode);
            }
        }
        // Appending a node that is already attached moves it, so triggers stays the stage's only
        // child.
        stageNode.AppendChild(triggersNode);
    }

    /// <summary>
    /// Nests each article under the page whose id equals its PageId. An article whose page is
    /// missing from aPages is not written, and a page id listed twice gets its articles written
    /// twice. Null arrays give empty container elements.
    /// </summary>
    void SaveGazette(XmlDocument doc, XmlNode saveNode, int[] aPages, ArticleData[] aArticles, int[] aIngredients, int[] aRiddles)
    {
        //  -----------------
        // |     GAZETTE     |
        //  -----------------
        XmlNode GazetteNode = doc.CreateElement("gazette");

        saveNode.AppendChild(GazetteNode);

        //  -----------------
        // |      PAGES     |
        //  -----------------
        XmlNode pagesNode = doc.CreateElement("pages");

        GazetteNode.AppendChild(pagesNode);

        if (aPages != null)
        {
            foreach (int iPageId in aPages)
            {
                // Page
                XmlNode pageNode = doc.CreateElement("page");
                XmlAttribute pageIdAttribute = doc.CreateAttribute("id");
                pageIdAttribute.Value = iPageId.ToString();

                // On Attribut
                pageNode.Attributes.Append(pageIdAttribute);

                pagesNode.AppendChild(pageNode);

                // Articles
                if (aArticles != null)
                {
                    foreach (ArticleData articleData in aArticles)
                    {
                        if (articleData.PageId == iPageId)
                        {
                            XmlNode articleNode = doc.CreateElement("article");
                            XmlAttribute articleIdAttribute = doc.CreateAttribute("id");
                            articleIdAttribute.Value = articleData.ArticleId.ToString();
                            XmlAttribute articleNewAttribute = doc.CreateAttribute("new");
                            // bool.ToString yields "True" or "False", the forms LoadGazette parses
                            // back.
                            articleNewAttribute.Value = articleData.New.ToString();

                            // On Attribut
                            articleNode.Attributes.Append(articleIdAttribute);
                            articleNode.Attributes.Append(articleNewAttribute);

                            pageNode.AppendChild(articleNode);
                        }
                    }
                }
            }
        }
        //  -----------------
        // |  INGREDIENTS   |
        //  -----------------
        XmlNode IngredientsNode = doc.CreateElement("ingredients");

        GazetteNode.AppendChild(IngredientsNode);

        if (aIngredients != null)
        {
            foreach (int iIngredientId in aIngredients)
            {
                XmlNode IngredientNode = doc.CreateElement("ingredient");
                XmlAttribute IngredientIdAttribute = doc.CreateAttribute("id");
                IngredientIdAttribute.Value = iIngredientId.ToString();

                // On Attribut
                IngredientNode.Attributes.Append(IngredientIdAttribute);

                IngredientsNode.AppendChild(IngredientNode);
            }
        }

        //  ---------------------
        // |        RIDDLES      |
        //  ---------------------
        XmlNode RiddlesFinishNode = doc.CreateElement("riddlesFinish");

        GazetteNode.AppendChild(RiddlesFinishNode);

        // Completed riddle ids, read back by LoadGazette into RiddleFinish.
        if (aRiddles != null)
        {
            foreach (int iRiddleId in aRiddles)
            {
                XmlNode RiddleFinishNode = doc.CreateElement("riddleFinish");
                XmlAttribute RiddlefinishIdAttribute = doc.CreateAttribute("id");
                RiddlefinishIdAttribute.Value = iRiddleId.ToString();

                // On Attribut
                RiddleFinishNode.Attributes.Append(RiddlefinishIdAttribute);

                RiddlesFinishNode.AppendChild(RiddleFinishNode);
            }
        }
    }

    /// <summary>
    /// Null data writes no riddle element, and LoadRiddle then reloads null. Otherwise at least two
    /// entries are needed: the code, then the step.
    /// </summary>
    void SaveRiddle(XmlDocument doc, XmlNode saveNode, int[] aData)
    {
        if (aData == null)
        {
            return;
        }

        //  -----------------
        // |     RIDDLE     |
        //  -----------------
        XmlNode riddleNode = doc.CreateElement("riddle");

        saveNode.AppendChild(riddleNode);

        XmlAttribute riddleCodeAttribute = doc.CreateAttribute("code");
        riddleCodeAttribute.Value = aData[0].ToString();
        riddleNode.Attributes.Append(riddleCodeAttribute);

        XmlAttribute riddleStepAttribute = doc.CreateAttribute("step");
        riddleStepAttribute.Value = aData[1].ToString();
        riddleNode.Attributes.Append(riddleStepAttribute);
    }

    /// <summary>
    /// Saves the stage.
    /// </summary>
    /// <param name="idStage">Secteur.</param>
    /// <param name="idChapter">Chapitre.</param>
    /// <param name="idStep">Etape.</param>
    /// <param name="idTriggers">Id Triggers.</param>
    public void Save(int idStage, int idChapter, int idStep, int[] idTriggers)
    {
        // The stage fields are updated before anything is written, so the properties show the new
        // values even if writing throws.
        m_iStageID = idStage;
        m_iChapterID = idChapter;
        m_iStageStep = idStep;
        m_aTriggers = idTriggers;

        XmlDocument doc = new XmlDocument();
        XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        doc.AppendChild(docNode);

        XmlNode saveNode = doc.CreateElement("save");
        doc.AppendChild(saveNode);

        //  -----------------
        // |      STAGE      |
        //  -----------------
        SaveStage(doc, saveNode, idStage, idChapter, idStep, idTriggers);

        //  -----------------
        // |     GAZETTE     |
        //  -----------------
        SaveGazette(doc, saveNode, GazetteManager.Instance.GetPagesData(), GazetteManager.Instance.GetArticlesData(), GazetteManager.Instance.GetIngredientsData(), GazetteManager.Instance.GetRiddleData());

        //  -----------------
        // |     RIDDLE     |
        //  -----------------
        SaveRiddle(doc, saveNode, RiddleManager.Instance.GetData());

        // Backup de l'ancien fichier avant ecriture
        if (File.Exists(m_strFileName))
        {
            // The backup is taken before the write below, so it still holds the previous save.
            File.Copy(m_strFileName, m_strBackupFileName, true);
        }

        // This writes plain XML, and CrytLicenseFile then reopens the same path with
        // FileMode.Create, truncating it. In the end the file holds only the encrypted bytes.
        doc.Save(m_strFileName);

        CrytLicenseFile(doc.InnerXml);
    }

    public void EndStage()
    {
        // Moves to the next stage of the same chapter at step 0 and clears the triggers. For
        // example, stage 3 of chapter 2 is saved as stage 4, chapter 2, step 0.
        Save(m_iStageID + 1, m_iChapterID, 0, null);
    }

    public void EndChapter()
    {
        // Starts the next chapter at stage 0, step 0. For example, chapter 2 is saved as stage 0,
        // chapter 3.
        Save(0, m_iChapterID + 1, 0, null);
    }

    // cryptage fichier de licence 
    StreamReader DecryptLicenseFile(string strFileName = "")
    {
        // An empty argument means the main save. Load passes the backup path explicitly.
        if (strFileName == string.Empty)
        {
            strFileName = m_strFileName;
        }
        // The default CBC mode with PKCS7 padding is used, so a wrong key or a truncated file
        // throws while the reader is being read.
        DESCryptoServiceProvider desCryptoService = new DESCryptoServiceProvider();
        desCryptoService.Key = Encoding.ASCII.GetBytes(m_strKey);
        desCryptoService.IV = Encoding.ASCII.GetBytes(m_strKey);

        // A missing file throws here.
        FileStream fileLicenseStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
        ICryptoTransform encrypto = desCryptoService.CreateDecryptor();
        CryptoStream crytoStream = new CryptoStream(fileLicenseStream, encrypto, CryptoStreamMode.Read);
        // The caller owns the reader. Disposing it also closes the crypto stream and the file.
        StreamReader reader = new StreamReader(crytoStream);

        return reader;
    }

    void CrytLicenseFile(string strContent)
    {
        // FileMode.Create creates the file or truncates an existing one.
        FileStream fileLicenseStream = new FileStream(m_strFileName, FileMode.Create, FileAccess.Write);
        DESCryptoServiceProvider desCryptoService = new DESCryptoServiceProvider();
        desCryptoService.Key = Encoding.ASCII.GetBytes(m_strKey);
        desCryptoService.IV = Encoding.ASCII.GetBytes(m_strKey);
        ICryptoTransform desencrypt = desCryptoService.CreateEncryptor();

        CryptoStream cryptStream = new CryptoStream(fileLicenseStream, desencrypt, CryptoStreamMode.Write);
        byte[] strBytes = Encoding.ASCII.GetBytes(strContent);
        cryptStream.Write(strBytes, 0, strBytes.Length);
        // Closing the crypto stream writes the final padded block and closes the file stream
        // beneath it, so it has to come before the file is closed.
        cryptStream.Close();
        fileLicenseStream.Close();
    }
}

/// <summary>
/// Holds an immutable page id, article id and new flag. LoadGazette builds these, and SaveGazette
/// uses PageId to place each article under its page.
/// </summary>
public class ArticleData
{
    int m_iPage;
    int m_iArticle;
    bool m_bNew;

    public ArticleData(int iPage, int iArticle, bool bNew)
    {
        m_iPage = iPage;
        m_iArticle = iArticle;
        m_bNew = bNew;
    }

    public int PageId
    {
        get { return m_iPage; }
    }

    public int ArticleId
    {
        get { return m_iArticle; }
    }

    public bool New
    {
        get { return m_bNew; }
    }

}
