/*
 * Plays rounds to check the challenge flow: progress reporting during a round, completion by each
 * challenge's own rule, the coin reward window after game over, and the stored best score and
 * time. Saved preferences seed the challenge index, bests and the help flag. ToRewardWindow clicks
 * through to the window after the game-over panels.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    private const string Window = "ChallengeCompletedWindow(Clone)/";

    [Fact]
    public void ScoreChallengeIsReportedMidRoundAndRewardedAtGameOver()
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 1");
        ScoreManager.Instance.currentScore = 12;
        game.Run("wait 1");
        // A score of 12 must report the first challenge at full progress exactly once.
        Assert.Single(EngineHost.Log, l => l == "PlayGames: progress 100 of YOUR_CHALLENGE_1_ACHIEVEMENT_ID");

        Assert.True(game.WaitFor(() => game.State == "GameOver", 60));
        var final = ScoreManager.Instance.CalculateFinalScore();
        game.Run("wait 0.5", "click Menu/ContinueButton", "wait 0.5", "click FreeCoinsPanel(Clone)/ContinueButton", "wait 2", "click PointingHelp/Button");
        // Game-over coins are the total score divided by 10 using integer division.
        Assert.Equal(final.TotalScore / 10, game.Inventory(ItemId.Coin));
        ToRewardWindow(game);

        Assert.Equal("For beating a score challenge of 10", game.Text(Window + "RewardReasonLabel"));
        game.Run("wait 2");
        Assert.Equal("10", game.Text(Window + "RewardCoinAmountLabel"));
        Assert.Equal(final.TotalScore / 10 + 10, game.Inventory(ItemId.Coin));
        var saved = File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"));
        // The completed challenge moves the saved index on to 1.
        Assert.Contains("CurrentChallengeIndex\t1", saved);
        Assert.Contains("HighScore\t" + final.TotalScore, saved);
        Assert.Equal((float)final.TotalTime.TotalSeconds, ChallengeManager.Instance.HighTime);
        game.Run("click " + Window + "ContinueButton");
        Assert.Equal("Playing", game.State);
    }

    [Theory]
    [InlineData(1, 0, 0, 0, 61, 0, "For beating a time challenge of 01:00", 15)]
    [InlineData(2, 0, 0, 0, 5, 3, "For beating challenge of rescuing 3 people", 20)]
    [InlineData(5, 20, 200, 20, 5, 0, "For beating your own high score of 20", 40)]
    [InlineData(5, 20, 0, 25, 5, 0, "For beating your own high score of 20", 40)]
    [InlineData(6, 30, 100, 0, 130, 0, "For beating your own time of 01:40", 50)]
    [InlineData(0, 50, 500, 9, 5, 0, null, 0)]
    [InlineData(2, 0, 0, 0, 5, 2, null, 0)]
    [InlineData(5, 20, 0, 19, 5, 0, null, 0)]
    [InlineData(6, 0, 100, 0, 99, 0, null, 0)]
    [InlineData(7, 0, 0, 500, 900, 0, null, 0)]
    public void ChallengeIsCompletedByItsOwnRuleAndBestsAreKept(int index, int highScore, int highTime, int score, int seconds, int rescued, string reason, int reward)
    {
        // Setting HelpedUsedFreeCoin to 1 skips the pointing-help panel, so the clicks below reach
        // the reward window.
        using var game = new Game(("CurrentChallengeIndex", index), ("HighScore", highScore), ("HighTime", highTime), (Game.Field(ItemId.HelpedUsedFreeCoin), 1));
        game.Run("click PlayButton", "wait 0.5");
        // The expected high score is score + 2 × rescued. For the rescue row, 3 rescues give 6.
        for (int i = 0; i < rescued; i++) ScoreManager.Instance.NpcEscaped(true, Vector3.zero);
        ScoreManager.Instance.currentScore += score;
        // Moving the clock start back sets how long the round has lasted when EndGame runs.
        GameManager.Instance.gameClockStartTime = Time.time - seconds;
        GameManager.Instance.EndGame();

        // The index moves on by one only in the rows that expect a reward reason.
        Assert.Equal(index + (reason == null ? 0 : 1), ChallengeManager.Instance.CurrentChallengeIndex);
        Assert.Equal(Math.Max(highScore, score + 2 * rescued), ChallengeManager.Instance.HighScore);
        // In the time row, a best time of 100 s is shown as 01:40. The 130 s round beats it and
        // the 99 s round does not.
        Assert.Equal(Math.Max(highTime, seconds), ChallengeManager.Instance.HighTime, 3);
        game.Run("wait 0.5", "click Menu/ContinueButton", "wait 0.5", "click FreeCoinsPanel(Clone)/ContinueButton");
        int coins = game.Inventory(ItemId.Coin);
        ToRewardWindow(game);
        Assert.Equal(reason, game.Text(Window + "RewardReasonLabel"));
        game.Run("wait 2", "click " + Window + "ContinueButton");
        Assert.Equal(coins + reward, game.Inventory(ItemId.Coin));
        Assert.Equal("Playing", game.State);
    }

    private static void ToRewardWindow(Game game)
    {
        // Waits up to 15 s for ReplayButton after the game-over panels.
        Assert.True(game.WaitFor(() => game.Shows("Menu/ReplayButton"), 15));
        game.Run("click Menu/ReplayButton", "wait 1");
    }
}
