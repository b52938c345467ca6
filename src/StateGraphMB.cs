using UnityEngine;

/// <summary>
/// A state of a StateGraphMB.
/// </summary>
public class StateMB : State
{
    public StateMB(StateGraphMB owner, string strName, StateMethod begin, StateMethod update, StateMethod end, StateMethod gui = null)
        : base(owner.Graph, strName, begin, update, end, gui)
    {
    }
}

/// <summary>
/// A StateMB that is told when its graph pauses and resumes.
/// </summary>
public class StateMBP : StateMB
{
    StateMethod m_BeginPause;
    StateMethod m_EndPause;

    public StateMBP(StateGraphMB owner, string strName, StateMethod begin, StateMethod update, StateMethod end, StateMethod beginPause, StateMethod endPause, StateMethod gui)
        : base(owner, strName, begin, update, end, gui)
    {
        m_BeginPause = beginPause;
        m_EndPause = endPause;
    }

    public override void BeginPause() { if (m_BeginPause != null) m_BeginPause(); }
    public override void EndPause() { if (m_EndPause != null) m_EndPause(); }
}

/// <summary>
/// A StateGraph on a game object, driven by the engine's Start, Update and OnGUI.
/// </summary>
public class StateGraphMB : MonoBehaviour
{
    readonly StateGraph m_Graph = new StateGraph();

    public StateGraph Graph { get { return m_Graph; } }

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
        Graph.Update();
    }

    public virtual void OnGUI()
    {
        Graph.OnGUI();
    }

    public void ChangeState(StateMB state)
    {
        Graph.ChangeState(state);
    }

    public StateMB GetState()
    {
        return (StateMB)Graph.GetState();
    }

    public void StopState()
    {
        Graph.StopState();
    }

    public bool IsStopped()
    {
        return Graph.IsStopped();
    }

    public virtual void Pause(bool bPause)
    {
        Graph.Pause(bPause);
    }
}
