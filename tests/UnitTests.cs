/*
 * Runs rounds, or places single units by hand with Unit, to check how NPCs walk between waypoints,
 * escape, get rescued and change the score. Setting testMode before Play keeps other units from
 * coming, so a placed unit acts alone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UnitTests
{
    static EnemyBehaviour Unit(GameObject prefab, Vector3 at)
    {
        var unit = Object.Instantiate(prefab).GetComponent<EnemyBehaviour>();
        unit.transform.position = at;
        return unit;
    }

    [Fact]
    public void MonstersWalkFromASpawnPointToAnExitAndTheThirdEscapeEndsTheRound()
    {
        using var game = new Game();
        game.Run("click PlayButton");
        var npc = NpcManager.Instance;
        EnemyBehaviour first = null;
        // The first unit, Npc.0, must appear within a second on a spawn point.
        Assert.True(game.WaitFor(() => (first = GameObject.Find("Npc.0")?.GetComponent<EnemyBehaviour>()) != null, 1));
        Assert.Contains(first.transform.position, npc.spawnPoints.Select(p => p.transform.position));
        var route = new List<string>();
        var escapes = new List<string>();
        Assert.True(game.WaitFor(() =>
        {
            // Gathers the first unit's distinct next waypoints as its route, plus each new Escaped
            // label, until the round ends.
            if (first && first.nextWaypoint && !route.Contains(first.nextWaypoint.name)) route.Add(first.nextWaypoint.name);
            escapes.AddRange(EngineHost.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Text>()?.text)
                .Where(t => t != null && t.Contains("Escaped") && !escapes.Contains(t)));
            return game.State == "GameOver";
        }, 40));

        // The route is one Middle waypoint followed by one of the two exits.
        Assert.Matches("^Middle[0-3] (Left|Right)Exit$", string.Join(" ", route));
        // The third escape, shown as 3/3, is the one that ends the round.
        Assert.Equal(new[] { "1/3\nEscaped", "2/3\nEscaped", "3/3\nEscaped" }, escapes);
        game.Run("wait 0.5");
        Assert.Equal("Do not let more than 3 monsters escape", game.Text("Menu/Description"));
    }

    [Fact]
    public void SpawnPointsWithASingleWayOnSendEveryUnitThatWay()
    {
        using var game = new Game();
        GameManager.Instance.testMode = GameManager.Instance.spawnOnTest = true; // spawns, and escapes don't end the round
        var spawns = NpcManager.Instance.spawnPoints;
        // Keeps only the first way on from each spawn point; no unit may then head for a Middle
        // waypoint other than Middle0.
        foreach (var point in spawns) point.nextWayPoints = point.nextWayPoints.Take(1).ToArray();
        game.Run("click PlayButton", "wait 10");
        var units = EngineHost.SceneObjects.Select(g => g.GetComponent<EnemyBehaviour>()).Where(u => u != null && u.nextWaypoint != null).ToList();
        Assert.True(units.Count >= 3);
        Assert.DoesNotContain(units, u => u.nextWaypoint.name.StartsWith("Middle") && u.nextWaypoint.name != "Middle0");
    }

    [Fact]
    public void AHumanReachingAnExitIsRescuedForTwo()
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        var human = Unit(NpcManager.Instance.personPerfab, GameObject.Find("LeftExit").transform.position);
        game.Run("wait 0.1");
        // A destroyed Unity object compares false, so the human is gone 0.1 s after being placed
        // at the exit.
        Assert.False(human);
        // A rescue scores 2 and counts one person rescued.
        Assert.Equal("2", game.Text("ScoreLabel"));
        Assert.Equal(1, ScoreManager.Instance.CalculateFinalScore().PeopleRescued);
    }

    [Fact]
    public void AHumanWithNoRouteYetTakesTheNearestWayOnFromAWaypoint()
    {
        using var game = new Game();
        GameManager.Instance.testMode = true; // no units come but the one placed here
        game.Run("click PlayButton", "wait 0.5");
        // This human has no nextWaypoint, yet it reaches an exit within 20 s and scores 2.
        var human = Unit(NpcManager.Instance.personPerfab, GameObject.Find("Middle1").transform.position);

        Assert.True(game.WaitFor(() => human == null, 20));
        Assert.Equal("2", game.Text("ScoreLabel"));
    }

    [Fact]
    public void AMonsterStopsAtAWaypointThatLeadsOnlyToHumanWays()
    {
        using var game = new Game();
        GameManager.Instance.testMode = true; // no units come but the one placed here
        game.Run("click PlayButton", "wait 0.5");
        var point = GameObject.Find("Middle1").GetComponent<WaypointBehavior>();
        // With HumanExit as Middle1's only way on, the monster has nowhere to go from there.
        point.nextWayPoints = new[] { GameObject.Find("HumanExit").GetComponent<WaypointBehavior>() };
        var monster = Unit(NpcManager.Instance.skelentonMelePrefab, point.transform.position);
        monster.nextWaypoint = point;

        game.Run("wait 3");
        Assert.Null(monster.nextWaypoint);
        Assert.True((monster.transform.position - point.transform.position).magnitude < 10);
    }

    [Fact]
    public void KilledHumansCostFiveMoreEachTimeAndNothingDuringTheFrenzy()
    {
        using var game = new Game();
        GameManager.Instance.testMode = true; // no units come to end the round before the frenzy does
        game.Run("click PlayButton", "wait 0.5");
        var npc = NpcManager.Instance;
        var earned = new List<int>();
        void Kill(GameObject prefab)
        {
            int before = ScoreManager.Instance.currentScore;
            // Each unit is made at z 200 and hit by an arrow at once; the score change is taken
            // before the pause.
            Unit(prefab, new Vector3(0, 0, 200)).ArrowHit(new Vector3(0, 4, 200), Vector3.forward);
            earned.Add(ScoreManager.Instance.currentScore - before);
            game.Run("wait 0.1");
        }
        Kill(npc.personPerfab);
        Kill(npc.personPerfab);
        Kill(npc.skelentonNurseDiscoPrefab);
        Kill(npc.personPerfab);
        Assert.True(game.WaitFor(() => !FenzyBonus.Instance.IsActivated, 11));
        Kill(npc.personPerfab);
        // Humans cost 5, then 10. The disco nurse gives 1 and starts the frenzy, during which a
        // human costs nothing. Afterwards a human costs 15, so the kill during the frenzy did not
        // raise the step.
        Assert.Equal(new[] { -5, -10, 1, 0, -15 }, earned);
    }
}
