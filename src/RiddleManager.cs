using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Class used to manage the riddles
/// </summary>
public class RiddleManager : Singleton<RiddleManager>
{
    /// <summary>
    /// Riddles are keyed by the group's "key" attribute, and riddleCode indexes into this map.
    /// </summary>
    Dictionary<int, Riddle> aRiddleGroups;
    /// <summary>
    /// A riddleCode of -1 means no code has been entered; IsCodeEnter and GetData rely on this.
    /// </summary>
    int riddleCode = -1;
    /// <summary>
    /// phase is an index into the current riddle's PhaseList, and it equals the list count once the
    /// riddle is finished.
    /// </summary>
    int phase = 0;
    string m_strRiddle = string.Empty;
    bool isRiddlefinish = false;
    bool isRiddleBegin = false;
    string chap;
    #region Gestion UI
    IHelp m_HelpUI;
    //Load UI Resources
    public void LoadUI()
    {
        Singleton<SceneManager>.Instance.LoadScene("IHelp", true);
    }
    // Check if UI is Loaded
    public bool IsUILoaded()
    {
        return Singleton<SceneManager>.Instance.IsSceneLoaded("IHelp");
    }

    // Initialize UI Variables and Addons
    public void InitializeUI()
    {
        // This needs the IHelp scene to be loaded and an object named "IHelp" in it, otherwise it
        // throws a null reference.
        m_HelpUI = GameObject.Find("IHelp").GetComponent<IHelp>();
        m_HelpUI.gameObject.SetActive(false);
    }

    // Unload UI
    public void UnloadUI()
    {
        m_HelpUI = null;
        Singleton<SceneManager>.Instance.UnloadScene("IHelp");
    }

    // Use UI by showing IHud
    public void StartUI(ActionMethod cb)
    {
        m_HelpUI.gameObject.SetActive(true);
        m_HelpUI.SetCB(cb);
    }

    // Check if UI is Started
    public bool IsUIStarted()
    {
        // This uses GameObject.active, not activeInHierarchy, so it reflects only the object's own
        // flag.
        return m_HelpUI.gameObject.active;
    }

