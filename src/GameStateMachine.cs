/*
 * Holds the round states by name and the transitions between them. Start enters the first state.
 * ChangeState picks the transition from the current state to the named one, asks the current state
 * to Exit, and once that exit completes runs the transition's action, enters the target state and
 * raises StateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;


internal class GameStateMachine
{
    private readonly Dictionary<string, GameState> states = new Dictionary<string, GameState>();
    private readonly List<Tuple<string, string, GameTransition>> transitions = new List<Tuple<string, string, GameTransition>>();

    public event EventHandler StateChanged;

    public GameState CurrentState { get; private set; }

    public void AddState(GameState state)
    {
        this.states.Add(state.GetName(), state);
    }

    public void AddTransition(string from, string to, GameTransition transition)
    {
        this.transitions.Add(Tuple.Create(from, to, transition));
    }

    public void Start(string name)
    {
        this.CurrentState = this.states[name];
        this.CurrentState.Enter(this);
        this.OnStateChanged(EventArgs.Empty);
    }

    /// <summary>
    /// A null transitionName selects the unnamed transition; with no matching transition this
    /// throws before the current state is left.
    /// </summary>
    public void ChangeState(string name, string transitionName = null)
    {
        var from = this.CurrentState.GetName();
        var entry = this.transitions.FirstOrDefault(t => t.Item1 == from && t.Item2 == name && t.Item3.Name == transitionName);
        if (entry == null)
        {
            throw new InvalidOperationException(string.Format("No transition from {0} to {1} named {2}", from, name, transitionName ?? "(none)"));
        }

        var target = this.states[name];
        this.CurrentState.Exit(this, delegate
                                     {
                                         entry.Item3.Perform();
                                         this.CurrentState = target;
                                         target.Enter(this);
                                         this.OnStateChanged(EventArgs.Empty);
                                     });
    }

    protected virtual void OnStateChanged(EventArgs e)
    {
        this.StateChanged?.Invoke(this, e);
    }
}
