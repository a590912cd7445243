/*
 * Checks the round's weapons, dynamite and landmines, and a fire skeleton's attack, by seeding
 * stored item counts, starting a round and watching characters and labels. Play clicks Play and
 * waits for the Playing state; Living takes a snapshot of the characters not yet dead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests
{
    [Fact]
    public void DynamiteButtonThrowsADynamiteThatBlastsTheMonstersWhereItLands()
    {
        // Field(1) holds the dynamite count, shown on the button and saved as Inventory1.
        using var game = new Game((Game.Field(1), 3));
        Play(game);
        Assert.Equal("3", game.Text("DynamiteButton/CountLabel"));
        GameManager.Instance.testMode = GameManager.Instance.spawnOnTest = true; // no escapes end the round meanwhile
        // The dynamite flies 1.5 s at 60 units/s from 5 units before the hero: it blows at z -50.
        var blast = new Vector3(0, 0, -50);
        GameCharacter monster = null;
        // Waits for a monster whose position 1.5 s ahead, at its current velocity, lies within 10
        // units of the blast point.
        Assert.True(game.WaitFor(() => (monster = Living().FirstOrDefault(c => !c.isHuman
            && (c.transform.position + c.rigidBodyComponent.velocity * 1.5f - blast).magnitude < 10)) != null, 60));

        // Waiting 1.6 s lets the 1.5 s flight end and the blast go off.
        game.Run("click DynamiteButtonImage", "wait 1.6");

        Assert.True(monster.IsDead);
        Assert.Equal("2", game.Text("DynamiteButton/CountLabel"));
        // The count falls from 3 to 2 in both the label and the saved prefs.
        Assert.Contains("Inventory1\t2", File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt")));
    }

    [Fact]
    public void DynamiteButtonIgnoresAPressWithinAQuarterSecondAndHidesWhenEmpty()
    {
        using var game = new Game((Game.Field(1), 2));
        Play(game);

        // Two presses in the same step throw only one dynamite, so 2 falls to 1.
        game.Run("click DynamiteButtonImage", "click DynamiteButtonImage");
        Assert.Equal("1", game.Text("DynamiteButton/CountLabel"));
        // After 0.3 s, more than a quarter second, the press counts; at 0 the button hides.
        game.Run("wait 0.3", "click DynamiteButtonImage");

        Assert.False(game.Shows("DynamiteButton"));
        Assert.Equal(0, game.Inventory(1));
    }

    [Fact]
    public void LandmineBlowsUnderTheFirstMonsterAtAnExitAndIsReplaced()
    {
        using var game = new Game((Game.Field(ItemId.Landmine), 3));
        Play(game);
        var mines = LandmineSystem.Instance;
        // A landmine lies on each side within a second of the round starting.
        Assert.True(game.WaitFor(() => mines.LeftLandmineExists && mines.RightLandmineExists, 1));

        // A blast drops the stored count from 3 to 2.
        Assert.True(game.WaitFor(() => game.Inventory(ItemId.Landmine) == 2));

        Assert.NotEqual("0", game.Text("ScoreLabel"));
        // Both sides hold a mine again afterwards, and minesForThisGame reads 0.
        Assert.True(mines.LeftLandmineExists && mines.RightLandmineExists);
        Assert.Equal(0, mines.minesForThisGame);
    }

    [Fact]
    public void AHumanStillWalksOutWhileBothLandminesLie()
    {
        using var game = new Game((Game.Field(ItemId.Landmine), 2));
        GameManager.Instance.testMode = true; // no units come but the one placed here
        Play(game);
        var mines = LandmineSystem.Instance;
        Assert.True(game.WaitFor(() => mines.LeftLandmineExists && mines.RightLandmineExists, 1));
        var human = Object.Instantiate(NpcManager.Instance.personPerfab).GetComponent<EnemyBehaviour>();
        // The human starts on Middle1 with Middle1 as its next waypoint.
        human.nextWaypoint = GameObject.Find("Middle1").GetComponent<WaypointBehavior>();
        human.transform.position = human.nextWaypoint.transform.position;

        Assert.True(game.WaitFor(() => human == null, 20));

        Assert.Equal("2", game.Text("ScoreLabel"));
        // The human's exit scores 2, and neither landmine is used up.
        Assert.True(mines.LeftLandmineExists && mines.RightLandmineExists);
    }

    [Fact]
    public void FireSkeletonShowsAWarningThenItsExtinguisherKillsTheHero()
    {
        using var game = new Game();
        Play(game);
        var logic = NpcManager.Instance.SpawnLogic;
        logic.skelentonNursePrefab = logic.skelentonMelePrefab = logic.skelentonFirePrefab; // only fire skeletons come

        Assert.True(game.WaitFor(() => game.Shows("WarningIcon(Clone)"), 20));
        game.Run("wait 0.02");
        var icon = Commands.Find<WarningIconBehaviour>("WarningIcon(Clone)");
        // After one 0.02 s step, the icon's anchored position must equal its target's screen point
        // divided by the canvas scale factor.
        var point = GameManager.Instance.mainCamera.WorldToScreenPoint(icon.followingTarget.transform.position) / MainCanvas.Instance.ScaleFactor;
        Assert.Equal((Vector2)point, icon.GetComponent<RectTransform>().anchoredPosition);
        GameCharacter thrower = null;
        // Waits up to 10 s for a living fire skeleton without a FlyingFireExt child.
        Assert.True(game.WaitFor(() => (thrower = Living().OfType<SkelentonFireBehaviour>().FirstOrDefault(c => c.transform.Find("FlyingFireExt") == null)) != null, 10));
        // It stopped on its way to an exit, on the floor rather than in an escape jump, and no escape is counted.
        Assert.Equal(Vector3.zero, thrower.rigidBodyComponent.velocity);
        Assert.Equal(0f, thrower.transform.position.y, 2);
        var escapes = new List<string>();
        Assert.True(game.WaitFor(() =>
        {
            escapes.AddRange(EngineHost.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<UnityEngine.UI.Text>()?.text).Where(t => t != null && t.Contains("Escaped")));
            return game.State == "GameOver";
        }, 10));

        // No escape label appears; the round ends with the hero dead.
        Assert.Empty(escapes);
        Assert.True(GameManager.Instance.hero.IsDead);
        Assert.Equal("You were killed by the monsters.", game.Text("Description"));
    }

    private static void Play(Game game)
    {
        game.Run("click PlayButton");
        game.WaitFor(() => game.State == "Playing");
    }

    private static IEnumerable<GameCharacter> Living()
    {
        return EngineHost.SceneObjects.Select(g => g.GetComponent<GameCharacter>()).Where(c => c != null && !c.IsDead).ToList();
    }
}
