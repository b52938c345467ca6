/*
 * Base for tutorial steps: each keeps its owning Tutorial so it can call Next, and HasBKG says
 * whether the dimmed overlay shows.
 */
using UnityEngine;

public abstract class TutorialStep
{
    protected Tutorial m_Tutorial;

    public abstract void Start();
    public abstract void Update();
    public abstract void Stop();
    public abstract bool DoAction(string strAction);
    public abstract bool HasBKG();

    public TutorialStep(Tutorial t)
    {
        m_Tutorial = t;
    }
}
