/*
 * Checks the ramps that SpawnLogic computes from game time and the prefab it picks to spawn. Logic
 * gives each prefab field an empty GameObject named for its kind, so repeated draws at one time
 * can be compared by name. The bonus tests run inside a Game, and their BonusManager.Instance
 * calls mark a bonus unit as out or escaped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpawnLogicTests
{
    [Fact]
    public void RampsGrowWithGameTimeUpToTheirCaps()
    {
        var logic = new SpawnLogic();
        // rate, NPC limit, easy limit, speed multiplier, easy multiplier
        Assert.Equal(new[] { 1f, 7f, 4.5f, 1.25f, 1.125f }, Ramps(logic, 30));
        // By 1000 s each ramp sits at its cap: rate 2, limits 20 and 12, multipliers 2 and 1.5.
        Assert.Equal(new[] { 2f, 20f, 12f, 2f, 1.5f }, Ramps(logic, 1000));
    }

    [Fact]
    public void BonusUnitsComeInTurnAtTheirTimesButNotWhileABonusRuns()
    {
        using var game = new Game();
        var logic = Logic();
        var bonuses = new[] { "red", "reactor", "disco" };

        Assert.DoesNotContain(Draws(logic, 19.9f, 50), bonuses.Contains);
        // Bonus units come at 20, 50, 80 and 110 s, in the order red, reactor, disco, then red
        // again.
        Assert.Equal("red", logic.GetPrefabForSpawning(20).name);
        // While a bonus unit is out, no bonus comes, even past its time; once it escapes, the
        // reactor comes at 50.
        BonusManager.Instance.BonusUnitSpawned();
        Assert.DoesNotContain(Draws(logic, 50, 50), bonuses.Contains);
        BonusManager.Instance.BonusUnitEscaped();
        Assert.Equal("reactor", logic.GetPrefabForSpawning(50).name);
        Assert.DoesNotContain(Draws(logic, 79.9f, 50), bonuses.Contains);
        Assert.Equal("disco", logic.GetPrefabForSpawning(80).name);
        Assert.Equal("red", logic.GetPrefabForSpawning(110).name);

        Assert.DoesNotContain(Draws(logic, 115, 1), bonuses.Contains);
        // After BonusPerformed at 115, the next bonus, the reactor, waits until 135.
        logic.BonusPerformed();
        Assert.DoesNotContain(Draws(logic, 134.9f, 50), bonuses.Contains);
        Assert.Equal("reactor", logic.GetPrefabForSpawning(135).name);
    }

    [Fact]
    public void MonstersUnlockWithGameTimeAndOneUnitInFiveIsAHumanFrom10Seconds()
    {
        using var game = new Game();
        var logic = Logic();
        // With a bonus unit marked as out, these draws hold only regular kinds.
        BonusManager.Instance.BonusUnitSpawned();

        Assert.Equal("melee nurse", Kinds(Draws(logic, 9.9f, 1000)));
        var draws = Draws(logic, 10, 4000);
        Assert.Equal("melee nurse person", Kinds(draws));
        // One in five of 4000 draws would be 800 humans; the range allows for chance.
        Assert.InRange(draws.Count(n => n == "person"), 700, 900);
        // Fire skeletons join at 30 s, fire melee at 45 and zappers at 60.
        Assert.Equal("fire melee nurse person", Kinds(Draws(logic, 30, 1000)));
        Assert.Equal("fire firemelee melee nurse person", Kinds(Draws(logic, 45, 1000)));
        Assert.Equal("fire firemelee melee nurse person zapper", Kinds(Draws(logic, 60, 1000)));
    }

    private static float[] Ramps(SpawnLogic logic, float t)
    {
        return new[] { logic.CalculateSpawnRate(t), logic.CalculateNpcLimit(t), logic.CalculateNpcLimitEasy(t),
            logic.CalculateSpeedMultiplier(t), logic.CalculateSpeedMultiplierEasy(t) };
    }

    private static SpawnLogic Logic()
    {
        var logic = new SpawnLogic
        {
            skelentonNursePrefab = new GameObject("nurse"), skelentonMelePrefab = new GameObject("melee"), personPerfab = new GameObject("person"),
            skelentonFirePrefab = new GameObject("fire"), skelentonFireMelePrefab = new GameObject("firemelee"), zapperPrefab = new GameObject("zapper"),
            skelentonRedButton = new GameObject("red"), skelentonFireReactorPrefab = new GameObject("reactor"), skelentonNurseDiscoPrefab = new GameObject("disco"),
        };
        logic.ResetForNewGame();
        return logic;
    }

    private static List<string> Draws(SpawnLogic logic, float t, int count)
    {
        return Enumerable.Range(0, count).Select(_ => logic.GetPrefabForSpawning(t).name).ToList();
    }

    private static string Kinds(List<string> draws) { return string.Join(" ", draws.Distinct().OrderBy(n => n)); }
}
