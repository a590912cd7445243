/*
 * Checks the pause menu: resume keeps the score and the clock, reload starts a new round, and
 * reload asks for confirmation when fast arrows are in use and asking has not been turned off.
 */
using UnityEngine;
using Xunit;

public class PauseTests
{
    [Theory]
    [InlineData("ResumeButton", "1", "00:02", 1)]
    [InlineData("ReloadButton", "0", "00:00", 2)]
    public void PauseThenResumeGoesOnAndReloadStartsTheRoundAgain(string button, string score, string clock, int gamesPlayed)
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 3");
        GameCharacter monster = null;
        // ForEachLivingNpc leaves monster set to the last NPC it visits. Killing it scores 1.
        NpcManager.Instance.ForEachLivingNpc(c => monster = c);
        monster.ArrowHit(monster.transform.position, Vector3.forward);

        // The 5 s spent paused must not count, so resuming shows 00:02 and reloading resets to
        // 00:00.
        game.Run("click PauseButton", "wait 5");
        Assert.Equal("Paused", game.State);

        game.Run("click Menu/" + button, "wait 0.5");
        Assert.Equal("Playing", game.State);
        Assert.Equal(score, game.Text("ScoreLabel"));
        Assert.Equal(clock, game.Text("TimeLabel"));
        Assert.Equal(gamesPlayed, game.Inventory(ItemId.GamesPlayed));
    }

    [Theory]
    [InlineData(1, 0, true)]
    [InlineData(1, 1, false)] // the player said not to ask again
    [InlineData(0, 0, false)]
    public void ReloadAsksFirstWhileFastArrowsAreInUse(int fastArrows, int dontAsk, bool asked)
    {
        // Inventory field 0 holds the fast arrows. The prompt appears only with one fast arrow and
        // no "don't ask" flag.
        using var game = new Game((Game.Field(0), fastArrows), (Game.Field(ItemId.ConfirmationAlert), dontAsk));
        game.Run("click PlayButton", "wait 1", "click PauseButton", "wait 1", "click ReloadButton", "wait 1");
        if (asked)
        {
            Assert.Equal("Confirmation", game.Text("AlertBox/Background/TitleLabel"));
            // Answering No keeps the game paused.
            game.Run("click NoButton", "wait 1");
            Assert.Equal("Paused", game.State);
            game.Run("click ReloadButton", "wait 1", "click YesButton", "wait 1");
        }
        Assert.Equal("Playing", game.State);
        Assert.Equal(2, game.Inventory(ItemId.GamesPlayed));
        // After the reload the fast-arrow field is 0 in every row.
        Assert.Equal(0, game.Inventory(0));
    }
}
