/*
 * Checks what follows game over: the end panel, the free-coins panel, the one-time pointing help,
 * the score pad with its best markers, the interstitial ad rule, and replay. EndRound starts a
 * round, sets the score and long-shot count, kills the hero and waits for the game-over state.
 * Each test then clicks through the panels, and some skip panels based on saved preferences.
 */
using System;
using System.Threading;
using Xunit;

public class GameOverTests
{
    static void EndRound(Game game, int score, int longShots = 0)
    {
        game.Run("click PlayButton", "wait 1");
        ScoreManager.Instance.currentScore = score;
        ScoreManager.Instance.longDistanceShotCount = longShots;
        GameManager.Instance.hero.Kill();
        game.Run("wait 1.5");
    }

    [Fact]
    public void AKilledHeroGetsTheEndPanelFreeCoinsHelpScorePadRewardThenANewRound()
    {
        using var game = new Game();
        EndRound(game, 28, 2);
        Assert.Equal("GameOver", game.State);
        Assert.Equal("You were killed by the monsters.", game.Text("Menu/Description"));
        Assert.True(game.Shows("Menu/DieImage"));
        // The total sent is 28 plus 2 long shots at 1 point each, which is 30.
        Assert.True(game.Logged("Sent 1 to best_time") && game.Logged("Sent 30 to best_score"));

        game.Run("click ContinueButton", "wait 1");
        // 30 points give 30 / 10 = 3 coins.
        Assert.Equal("+3", game.Text("CoinAmountLabel"));
        game.Run("click ContinueButton", "wait 1.5");
        Assert.Equal(3, game.Inventory(ItemId.Coin));
        game.Run("click PointingHelp/Button", "wait 6");
        Assert.Equal(1, game.Inventory(ItemId.HelpedUsedFreeCoin));
        Assert.Equal("00:01", game.Text("DurationValueLabel"));
        Assert.Equal("28", game.Text("ScoreValueLabel"));
        Assert.Equal("2 x 1", game.Text("BonusValueLabel"));
        Assert.Equal("30", game.Text("TotalScoreLabel"));

        game.Run("click ReplayButton", "wait 3");
        Assert.Equal("For beating a score challenge of 10", game.Text("RewardReasonLabel"));
        game.Run("click ContinueButton", "wait 1");
        Assert.Equal("Playing", game.State);
        // 3 coins from the round plus 10 from the score challenge.
        Assert.Equal(13, game.Inventory(ItemId.Coin));
        Assert.Equal(2, game.Inventory(ItemId.GamesPlayed));
    }

    [Fact]
    public void CoinsArrivingWhileThePointingHelpComesOrGoesLeaveItWorking()
    {
        using var game = new Game();
        EndRound(game, 28);
        game.Run("click ContinueButton", "wait 1", "click ContinueButton");
        Assert.True(game.WaitFor(() => game.Shows("PointingHelp/Button"), 2));
        // Adds coins while the help is appearing and again just after it is clicked. The help must
        // still close and count once.
        InventorySystem.Instance.Add(ItemId.Coin, 10);
        game.Run("wait 1", "click PointingHelp/Button", "wait 0.1");
        InventorySystem.Instance.Add(ItemId.Coin, 10);
        game.Run("wait 1");
        Assert.False(game.Shows("PointingHelp/Button"));
        Assert.Equal(1, game.Inventory(ItemId.HelpedUsedFreeCoin));
    }

    [Theory]
    [InlineData(27, 1, 2)] // the pointing help was given before
    [InlineData(9, 0, 0)] // no coins: no free-coins panel
    public void ContinueSkipsThePanelsWithNothingToShow(int score, int helped, int coins)
    {
        using var game = new Game((Game.Field(ItemId.HelpedUsedFreeCoin), helped));
        EndRound(game, score);
        game.Run("click ContinueButton", "wait 1");
        if (coins > 0) game.Run("click ContinueButton", "wait 1");
        Assert.False(game.Shows("CoinAmountLabel") || game.Shows("PointingHelp/Button"));
        game.Run("wait 5");
        Assert.Equal(score.ToString(), game.Text("TotalScoreLabel"));
        Assert.Equal(coins, game.Inventory(ItemId.Coin));
    }

    [Theory]
    [InlineData(5, 0f, true, false, null)]
    [InlineData(30, 1f, false, true, "Your best: 30 and 00:01")]
    [InlineData(0, 100f, false, false, null)]
    public void TheScorePadMarksBeatenBests(int highScore, float highTime, bool newScore, bool newTime, string yourBest)
    {
        using var game = new Game(("HighScore", highScore), ("HighTime", highTime));
        EndRound(game, 9);
        game.Run("click ContinueButton", "wait 6");
        Assert.Equal("9", game.Text("TotalScoreLabel"));
        Assert.Equal(newScore, game.Shows("NewHighScoreSticker"));
        Assert.Equal(newTime, game.Shows("NewBestTimeTicker"));
        Assert.Equal(yourBest, game.Text("YourBestLabel"));
    }

    [Theory]
    [InlineData(300, 0, false)]
    [InlineData(301, 0, true)]
    [InlineData(301, 1, false)] // ads paid off
    public void AnAdComesWhenMoreThan300SecondsPassedSinceTheLastUnlessPaid(int secondsAgo, int paid, bool shown)
    {
        using var game = new Game((Game.Field(ItemId.SceneSkipPaidFlag), paid));
        EndRound(game, 0);
        while (DateTime.UtcNow.Millisecond > 500) Thread.Sleep(10);
        int now = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
        // NonSkippableAdCount holds the Unix time of the last ad, set here secondsAgo into the
        // past.
        InventorySystem.Instance.SetValue(ItemId.NonSkippableAdCount, now - secondsAgo);
        game.Run("click ContinueButton");
        Assert.Equal(shown, game.Logged("Ad shown: video"));
        // When an ad is shown, the stored time moves to now. Otherwise it stays. 300 seconds is
        // not enough and 301 is.
        Assert.Equal(shown ? now : now - secondsAgo, game.Inventory(ItemId.NonSkippableAdCount));
        game.Run("wait 5");
        Assert.Equal("0", game.Text("TotalScoreLabel"));
    }
}
