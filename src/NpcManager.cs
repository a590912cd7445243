/*
 * Spawns NPC prefabs on a fixed-step timer, tracks each instance as living or escaping, and
 * forwards deaths and escapes to ScoreManager. FixedUpdate drives ContinueSpawning, which asks
 * SpawnLogic for a rate, a cap and a prefab. Spawn then picks a spawn point that has rested for a
 * second and sets up the new character. Characters report back through NpcStartedDying,
 * NpcStartedEscaping, NpcEscaped and NpcDied, which move them between the two sets or destroy
 * them. A stack of slowness factors is multiplied into one value that is pushed to living NPCs and
 * given to each new one, and GameReseted returns all of this state to its start.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BloodParticleManager))]
[RequireComponent(typeof(ScoreManager))]
public class NpcManager : MonoBehaviour
{
    /// <summary>
    /// Seconds a spawn point must rest after a spawn before Spawn(prefab) prefers it again.
    /// </summary>
    private const float spawnPointCoolOffTime = 1.0f;

    /// <summary>
    /// Time.time of the last timed spawn. It is zero after a reset, which ContinueSpawning treats
    /// as permission to spawn at once.
    /// </summary>
    private float lastSpawnTime;

    public Camera mainCamera;
    public Transform[] carRoutePoints;
    public BloodParticleManager bloodParticleManager;
    public ScoreManager scoreManager;
    public Canvas canvas;
    public ObjectManager objectManager;
    public ElectricLineManager electricLineManager;

    public GameObject dontShootHumanLabel;

    [Header("Enemy Prefabs")]
    public GameObject skelentonNursePrefab;
    public GameObject skelentonMelePrefab;
    public GameObject personPerfab;
    public GameObject skelentonFirePrefab;
    public GameObject skelentonFireMelePrefab;
    public GameObject zapperPrefab;
    public GameObject skelentonRedButton;
    public GameObject liftCarPrefab;
    public GameObject skelentonFireReactorPrefab;
    public GameObject skelentonNurseDiscoPrefab;

    private SpawnLogic spawnLogic = new SpawnLogic();
    /// <summary>
    /// Characters that are alive and not escaping. Only these count toward the NPC limit and
    /// receive slowness updates.
    /// </summary>
    private HashSet<GameCharacter> livingNpc = new HashSet<GameCharacter>();
    /// <summary>
    /// Characters that have started escaping. They are outside the limit, and
    /// KillMonstersWithinRadius hits them only when includeEscaping is set.
    /// </summary>
    private HashSet<GameCharacter> escapingNpc = new HashSet<GameCharacter>();
    /// <summary>
    /// Scratch buffer reused by Spawn(prefab) to collect rested spawn points, filled from index 0
    /// on each call.
    /// </summary>
    private WaypointBehavior[] cooledSpawnPoints = new WaypointBehavior[4];

    /// <summary>
    /// Running counter used only to give each spawned object a distinct name. GameReseted does not
    /// reset it.
    /// </summary>
    private int count;

    private static NpcManager _instance;

    /// <summary>
    /// Product of all entries in slownessRequests, or 1 when there are none.
    /// </summary>
    private float slowness = 1;
    /// <summary>
    /// Stack of slowness factors: SetSlowness pushes one and RestoreSlowness pops the most recent.
    /// </summary>
    private List<float> slownessRequests = new List<float>();

    /// <summary>
    /// Keeps the don't-shoot label attached to only the first human spawned in a game.
    /// </summary>
    private bool everSpawnHuman = false;

    public WaypointBehavior[] spawnPoints = new WaypointBehavior[4];

    public event EventHandler<NpcPositionEventArgs> NpcReachedFinalWaypoint;

    public static NpcManager Instance
    {
        get
        {
            // Looks up the scene object named "NpcManager" on first use and caches its component.
            if (_instance == null)
            {
                _instance =
                    GameObject.Find("NpcManager").GetComponent<NpcManager>();
            }

            return _instance;
        }
    }

    public SpawnLogic SpawnLogic
    {
        get
        {
            return this.spawnLogic;
        }
    }

    public float GameTime
    {
        get
        {
            // Seconds since the game clock started. The SpawnLogic curves are evaluated against
            // this value.
            return Time.time - GameManager.Instance.gameClockStartTime;
        }
    }

    public float SpeedMultiplier
    {
        get
        {
            // Challenge indexes 0 and 1 use the easy speed curve. ContinueSpawning makes the same
            // split for the NPC limit.
            if (ChallengeManager.Instance.CurrentChallengeIndex <= 1)
            {
                return this.SpawnLogic.CalculateSpeedMultiplierEasy(this.GameTime);
            }

            return this.SpawnLogic.CalculateSpeedMultiplier(this.GameTime);
        }
    }

    public float SpawnRate
    {
        get
        {
            return this.SpawnLogic.CalculateSpawnRate(this.GameTime);
        }
    }

    /// <summary>
    /// The character stays in the scene. It is only dropped from tracking, so it stops counting and
    /// is out of later area kills. Destruction waits for NpcDied.
    /// </summary>
    public void NpcStartedDying(GameCharacter sender, KillType killType, GameObject killer = null)
    {
        if (this.livingNpc.Contains(sender))
        {
            this.livingNpc.Remove(sender);
        }

        if (this.escapingNpc.Contains(sender))
        {
            this.escapingNpc.Remove(sender);
        }

        this.scoreManager.NpcStartedDying(sender, killType, killer);
    }

    public void NpcDied(GameCharacter sender)
    {
        this.DestroyNpc(sender);
    }

    /// <summary>
    /// Moves the character from the living set to the escaping set, so it no longer counts toward
    /// the spawn limit.
    /// </summary>
    public void NpcStartedEscaping(GameCharacter sender)
    {
        this.livingNpc.Remove(sender);
        this.escapingNpc.Add(sender);

        this.scoreManager.NpcStartedEscaping(sender);
    }

    public void NpcReachedFinalWaypoint_Internal(GameCharacter sender)
    {
        this.OnNpcReachedFinalWaypoint(new NpcPositionEventArgs(sender.transform.position));
    }

    /// <summary>
    /// Scores the escape at the character's position before the object is destroyed.
    /// </summary>
    public void NpcEscaped(bool isHuman, GameCharacter sender)
    {
        this.scoreManager.NpcEscaped(isHuman, sender.transform.position);

        this.DestroyNpc(sender);
    }

    /// <summary>
    /// Removes the character from whichever set holds it and destroys its GameObject. An untracked
    /// character is still destroyed.
    /// </summary>
    public void DestroyNpc(GameCharacter sender)
    {
        if (this.livingNpc.Contains(sender))
        {
            this.livingNpc.Remove(sender);
        }

        if (this.escapingNpc.Contains(sender))
        {
            this.escapingNpc.Remove(sender);
        }

        GameObject.Destroy(sender.gameObject);
    }

    public void GameReseted()
    {
        // Iterates over copies because DestroyNpc removes entries from the sets being walked.
        foreach (var npc in this.livingNpc.ToArray())
        {
            this.DestroyNpc(npc);
        }

        foreach (GameCharacter npc in this.escapingNpc.ToArray())
        {
            this.DestroyNpc(npc);
        }

        this.escapingNpc.Clear();
        this.livingNpc.Clear();
        this.spawnLogic.ResetForNewGame();
        // Zero lets ContinueSpawning spawn on its next step without waiting an interval.
        this.lastSpawnTime = 0;
        this.everSpawnHuman = false;
        // Slowness and its stack go back to neutral. No living NPC remains to receive the change.
        this.slowness = 1;
        this.slownessRequests.Clear();
    }

    public void GameStarted(GameStartedEvent gameStartedEvent)
    {

    }

    private void Start()
    {
        // SpawnLogic holds its own prefab references, so they are copied in before
        // ResetForNewGame.
        this.spawnLogic.skelentonMelePrefab = this.skelentonMelePrefab;
        this.spawnLogic.skelentonNursePrefab = this.skelentonNursePrefab;
        this.spawnLogic.personPerfab = this.personPerfab;
        this.spawnLogic.skelentonFirePrefab = this.skelentonFirePrefab;
        this.spawnLogic.skelentonFireMelePrefab = this.skelentonFireMelePrefab;
        this.spawnLogic.zapperPrefab = this.zapperPrefab;
        this.spawnLogic.skelentonRedButton = this.skelentonRedButton;
        this.spawnLogic.skelentonFireReactorPrefab = this.skelentonFireReactorPrefab;
        this.spawnLogic.skelentonNurseDiscoPrefab = this.skelentonNurseDiscoPrefab;

        this.spawnLogic.ResetForNewGame();

        // These assignments edit the components on the prefab assets, so every later Instantiate
        // of those prefabs carries the scene references.
        SkelentonFireBehaviour skelentonFireBehaviour = this.skelentonFirePrefab.GetComponent<SkelentonFireBehaviour>();
        skelentonFireBehaviour.mainCamera = this.mainCamera;
        skelentonFireBehaviour.canvas = this.canvas.gameObject;
        skelentonFireBehaviour.scoreManager = this.scoreManager;
        skelentonFireBehaviour.objectManager = this.objectManager;

        Zapper zapper = this.zapperPrefab.GetComponent<Zapper>();
        zapper.electricLineManager = this.electricLineManager;
    }

    private void FixedUpdate()
    {
        this.ContinueSpawning();
    }

    /// <summary>
    /// Runs the action on living NPCs only. The action must not add or remove living NPCs, because
    /// changing a HashSet during foreach throws.
    /// </summary>
    public void ForEachLivingNpc(Action<GameCharacter> action)
    {
        foreach (var character in this.livingNpc)
        {
            action(character);
        }
    }

    /// <summary>
    /// Kills non-human characters whose distance to location is at most radius, pushing each one in
    /// the direction away from location.
    /// </summary>
    public void KillMonstersWithinRadius(
        Vector3 location,
        float radius,
        KillType killType,
        bool includeEscaping = false)
    {
        List<GameCharacter> monsters = new List<GameCharacter>();

        // Targets are collected first and killed afterwards, so Kill never runs while the sets are
        // being enumerated.
        foreach (var livingMonster in this.livingNpc)
        {
            if (livingMonster.isHuman)
            {
                continue;
            }

            Vector3 distance = livingMonster.transform.position - location;

            // A character exactly radius away is still hit, because only larger distances are
            // skipped. Example: with radius 15, a character at distance 15 is killed.
            if (distance.magnitude > radius)
            {
                continue;
            }

            monsters.Add(livingMonster);
        }

        if (includeEscaping)
        {
            foreach (var escaptingMonster in this.escapingNpc)
            {
                if (escaptingMonster.isHuman)
                {
                    continue;
                }

                Vector3 distance = escaptingMonster.transform.position - location;

                if (distance.magnitude > radius)
                {
                    continue;
                }

                monsters.Add(escaptingMonster);
            }
        }

        foreach (var monster in monsters)
        {
            // The direction is the unit vector from location to the monster. A monster standing
            // exactly at location gets a zero vector.
            monster.Kill((monster.transform.position - location).normalized, monster.transform.position, killType);
        }
    }

    public void SpawnLiftCar()
    {
        // Uses spawn point 1 directly and bypasses the rest check, although Spawn still stamps
        // that point's last spawn time.
        this.Spawn(this.liftCarPrefab, this.spawnPoints[1]);
    }

    /// <summary>
    /// Factors multiply. Example: SetSlowness(0.3) then SetSlowness(0.5) gives 0.15, and one
    /// RestoreSlowness brings it back to 0.3.
    /// </summary>
    public void SetSlowness(float value)
    {
        this.slownessRequests.Add(value);
        this.UpdateSlowness();
    }

    public void RestoreSlowness()
    {
        // Popping removes the latest request whatever its value, so SetSlowness and
        // RestoreSlowness calls must nest. A restore on an empty stack does nothing.
        if (this.slownessRequests.Count > 0)
        {
            this.slownessRequests.RemoveAt(this.slownessRequests.Count - 1);
            this.UpdateSlowness();
        }
    }

    private void ContinueSpawning()
    {
		// In test mode, spawning runs only when spawnOnTest is set.
		if(GameManager.Instance.testMode && !GameManager.Instance.spawnOnTest)
			return;
		
        float gameTime = Time.time - GameManager.Instance.gameClockStartTime;
        // While the frenzy bonus is active, the rate is 5 per second (a 0.2 s interval) and the
        // cap is 30. Otherwise SpawnLogic supplies both, using the easy cap for challenge index 1
        // or lower.
        float spawnRate = !FenzyBonus.Instance.IsActivated ? this.SpawnRate : 5f;
        float spawnInterval = 1.0f / spawnRate;
        float npcLimit = !FenzyBonus.Instance.IsActivated ? ChallengeManager.Instance.CurrentChallengeIndex > 1 ? this.spawnLogic.CalculateNpcLimit(gameTime) : this.spawnLogic.CalculateNpcLimitEasy(gameTime) : 30;
        // Only living NPCs count, so escaping ones do not hold back spawns.
        bool withinNpcLimit = this.livingNpc.Count < npcLimit;
        // Example: a rate of 0.5 gives a 2 s interval, so with lastSpawnTime at 10 the next spawn
        // can happen at 12 if the count is under the cap.
        bool intervalAllow =
            withinNpcLimit && (Time.time - this.lastSpawnTime >= spawnInterval || this.lastSpawnTime == 0);

        if (!intervalAllow)
        {
            return;
        }

        GameObject prefabToSpawn = this.spawnLogic.GetPrefabForSpawning(gameTime);

        // A null prefab skips this step without updating lastSpawnTime, so SpawnLogic is asked
        // again on the next fixed step.
        if (prefabToSpawn == null)
        {
            return;
        }

        Spawn(prefabToSpawn);

        this.lastSpawnTime = Time.time;
    }

    private void Spawn(GameObject prefab)
    {
        WaypointBehavior spawnPoint;

        int cooledSpawnPointCount = 0;

        // Collects points idle for longer than spawnPointCoolOffTime. Example: at time 10 with
        // last spawns at 9.5, 8.0, 9.9 and 7.0, points 1 and 3 qualify and one of them is chosen
        // at random.
        for (int i = 0; i < this.spawnPoints.Length; i++)
        {
            if ((Time.time - this.spawnPoints[i].lastSpawnTime) > spawnPointCoolOffTime)
            {
                this.cooledSpawnPoints[cooledSpawnPointCount] = this.spawnPoints[i];
                cooledSpawnPointCount++;
            }
        }

        // When every point has spawned within the last second, any point may be chosen.
        if (cooledSpawnPointCount == 0)
        {
            spawnPoint = this.spawnPoints[UnityEngine.Random.Range(0, this.spawnPoints.Length)];
        }
        else
        {
            spawnPoint = this.cooledSpawnPoints[UnityEngine.Random.Range(0, cooledSpawnPointCount)];
        }
        
        Spawn(prefab, spawnPoint);
    }

    private void Spawn(GameObject prefab, WaypointBehavior spawnPoint)
    {
        GameObject npc =
            Instantiate(prefab);

        npc.transform.position = spawnPoint.transform.position;
        // Names are "Npc." followed by the counter, e.g. Npc.0, Npc.1.
        npc.name = "Npc." + this.count;
        this.count++;

        GameCharacter character = npc.GetComponent<GameCharacter>();
        // New characters start at the current combined slowness so they match the ones already
        // living.
        character.Slowness = this.slowness;

        EnemyBehaviour enemyBehaviour = character as EnemyBehaviour;

        // Only EnemyBehaviour characters get a starting waypoint, picked at random from the spawn
        // point's successors.
        if (enemyBehaviour != null)
        {
            enemyBehaviour.nextWaypoint =
                spawnPoint.nextWayPoints[UnityEngine.Random.Range(0, spawnPoint.nextWayPoints.Length)];
        }

        // Shows the don't-shoot label on the first human of the game and makes it follow that
        // human.
        if (character.isHuman && !this.everSpawnHuman)
        {
            this.dontShootHumanLabel.SetActive(true);
            this.dontShootHumanLabel.GetComponent<DontShootHumanLabelBehaviour>().FollowingTarget = character;
            this.everSpawnHuman = true;
        }

        if (prefab == this.liftCarPrefab)
        {
            character.GetComponent<CarMovementEngine>().SetDestination(this.carRoutePoints, 1);
        }

        // Stamps the point so Spawn(prefab) passes it over for the next second.
        spawnPoint.lastSpawnTime = Time.time;

        this.livingNpc.Add(character);
    }
    /// <summary>
    /// Recomputes the product from the whole stack, then pushes it to each living NPC. Escaping
    /// NPCs keep their old value.
    /// </summary>
    private void UpdateSlowness()
    {
        this.slowness = 1;

        foreach (float slownessRequest in this.slownessRequests)
        {
            this.slowness *= slownessRequest;
        }

        foreach (var livingCharacter in this.livingNpc)
        {
            livingCharacter.Slowness = this.slowness;
        }
    }

    protected virtual void OnNpcReachedFinalWaypoint(NpcPositionEventArgs e)
    {
        // Copies the delegate before the null check, so an unsubscribe between the check and the
        // call cannot leave it null.
        EventHandler<NpcPositionEventArgs> handler = this.NpcReachedFinalWaypoint;
        if (handler != null) handler(this, e);
    }
}
