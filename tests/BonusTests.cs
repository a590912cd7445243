/*
 * Drives whole rounds through Game to check each bonus carrier: the red button and its lift car,
 * the reactor, the disco frenzy, and how they hold up after an escape or a reload. Most tests
 * begin with ShootCarrier, which moves the game clock to a bonus turn, waits for that turn's
 * carrier and shoots it until it dies. Living takes a snapshot of the scene's characters that are
 * not dead. The tests read and change shared singletons such as GameManager, BonusManager and
 * NpcManager directly, so each test builds its own Game and disposes it through using.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BonusTests
{
    [Fact]
    public void RedButtonBringsTheLiftCarThatElectrocutesMonstersThenLeaves()
    {
        using var game = new Game();
        ShootCarrier(game, 0);
        Assert.True(game.Shows("RedButton"));

        var hero = GameManager.Instance.hero.transform.position;
        GameCharacter nearest = null;
        // The assignment inside the lambda keeps the latest candidate in nearest, so after polling
        // it holds the monster closest to the hero that has started and is no longer just spawned.
        Assert.True(game.WaitFor(() => (nearest = Living().Where(c => !c.isHuman).OrderBy(c => (c.transform.position - hero).magnitude)
            .FirstOrDefault()) is EnemyBehaviour e && e.SpawnedAt > 0 && !e.IsJustSpawned, 5)); // SpawnedAt is 0 until Start

        // The short wait after the click leaves almost no time for anything other than the lift
        // car's shock to kill that monster.
        game.Run("click RedButton", "wait 0.05");

        Assert.True(nearest.IsDead);
        Assert.False(game.Shows("RedButton"));
        // Single throws unless the click produced exactly one living lift car.
        var car = Living().OfType<LiftCarBehaviour>().Single();
        // Unity's overloaded equality makes a destroyed car compare equal to null, so this waits
        // up to 40 seconds for the car to leave.
        Assert.True(game.WaitFor(() => car == null, 40));
        Assert.True(int.Parse(game.Text("ScoreLabel")) > 3);
        Assert.False(BonusManager.Instance.IsBonusBeingPerformed);
    }

    [Fact]
    public void RedButtonLeftAloneHidesAfter15SecondsAndEndsTheBonus()
    {
        using var game = new Game();
        ShootCarrier(game, 0);
        GameManager.Instance.testMode = true; // no escapes end the round meanwhile

        // The 14 s and 15.6 s checks bracket the 15-second limit: the button must still show just
        // before it and be gone just after.
        game.Run("wait 14");
        Assert.True(game.Shows("RedButton"));
        game.Run("wait 1.6");

        Assert.False(game.Shows("RedButton"));
        Assert.False(BonusManager.Instance.IsBonusBeingPerformed);
    }

    [Fact]
    public void ReactorSlowsTheUnitsThenBlastsTheMonstersNearIt()
    {
        using var game = new Game();
        ShootCarrier(game, 1);
        // Single throws unless exactly one reactor is in the scene.
        var reactor = EngineHost.SceneObjects.Select(g => g.GetComponent<ReactorBehaviour>()).Single(r => r != null);
        game.Run("wait 2.5");
        var monster = Living().First(c => !c.isHuman);
        // Moves the monster onto the reactor's x and z at ground height, so it should be inside
        // the blast.
        monster.transform.position = new Vector3(reactor.transform.position.x, 0, reactor.transform.position.z);
        // About 2.5 s after the reactor appears, every living unit must move with slowness 0.3.
        Assert.All(Living(), c => Assert.Equal(0.3f, c.GetComponent<MovementBehaviour>().slowness));

        Assert.True(game.WaitFor(() => reactor == null, 6));

        Assert.True(monster.IsDead);
        Assert.All(Living(), c => Assert.Equal(1f, c.GetComponent<MovementBehaviour>().slowness));
        Assert.False(BonusManager.Instance.IsBonusBeingPerformed);
    }

    [Fact]
    public void DiscoCarrierStartsTheFrenzyWhereATapFiresThreeArrows()
    {
        using var game = new Game();
        ShootCarrier(game, 2);
        Assert.True(FenzyBonus.Instance.IsActivated);
        int arrows = Arrows();

        // 240, 400 is the middle of the 480 by 800 screen that Game sets up.
        game.Run("tap 240 400");

        Assert.Equal(arrows + 3, Arrows());
    }

    [Fact]
    public void AfterADiscoCarrierEscapesTheNextBonusCarrierStillComes()
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        // Spawns a disco carrier right at LeftExit, so it escapes without being shot.
        Object.Instantiate(NpcManager.Instance.skelentonNurseDiscoPrefab).transform.position = GameObject.Find("LeftExit").transform.position;
        game.Run("wait 1.5");
        // Moving the clock start back 20 s reaches the first bonus turn, so a red-button carrier
        // has to follow even though the disco carrier got away.
        GameManager.Instance.gameClockStartTime -= 20;

        Assert.True(game.WaitFor(() => Living().OfType<EnemyBehaviour>().Any(c => c.redButtonReward), 5));
    }

    [Fact]
    public void TheLiftCarSetsOffFacingItsFirstTargetAndBrakesOnlyWhileSlowingFromItsLaunch()
    {
        using var game = new Game();
        GameManager.Instance.testMode = true; // no other units
        game.Run("click PlayButton", "wait 1");
        RedButton.Instance.ActivateReward(Vector3.zero);
        game.Run("click RedButton");
        var car = Living().OfType<LiftCarBehaviour>().Single();
        var npc = NpcManager.Instance;
        // The first leg runs from spawn point 1 to route point 1. A dot product above 0.99 allows
        // about 8 degrees between the car's forward direction and that leg.
        var way = (npc.carRoutePoints[1].position - npc.spawnPoints[1].transform.position).normalized;
        Assert.True(Vector3.Dot(car.transform.forward, way) > 0.99f);

        // Reads the private lastCarBreakPlay field by reflection, so renaming that field breaks
        // this test.
        var lastBrake = typeof(CarMovementEngine).GetField("lastCarBreakPlay", BindingFlags.NonPublic | BindingFlags.Instance);
        game.Run("wait 2"); // launched at 100, drag brings it down to its cruising 20 to 40
        var braked = lastBrake.GetValue(car.carEngineComponent);
        game.Run("wait 12");
        // Whatever the brake value was after the launch slowdown, it must stay the same through 12
        // s of cruising.
        Assert.Equal(braked, lastBrake.GetValue(car.carEngineComponent));
    }

    [Fact]
    public void AfterAResetDuringTheDiscoTheReactorStillTintsTheLevel()
    {
        using var game = new Game();
        GameManager.Instance.testMode = true; // no units but the carriers shot here
        game.Run("click PlayButton", "wait 0.5");
        // Kill spawns a carrier, waits 0.1 s so that it starts, then hits it directly with
        // ArrowHit.
        void Kill(GameObject prefab)
        {
            var carrier = Object.Instantiate(prefab).GetComponent<EnemyBehaviour>();
            game.Run("wait 0.1");
            carrier.ArrowHit(new Vector3(0, 4, 200), Vector3.forward);
        }
        Kill(NpcManager.Instance.skelentonNurseDiscoPrefab);
        // Pauses and reloads while the disco bonus is running.
        game.Run("wait 1", "click PauseButton", "wait 1", "click ReloadButton", "wait 1");
        Kill(NpcManager.Instance.skelentonFireReactorPrefab);
        game.Run("wait 1.5");

        // Exact float comparison with no tolerance: any change to the reactor tint breaks this
        // test.
        Assert.Equal(new Color(0.3764706f, 0.52156866f, 0.53333336f), GameObject.Find("Level").GetComponent<Renderer>().material.color);
    }

    /// <summary>
    /// Counts only active arrow objects, because pooled arrows stay in the scene while inactive.
    /// </summary>
    private static int Arrows() { return EngineHost.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<ArrowBehavior>() != null); }

    private static IEnumerable<GameCharacter> Living()
    {
        // ToList makes a snapshot, so later spawns or deaths do not change a result that has
        // already been taken.
        return EngineHost.SceneObjects.Select(g => g.GetComponent<GameCharacter>()).Where(c => c != null && !c.IsDead).ToList();
    }

    // Starts a round at bonus turn 0 (red button, 20 s), 1 (reactor, 50 s) or 2 (disco, 80 s) and shoots its carrier.
    private static void ShootCarrier(Game game, int turn)
    {
        game.Run("click PlayButton");
        game.WaitFor(() => game.State == "Playing");
        // Asks the spawn logic for the earlier turns' prefabs at 20, 50, … seconds. For turn 2 the
        // loop calls it with 20 and 50, and the clock is then moved back by 80.
        for (int i = 0; i < turn; i++) NpcManager.Instance.SpawnLogic.GetPrefabForSpawning(20 + 30 * i);
        GameManager.Instance.gameClockStartTime -= 20 + 30 * turn;
        EnemyBehaviour carrier = null;
        Assert.True(game.WaitFor(() => (carrier = Living().OfType<EnemyBehaviour>().FirstOrDefault(c => c.redButtonReward || c.reactorReward || c.discoReward)) != null
            && carrier.SpawnedAt > 0 && !carrier.IsJustSpawned, 5));
        // Makes at most three shots, each waiting up to 2 s, because a moving carrier can be
        // missed.
        for (int i = 0; i < 3 && !carrier.IsDead; i++)
        {
            game.Shoot(carrier);
            game.WaitFor(() => carrier.IsDead, 2);
        }
        Assert.True(carrier.IsDead);
    }
}
