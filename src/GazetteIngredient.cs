/*
 * An openable gazette element that first asks the gazette to zoom onto ingredient id, then lets
 * the base open.
 */
using UnityEngine;

public class GazetteIngredient : GazetteElement
{
    public int id;

    protected override void Open()
    {
        // On zoom
        m_Gazette.ZoomIngredient(id);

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
}
