/*
 * Runs a color-linking puzzle on a grid of cells named "Point_x_y". StartGame stores the tab id
 * and the XML key and swaps mg2Off for mg2On, and Update builds a board whenever initialize is
 * set. InitializeGameContent turns each child of the selected tab into a ColorGameItem with a
 * color, a start cell and an end cell, and DrawStartEndColorPoints places a circle at both ends
 * and marks those cells checked in that color. DestroyLevel removes the markers, unchecks the path
 * cells and empties gameItemList, and with deleteAmp it also removes the capsules. EndGame tears
 * everything down and restores the defaults.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;

/// <summary>
/// MIniGame 2 > draw lines from one point to the opposite
/// </summary>
public class MiniGame2 : CompassMG
{
    public bool isStarted = false;
    private bool isCapsuleCreated = false;
    public ArrayList Path { get; set; }
    public bool initialize = false;
    /// <summary>
    /// Id of the tab whose children define the board.
    /// </summary>
    public int _id = 0;
    /// <summary>
    /// Compared with maxCapsToFinish every Update; once they are equal, isFinish is set and no
    /// further board is built.
    /// </summary>
    public int capsuleId = 0;
    public int maxCapsToFinish = 10;
    private bool isFinish = false;
    public bool startProcess = false;
    public ArrayList gameItemList = new ArrayList();
    public Color colorFocus = new Color();
    public Vector2 previousPos = new Vector2();
    public Vector3 previousRealPos = new Vector3();
    public GameObject circle, down, up, left, right, ampoule,plane, mg2Off, mg2On;

    private string xmlDoc;
    public bool isInPause = false;

    // Use this for initialization
    void Start()
    {
        Path = new ArrayList();
        gameItemList = new ArrayList();
    }

    // Update is called once per frame
    void Update()
    {
        // With 4 tabs, capsuleId reaching 4 finishes the game.
        if (maxCapsToFinish == capsuleId)
            isFinish = true;
        // Runs once per board (StartGame and each won board set initialize): it is cleared right
        // after the level is built.
        if (isStarted && initialize && !isFinish)
        {
            InitializeGameContent("Chap1");
            DrawStartEndColorPoints();
            initialize = false;
        }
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
        if (!isStarted)
        {
            isStarted = true;
            initialize = true;
            _id = id;
            xmlDoc = doc;
            // The active and inactive objects are swapped here, and EndGame swaps them back.
            mg2Off.SetActive(false);
            mg2On.SetActive(true);
        }
    }
	
	/// <summary>
	/// Capsules are destroyed here and isCapsuleCreated is cleared, so the next start instantiates
	/// a fresh set.
	/// </summary>
	public override void EndGame()
	{
		//on detruit les points
        DestroyLevel(true);
        isStarted = false;
        // EndGame also hides the plane and sets maxCapsToFinish back to 10 until the next document
        // replaces it.
        plane.SetActive(false);
        startProcess = false;
        isFinish = false;
        isCapsuleCreated = false;
        capsuleId = 0;
        maxCapsToFinish = 10;
        mg2Off.SetActive(true);
        mg2On.SetActive(false);
	}

    private void InitializeGameContent(string chapter)
    {
        XmlDocument doc = Singleton<ResManager>.Instance.GetXML(xmlDoc);
        XmlNodeList elemList;
        XmlNode rootNode = doc.DocumentElement;
        // Capsules are built once per set, and maxCapsToFinish becomes the tab count.
        if (!isCapsuleCreated)
        {
            elemList = rootNode.SelectNodes("tab");
            InitCapsules(elemList.Count);
            maxCapsToFinish = elemList.Count;
        }
        elemList = rootNode.SelectNodes("descendant::tab[@id='" + _id + "']");
        //bug cela sélectionne deux noeuds d'un coup il faut donc choisir le fils du premier
        elemList = elemList[0].ChildNodes;
        for (int i = 0; i < elemList.Count; i++)
        {
            // Each child needs a name (the color), startCaseXPos/YPos and endCaseXPos/YPos
            // attributes.
            ColorGameItem colorItem = new ColorGameItem();
            colorItem.color = GetColor(elemList[i].Attributes["name"].InnerText);
            colorItem.startPosition = new Vector2(Single.Parse(elemList[i].Attributes["startCaseXPos"].InnerText), Single.Parse(elemList[i].Attributes["startCaseYPos"].InnerText));
            colorItem.endPosition = new Vector2(Single.Parse(elemList[i].Attributes["endCaseXPos"].InnerText), Single.Parse(elemList[i].Attributes["endCaseYPos"].InnerText));

            // Items are appended, so the list holds only this board's items because DestroyLevel
            // replaces it with a new list.
            gameItemList.Add(colorItem);
        }

    }

    /// <summary>
    /// Create the amps prefab and attach them to their anchors
    /// </summary>
    private void InitCapsules(int nb)
    {
        for (int i = 0; i < nb; ++i)
        {
            GameObject go = Instantiate(ampoule) as GameObject;
            // Anchors are found as "Capsule_0", "Capsule_1" and so on, and each capsule gets a
            // local rotation of (90, 90, 90) relative to its anchor.
            GameObject anchor = GameObject.Find("Capsule_" + i);

            go.transform.position = anchor.transform.position;
            go.transform.parent = anchor.transform;
            go.transform.localRotation = Quaternion.Euler(new Vector3(90, 90, 90));
            go.name = "Amp_" + i;
            go.SetActive(true);
        }
        isCapsuleCreated = true;
    }

    /// <summary>
    /// Draw the corresponding color each side of the grid and set it to checked = true
    /// </summary>
    private void DrawStartEndColorPoints()
    {
        foreach (ColorGameItem tmp in gameItemList)
        {
            //draw of the start point
            GameObject clone = Instantiate(circle) as GameObject;
            clone.transform.parent = gameObject.transform;
            GameObject cell = GameObject.Find("Point_" + tmp.startPosition.x + "_" + tmp.startPosition.y);
            MG2_ActionClick action = cell.GetComponent<MG2_ActionClick>();
            // Marks the endpoint cell as checked and tags it with the item's color on its
            // MG2_ActionClick.
            action.isChecked = true;
            action.color = tmp.color;
            // Markers are named "x_y", e.g. (1, 4) gives "1_4", which is how DestroyLevel finds
            // them.
            clone.name = tmp.startPosition.x + "_" + tmp.startPosition.y;
            clone.renderer.material.SetColor("_TintColor", tmp.color);
            clone.transform.position = cell.transform.position;
            clone.SetActive(true);
            clone.AddComponent<RenderQueue>();
            clone.GetComponent<RenderQueue>().queue = 30000;
            //draw of the end point
            clone = Instantiate(circle) as GameObject;
            clone.transform.parent = gameObject.transform;
            cell = GameObject.Find("Point_" + tmp.endPosition.x + "_" + tmp.endPosition.y);
            action = cell.GetComponent<MG2_ActionClick>();
            action.isChecked = true;
            action.color = tmp.color;
            clone.name = tmp.endPosition.x + "_" + tmp.endPosition.y;
            clone.renderer.material.SetColor("_TintColor", tmp.color);
            clone.transform.position = cell.transform.position;
            clone.SetActive(true);
            clone.AddComponent<RenderQueue>();
            clone.GetComponent<RenderQueue>().queue = 30000;
            //reinit of the path 
            tmp.path = new ArrayList();
            // The path is reset here; DestroyLevel reads tmp.path, so this must have run for every
            // item before DestroyLevel does.
            tmp.isComplete = false;
        }
    }

    /// <summary>
    /// Destroy the game
    /// </summary>
    public void DestroyLevel(bool deleteAmp=false)
    {
        //restart sound
        Singleton<SoundManager>.Instance.PlaySound("Interface_Cimetiere_MiniJeu", false, 1,0);

        foreach (ColorGameItem tmp in gameItemList)
        {
            Destroy(GameObject.Find(tmp.startPosition.x + "_" + tmp.startPosition.y));
            Destroy(GameObject.Find(tmp.endPosition.x + "_" + tmp.endPosition.y));
            for (int i = 0; i < tmp.path.Count; i++)
            {
                // Path-cell objects are found by x and y joined with no separator, e.g. (1, 2)
                // gives "12" and "_12"; the cell "Point_1_2" is then unchecked.
                Destroy(GameObject.Find(((Vector2)tmp.path[i]).x.ToString() + ((Vector2)tmp.path[i]).y.ToString()));
                Destroy(GameObject.Find("_" + ((Vector2)tmp.path[i]).x.ToString() + ((Vector2)tmp.path[i]).y.ToString()));
                MG2_ActionClick action = GameObject.Find("Point_" + ((Vector2)tmp.path[i]).x.ToString() + "_" + ((Vector2)tmp.path[i]).y.ToString()).GetComponent<MG2_ActionClick>();
                action.isChecked = false;
            }
        }
        gameItemList = new ArrayList();
        // Removes the capsules Amp_0 to Amp_(maxCapsToFinish - 1) that exist and are active.
        if(deleteAmp)
            for (int i = 0; i < maxCapsToFinish; i++)
            {
                GameObject go = GameObject.Find("Amp_" + i);
                if (go != null && go.activeSelf)
                {
                    Destroy(go);
                }
            }
    }

    /// <summary>
    /// Get the color from XML attribute
    /// </summary>
    private Color GetColor(string color)
    {
        // An unknown color name falls back to opaque white.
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
}
