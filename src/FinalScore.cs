/*
 * Holds end-of-game results: elapsed time, score totals, the score for one bonus, long-distance
 * shots and people rescued.
 */
using System;

public struct FinalScore
{
    public TimeSpan TotalTime { get; set; }
    public int Score { get; set; }
    public int TotalScore { get; set; }
    public int ScoreForOneBonus { get; set; }
    public int LongDistanceShotCount { get; set; }
    public int PeopleRescued { get; set; }
}
