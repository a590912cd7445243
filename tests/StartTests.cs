/*
 * Checks that Play on the main menu unpauses the game and starts a round, with the hero placed,
 * labels reset and the games-played count saved.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void PlayFromTheMainMenuStartsARound()
    {
        using var game = new Game();
        Assert.Equal("JustStarted", game.State);
        Assert.Equal(0f, Time.timeScale);

        game.Run("click PlayButton", "wait 2");

        Assert.Equal("Playing", game.State);
        Assert.Equal(new Vector3(0, 4, 35), GameManager.Instance.hero.transform.position);
        Assert.Equal("00:01", game.Text("TimeLabel"));
        Assert.Equal("0", game.Text("ScoreLabel"));
        Assert.Equal(1, game.Inventory(ItemId.GamesPlayed));
        // GamesPlayed is stored under Inventory8.
        Assert.Contains("Inventory8\t1", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataPath, "PlayerPrefs.txt")));
    }
}
