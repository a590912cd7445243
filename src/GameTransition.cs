/*
 * One way from a state to another: an optional name that ChangeState asks for, and an optional
 * action run between leaving the old state and entering the new one. Default has neither.
 */
using System;


internal class GameTransition
{
    private readonly Action action;

    public static readonly GameTransition Default = new GameTransition(null, null);

    public GameTransition(Action action) : this(null, action)
    {
    }

    public GameTransition(string name, Action action)
    {
        this.Name = name;
        this.action = action;
    }

    public string Name { get; private set; }

    public void Perform()
    {
        this.action?.Invoke();
    }
}
