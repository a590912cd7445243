/*
 * Checks the HUD clock format and the colour of the score label.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    [Theory]
    [InlineData(75, "01:15")]
    [InlineData(3725, "01:02:05")]
    public void TheClockShowsMinutesAndSecondsThenHoursPastAnHour(int seconds, string shown)
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 1");
        // Moving the clock start back sets the elapsed time the label shows. 3725 s crosses an
        // hour and adds an hours field.
        GameManager.Instance.gameClockStartTime = Time.time - seconds;
        game.Run("wait 0.1");
        Assert.Equal(shown, game.Text("TimeLabel"));
    }

    [Fact]
    public void TheScoreLabelTurnsRedBelowZero()
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        ScoreManager.Instance.currentScore = 5;
        var label = Commands.Find<Text>("ScoreLabel");
        // Starting from 5, the first human hit leaves 0 and the second leaves -10. Only the
        // negative score is red.
        foreach (var (shown, red) in new[] { ("0", false), ("-10", true) })
        {
            var human = Object.Instantiate(NpcManager.Instance.personPerfab).GetComponent<GameCharacter>();
            human.ArrowHit(human.transform.position, Vector3.forward);
            Assert.Equal(shown, label.text);
            Assert.Equal(red, label.color == Color.red);
        }
    }
}
