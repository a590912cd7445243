using System;
using Xunit;

public class StateMachineTests
{
    [Fact]
    public void ChangeStateWithNoSuchTransitionThrowsAndKeepsTheState()
    {
        using var game = new Game();
        var machine = GameManager.Instance.StateMachine;

        Assert.Throws<InvalidOperationException>(() => machine.ChangeState("Paused"));
        Assert.Throws<InvalidOperationException>(() => machine.ChangeState("Playing", "Reset"));

        Assert.Equal("JustStarted", game.State);
    }
}
