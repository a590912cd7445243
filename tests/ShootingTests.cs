/*
 * Checks arrow shooting and scoring: tap aiming, combo chains from quick kills, blasts on the
 * fifth and sixth chained kills, the long-shot distance and misses. Monster spawns melee skeletons
 * at chosen points. Hit kills one monster directly and returns the score it added.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShootingTests
{
    static int Score => ScoreManager.Instance.currentScore;

    static List<GameCharacter> Living()
    {
        var all = new List<GameCharacter>();
        NpcManager.Instance.ForEachLivingNpc(all.Add);
        return all;
    }

    static EnemyBehaviour Monster(float x, float y, float z)
    {
        var monster = Object.Instantiate(NpcManager.Instance.skelentonMelePrefab).GetComponent<EnemyBehaviour>();
        monster.transform.position = new Vector3(x, y, z);
        return monster;
    }

    static int Hit(EnemyBehaviour monster)
    {
        int before = Score;
        monster.ArrowHit(monster.transform.position, Vector3.forward);
        return Score - before;
    }

    static void AssertArrowsPooled()
    {
        // Exactly five arrow objects exist, and all are inactive once shots finish.
        var arrows = EngineHost.SceneObjects.Where(g => g.name.StartsWith("Arrow.")).ToList();
        Assert.Equal(5, arrows.Count);
        Assert.All(arrows, a => Assert.False(a.activeSelf));
    }

    [Fact]
    public void ATapShootsTheMonsterThereForAPointAndALongShot()
    {
        using var game = new Game();
        game.Run("click PlayButton");
        GameCharacter monster = null;
        Assert.True(game.WaitFor(() => (monster = Living().FirstOrDefault()) != null, 2));

        game.Shoot(monster);

        Assert.True(game.WaitFor(() => monster.IsDead, 2));
        Assert.Equal("1", game.Text("ScoreLabel"));
        Assert.Equal(1, ScoreManager.Instance.longDistanceShotCount);
        AssertArrowsPooled();
    }

    [Theory]
    [InlineData("1.4 1.2 1.2 1.1", "1 1 2 3 1")] // 1.3 s for the second and third kill, then 1 s
    public void QuickKillsChainCombos(string gaps, string points)
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        // The leading "0" means the first kill has no wait. The row gives 1 1 2 3 1: the 1.4 s gap
        // lets the chain lapse, the two 1.2 s gaps chain to 2 and 3, and the 1.1 s gap breaks it
        // again.
        var waits = ("0 " + gaps).Split(' ');
        var earned = new List<int>();
        for (int i = 0; i < waits.Length; i++)
        {
            if (waits[i] != "0") game.Run("wait " + waits[i]);
            // Monsters are spaced 40 apart on x at z 200.
            earned.Add(Hit(Monster(40 * i - 100, 0, 200)));
        }
        Assert.Equal(points, string.Join(" ", earned));
    }

    [Fact]
    public void FifthAndSixthChainedKillsBlastMonstersNearby()
    {
        using var game = new Game();
        game.Run("click PlayButton");
        List<GameCharacter> near = null;
        Assert.True(game.WaitFor(() => (near = Living()).Count >= 2, 5));
        near[0].transform.position = new Vector3(-50, 0, -100);
        near[1].transform.position = new Vector3(-22, 0, -100);
        for (int i = 0; i < 4; i++) Hit(Monster(40 * i - 100, 0, 200));

        // The fifth chained kill at x -40 scores 7 plus 1 for near[0], which is 10 away at x -50.
        // near[1], 18 away at x -22, survives.
        Assert.Equal(7 + 1, Hit(Monster(-40, 0, -100)));
        Assert.True(near[0].IsDead);
        Assert.False(near[1].IsDead);

        // The sixth kill at x -5 scores 10 and takes out near[1] within 0.5 s. That kill adds 1 to
        // the total before the next hit scores 2.
        Assert.Equal(10, Hit(Monster(-5, 0, -100)));
        game.Run("wait 0.5");
        Assert.True(near[1].IsDead);
        Assert.Equal(2, Hit(Monster(0, 0, 200)));
        Assert.Equal(1 + 2 + 3 + 5 + 8 + 10 + 1 + 2, Score);
    }

    [Theory]
    [InlineData(60f, 0)]
    [InlineData(60.5f, 1)]
    public void OnlyKillsFartherThan60AreLongShots(float distance, int longShots)
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        // With the monster at z 35 - distance, 60 gives z -25 and 60.5 gives z -25.5. Only the
        // second counts as a long shot.
        Hit(Monster(0, 4, 35 - distance));
        Assert.Equal(longShots, ScoreManager.Instance.longDistanceShotCount);
    }

    [Fact]
    public void AMissEndsTheCombo()
    {
        using var game = new Game();
        game.Run("click PlayButton", "wait 0.5");
        Hit(Monster(-50, 0, 200));
        var ground = GameManager.Instance.mainCamera.WorldToScreenPoint(new Vector3(0, 0, 20));
        // A tap on the ground at z 20 is a miss. After it the next kill scores 1 instead of
        // continuing the chain at 2.
        game.Run($"tap {(int)ground.x} {(int)ground.y}", "wait 0.4");
        Assert.Equal(1, Hit(Monster(50, 0, 200)));
        AssertArrowsPooled();
    }
}
