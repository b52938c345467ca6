/// <summary>
/// Runs one state at a time. ChangeState is immediate: the old state ends, the new one becomes
/// current and begins, so a ChangeState made inside a Begin leaves the inner state current.
/// </summary>
public class StateGraph
{
    State m_State;
    /// <summary>
    /// The state being entered, readable from the old state's End.
    /// </summary>
    protected State m_StateBegin;
    protected bool m_bPause;

    public virtual void Start()
    {
    }

    public virtual void ChangeState(State state)
    {
        m_StateBegin = state;
        if (m_State != null)
            m_State.End();
        m_State = state;
        state.Begin();
    }

    public State GetState()
    {
        return m_State;
    }

    public void StopState()
    {
        if (m_State != null)
            m_State.End();
        m_State = null;
    }

    public bool IsStopped()
    {
        return m_State == null;
    }

    public virtual void Update()
    {
        if (!m_bPause && m_State != null)
            m_State.Update();
    }

    public void OnGUI()
    {
        if (m_State != null)
            m_State.GUI();
    }

    public virtual void Pause(bool bPause)
    {
        m_bPause = bPause;
        if (m_State == null)
            return;
        if (bPause)
            m_State.BeginPause();
        else
            m_State.EndPause();
    }
}
