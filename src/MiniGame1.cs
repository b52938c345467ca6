/*
 * Runs a grid path-tracing puzzle. StartGame stores the tab id and the XML key, and while the game
 * is started and unfinished each Update calls Load and then CheckLevelIsWin. InitializeGameContent
 * reads the tab whose id matches _id, sets gameType and the target count nbVictory, and fills the
 * shared lists (Path, Path2, Path3, orderCaseList, emptyCaseList, startPointsList,
 * checkPointList). The Draw methods turn those lists into markers placed on grid cells named
 * "P_x_y". A validator chosen by gameType compares the paths with nbVictory; a win that holds for
 * half a second lights the next capsule, advances _id and calls Load again, and isFinish is set
 * once every capsule is lit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// MInigame 1 > opening of a compass (WaterRay) by tracing a path between two points
/// </summary>
public partial class MiniGame1 : CompassMG
{
    /// <summary>
    /// Gates Update; it is set only by StartGame when the game is not already running, and cleared
    /// by EndGame.
    /// </summary>
    public bool isStarted = false;
    /// <summary>
    /// While set, Update calls Load(false, 0, false) every frame before the win check; StartGame
    /// sets it and EndGame clears it.
    /// </summary>
    private bool init = false;
    private int _id = 0;
    /// <summary>
    /// Target cell count read from the tab's "finish" attribute; every validator compares path
    /// lengths against it.
    /// </summary>
    private int nbVictory = 0;
    private bool isCapsuleCreated = false;
    /// <summary>
    /// Index of the next capsule ("Amp_" + capsuleId) to light on a win; when it reaches
    /// maxCapsToFinish the game is finished.
    /// </summary>
    public int capsuleId = 0;
    /// <summary>
    /// Replaced by the number of tab nodes when the capsules are created, so the game lasts one win
    /// per tab.
    /// </summary>
    public int maxCapsToFinish = 10;
    public bool isFinish = false;
    /// <summary>
    /// Selects which checkpoint label ("text" + n) and marker ("check" + n) SetCheckPointNumber
    /// reads; ValidateType3 and ValidateType5 set it back to 1 on a win.
    /// </summary>
    public int linkToPath = 1;
    public bool startProcess = false;
    /// <summary>
    /// Seconds a winning state must accumulate before the level counts as won.
    /// </summary>
    private float timeToWin = 0.5f;
    public bool isLevelWin = false;
    /// <summary>
    /// For type 4 this is set once the player has picked a start; InitializeGameContent then uses
    /// clickStartPos instead of the XML candidates. It is cleared after each won level.
    /// </summary>
    public bool chooseStartPoint = false;
    public Vector2 clickStartPos = new Vector2();
    public Vector2 startPos = new Vector2();
    /// <summary>
    /// previousPos, previousPos2 and previousPos3 hold the last cell of Path, Path2 and Path3; they
    /// are seeded with each path's start cell.
    /// </summary>
    public Vector2 previousPos = new Vector2();
    public Vector2 previousPos2 = new Vector2();
    public Vector2 previousPos3 = new Vector2();
    public ArrayList emptyCaseList = new ArrayList();
    private List<GameObject> m_lstCaps = null;
    public Color col1, col2, col3;
    public Color colorFocus = new Color();
    public int gameType = 0;
    public Font font;
    public Material fontMaterial;
    public GameObject caseMg1;
    public GameObject order1, order2, order3;
    public GameObject ampoule;
    /// <summary>
    /// Cells of the first (or only) path as Vector2 grid coordinates, beginning with its start
    /// cell; Path2 and Path3 hold the second and third paths in types 3 and 5.
    /// </summary>
    public ArrayList Path { get; set; }
    public ArrayList Path2 { get; set; }
    public ArrayList Path3 { get; set; }
    /// <summary>
    /// Order cells for type 2, kept in XML order, which is the order ValidateType2 requires them to
    /// be visited.
    /// </summary>
    public ArrayList orderCaseList { get; set; }
    public ArrayList startPointsList { get; set; }
    public ArrayList checkPointList { get; set; }

    /// <summary>
    /// Key passed to ResManager.GetXML to fetch the level document.
    /// </summary>
    private string xmlDoc;
    public bool isInPause = false;

    // Use this for initialization
    void Start()
    {
        colorFocus = Color.clear;
        // Creates the lists at startup so they are non-null before any level data is read or
        // validated.
        InitializeAllLists();
    }

    // Update is called once per frame
    void Update()
    {
        if (isFinish || !isStarted) 
            return;
        if (isStarted && init && !isFinish)
        {
            Load(false, 0, false);
        }
        CheckLevelIsWin();
    }

    public override void Pause(bool isPaused)
    {
        isInPause = isPaused;
    }

    public override void SetEnable(bool bEnable)
    {
    }

    public override void Reset()
    {
        EndGame();
    }

    public override bool IsFinish()
    {
        return isFinish;
    }
    public override void StartGame(int id, string doc)
    {
        // A second StartGame while running is ignored, so the id and document cannot change
        // mid-game; EndGame must run first.
        if (!isStarted)
        {
            isStarted = true;
            init = true;
            _id = id;
            xmlDoc = doc;
        }
    }

    public override void EndGame()
    {
        // Clearing the capsules also clears isCapsuleCreated, so the next InitializeGameContent
        // builds a new set sized to its document.
        RemoveCapsules();

        isStarted = false;
        init = false;
        isFinish = false;
        capsuleId = 0;
    }

    /// <summary>
    /// Init All Lists 
    /// </summary>
    private void InitializeAllLists()
    {
        Path = new ArrayList();
        Path2 = new ArrayList();
        Path3 = new ArrayList();
        orderCaseList = new ArrayList();
        emptyCaseList = new ArrayList();
        startPointsList = new ArrayList();
        checkPointList = new ArrayList();
    }

    /// <summary>
    /// Init only the given list 
    /// </summary>
    private void InitializeLists(int nb)
    {
        // Resets only the path list chosen by nb (1 to 3; any other value resets Path) and keeps
        // the other paths, but always resets all the non-path lists.
        switch (nb)
        {
            case 1:
                Path = new ArrayList();
                break;
            case 2:
                Path2 = new ArrayList();
                break;
            case 3:
                Path3 = new ArrayList();
                break;
            default:
                Path = new ArrayList();
                break;
        }
        orderCaseList = new ArrayList();
        emptyCaseList = new ArrayList();
        startPointsList = new ArrayList();
        checkPointList = new ArrayList();
    }

    #region Initialize game params
    private void InitializeGameContent(string chapter)
    {
        XmlDocument doc = Singleton<ResManager>.Instance.GetXML(xmlDoc);
        XmlNodeList elemList;
        XmlNode rootNode = doc.DocumentElement;

        // Capsules are built once per set: with 4 tab elements this creates Amp_0 to Amp_3 and
        // sets maxCapsToFinish to 4.
        if (!isCapsuleCreated)
        {
            elemList = rootNode.SelectNodes("tab");
            InitCapsules(elemList.Count);
            maxCapsToFinish = elemList.Count;
        }

        // ON recup l'element minigame qui a pour l'id donné
        XmlNode mnigameNode = rootNode.SelectSingleNode("descendant::tab[@id='" + _id + "']");
        // on lit tous les elements du tab choisit
        elemList = rootNode.SelectNodes("descendant::tab[@id='" + _id + "']");
        //bug cela sélectionne deux noeuds d'un coup il faut donc choisir le fils du premier
        elemList = elemList[0].ChildNodes;

        // gameType decides which children are used and which validator runs: 1 and 2 take the
        // start from the tab's own attributes, 3 and 5 from numbered start children, and 4 from
        // start candidates or the clicked point; 5 also reads checkpoints.
        gameType = int.Parse(mnigameNode.Attributes["type"].InnerText);
        if (gameType == 1 || gameType == 2)
            startPos = new Vector2(Single.Parse(mnigameNode.Attributes["xPos"].InnerText), Single.Parse(mnigameNode.Attributes["yPos"].InnerText));
        else if (gameType == 4 && chooseStartPoint) 
            startPointsList.Add(clickStartPos);
        nbVictory = int.Parse(mnigameNode.Attributes["finish"].InnerText);

        // on recup les elements de xml
        for (int i = 0; i < elemList.Count; i++)
        {
            // Every child must carry xPos and yPos, since they are parsed before the element name
            // is checked.
            Vector2 tmpVec = new Vector2(Single.Parse(elemList[i].Attributes["xPos"].InnerText), Single.Parse(elemList[i].Attributes["yPos"].InnerText));

            if (elemList[i].Name == "empty")
                emptyCaseList.Add(tmpVec);

            if (elemList[i].Name == "order" && gameType == 2)
                orderCaseList.Add(tmpVec);

            if (elemList[i].Name == "start")
            {
                // A start child fills Path, Path2 or Path3 according to its id attribute ("1", "2"
                // or "3"), but only while that path is empty, so a second start with the same id
                // is ignored.
                if ((gameType == 3 || gameType == 5) && Path.Count == 0 && elemList[i].Attributes["id"].InnerText == "1")
                {
                    Path.Add(tmpVec);
                    previousPos = tmpVec;
                    if (gameType == 5)
                        col1 = GetColor(elemList[i].Attributes["color"].InnerText);
                }
                else if ((gameType == 3 || gameType == 5) && Path2.Count == 0 && elemList[i].Attributes["id"].InnerText == "2")
                {
                    Path2.Add(tmpVec);
                    previousPos2 = tmpVec;
                    if (gameType == 5)
                        col2 = GetColor(elemList[i].Attributes["color"].InnerText);
                }
                else if ((gameType == 3 || gameType == 5) && Path3.Count == 0 && elemList[i].Attributes["id"].InnerText == "3")
                {
                    Path3.Add(tmpVec);
                    previousPos3 = tmpVec;
                    if (gameType == 5)
                        col3 = GetColor(elemList[i].Attributes["color"].InnerText);
                }
            }
            // Without a chosen start, every start child becomes a type-4 candidate; once a start
            // is chosen, the clicked point added above is the only entry.
            if (elemList[i].Name == "start" && gameType == 4 && !chooseStartPoint)
                startPointsList.Add(tmpVec);

            // hit is the count shown on the checkpoint's label and lowered by SetCheckPointNumber;
            // id links the "check" + id marker to the "text" + id label.
            if (elemList[i].Name == "checkPoint" && gameType == 5)
            {
                CheckPointObject obj = new CheckPointObject();
                obj.pos = tmpVec;
                obj.hit = int.Parse(elemList[i].Attributes["hit"].InnerText);
                obj.color = GetColor(elemList[i].Attributes["color"].InnerText);
                obj.id = int.Parse(elemList[i].Attributes["id"].InnerText);

                checkPointList.Add(obj);
            }
        }
    }
    #endregion
    #region Constructor

    /// <summary>
    /// Destroy the amps
    /// </summary>
    private void RemoveCapsules()
    {
        if (m_lstCaps == null)
            return;
        foreach (GameObject go in m_lstCaps)
            DestroyImmediate(go);
        isCapsuleCreated = false;
    }

    /// <summary>
    /// Create the amps prefab and attach them to the plane
    /// </summary>
    private void InitCapsules(int nb)
    {
        m_lstCaps = new List<GameObject>();
        for (int i = 0; i < nb; ++i)
        {
            GameObject go = Instantiate(ampoule) as GameObject;
            // The anchor name is "Capsule_1" followed by the index, so i = 0 and i = 3 look up
            // "Capsule_10" and "Capsule_13".
            GameObject plane = GameObject.Find("Capsule_1" + i);

            // World position is set before parenting, and the local rotation is then zeroed so the
            // capsule takes its anchor's orientation.
            go.transform.position = plane.transform.position;
            go.transform.parent = plane.transform;
            go.transform.localRotation = Quaternion.Euler(0, 0, 0);
            // CheckLevelIsWin finds the capsule to animate by this name.
            go.name = "Amp_" + i;
            go.SetActive(true);
            m_lstCaps.Add(go);
        }
        isCapsuleCreated = true;
    }

    /// <summary>
    /// Choose the start position chosen by the player
    /// </summary>
    public void SetStartPoint(Vector2 clickPos)
    {
        // Each call flips the flag; when it ends up cleared, previousPos becomes Vector2.zero, but
        // the click is still appended to Path.
        chooseStartPoint = !chooseStartPoint;
        previousPos = chooseStartPoint ? clickPos : Vector2.zero;
        clickStartPos = clickPos;
        Path.Add(clickPos);
        //remove other possible start points
        for (int i = 0; i <= startPointsList.Count; i++)
        {
            // DrawStartPoint names the type-4 candidates "start0", "start1" and so on; they are
            // destroyed by name here.
            Destroy(GameObject.Find("start" + i));
        }
    }

    /// <summary>
    /// Draw the start point
    /// </summary>
    private void DrawStartPoint()
    {
        GameObject clone = null;
        GameObject cell = null;

        // Cells are looked up by grid coordinates, e.g. startPos (2, 3) finds "P_2_3". For types 1
        // and 2, drawing also seeds Path and previousPos with the start cell.
        if (gameType == 1 || gameType == 2)
        {
            clone = Instantiate(caseMg1) as GameObject;
            clone.transform.parent = gameObject.transform;
            cell = GameObject.Find("P_" + startPos.x + "_" + startPos.y);
            clone.name = "start";
            clone.renderer.material.SetColor("_TintColor", Color.red);
            clone.transform.position = cell.transform.position;
            clone.SetActive(true);
            Path.Add(startPos);
            previousPos = startPos;
        }
        else if (gameType == 3 || gameType == 5)
        {
            // For types 3 and 5, InitializeGameContent has already seeded the paths, so only the
            // markers "start", "start2" and "start3" are drawn here, one for each non-empty path.
            if (Path.Count > 0)
            {
                clone = Instantiate(caseMg1) as GameObject;
                clone.transform.parent = gameObject.transform;
                cell = GameObject.Find("P_" + ((Vector2)Path[0]).x + "_" + ((Vector2)Path[0]).y);
                clone.name = "start";
                clone.renderer.material.SetColor("_TintColor", gameType == 5 ? col1 : Color.red);
                clone.transform.position = cell.transform.position;
                clone.SetActive(true);
            }
            if (Path2.Count > 0)
            {
                clone = Instantiate(caseMg1) as GameObject;
                clone.transform.parent = gameObject.transform;
                cell = GameObject.Find("P_" + ((Vector2)Path2[0]).x + "_" + ((Vector2)Path2[0]).y);
                clone.name = "start2";
                clone.renderer.material.SetColor("_TintColor", gameType == 5 ? col2 : Color.red);
                clone.transform.position = cell.transform.position;
                clone.SetActive(true);
            }
            if (Path3.Count > 0)
            {
                clone = Instantiate(caseMg1) as GameObject;
                clone.transform.parent = gameObject.transform;
                cell = GameObject.Find("P_" + ((Vector2)Path3[0]).x + "_" + ((Vector2)Path3[0]).y);
                clone.name = "start3";
                clone.renderer.material.SetColor("_TintColor", gameType == 5 ? col3 : Color.red);
                clone.transform.position = cell.transform.position;
                clone.SetActive(true);
            }
        }
        else if (gameType == 4)
        {
            int incr = 0;
            foreach (Vector2 tmpV in startPointsList)
            {
                clone = Instantiate(caseMg1) as GameObject;
                clone.transform.parent = gameObject.transform;
                cell = GameObject.Find("P_" + tmpV.x + "_" + tmpV.y);
                clone.name = "start" + (incr++);
                clone.renderer.material.SetColor("_TintColor", Color.red);
                clone.transform.position = cell.transform.position;
                clone.SetActive(true);
                // When a start has already been chosen, every candidate drawn is also appended to
                // Path.
                if (chooseStartPoint)
                    Path.Add(tmpV);
            }
        }
    }

    /// <summary>
    /// Get the gameobject to instantiate the game MISSION 2
    /// </summary>
    private GameObject GetOrderCase(int nb)
    {
        // Numbers 1 to 3 return the order prefabs; any other number creates a new empty GameObject
        // in the scene.
        switch (nb)
        {
            case 1: 
                return order1;
            case 2:
                return order2;
            case 3:
                return order3;
            default: return new GameObject();
        }
    }

    /// <summary>
    /// Draw case for the third mission
    /// </summary>
    private void DrawCheckPointsCase()
    {
        // One tinted marker per checkpoint, named "check" + id; SetCheckPointNumber reads its tint
        // back into colorFocus.
        foreach (CheckPointObject obj in checkPointList)
        {
            GameObject clone = Instantiate(caseMg1) as GameObject;
            clone.transform.parent = gameObject.transform;
            GameObject cell = GameObject.Find("P_" + obj.pos.x + "_" + obj.pos.y);
            clone.name = "check" + obj.id;
            clone.renderer.material.SetColor("_TintColor", obj.color);
            clone.transform.position = cell.transform.position;
            clone.SetActive(true);

            GameObject go;
            TextMesh tm;
            // The number label is created once per checkpoint id; a label left from an earlier
            // level is reused, with this level's count and cell.
            if (GameObject.Find("text" + obj.id) == null)
            {
                go = new GameObject("text" + obj.id);
                tm = go.AddComponent(typeof(TextMesh)) as TextMesh;
                go.AddComponent(typeof(MeshRenderer));
    
                go.renderer.material = fontMaterial;
                go.layer = 10;
                tm.text = obj.hit.ToString();
                tm.characterSize = 0.2f;
                tm.alignment = TextAlignment.Center;
                tm.anchor = TextAnchor.MiddleCenter;
                tm.font = font;
                tm.renderer.material.color = Color.black;

                // The label is turned 90 degrees about Y and placed 0.05 to the left of the cell
                // on X.
                go.transform.rotation = Quaternion.Euler(0, 90, 0);
                go.transform.position = new Vector3(cell.transform.position.x - 0.05f, cell.transform.position.y, cell.transform.position.z);
            }
            else
            {
                go = GameObject.Find("text" + obj.id);
                go.GetComponent<TextMesh>().text = obj.hit.ToString();
                go.transform.position = new Vector3(cell.transform.position.x - 0.05f, cell.transform.position.y, cell.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Remove one from the appropriate checkpoint
    /// </summary>
    public bool SetCheckPointNumber()
    {
        // Decrements the label of checkpoint linkToPath: "3" becomes "2" and returns true, while
        // "0" stays "0" and returns false.
        GameObject text = GameObject.Find("text" + linkToPath);
        colorFocus = GameObject.Find("check" + linkToPath).renderer.material.GetColor("_TintColor");
        int current = int.Parse(text.GetComponent<TextMesh>().text) -1;
        if (current >= 0)
            text.GetComponent<TextMesh>().text = current.ToString();

        return current >= 0 ? true : false;
    }

    #endregion

    #region Check if level is win

    /// <summary>
    /// Check if the level is win
    /// </summary>
    private void CheckLevelIsWin()
    {
        // Type 4 reuses ValidateType1 because only the path length matters; an unlisted gameType
        // never wins.
        bool isWin = false;
        switch (gameType)
        {
            case 1:
                isWin = ValidateType1();
                break;
            case 2:
                isWin = ValidateType2();
                break;
            case 3:
                isWin = ValidateType3();
                break;
            case 4:
                isWin = ValidateType1();
                break;
            case 5:
                isWin = ValidateType5();
                break;
        }
        if (isWin && !isFinish)
        {
            // The timer is not restored on frames where isWin is false, so winning time
            // accumulates and is reset only when it fires; at 60 fps this takes about 30 winning
            // frames.
            timeToWin -= Time.deltaTime;
            if (timeToWin <= 0)
            {
                timeToWin = 0.5f;
                chooseStartPoint = false;
                isLevelWin = true;
                // Moves to the next tab id before Load is called again.
                _id++;
                //Get the appropriate capsule and play animation
                GameObject cap = GameObject.Find("Amp_" + capsuleId);
                cap.animation.Play("AmpouleOnToGreen");
                capsuleId++;

                // With maxCapsToFinish 4, the fourth win makes capsuleId 4 and sets isFinish,
                // after which Update returns at once.
                if (maxCapsToFinish == capsuleId)
                    isFinish = true;

                //Load new level
                Singleton<SoundManager>.Instance.PlaySound("Interface_Cimetiere_MiniJeu", false, 1,0);
                Load(true, 0, true);
            }
        }
    }
    #region Validate path
    /// <summary>
    /// Path list needs to be equal to the expected number of victory
    /// </summary>
    private bool ValidateType1()
    {
        // Length only: with nbVictory 9, the level is won once Path holds 9 cells, counting its
        // start.
        if (Path.Count == nbVictory)
            return true;
        return false;
    }

    /// <summary>
    /// Check the orderCaseList and the Path list :
    /// all orderCase is in the path and respect the right order and path need to be equal to the expected number of victory.
    /// </summary>
    private bool ValidateType2()
    {
        if (Path.Count == nbVictory)
        {
            // Keeps the path's order cells in visiting order and requires the same count and
            // sequence as orderCaseList. For orders [A, B], a path visiting B before A gives [B,
            // A] and fails; visiting A twice gives three entries and fails.
            ArrayList arrayListToCheck = new ArrayList();
            foreach (Vector2 tmpVec in Path)
            {
                if (orderCaseList.Contains(tmpVec))
                    arrayListToCheck.Add(tmpVec);
            }
            if (arrayListToCheck.Count != orderCaseList.Count)
                return false;
            for (int i = 0; i < orderCaseList.Count; i++)
            {
                if (!orderCaseList[i].Equals(arrayListToCheck[i]))
                    return false;
            }
            // An empty orderCaseList never validates.
            return orderCaseList.Count > 0;
        }
        return false;
    }

    /// <summary>
    /// Check the two arrayList.
    /// </summary>
    private bool ValidateType3()
    {
        // Sums the cells of all paths: with nbVictory 10, Path 4 and Path2 6 wins.
        int nb = 0;
        if (Path2.Count > 0)
            nb += Path2.Count;
        if (Path3.Count > 0)
            nb += Path3.Count;
        if (Path.Count + nb == nbVictory)
        {
            linkToPath = 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Check all paths get the go the same checkpoint to 0
    /// </summary>
    private bool ValidateType5()
    {
        // The "text1" label must exist; labels 2 and 3 are added only when their paths are
        // non-empty.
        GameObject text = GameObject.Find("text" + 1);
        int total = int.Parse(text.GetComponent<TextMesh>().text);
        int nb = 0;
        if (Path2.Count > 0)
        {
            nb += Path2.Count;
            text = GameObject.Find("text" + (2));
            total += int.Parse(text.GetComponent<TextMesh>().text);
        }
        if (Path3.Count > 0)
        {
            nb += Path3.Count;
            text = GameObject.Find("text" + (3));
            total += int.Parse(text.GetComponent<TextMesh>().text);
        }
        // Both the cell total and the label sum must match: nbVictory 12 with Path 5 and Path2 7
        // wins only when both labels read 0.
        if (Path.Count + nb == nbVictory && total == 0)
        {
            linkToPath = 1;
            return true;
        }
        return false;
    }

    #endregion

    #endregion
    #region Color

    private Color GetColor(string color)
    {
        // An unknown name falls back to opaque white.
        switch (color)
        {
            case "Blue":
                return Color.blue;
            case "Red":
                return Color.red;
            case "Yellow":
                return Color.yellow;
            case "Cyan":
                return Color.cyan;
            case "Green":
                return Color.green;
            case "White":
                return Color.white;
            case "Magenta":
                return Color.magenta;
            case "Grey":
                return Color.grey;
            default:
                return new Color(1, 1, 1);
        }
    }
    #endregion

}

/// <summary>
/// a checkpoint for the checkpoint mission of minigame 1
/// </summary>
class CheckPointObject
{
    /// <summary>
    /// pos is the grid cell, hit the starting count, id the suffix of the "check" and "text"
    /// objects, and color the tint of the marker.
    /// </summary>
    public Vector2 pos { get; set; }
    public int hit { get; set; }
    public int id { get; set; }
    public Color color { get; set; }
}
