/// <summary>
/// A named state of a StateGraph: begin, update, end and gui methods, any of them null.
/// </summary>
public class State
{
    protected StateGraph m_Owner;
    protected string m_strName;
    StateMethod m_Begin;
    StateMethod m_Update;
    StateMethod m_End;
    StateMethod m_GUI;

    public State(StateGraph owner, string strName, StateMethod begin, StateMethod update, StateMethod end, StateMethod gui = null)
    {
        m_Owner = owner;
        m_strName = strName;
        m_Begin = begin;
        m_Update = update;
        m_End = end;
        m_GUI = gui;
    }

    public string Name { get { return m_strName; } }

    public void Begin() { if (m_Begin != null) m_Begin(); }
    public void Update() { if (m_Update != null) m_Update(); }
    public void End() { if (m_End != null) m_End(); }
    public void GUI() { if (m_GUI != null) m_GUI(); }

    /// <summary>
    /// Only states with pause methods (StateP, StateMBP) answer a pause.
    /// </summary>
    public virtual void BeginPause() { }
    public virtual void EndPause() { }
}

/// <summary>
/// A state that is told when its graph pauses and resumes.
/// </summary>
public class StateP : State
{
    StateMethod m_BeginPause;
    StateMethod m_EndPause;

    public StateP(StateGraph owner, string strName, StateMethod begin, StateMethod update, StateMethod end, StateMethod beginPause, StateMethod endPause, StateMethod gui = null)
        : base(owner, strName, begin, update, end, gui)
    {
        m_BeginPause = beginPause;
        m_EndPause = endPause;
    }

    public override void BeginPause() { if (m_BeginPause != null) m_BeginPause(); }
    public override void EndPause() { if (m_EndPause != null) m_EndPause(); }
}
