/*
 * Runs a grid puzzle in which each board, read from an XML "tab" node, holds start points and
 * puzzle cells. The player clicks or drags over cells that a start point accepts as neighbours in
 * order to claim them, and a board is solved once no unclaimed cell is left. Update turns mouse
 * input into claims through MG3Element raycast and neighbour tests. CheckWin then lights one
 * capsule per solved board and either loads the next tab or sets the finished flag. StartGame must
 * run first because it loads the XML that later boards reuse, and Reset or EndGame tear down the
 * pieces and the capsules.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Minigame3 : CompassMG
{
    public GameObject[]         aGrid;
    public GameObject[]         caseStart;
    public GameObject           casePuzzle;
    public GameObject[]         caseCheckPoint;

    /// <summary>
    /// StartGame sets this flag and Reset and EndGame clear it; Update ignores all input while it
    /// is false.
    /// </summary>
    private bool m_bStarted;
    public Camera               usrCamera;

    /// <summary>
    /// This is the 1-based id of the current board's tab; capsule "Amp_" + (m_iStep - 1) is lit
    /// when that board is solved.
    /// </summary>
    private int                 m_iStep = 1;
    /// <summary>
    /// Holds the number of tab nodes in the XML, which is both the number of boards and the number
    /// of capsules.
    /// </summary>
    private int                 m_iStepCount;

    // Board
    private List<MG3Element>     m_lstCase;
    /// <summary>
    /// Start points, one per group; each one keeps the cells it has claimed.
    /// </summary>
    private List<MG3ElementStart>m_lstBeginCase;
    /// <summary>
    /// Grey cells created during the intro from the start points that were not chosen. They are
    /// also in m_lstCase, and they are destroyed again if the intro is restored.
    /// </summary>
    private List<MG3Element>     m_lstNewCase;

    // XML
    private XmlDocument         m_xmlDoc;

    /// <summary>
    /// Set when the last board is solved; IsFinish reports it.
    /// </summary>
    private bool                m_bFinished;

    /// <summary>
    /// Number of the checkpoint cell that may be claimed next. Checkpoint cells must be taken in
    /// ascending order, and the count runs across all groups.
    /// </summary>
    private int                 m_iCheckPoint;

    // Intro
    private bool                m_bIntroNeeded;
    /// <summary>
    /// True while the player must still pick which start point to play from; m_bIntroNeeded records
    /// whether the current board offers that choice at all.
    /// </summary>
    private bool                m_bIntro;

    // Start
    private bool                m_bStart;

    // Pause
    private bool                m_bPause;

    /// <summary>
    /// Cleared for every new board so that input is ignored until a fresh press, which keeps a
    /// button still held from the previous board from acting on the new one.
    /// </summary>
    private bool                m_bFirstKeyDown;

    // Capsules
    private List<GameObject>    m_lstCaps;
    /// <summary>
    /// The capsules are created once for the whole XML and kept across boards until RemoveCapsules
    /// clears this flag.
    /// </summary>
    private bool                isCapsuleCreated;
    public GameObject           ampoule;

    void Update()
    {
        if (!m_bStarted || m_bPause)
            return;

        if (!m_bFirstKeyDown)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_bFirstKeyDown = true;
            }
            else
            {
                return;
            }
        }

        // Both the press frame and held frames are handled, so dragging across cells claims them
        // one after another. The start points and the intro choice react only to the press frame.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);
            if (m_bIntro)
            {
                // Intro: the start point that was clicked is kept. Every other start point is
                // hidden and replaced at its position by a grey puzzle cell, which then has to be
                // claimed like any other cell.
                bool bStart = false;
                for (int i = 0; Input.GetMouseButtonDown(0) && !bStart && i < m_lstBeginCase.Count; i++)
                {
                    if (m_lstBeginCase[i].IsRayCast(ray))
                    {
                        foreach (MG3ElementStart elt in m_lstBeginCase)
                        {
                            if (elt != m_lstBeginCase[i])
                            {
                                elt.SetActive(false);
                                MG3Element newElt = new MG3Element(casePuzzle, elt.Parent, elt.X, elt.Y);
                                m_lstCase.Add(newElt);
                                m_lstNewCase.Add(newElt);
                                newElt.SetState(true);
                            }
                        }
                        // REMOVE INTRO
                        bStart = true;
                        m_bIntro = false;
                    }
                }
            }
            else
            {
                // Clicking a start point hands its claimed cells back to m_lstCase and restarts
                // the checkpoint order from 0. If the board has an intro, the choice is offered
                // again and the grey replacement cells are removed. The method returns at once, so
                // the same click claims no cell.
                int i = 0;
                MG3Element elt = null;
                for (; elt == null && i < m_lstBeginCase.Count && Input.GetMouseButtonDown(0); i++)
                {
                    if (m_lstBeginCase[i].IsRayCast(ray))
                    {
                        if (m_lstBeginCase[i].List != null)
                        {
                            m_lstCase.AddRange(m_lstBeginCase[i].List);
                        }
                        m_lstBeginCase[i].ClearList();
                        m_iCheckPoint = 0;
                        // remove list
                        if (m_bIntroNeeded)
                        {
                            m_bIntro = true;
                            foreach (MG3ElementStart start in m_lstBeginCase)
                            {
                                start.SetActive(true);
                            }
                            foreach (MG3Element newElt in m_lstNewCase)
                            {
                                newElt.Destroy();
                                m_lstCase.Remove(newElt);
                            }
                            m_lstNewCase.Clear();
                        }
                        return;
                    }
                }
                
                // The first cell under the ray that some start point accepts as a neighbour is
                // claimed by that start point. A checkpoint cell whose number is not m_iCheckPoint
                // is skipped.
                i = 0;
                int j = 0;
                for (; elt == null && i < m_lstCase.Count; i++)
                {
                    if (m_lstCase[i].IsRayCast(ray))
                    {
                        j = 0;
                        for (; elt == null && j < m_lstBeginCase.Count; j++)
                        {
                            bool bWrongCheckPoint = false;
                            if (m_lstCase[i].GetType() == typeof(MG3ElementCheck) &&
                                ((MG3ElementCheck)m_lstCase[i]).CheckPoint != m_iCheckPoint)
                                bWrongCheckPoint = true;

                            if (!bWrongCheckPoint && m_lstBeginCase[j].IsNeighbor(m_lstCase[i]))
                            {
                                m_lstBeginCase[j].AddElement(m_lstCase[i]);
                                elt = m_lstCase[i];
                            }
                        }
                    }
                }

                if (elt != null)
                {
                    m_lstCase.Remove(elt);
                    Singleton<SoundManager>.Instance.PlaySound("SFX_Tic_Enigme", false, 0.75f, 0);
                    // Both loops increment their counter once more after elt is set, so j - 1 is
                    // the start point that claimed the cell: a match at j = 2 leaves j at 3.
                    elt.SetState(false, m_lstBeginCase[j-1].Group);
                    // Claiming a checkpoint cell unlocks the next checkpoint number.
                    if (elt.GetType() == typeof(MG3ElementCheck))
                    {
                        m_iCheckPoint++;
                    }
                    CheckWin();
                }
            }
        }
    }

    private void CheckWin()
    {
        // Example: with three tabs, solving board 2 lights Amp_1 and loads tab 3, and solving
        // board 3 sets m_bFinished.
        if (m_lstCase.Count == 0)
        {
            Singleton<SoundManager>.Instance.PlaySound("Interface_Cimetiere_MiniJeu", false, 0.75f, 0);

            GameObject go = GameObject.Find("Amp_" + (m_iStep - 1));
            go.animation.Play("AmpouleOnToGreen");
            Singleton<TutoManager>.Instance.DoAction("Compass_MG1_Win_" + m_iStep);
            if (m_iStep < m_iStepCount)
            {
                ResetPuzzle();
                // The one-argument overload reuses the m_xmlDoc that StartGame loaded.
                InitializePuzzle(m_iStep + 1);
            }
            else
            {
                m_bFinished = true;
            }
        }
    }

    public override void SetEnable(bool bEnable)
    {
    }

    public override void Reset()
    {
        m_bStarted = false;
        m_iStep = 1;
        ResetPuzzle();
        RemoveCapsules();
    }

    // Call @StartGame to start the game
    public override void StartGame(int id, string doc)
    {
        // Clears any previous pieces and builds board m_iStep, which is 1 after Reset or EndGame,
        // from the XML named by doc.
        ResetPuzzle();
        InitializePuzzle(m_iStep, doc);
        m_bStarted = true;
    }

    public override bool IsFinish()
    {
        return m_bFinished;
    }

    public override void EndGame()
    {
        m_iStep = 1;

        ResetPuzzle();
        RemoveCapsules();
        // Always No Intro
        m_bIntro = false;
        m_bIntroNeeded = false;
        m_bStarted = false;
    }

    public override void Pause(bool bPause)
    {
        m_bPause = bPause;
    }

    private void InitializePuzzle(int iPuzzle, string strDoc)
    {
        m_xmlDoc = Singleton<ResManager>.Instance.GetXML(strDoc);
        InitializePuzzle(iPuzzle);
    }

    private void InitializePuzzle(int iPuzzle)
    {
        // Each board starts with fresh lists, so the previous pieces must already have been
        // destroyed by ResetPuzzle.
        m_bFirstKeyDown = false;
        m_bFinished = false;
        m_lstCase = new List<MG3Element>();
        m_lstNewCase = new List<MG3Element>();
        m_lstBeginCase = new List<MG3ElementStart>();

        XmlNodeList nodeList;
        XmlNode root = m_xmlDoc.DocumentElement;
        // All tab nodes are counted to size the capsule row, but only the tab whose id attribute
        // equals iPuzzle is built.
        nodeList = root.SelectNodes("descendant::tab");
        m_iStepCount = nodeList.Count;
        if (!isCapsuleCreated)
        {
            InitCapsules(m_iStepCount);
        }
        XmlNode tab = root.SelectSingleNode("descendant::tab[@id='" + iPuzzle.ToString() + "']");
        // The mere presence of an intro attribute on the tab enables the intro, whatever the
        // attribute's value.
        m_bIntroNeeded = tab.Attributes["intro"] != null;
        m_bIntro = m_bIntroNeeded;
        nodeList = tab.ChildNodes;
        m_iStep = iPuzzle;
        m_iCheckPoint = 0;

        // Each child names its cell with x and y attributes. aGrid holds 11 cells per x column, so
        // x = 2, y = 3 uses aGrid[25].
        for (int i = 0; i < nodeList.Count; i++)
        {
            int iX, iY;
            iX = int.Parse(nodeList[i].Attributes["x"].InnerText);
            iY = int.Parse(nodeList[i].Attributes["y"].InnerText);

            MG3Element elt = null;
            switch (nodeList[i].Name)
            {
                // The group attribute of a startPoint selects both its prefab in caseStart and the
                // colour of the cells it claims.
                case "startPoint":
                    int iGroup = int.Parse(nodeList[i].Attributes["group"].InnerText);
                    elt = new MG3ElementStart(caseStart[iGroup], aGrid[iX * 11 + iY].transform, iX, iY, iGroup);
                    m_lstBeginCase.Add(elt as MG3ElementStart);
                    break;
                case "puzzlePoint":
                    // A puzzlePoint with a check attribute becomes a checkpoint cell that uses
                    // that number's prefab in caseCheckPoint; without the attribute it becomes a
                    // plain casePuzzle cell.
                    if (nodeList[i].Attributes["check"] != null)
                    {
                        int iCheck = int.Parse(nodeList[i].Attributes["check"].InnerText);
                        elt = new MG3ElementCheck(caseCheckPoint[iCheck], aGrid[iX * 11 + iY].transform, iX, iY, iCheck);
                    }
                    else
                    {
                        elt = new MG3Element(casePuzzle, aGrid[iX * 11 + iY].transform, iX, iY);
                    }
                    m_lstCase.Add(elt);
                    break;
                default:
                    break;
            }

            // Every new piece starts shown in the grey default state.
            elt.SetState(true);
        }
    }

    /// <summary>
    /// Cells in m_lstNewCase are also in m_lstCase, so they are destroyed here as well.
    /// </summary>
    private void ResetPuzzle()
    {
        if (m_lstCase != null)
        {
            foreach (MG3Element elt in m_lstCase)
            {
                elt.Destroy();
            }
            m_lstCase.Clear();
            m_lstCase = null;
        }
        if (m_lstBeginCase != null)
        {
            foreach (MG3Element elt in m_lstBeginCase)
            {
                elt.Destroy();
            }
            m_lstBeginCase.Clear();
            m_lstBeginCase = null;
        }

    }
    /// <summary>
    /// Destroys the capsule objects and clears the flag, so the next InitializePuzzle builds them
    /// again.
    /// </summary>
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

    /// <summary>
    /// One capsule per board is cloned from the ampoule prefab under an anchor found by name. Each
    /// capsule is named "Amp_" plus its 0-based index, which is the name CheckWin looks up.
    /// </summary>
    private void InitCapsules(int nb)
    {
        m_lstCaps = new List<GameObject>();
        for (int i = 0; i < nb; i++)
        {
            GameObject go = Instantiate(ampoule) as GameObject;
            GameObject anchor = GameObject.Find("Capsule_1" + i);
            go.transform.position = anchor.transform.position;
            go.transform.parent = anchor.transform;
            go.transform.localRotation = Quaternion.Euler(0, 0, 0);
            go.name = "Amp_" + i; ;
            go.SetActive(true);
            m_lstCaps.Add(go);
        }
        isCapsuleCreated = true;
    }
    
}
