using UnityEngine;
using System.Collections;

/// <summary>
/// MInigame 1, second half > load the levels and grow the paths from the player's clicks on the cells P_x_y
/// </summary>
public partial class MiniGame1
{
    public Camera usrCamera;

    /// <summary>
    /// With reload, builds the level of the tab _id again: newLevel clears every path, otherwise only path nb
    /// goes back to its start. Without reload (each frame) it reads the player's input, once the first level of
    /// the game is built: a game that has just started has no capsules yet.
    /// </summary>
    private void Load(bool reload, int nb, bool newLevel)
    {
        if (!isCapsuleCreated)
            reload = newLevel = true;
        if (!reload)
        {
            if (isInPause)
                return;
            // A press takes a path or grows it; holding the button drags it on, cell after cell
            Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);
            if (Input.GetMouseButtonDown(0))
                startProcess = TakePath(ray) || GrowPath(ray);
            else if (startProcess && Input.GetMouseButton(0))
                GrowPath(ray);
            else
                startProcess = false;
            return;
        }
        startProcess = false;
        // Every marker is drawn again from the tab; the cells of the paths that are kept stay
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject go = transform.GetChild(i).gameObject;
            if (go.name.StartsWith("path") ? newLevel || go.name == "path" + nb : go.name.StartsWith("start") || go.name.StartsWith("check") || go.name == "order" || go.name == "empty")
                Destroy(go);
        }
        // The labels go at once, so that DrawCheckPointsCase makes them again with their hit count
        for (int i = 1; i <= 3; i++)
        {
            GameObject text = GameObject.Find("text" + i);
            if (text != null && (newLevel || i == nb))
                DestroyImmediate(text);
        }
        // After the last level there is no tab left to read
        if (isFinish)
            return;
        if (newLevel)
        {
            linkToPath = 1;
            chooseStartPoint = false;
            InitializeAllLists();
        }
        else
            InitializeLists(nb);
        InitializeGameContent("Chap1");
        DrawStartPoint();
        DrawCheckPointsCase();
        for (int i = 0; i < orderCaseList.Count; i++)
            DrawCase(GetOrderCase(i + 1), (Vector2)orderCaseList[i], "order");
        foreach (Vector2 pos in emptyCaseList)
            DrawCase(caseMg1, pos, "empty").renderer.material.SetColor("_TintColor", Color.black);
    }

    /// <summary>
    /// A press on a start point chooses it (type 4); on the start of a path that has grown, sends that path back
    /// to its start (in type 4, gives the choice of the start back); on the end of a path, takes it.
    /// </summary>
    private bool TakePath(Ray ray)
    {
        if (gameType == 4 && !chooseStartPoint)
            foreach (Vector2 pos in startPointsList)
                if (IsCase(ray, pos))
                    return Restart(pos, 1);
        for (int i = 1; i <= 3; i++)
        {
            ArrayList path = GetPath(i);
            if (path.Count > 1 && IsCase(ray, (Vector2)path[0]))
                return Restart((Vector2)path[0], i);
            if (path.Count > 0 && IsCase(ray, GetPreviousPos(i)))
            {
                linkToPath = i;
                return true;
            }
        }
        return false;
    }

    private bool Restart(Vector2 pos, int nb)
    {
        if (gameType == 4)
            SetStartPoint(pos);
        linkToPath = nb;
        Load(true, nb, false);
        return true;
    }

    /// <summary>
    /// Grows the path taken onto the cell under the mouse next to its end, unless that cell is empty or already
    /// on a path; in type 5 each step takes one from the path's checkpoint, and none is left at 0.
    /// </summary>
    private bool GrowPath(Ray ray)
    {
        ArrayList path = GetPath(linkToPath);
        if (path.Count == 0)
            return false;
        foreach (Vector2 dir in new Vector2[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) })
        {
            Vector2 pos = GetPreviousPos(linkToPath) + dir;
            if (IsCase(ray, pos) && !emptyCaseList.Contains(pos) && !Path.Contains(pos) && !Path2.Contains(pos) && !Path3.Contains(pos) && (gameType != 5 || SetCheckPointNumber()))
            {
                path.Add(pos);
                if (linkToPath == 2)
                    previousPos2 = pos;
                else if (linkToPath == 3)
                    previousPos3 = pos;
                else
                    previousPos = pos;
                DrawCase(caseMg1, pos, "path" + linkToPath).renderer.material.SetColor("_TintColor", gameType == 5 ? colorFocus : Color.red);
                return true;
            }
        }
        return false;
    }

    private ArrayList GetPath(int nb)
    {
        return nb == 2 ? Path2 : (nb == 3 ? Path3 : Path);
    }

    private Vector2 GetPreviousPos(int nb)
    {
        return nb == 2 ? previousPos2 : (nb == 3 ? previousPos3 : previousPos);
    }

    /// <summary>
    /// Is the mouse on the cell P_x_y at pos
    /// </summary>
    private bool IsCase(Ray ray, Vector2 pos)
    {
        RaycastHit hit;
        GameObject go = GameObject.Find("P_" + pos.x + "_" + pos.y);
        return go != null && go.collider.Raycast(ray, out hit, 1000.0f);
    }

    /// <summary>
    /// Draw a clone of the prefab on the cell at pos
    /// </summary>
    private GameObject DrawCase(GameObject prefab, Vector2 pos, string caseName)
    {
        GameObject clone = Instantiate(prefab) as GameObject;
        clone.transform.parent = gameObject.transform;
        clone.name = caseName;
        clone.transform.position = GameObject.Find("P_" + pos.x + "_" + pos.y).transform.position;
        clone.SetActive(true);
        return clone;
    }
}
