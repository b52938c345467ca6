/*
 * A gazette element whose solved state is the active flag of objWin. Win shows that object, IsWin
 * reads it, and Open zooms onto the image named after this object only while objWin is still
 * hidden.
 */
using UnityEngine;

public class GazetteRiddle : GazetteElement
{
    public GameObject objWin;

    protected override void Open()
    {
        if (!objWin.active)
        {
            // On zoom
            m_Gazette.ZoomImage(this.gameObject.name);
        }

        // Continu animation
        base.Open();
    }

    protected override void Close()
    {
        base.Close();
    }

    protected override void IsClosed()
    {
        base.IsClosed();
    }

    public void Win()
    {
        objWin.SetActive(true);
    }

    public bool IsWin()
    {
        return objWin.activeSelf;
    }
}
