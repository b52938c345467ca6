/*
 * Exercises StateGraph through two scenarios: a state whose begin delegate switches to another
 * state, and a StateP state whose pause and resume delegates are recorded while graph updates are
 * counted.
 */
using System.Collections.Generic;
using Xunit;

public class StateGraphTests
{
    [Fact]
    public void AChangeMadeInsideABeginLeavesTheInnerStateCurrent()
    {
        StateGraph graph = new StateGraph();
        List<string> calls = new List<string>();
        State inner = new State(graph, "Inner", delegate { calls.Add("inner begin"); }, delegate { calls.Add("inner update"); }, null);
        // Outer's begin delegate calls ChangeState on the same graph, so the change happens while
        // outer is still being entered.
        State outer = new State(graph, "Outer", delegate { calls.Add("outer begin"); graph.ChangeState(inner); }, null, delegate { calls.Add("outer end"); });
        // A freshly built graph reports itself stopped until a state is set.
        Assert.True(graph.IsStopped());

        graph.ChangeState(outer);
        Assert.Same(inner, graph.GetState());
        // The nested change ends outer before inner begins, and outer's update never runs.
        Assert.Equal(new[] { "outer begin", "outer end", "inner begin" }, calls);

        graph.StopState();
        Assert.True(graph.IsStopped());
    }

    [Fact]
    public void PauseCallsThePauseMethodsAndHoldsUpdates()
    {
        StateGraph graph = new StateGraph();
        List<string> calls = new List<string>();
        State playing = new StateP(graph, "Playing", null, delegate { calls.Add("update"); }, null, delegate { calls.Add("pause"); }, delegate { calls.Add("resume"); });
        graph.ChangeState(playing);

        graph.Update();
        graph.Pause(true);
        // While paused, Update records nothing, so only one update shows on each side of the
        // pause.
        graph.Update();
        graph.Pause(false);
        graph.Update();
        Assert.Equal(new[] { "update", "pause", "resume", "update" }, calls);
    }
}
