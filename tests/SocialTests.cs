/*
 * Ends a round with a known score and play time. It then checks what the leaderboard button logs
 * and what sharing writes to the Facebook upload folder under the game's data path.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
    private static Game Ended()
    {
        var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        ScoreManager.Instance.currentScore = 7;
        // Moving the clock start 61.5 s back makes the reported best time 61, with the fraction
        // dropped.
        GameManager.Instance.gameClockStartTime = Time.time - 61.5f;
        GameManager.Instance.EndGame();
        return game;
    }

    [Fact]
    public void LeaderboardButtonShowsTheReportedScores()
    {
        using var game = Ended();
        game.Run("click LeaderboardButton");
        Assert.True(game.Logged("PlayGames leaderboards:"));
        Assert.True(game.Logged("  YOUR_BEST_TIME_LEADERBOARD_ID: 61"));
        Assert.True(game.Logged("  YOUR_BEST_SCORE_LEADERBOARD_ID: 7"));
    }

    [Fact]
    public void ShareUploadsTheScreenshotToFacebook()
    {
        using var game = Ended();
        game.Run("wait 0.5", "click Menu/ContinueButton", "wait 1", "click ShareButton", "wait 0.1");
        Assert.Equal("Your awesome score has been shared on Facebook ✓", game.Text("Menu/MessageLabel"));
        var upload = Path.Combine(game.DataPath, "FacebookUploads", "1");
        // The uploaded file must begin with the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Path.Combine(upload, "InteractiveConsole.png")).Take(4));
        Assert.Equal("Try beat my Lab Outbreak score! https://fb.me/YOUR_APP_LINK_ID", File.ReadAllText(Path.Combine(upload, "caption.txt")));

        // Dismissing the share message returns the menu to its game-over title.
        game.Run("click MessageOkButton");
        Assert.Null(game.Text("Menu/MessageLabel"));
        Assert.Equal("Game over", game.Text("Menu/TitleLabel"));
    }
}
