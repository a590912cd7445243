/*
 * Carries the final score of the round that just ended to GameEnded's subscribers.
 */
using System;

public class GameEndedEventArgs : EventArgs
{
    private readonly FinalScore finalScore;

    public GameEndedEventArgs(FinalScore finalScore)
    {
        this.finalScore = finalScore;
    }

    public FinalScore FinalScore
    {
        get
        {
            return this.finalScore;
        }
    }
}
