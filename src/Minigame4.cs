/*
 * Runs a 7 by 7 path puzzle in which each XML tab lists coloured pairs of endpoint cells. The
 * player drags from any cell of a path to extend it one orthogonal neighbour at a time until it
 * joins its other endpoint. MG4Element holds a cell's grid position, its path and the arrow
 * objects drawn on it. MG4Path keeps the ordered cells from the endpoint where the drag started
 * and cuts itself back when a cell is retaken. A board is won when every path is complete and the
 * paths' cell counts add up to 49, after which the next tab loads or the game finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Opposite directions are negatives of each other, so AddStep finds the entry side of the next
/// cell as dir * -1: RIGHT (2) becomes LEFT (-2).
/// </summary>
public enum EMG4Direction
{
    UP = -1,
    RIGHT = 2,
    DOWN = 1,
    LEFT = -2,
}

/// <summary>
/// One board cell: its grid position, the path it belongs to, and the in, out and endpoint marker
/// objects drawn under its collider. Type 1 marks a path endpoint.
/// </summary>
public class MG4Element
{
    private Color m_Color;

    /// <summary>
    /// Prefab set shared by all cells: index 0 is the endpoint marker, and indexes 1 to 4 are the
    /// direction pieces chosen by GetBaseWithDir.
    /// </summary>
    private GameObject[] m_lstBase;

    public int X;
    public int Y;

    private int m_iPath;
    private int m_iID;
    private int m_iType;

    private Collider m_Collider;

    private GameObject m_Object;

    private MG4Path m_Path;

    private GameObject m_InObject;
    private GameObject m_OutObject;
    private GameObject m_OtherObject;

    public MG4Element(GameObject[] lbase, Collider col, int x, int y)
    {
        m_lstBase = lbase;
        m_Collider = col;
        X = x;
        Y = y;
    }

    public int Type { get { return m_iType; } set { m_iType = value; } }
    public int Path { get { return m_iPath; } set { m_iPath = value; } }

    /// <summary>
    /// Clones are placed under the cell collider's transform, turned 90 degrees about Y, and given
    /// a RenderQueue component whose queue is set to 30000.
    /// </summary>
    private void Instantiate(GameObject go, out GameObject goOut)
    {
        goOut = Object.Instantiate(go) as GameObject;
        goOut.transform.parent = m_Collider.transform;
        goOut.transform.localPosition = Vector3.zero;
        goOut.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
        goOut.SetActive(true);
        goOut.AddComponent<RenderQueue>();
        goOut.GetComponent<RenderQueue>().queue = 30000;
    }

    /// <summary>
    /// UP, RIGHT, DOWN and LEFT map to prefabs 1, 2, 3 and 4.
    /// </summary>
    private GameObject GetBaseWithDir(EMG4Direction dir)
    {
        int iIndex = 0;
        switch (dir)
        {
            case EMG4Direction.UP:
                iIndex = 1;
                break;
            case EMG4Direction.DOWN:
                iIndex = 3;
                break;
            case EMG4Direction.RIGHT:
                iIndex = 2;
                break;
            case EMG4Direction.LEFT:
                iIndex = 4;
                break;
        }
        return m_lstBase[iIndex];
    }

    /// <summary>
    /// Replaces any previous in-piece, so calling it again on the same cell leaves only one
    /// in-piece.
    /// </summary>
    public void SetIn(EMG4Direction dir)
    {
        if (m_InObject != null)
            Object.DestroyImmediate(m_InObject);
        Instantiate(GetBaseWithDir(dir), out m_InObject);
        m_InObject.renderer.material.SetColor("_TintColor", m_Color);
    }

    public void SetOut(EMG4Direction dir)
    {
        if (m_OutObject != null)
            Object.DestroyImmediate(m_OutObject);
        Instantiate(GetBaseWithDir(dir), out m_OutObject);
        m_OutObject.renderer.material.SetColor("_TintColor", m_Color);
    }

    /// <summary>
    /// Returns whether the cell may become the next step of p. A cell already in p is accepted only
    /// when it is p's far endpoint; otherwise p is cut back to end at this cell and false is
    /// returned. A cell owned by another path is removed from that path by a strict cut and then
    /// joined to p. An endpoint of another path refuses instead, and that path restarts from it.
    /// </summary>
    public bool AddToPath(MG4Path p)
    {
        bool bCorrect = true;
        if (m_Path != null)
        {
            if (m_Path == p)
            {
                if (!p.IsEnd(this))
                {
                    bCorrect = false;
                    m_Path.Reset(this, bCorrect);
                }
            }
            else
            {
                if (m_iType == 1)
                {
                    bCorrect = false;
                }
                m_Path.Reset(this, bCorrect);
            }
        }
        if (bCorrect)
        {
            m_Path = p;
            SetColor(p.PathColor);
        }
        return bCorrect;
    }

    /// <summary>
    /// Stores the tint so that in-pieces and out-pieces created later get it too, and recolours the
    /// pieces that already exist.
    /// </summary>
    public void SetColor(Color c)
    {
        m_Color = c;
        if (m_InObject != null)
            m_InObject.renderer.material.SetColor("_TintColor", c);
        if (m_OutObject != null)
            m_OutObject.renderer.material.SetColor("_TintColor", c);
        if (m_OtherObject != null)
            m_OtherObject.renderer.material.SetColor("_TintColor", c);
    }

    public bool IsRayCast(Ray ray)
    {
        RaycastHit rayInfo;
        return m_Collider.Raycast(ray, out rayInfo, 1000);
    }

    /// <summary>
    /// Type 1 adds the endpoint marker from prefab 0, which Reset removes only when bOther is set.
    /// </summary>
    public void SetType(int iType)
    {
        m_iType = iType;
        if (iType == 1)
        {
            Instantiate(m_lstBase[0], out m_OtherObject);
        }
    }

    /// <summary>
    /// Always removes the out-piece. bIn also removes the in-piece and, for non-endpoints, forgets
    /// the path, so an endpoint stays bound to its path. bOther also removes the endpoint marker.
    /// </summary>
    public void Reset(bool bIn = true, bool bOther = false)
    {
        Object.DestroyImmediate(m_OutObject);
        if (bIn)
        {
            if (m_iType != 1)
                m_Path = null;
            Object.DestroyImmediate(m_InObject);
        }
        if (bOther)
        {
            Object.DestroyImmediate(m_OtherObject);
        }
    }
}

/// <summary>
/// The route of one colour between endpoints m_P1 and m_P2. m_lstStep lists cells in drag order,
/// starting with the endpoint the player grabbed, and the path is complete once both endpoints are
/// in the list.
/// </summary>
public class MG4Path
{
    MG4Element m_P1;
    MG4Element m_P2;

    List<MG4Element> m_lstStep;

    Color m_Color;

    bool m_bComplete;
    private bool m_bStarted;
    public MG4Path(Color c, MG4Element p1, MG4Element p2)
    {
        m_Color = c;
        m_P1 = p1;
        m_P2 = p2;
        // Both endpoints are bound to this path and coloured before the step list exists. This
        // works because AddToPath does not reset any path for a cell that has none yet.
        m_P1.SetType(1);
        m_P2.SetType(1);
        m_P1.AddToPath(this);
        m_P2.AddToPath(this);
        m_lstStep = new List<MG4Element>();
    }

    public Color PathColor { get { return m_Color; } }
    public int Count { get { return m_lstStep.Count; } }

    /// <summary>
    /// True only for an endpoint that is not the first step, which is the endpoint the drag is
    /// heading to; it is false for every cell while the step list is empty.
    /// </summary>
    public bool IsEnd(MG4Element e)
    {
        return
            (e == m_P1 && m_lstStep.Count > 0 && m_lstStep[0] != e) ||
            (e == m_P2 && m_lstStep.Count > 0 && m_lstStep[0] != e);
    }

    /// <summary>
    /// Endpoints are tested before the steps, so a click on either endpoint restarts the path from
    /// that endpoint.
    /// </summary>
    public MG4Element IsRayCast(Ray ray)
    {
        if (m_P1.IsRayCast(ray))
        {
            return m_P1;
        }
        if (m_P2.IsRayCast(ray))
        {
            return m_P2;
        }
        foreach (MG4Element elt in m_lstStep)
        {
            if (elt.IsRayCast(ray))
            {
                return elt;
            }
        }
        return null;
    }

    /// <summary>
    /// Resetting at an endpoint clears every step and restarts the list as just that endpoint.
    /// Resetting at a step at index i removes the cells after it. When strict is set, the cell
    /// itself is removed too and the cell before it loses its out-piece; otherwise the cell stays
    /// as the new tip without an out-piece. Example: with steps A, B, C, D and elt C, the list
    /// becomes A, B, C, or A, B when strict.
    /// </summary>
    public void Reset(MG4Element elt, bool strict = false)
    {
        if (elt == m_P1 || elt == m_P2)
        {
            if (m_lstStep != null)
            {
                foreach (MG4Element res in m_lstStep)
                {
                    res.Reset(true);
                }
                m_lstStep.Clear();
            }
            m_lstStep.Add(elt);
            elt.SetColor(m_Color);
            m_bComplete = false;
        }
        else if (m_lstStep != null && m_lstStep.Count > 0)
        {
            int i = 0;
            do
            {
                if (m_lstStep[i] == elt)
                {
                    if (strict)
                    {
                        for (int j = i + 1; j < m_lstStep.Count; j++)
                        {
                            m_lstStep[j].Reset();
                        }
                        m_lstStep[i].Reset();
                        if (i - 1 >= 0)
                        {
                            m_lstStep[i - 1].Reset(false);
                        }
                        m_lstStep.RemoveRange(i, m_lstStep.Count - i);
                    }
                    else
                    {
                        for (int j = i + 1; j < m_lstStep.Count; j++)
                        {
                            m_lstStep[j].Reset();
                        }
                        m_lstStep[i].Reset(false);
                        m_lstStep.RemoveRange(i + 1, m_lstStep.Count - i - 1);
                    }
                    m_bComplete = false;
                    // Setting i to int.MaxValue ends the do-while after the first match.
                    i = int.MaxValue ;
                }
                else
                {
                    i++;
                }
            }
            while (i < m_lstStep.Count);
        }
    }

    /// <summary>
    /// Relies on a non-empty step list, which the click in Minigame4.Update creates through Reset
    /// before any drag begins. The previous tip gets an out-piece toward dir, and the new cell gets
    /// an in-piece from the opposite side.
    /// </summary>
    public bool AddStep(MG4Element elt, EMG4Direction dir)
    {
        if (!m_bComplete && elt.AddToPath(this))
        {
            m_lstStep[m_lstStep.Count - 1].SetOut(dir);
            m_lstStep[m_lstStep.Count - 1].SetColor(m_Color);

            elt.SetIn((EMG4Direction)((int)dir * -1));
            m_lstStep.Add(elt);

            // The list starts at one endpoint, so containing both endpoints means the drag has
            // reached the other one.
            if (m_lstStep.Contains(m_P1) && m_lstStep.Contains(m_P2))
            {
                m_bComplete = true;
            }
            return true;
        }
        return false;
    }

    public bool BeginWith(MG4Element elt)
    {
        return elt == m_P1 || elt == m_P2;
    }
    public bool IsComplete()
    {
        return m_bComplete;
    }
    /// <summary>
    /// Removes every arrow and marker of this path, endpoint markers included, before the board is
    /// rebuilt.
    /// </summary>
    public void ResetAll()
    {
        foreach (MG4Element elt in m_lstStep)
        {
            elt.Reset(true, true);
        }
        m_P1.Reset(true, true);
        m_P2.Reset(true, true);
    }
}

/// <summary>
/// Builds cells and paths from the current tab, tracks the drag in Update, and moves through the
/// tabs from m_iCurrentID = 1 up to m_iTotalID.
/// </summary>
public class Minigame4 : CompassMG
{
    private List<MG4Path> m_lstPath;
    private List<MG4Element> m_Board;
    public Collider[] Cases;
    public GameObject[] Bases;

    private static readonly int m_iBoardSize = 7;
    /// <summary>
    /// Order in which Update tests the tip's four neighbours; the first neighbour under the cursor
    /// wins.
    /// </summary>
    private static readonly EMG4Direction[] m_directionToCheck = new EMG4Direction[]
    {EMG4Direction.UP, EMG4Direction.DOWN, EMG4Direction.RIGHT, EMG4Direction.LEFT};
    private int m_iTotalID;

    private string xmlDoc;

    private bool m_bWin;
    private bool m_bFinished;
    private bool m_bPause;

    private bool m_bStarted;

    /// <summary>
    /// 1-based id of the tab being played.
    /// </summary>
    private int m_iCurrentID = 1;
    // Capsules
    private List<GameObject> m_lstCaps;
    private bool isCapsuleCreated;
    public GameObject ampoule;
    // For Move Path Position
    private bool m_bMouseDown;
    /// <summary>
    /// The tip that the drag extends from. It follows the cursor even when AddStep refuses the
    /// cell, so moving back over the path shortens it and the drag continues from there.
    /// </summary>
    private MG4Element m_currentElement;
    /// <summary>
    /// Index into m_lstPath of the path being dragged.
    /// </summary>
    private int m_iCurrentPath;

    public Camera usrCamera;

    public override void SetEnable(bool bEnable)
    {
    }

    /// <summary>
    /// Returns to tab 1 and removes the pieces and capsules; StartGame is needed to play again.
    /// </summary>
    public override void Reset()
    {
        m_bStarted = false;
        m_iCurrentID = 1;
        ResetPuzzle();
        RemoveCapsules();
    }

    // Call @StartGame to start the game
    public override void StartGame(int id, string doc)
    {
        xmlDoc = doc;
        m_bStarted = true;
        m_bFinished = false;
        ResetPuzzle();
        InitializePuzzle();
    }

    public override bool IsFinish()
    {
        return m_bFinished;
    }

    public override void EndGame()
    {
        m_iCurrentID = 1;

        ResetPuzzle();
        RemoveCapsules();

        m_bStarted = false;
    }

    public override void Pause(bool bPause)
    {
        m_bPause = bPause;
    }

    /// <summary>
    /// Paths are cleared through ResetAll; InitializePuzzle builds the board cells again from
    /// scratch.
    /// </summary>
    private void ResetPuzzle()
    {
        if (m_lstPath == null)
            return;

        foreach (MG4Path res in m_lstPath)
        {
            res.ResetAll();
        }
        m_lstPath.Clear();
    }


    /// <summary>
    /// Any name not listed falls back to white.
    /// </summary>
    private Color GetColor(string color)
    {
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

    private void InitCapsules(int nb)
    {
        m_lstCaps = new List<GameObject>();
        for (int i = 0; i < nb; i++)
        {
            GameObject go = Instantiate(ampoule) as GameObject;
            GameObject anchor = GameObject.Find("Capsule_" + i);
            go.transform.position = anchor.transform.position;
            go.transform.parent = anchor.transform;
            go.transform.localRotation = Quaternion.Euler(0, 0, 0);
            go.name = "Amp_" + i; ;
            go.SetActive(true);
            m_lstCaps.Add(go);
        }
        isCapsuleCreated = true;
    }
    private void RemoveCapsules()
    {
        if (m_lstCaps == null)
            return;
        foreach (GameObject go in m_lstCaps)
        {
            DestroyImmediate(go);
        }
        isCapsuleCreated = false;
    }

    private void InitializePuzzle()
    {
        m_lstPath = new List<MG4Path>();

        XmlDocument doc = Singleton<ResManager>.Instance.GetXML(xmlDoc);

        // On recup tous les puzzles -> on créée la capsule associeé
        XmlNodeList nodeList;
        XmlNode root = doc.DocumentElement;
        nodeList = root.SelectNodes("descendant::tab");
        m_iTotalID = nodeList.Count;
        if (!isCapsuleCreated)
        {
            InitCapsules(m_iTotalID);
        }
        // On recup le bon puzzle
        nodeList = root.SelectNodes("descendant::tab[@id='" + m_iCurrentID.ToString() + "']");
        // Only the first tab whose id equals m_iCurrentID is used.
        nodeList = nodeList[0].ChildNodes;
        m_Board = new List<MG4Element>();

        int iIndex = 0;
        // Cases must be listed row by row: index 10 becomes X = 3, Y = 1 on the 7-wide board.
        foreach (Collider col in Cases)
        {
            m_Board.Add(new MG4Element(Bases, col, iIndex % m_iBoardSize, Mathf.FloorToInt(iIndex / m_iBoardSize)));
            ++iIndex;
        }
        for (int i = 0; i < nodeList.Count; i++)
        {
            MG4Element p1, p2;
            // XML coordinates use the same layout, so x 3 and y 1 select m_Board[3 + 7 * 1], which
            // is m_Board[10].
            p1 = m_Board[int.Parse(nodeList[i].Attributes["startCaseXPos"].InnerText) +
                m_iBoardSize * int.Parse(nodeList[i].Attributes["startCaseYPos"].InnerText)];
            p2 = m_Board[int.Parse(nodeList[i].Attributes["endCaseXPos"].InnerText) +
                            m_iBoardSize * int.Parse(nodeList[i].Attributes["endCaseYPos"].InnerText)];
            // The path number stored on each endpoint is 1-based, one more than the path's index
            // in m_lstPath.
            p1.Path = m_lstPath.Count + 1; p2.Path = m_lstPath.Count + 1;

            m_lstPath.Add(new MG4Path(GetColor(nodeList[i].Attributes["name"].InnerText),p1, p2));
        }
        m_bWin = false;
    }

    /// <summary>
    /// True when elt is an endpoint of a path other than iPath; such cells block the drag.
    /// </summary>
    private bool IsType1(int iPath, MG4Element elt)
    {
        for (int i = 0; i < m_lstPath.Count; ++i)
        {
            if (i != iPath && m_lstPath[i].BeginWith(elt))
            {
                return true;
            }
        }

        return false;
    }


    private void Update()
    {
        if (!m_bStarted || m_bPause)
            return;

        if (m_bFinished)
            return;

        // The win is handled on the frame after the move that completed it. After m_iCurrentID is
        // incremented, Amp_(id - 2) is the capsule of the board just solved, so solving tab 1
        // lights Amp_0.
        if (m_bWin)
        {
            ResetPuzzle();
            Singleton<TutoManager>.Instance.DoAction("Compass_MG2_Win_" + m_iCurrentID);
            m_iCurrentID++;
            if (m_iCurrentID > m_iTotalID)
            {
                // END
                m_bFinished = true;
            }
            else
            {
                InitializePuzzle();
            }
            Singleton<SoundManager>.Instance.PlaySound("Interface_Cimetiere_MiniJeu", false, 0.75f, 0);
            GameObject go = GameObject.Find("Amp_" + (m_iCurrentID - 2));
            go.animation.Play("AmpouleOnToGreen");
            m_currentElement = null;
            m_iCurrentPath = 0;
            m_bMouseDown = false;
            return;
        }
        // Dragging a path ?
        if (m_bMouseDown)
        {
            // Releasing the button ends the drag, and the path keeps its current steps.
            if (Input.GetMouseButtonUp(0))
            {
                m_currentElement = null;
                m_iCurrentPath = 0;
                m_bMouseDown = false;
            }
            else
            {
                Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);
                // Only the four neighbours of the tip are tested, so the path advances at most one
                // cell per frame. A complete path does not grow until it is cut back.
                int i = -1;
                foreach(EMG4Direction dir in m_directionToCheck)
                {
                    if ((i = GetIndexWithDirection(m_currentElement, dir)) >= 0)
                    {
                        MG4Element elt = m_Board[i];
                        if (!IsType1(m_iCurrentPath, elt) && elt.IsRayCast(ray) && !m_lstPath[m_iCurrentPath].IsComplete())
                        {
                            // AddStep returns false when the cell is refused, for example one of
                            // this path's own cells, which cuts the path back instead; only an
                            // accepted step plays the click.
                            if (m_lstPath[m_iCurrentPath].AddStep(elt, dir))
                            {
                                Singleton<SoundManager>.Instance.PlaySound("SFX_Tic_Enigme", false, 0.75f, 0);
                            }
                            m_currentElement = elt;

                            if (IsWin())
                            {
                                m_bWin = true;
                            }
                            break;
                        }
                    }
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);
            // A press on any cell of a path, endpoint or step, cuts that path back to the pressed
            // cell and starts dragging it. Presses on free cells do nothing.
            for (int i = 0; i < m_lstPath.Count; ++i)
            {
                if ((m_currentElement = m_lstPath[i].IsRayCast(ray)) != null)
                {
                    Singleton<SoundManager>.Instance.PlaySound("SFX_Tic_Enigme", false, 0.75f, 0);
                    m_lstPath[i].Reset(m_currentElement);
                    m_iCurrentPath = i;
                    m_bMouseDown = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// All paths must be complete, and their step counts, endpoints included, must add up to 7 × 7
    /// = 49.
    /// </summary>
    private bool IsWin()
    {
        int nb = 0;
        foreach (MG4Path path in m_lstPath)
        {
            if (!path.IsComplete())
                return false;
            nb += path.Count;
        }
        return nb == 49;
    }

    /// <summary>
    /// Returns the m_Board index of the orthogonal neighbour, or -1 past an edge. From X = 3, Y =
    /// 1, UP gives 3 + 0 * 7 = 3 and DOWN gives 3 + 2 * 7 = 17.
    /// </summary>
    private int GetIndexWithDirection(MG4Element elt, EMG4Direction dir)
    {
        switch (dir)
        {
            case EMG4Direction.UP:
                if (elt.Y == 0)
                    return -1;
                return elt.X + (elt.Y - 1) * m_iBoardSize;
            case EMG4Direction.DOWN:
                if (elt.Y == m_iBoardSize - 1)
                    return -1;
                return elt.X + (elt.Y + 1) * m_iBoardSize;
            case EMG4Direction.RIGHT:
                if (elt.X == m_iBoardSize - 1)
                    return -1;
                return elt.X + 1 + (elt.Y) * m_iBoardSize;
            case EMG4Direction.LEFT:
                if (elt.X == 0)
                    return -1;
                return elt.X - 1 + (elt.Y) * m_iBoardSize;
            default:
                return -1;
        }
    }
}