    // Poll UI by hiding IHud
    public void StopUI()
    {
        m_HelpUI.Stop();
        m_HelpUI.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Charge RiddleManager avec les énigmes
    /// </summary>
    public void Load(string strName, bool bAdditive=false)
    {
        // Dispose from old riddle and hints if not spécified
        isRiddlefinish = false;
        // These flags reset even in additive mode, so any riddle in progress stops counting as
        // begun or finished.
        isRiddleBegin = false;

        // Clear all dictionnary
        if (!bAdditive)
        {
            // In additive mode the existing map is kept, so repeating a key from a previous load
            // makes Add throw.
            if (aRiddleGroups!=null)
            {
                aRiddleGroups.Clear();
            }
            aRiddleGroups = new Dictionary<int, Riddle>();
        }
        
        
        ArrayList tPhaseList = new ArrayList();

        //Find Riddle in file
        XmlDocument currentDoc = Singleton<ResManager>.Instance.GetXML("Enigmes");
        XmlNodeList Nodelist;

        XmlNode root = currentDoc.DocumentElement;
        // The root element must have a "chap" attribute, and chap scopes the text lookups for
        // answers and hints.
        chap = root.Attributes["chap"].InnerText;
        // strName is inserted into the XPath unescaped, so a name containing a quote breaks the
        // query.
        Nodelist = root.SelectNodes("descendant::enigmesGroup[@name='" + strName + "']");
        //for group nodes
        for (int i = 0; i < Nodelist.Count; i++)
        {
            XmlNodeList GroupNodelist = Nodelist[i].ChildNodes;
            //for riddle nodes
            for (int j = 0; j < GroupNodelist.Count; j++)
            {
                // Each child of a group node is a riddle, and each child of that riddle is a phase
                // in play order.
                XmlNodeList Phaselist = GroupNodelist[j].ChildNodes;
                for (int k = 0; k < Phaselist.Count; k++)
                {
                    Phase tPhase = null;

                    if (Phaselist[k].Name == "docAnswer")
                    {
                        tPhase = new DocAnswer();
                        ((DocAnswer)tPhase).DocumentCount = int.Parse(Phaselist[k].Attributes["documentCount"].InnerText);
                        ((DocAnswer)tPhase).IsInternetActive = (Phaselist[k].Attributes["internet"].InnerText == "0" ? false : true);
                        ((DocAnswer)tPhase).FileName = Phaselist[k].Attributes["file"].InnerText;
                        int iAnswer = 0;
                        ((DocAnswer)tPhase).Answer = new ArrayList();
                        // Answers are read as the keys answer_0, answer_1 and so on until the
                        // first empty text. For example, if answer_2 is empty, only answer_0 and
                        // answer_1 are used, and later numbers are ignored.
                        while(Singleton<TextManager>.Instance.GetText(Phaselist[k].Attributes["answer"].InnerText + "_" + iAnswer, "Dictionary",chap) != string.Empty)
                        {
                            ((DocAnswer)tPhase).Answer.Add(Singleton<TextManager>.Instance.GetText(Phaselist[k].Attributes["answer"].InnerText + "_" + iAnswer, "Dictionary",chap));
                            iAnswer++;
                        }
						((DocAnswer)tPhase).AnswerCondition = (EAnswerCondition)Enum.Parse(typeof(EAnswerCondition), Phaselist[k].Attributes["condition"].InnerText);
                        ((DocAnswer)tPhase).AnswerType = (ERiddleAnwserType)Enum.Parse(typeof(ERiddleAnwserType), Phaselist[k].Attributes["type"].InnerText);
                        ((DocAnswer)tPhase).PhaseType = EPhaseType.DOC_ANSWER;
                    }
                    // A docAnswer node makes a DocAnswer, which is also a DocOut, so the DocOut
                    // getters work on it too.
                    if (Phaselist[k].Name == "docOut")
                    {
                        tPhase = new DocOut();
                        ((DocOut)tPhase).DocumentCount = int.Parse(Phaselist[k].Attributes["documentCount"].InnerText);
                        ((DocOut)tPhase).IsInternetActive = (Phaselist[k].Attributes["internet"].InnerText == "0" ? false : true);
                        ((DocOut)tPhase).FileName = Phaselist[k].Attributes["file"].InnerText;
                        ((DocOut)tPhase).PhaseType = EPhaseType.DOC_OUT;
                    }
                    // A "doc" node makes a DocOut object but is tagged with PhaseType DOC, not
                    // DOC_OUT.
                    if (Phaselist[k].Name == "doc") //atention, en fait c'est un docOut
                    {
                        tPhase = new DocOut();
                        ((DocOut)tPhase).DocumentCount = int.Parse(Phaselist[k].Attributes["documentCount"].InnerText);
                        ((DocOut)tPhase).IsInternetActive = (Phaselist[k].Attributes["internet"].InnerText == "0" ? false : true);
                        ((DocOut)tPhase).FileName = Phaselist[k].Attributes["file"].InnerText;
                        ((DocOut)tPhase).PhaseType = EPhaseType.DOC;
                    }
                    if (Phaselist[k].Name == "miniJeu")
                    {
                        tPhase = new MiniGame();
                        ((MiniGame)tPhase).FileName = Phaselist[k].Attributes["file"].InnerText;
                        ((MiniGame)tPhase).MiniGameType = (EMiniGameType)Enum.Parse(typeof(EMiniGameType), Phaselist[k].Attributes["type"].InnerText);
                        ((MiniGame)tPhase).PhaseType = EPhaseType.MINIGAME;
                    }
                    if (Phaselist[k].Name == "reward")
                    {
                        tPhase = new Reward();
                        ((Reward)tPhase).RewardType = (ERiddleRewardType)Enum.Parse(typeof(ERiddleRewardType), Phaselist[k].Attributes["type"].InnerText);
                        ((Reward)tPhase).PhaseType = EPhaseType.REWARD;
                        // Reward types other than TOP must have an "object" attribute, or reading
                        // it throws.
                        if (((Reward)tPhase).RewardType != ERiddleRewardType.RIDDLE_REWARD_TOP)
                        {
                            ((Reward)tPhase).ItemName = Phaselist[k].Attributes["object"].InnerText;
                        }
                    }
                    // An "out" node has no attributes to read. It is stored as a Reward with
                    // RewardType left at its default.
                    if (Phaselist[k].Name == "out")
                    {
                        tPhase = new Reward();
                        ((Reward)tPhase).PhaseType = EPhaseType.OUT;
                    }

                    // Unknown node names are skipped, so phase indexes count only the recognised
                    // nodes.
                    if (tPhase != null) { tPhaseList.Add(tPhase); }
                }

                // The key is parsed from the "key" attribute and used both as the map key and as
                // Riddle.Key, so SetCode can match either one.
                this.aRiddleGroups.Add(int.Parse(GroupNodelist[j].Attributes["key"].InnerText), new Riddle((EDifficultyType)Enum.Parse(typeof(EDifficultyType), GroupNodelist[j].Attributes["type"].InnerText), strName, int.Parse(GroupNodelist[j].Attributes["key"].InnerText), tPhaseList));
                // A fresh list is made for each riddle because the Riddle keeps the list it was
                // given.
                tPhaseList = new ArrayList();
            }
        }
    }

    /// <summary>
    /// Lance la énigme
    /// </summary>
    public void StartRiddle(bool bReset = false)
    {
        // An empty m_strRiddle lets SetCode accept a code from any loaded group.
        m_strRiddle = string.Empty;
        isRiddleBegin = true;
        Singleton<HUDManager>.Instance.SetCompassActive(true);
    }

    /// <summary>
    /// Lance la énigme
    /// </summary>
    public void StartRiddle(string strRiddle)
    {
        m_strRiddle = strRiddle;
        isRiddleBegin = true;
        Singleton<HUDManager>.Instance.SetCompassActive(true);
    }

    /// <summary>
    /// Mets en pause toutes les énigmes
    /// </summary>
    public void StopRiddle()
    {
        // Stopping also resets the code and phase, so the riddle has to be entered again.
        ResetRiddle();
        isRiddleBegin = false;
        Singleton<HUDManager>.Instance.SetCompassActive(false);
    }

    /// <summary>
    /// Répond si toutes les étapes d'une énigme ont été validées
    /// </summary>
    /// <returns>Test si le groupe d'énigme est terminé</returns>
    public bool IsRiddleFinish()
    {
        return isRiddlefinish;
    }


    /// <summary>
    /// Envoyer une réponse
    /// </summary>
    /// <param name="strAnswer">Reponse</param>
    /// <returns>Renvoi si la réponse était bonne</returns>
    public bool SetAnswer(string strAnswer)
    {
        // This only works when the current phase is a DocAnswer, otherwise the as-cast gives null
        // and this throws. It also needs a valid riddleCode.
        switch ((aRiddleGroups[riddleCode].PhaseList[phase] as DocAnswer).AnswerCondition)
        {
            case EAnswerCondition.EQUAL:
                foreach (string strSol in (aRiddleGroups[riddleCode].PhaseList[phase] as DocAnswer).Answer)
                {
                    // The match ignores case by uppercasing both sides with the current culture.
                    if (strSol.ToUpper().Equals(strAnswer.ToUpper()))
                    {
                        ChangePhase();
                        return true;
                    }
                }
                break;
            case EAnswerCondition.BEGIN:
                foreach (string strSol in (aRiddleGroups[riddleCode].PhaseList[phase] as DocAnswer).Answer)
                {
                    // The player's answer must begin with the solution.
                    if (strAnswer.ToUpper().StartsWith(strSol.ToUpper()))
                    {
                        ChangePhase();
                        return true;
                    }
                }
                break;
            case EAnswerCondition.CONTAIN:
                foreach (string strSol in (aRiddleGroups[riddleCode].PhaseList[phase] as DocAnswer).Answer)
                {
                    // The player's answer must contain the solution.
                    if (strAnswer.ToUpper().Contains(strSol.ToUpper()))
                    {
                        ChangePhase();
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Indiquer que le miniJeu est terminer
    /// </summary>
    public void SetMinigameDone()
    {
        ChangePhase();
    }

    /// <summary>
    /// Savoir si un code a été rentré
    /// </summary>
    public bool IsCodeEnter()
    {
        return isRiddleBegin && riddleCode != -1;
    }

    /// <summary>
    /// Recupere le code de l'énigme
    /// </summary>
    public int GetCode()
    {
        return riddleCode;
    }

    /// <summary>
    /// Envoyer un code
    /// </summary>
    /// <param name="iCode">Clé du code</param>
    /// <returns>Renvoi si c'était la bonne clé</returns>
    public bool SetCode(int iCode)
    {
        // Codes are matched against Riddle.Key by a linear scan, not by dictionary lookup.
        foreach (KeyValuePair<int, Riddle> k in aRiddleGroups)
        {
            if (k.Value.Key == iCode)
            {
                // When a riddle name was given to StartRiddle, only codes belonging to that named
                // group are accepted.
                if (m_strRiddle == string.Empty || k.Value.Name == m_strRiddle)
                {
                    //Ending RiddleCode putting
                    riddleCode = iCode;
                    // The hint key is code_phase, for example "12_0" for code 12 at its first
                    // phase.
                    m_HelpUI.UpdateData(riddleCode + "_" + phase, chap);
                    if (m_HelpUI.GetClueCount() > 0)
                        Singleton<HUDManager>.Instance.StartHelp();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A faire avant de rentrer une nouvelle énigme
    /// </summary>
    public void ResetRiddle()
    {
        isRiddlefinish = false;
        riddleCode = -1;
        phase = 0;
    }

    /// <summary>
    /// Pour les phases aux 2-1 docs, obtenir le nombre de documents
    /// </summary>
    /// <returns>Le nombre de documents</returns>
    public int GetDocumentCount()
    {
        // The as-casts in these getters give null when the phase has another type, which leads to
        // a NullReferenceException.
        return (aRiddleGroups[riddleCode].PhaseList[phase] as DocOut).DocumentCount;
    }

    /// <summary>
    /// Pour les phases réponse
    /// </summary>
    /// <returns>Le type de réponse</returns>
    public ERiddleAnwserType GetAnswerType()
    {
        return (aRiddleGroups[riddleCode].PhaseList[phase] as DocAnswer).AnswerType;
    }

    /// <summary>
    /// Pour les phases minigames, 
    /// </summary>
    public EMiniGameType GetMiniGameType()
    {
        return (aRiddleGroups[riddleCode].PhaseList[phase] as MiniGame).MiniGameType;
    }

    /// <summary>
    /// Pour les phases récompenses, pour savoir le type de récompense
    /// </summary>
    /// <returns>Le type de récompense</returns>
    public ERiddleRewardType GetRewardType()
    {
        return (aRiddleGroups[riddleCode].PhaseList[phase] as Reward).RewardType;
    }

    /// <summary>
    /// Pour savoir quel doc ouvrir (tous les types de docs ayant un fichier associé)
    /// </summary>
    public string GetFileName()
    {
        string result = string.Empty;
        // The check uses the exact type, so DocAnswer is tested first. A Reward phase returns an
        // empty string.
        if (aRiddleGroups[riddleCode].PhaseList[phase].GetType() == typeof(DocAnswer))
        {
            result = (aRiddleGroups[riddleCode].PhaseList[phase] as DocAnswer).FileName;
        }
        else if (aRiddleGroups[riddleCode].PhaseList[phase].GetType() == typeof(DocOut))
        {
            result = (aRiddleGroups[riddleCode].PhaseList[phase] as DocOut).FileName;
        }
        else if (aRiddleGroups[riddleCode].PhaseList[phase].GetType() == typeof(MiniGame))
        {
            result = (aRiddleGroups[riddleCode].PhaseList[phase] as MiniGame).FileName;
        }
        return result;
    }

    /// <summary>
    /// Pour avoir une récompense
    /// </summary>
    /// <returns>Le nom de la récompense</returns>
    public string GetItem()
    {
        return (aRiddleGroups[riddleCode].PhaseList[phase] as Reward).ItemName;
    }

    /// <summary>
    /// Permet de savoir de quel type est la phase courante
    /// </summary>
    public EPhaseType GetPhaseType() 
    {
        // This is the only phase getter that copes with a missing code or a finished riddle; it
        // returns NULL in those cases.
        if (aRiddleGroups.ContainsKey(riddleCode) && aRiddleGroups[riddleCode].PhaseList.Count > phase)
        {
            return (aRiddleGroups[riddleCode].PhaseList[phase] as Phase).PhaseType;
        }
        else
        {
            return EPhaseType.NULL;
        }
    }

    /// <summary>
    /// Permet de savoir de le doc actif nécessite internet pour s'afficher
    /// </summary>
    public bool IsInternetActive()
    {
        return (aRiddleGroups[riddleCode].PhaseList[phase] as Phase).IsInternetActive;
    }

    /// <summary>
    /// This advances without checking the phase type. Once phase equals the count the riddle is
    /// done, and every indexed getter then throws.
    /// </summary>
    public void ChangePhase()
    {
        //Change Phase
        phase++;

        //Show HUD compas if enigme is not finished
        if (aRiddleGroups[riddleCode].PhaseList.Count == phase)
        {
            Singleton<HUDManager>.Instance.StopHelp();
            Singleton<HUDManager>.Instance.SetCompassActive(false);
            isRiddlefinish = true;
            isRiddleBegin = false;
            Singleton<SoundManager>.Instance.PlaySound("Interface_Enigme_Resolue", false, 1f, 0.5f);
        }
        else
        {
            // Hints are refreshed for the new phase, and the help HUD is shown only when that
            // phase has clues.
            m_HelpUI.UpdateData(riddleCode + "_" + phase, chap);
            if (m_HelpUI.GetClueCount() > 0)
                Singleton<HUDManager>.Instance.StartHelp();
            else
                Singleton<HUDManager>.Instance.StopHelp();
        }
    }

    public bool NeedCompass()
    {
        if (isRiddleBegin)
        {
            // OUT phases hide the compass even while a riddle is in progress.
            if (GetPhaseType() == EPhaseType.OUT)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    public EDifficultyType GetRiddleDifficulty()
    {
        return aRiddleGroups[riddleCode].Difficulty;
    }

    public int[] GetData()
    {
        if (IsCodeEnter())
        {
            // The saved data is the pair [riddleCode, phase]; SetData restores it in the same
            // order.
            int[] data = new int[2];
            data[0] = riddleCode;
            data[1] = phase;
            return data;
        }
        else
        {
            return null;
        }
    }

    public void SetData(int[] tab)
    {
        if (tab != null)
        {
            // The pair is restored without checking it against the loaded riddles, so the matching
            // group has to be loaded first.
            riddleCode = tab[0];
            phase = tab[1];
            isRiddleBegin = true;
            Singleton<HUDManager>.Instance.SetCompassActive(true);
        }
    }
}

/// <summary>
/// A riddle is one entry of a group: a difficulty, the group name, its key, and its phases in XML
/// order.
/// </summary>
public class Riddle
{
    private EDifficultyType mDifficulty;

    /// <summary>
    /// Niveau de difficulté de l'énigme
    /// </summary>
    /// <value>Niveau de difficulté de l'énigme</value>
    public EDifficultyType Difficulty
    {
        get { return mDifficulty; }
        set { mDifficulty = value; }
    }
    private int mKey;
    /// <summary>
    /// ID of riddle
    /// </summary>
    public int Key
    {
        get { return mKey; }
        set { mKey = value; }
    }
    private string mName;

    /// <summary>
    /// Nom de l'énigme
    /// </summary>
    /// <value>Nom de l'énigme</value>
    public string Name
    {
        get { return mName; }
        set { mName = value; }
    }
    private ArrayList mPhaseList;

    /// <summary>
    /// Liste des phases de l'énigme
    /// </summary>
    /// <value>Liste des phases de l'énigme</value>
    public ArrayList PhaseList
    {
        get { return mPhaseList; }
        set { mPhaseList = value; }
    }

    public Riddle(EDifficultyType tDifficulty, string tName, int tKey, ArrayList tPhaseList)
    {
        this.mDifficulty = tDifficulty;
        this.mName = tName;
        this.mKey = tKey;
        this.mPhaseList = tPhaseList;
    }
}

/// <summary>
/// DocAnswer derives from DocOut, so DocumentCount and the DocOut cast also apply to answer phases.
/// </summary>
public class DocAnswer : DocOut
{
    private ERiddleAnwserType mAnswerType;

    /// <summary>
    /// Type de réponse du document
    /// </summary>
    /// <value>Type de réponse du document</value>
    public ERiddleAnwserType AnswerType
    {
        get { return mAnswerType; }
        set { mAnswerType = value; }
    }
    private ArrayList mAnswer;

    /// <summary>
    /// Liste des réponses
    /// </summary>
    /// <value>Liste des réponses</value>
    public ArrayList Answer
    {
        get { return mAnswer; }
        set { mAnswer = value; }
    }
    private EAnswerCondition mAnswerCondition;

    /// <summary>
    /// Condition de réponse du document
    /// </summary>
    /// <value>Condition de réponse du document</value>
    public EAnswerCondition AnswerCondition
    {
        get { return mAnswerCondition; }
        set { mAnswerCondition = value; }
    }
}

public class DocOut : Phase
{
    private int mDocumentCount;

    public int DocumentCount
    {
        get { return mDocumentCount; }
        set { mDocumentCount = value; }
    }
}

public class MiniGame : Phase
{
    private EMiniGameType mMiniGameType;

    public EMiniGameType MiniGameType
    {
        get { return mMiniGameType; }
        set { mMiniGameType = value; }
    }

    /// <summary>
    /// Mini-games always report no internet, and the inherited setter has no effect on this
    /// override.
    /// </summary>
    public override bool IsInternetActive
    {
        get
        {
            return false;
        }
    }
}

public class Reward : Phase
{
    private ERiddleRewardType mRewardType;

    /// <summary>
    /// Type de récompense pour une phase de récompense
    /// </summary>
    /// <value>Type de récompense pour une phase de récompense</value>
    public ERiddleRewardType RewardType
    {
        get { return mRewardType; }
        set { mRewardType = value; }
    }
    private string mItemName;

    /// <summary>
    /// Récompense d'une phase de récompense
    /// </summary>
    /// <value>Récompense d'une phase de récompense</value>
    public string ItemName
    {
        get { return mItemName; }
        set { mItemName = value; }
    }
}

public abstract class Phase
{
    protected Phase() { }

    private bool mIsInternetActive;
    private EPhaseType mPhaseType;

    /// <summary>
    /// Type d'une phase
    /// </summary>
    /// <value>Type de la phase</value>
    public EPhaseType PhaseType
    {
        get { return mPhaseType; }
        set { mPhaseType = value; }
    }
    private string mFileName;

    /// <summary>
    /// Fichier à ouvrir pour DocAnswer et DocOut
    /// </summary>
    /// <value>Fichier à ouvrir</value>
    public string FileName
    {
        get { return mFileName; }
        set { mFileName = value; }
    }

    /// <summary>
    /// Internet actif pour DocAnswer et DocOut
    /// </summary>
    /// <value>Si l'internet doit être actif</value>
    public virtual bool IsInternetActive
    {
        get { return mIsInternetActive; }
        set { mIsInternetActive = value; }
    }
}
