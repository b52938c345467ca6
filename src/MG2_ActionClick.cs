using UnityEngine;
using System;

/// <summary>
/// A cell Point_x_y of MiniGame2: a click on a pair's end begins its path, a click on the next cell grows it,
/// and the click on the pair's other end links them
/// </summary>
public class MG2_ActionClick : MonoBehaviour
{
    // The game whose grid holds this cell
    public MiniGame2 game;
    // Set on the pairs' ends and on the cells a path covers: no other path may go through them
    public bool isChecked = false;
    // Color of the pair on this cell
    public Color color;

    void OnMouseDown()
    {
        if (!game.isStarted || game.isInPause)
            return;
        string[] aPos = name.Split('_');
        Vector2 pos = new Vector2(Single.Parse(aPos[1]), Single.Parse(aPos[2]));
        foreach (ColorGameItem item in game.gameItemList)
        {
            if (item.startPosition != pos && item.endPosition != pos)
                continue;
            // The other end of the path being drawn links the pair once the path is next to it
            if (game.startProcess && item.path == game.Path && pos != (Vector2)item.path[0])
            {
                if (Link(pos))
                {
                    item.isComplete = true;
                    game.startProcess = false;
                    CheckWin();
                }
            }
            // An end whose path is drawn already restarts the board
            else if (item.path.Count > 0)
            {
                game.startProcess = false;
                game.DestroyLevel();
                game.initialize = true;
            }
            else
            {
                game.startProcess = true;
                game.colorFocus = color;
                game.Path = item.path;
                game.Path.Add(pos);
                game.previousPos = pos;
                game.previousRealPos = transform.position;
            }
            return;
        }
        if (game.startProcess && !isChecked)
            Link(pos);
    }

    /// <summary>
    /// Draw the line from the end of the path to this cell when they are neighbours: half on each cell, the half
    /// leaving a cell named "_" + x + y and the half entering it x + y, as DestroyLevel looks them up
    /// </summary>
    private bool Link(Vector2 pos)
    {
        Vector2 dir = pos - game.previousPos;
        if (Mathf.Abs(dir.x) + Mathf.Abs(dir.y) != 1)
            return false;
        DrawLine(dir, "_" + game.previousPos.x + game.previousPos.y, game.previousRealPos);
        DrawLine(-dir, "" + pos.x + pos.y, transform.position);
        isChecked = true;
        color = game.colorFocus;
        game.Path.Add(pos);
        game.previousPos = pos;
        game.previousRealPos = transform.position;
        return true;
    }

    private void DrawLine(Vector2 dir, string lineName, Vector3 position)
    {
        GameObject clone = Instantiate(dir.x > 0 ? game.right : (dir.x < 0 ? game.left : (dir.y > 0 ? game.down : game.up))) as GameObject;
        clone.transform.parent = game.transform;
        clone.name = lineName;
        clone.renderer.material.SetColor("_TintColor", game.colorFocus);
        clone.transform.position = position;
        clone.SetActive(true);
    }

    /// <summary>
    /// Once every pair is linked the capsule lights and the board of the next tab loads; after the last one
    /// MiniGame2 is finished
    /// </summary>
    private void CheckWin()
    {
        foreach (ColorGameItem item in game.gameItemList)
            if (!item.isComplete)
                return;
        GameObject.Find("Amp_" + game.capsuleId).animation.Play("AmpouleOnToGreen");
        game.capsuleId++;
        game.DestroyLevel();
        game._id++;
        game.initialize = true;
    }
}
