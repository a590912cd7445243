/*
 * Keeps up to two landmines, left and right, for the current game and draws them from the Landmine
 * inventory count. On game start it clears old mines, places the left one at once and the right
 * one half a second later. When an NPC reaches its final waypoint, an armed mine in reach
 * explodes, one inventory mine is deducted and saved, and a replacement spawns on that side while
 * the per-game count lasts. New mines grow in while kinematic and are armed only when their spawn
 * animation ends.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// LandmineSystem Singleton class	
/// </summary>	
public class LandmineSystem : MonoBehaviour
{
    static LandmineSystem _instance;
    Landmine leftMine = null;
    Landmine rightMine = null;

    public GameObject landMinePrefab;
    public AudioSource audioSource;
    public AudioClip pocAudioClip;
    public int minesForThisGame;
    /// <summary>
    /// Distance from an NPC to a mine, measured in 3D, at or under which the mine fires.
    /// </summary>
    [Range(0, 20)]
    public float stepDist = 10;

    private Vector3 leftMineSpawnPoint = new Vector3(7.45f, 6.07f, -12.3f);
    private Vector3 rightMineSpawnPoint = new Vector3(-11.69f, 6.07f, -12.3f);

    public bool LeftLandmineExists
    {
        get { return leftMine != null; }
    }

    public bool RightLandmineExists
    {
        get { return rightMine != null; }
    }

    public static LandmineSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("LandmineSystem").GetComponent<LandmineSystem>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Uses else-if, so one NPC arrival explodes at most one mine even if both are in reach.
    /// </summary>
    private void NpcManager_NpcReachedFinalWaypoint(object sender, NpcPositionEventArgs e)
    {
        if (CheckIfNpcSteppedOnLandmine(leftMine, e.Location))
        {
            leftMine = null;
            //Deduct landmine from inventory
            InventorySystem.Instance.Deduct(ItemId.Landmine, 1);
            InventorySystem.Instance.Save();
            // minesForThisGame was already lowered for each mine placed. With an inventory of 3
            // the game places left, right and one replacement, then no more.
            if (minesForThisGame > 0)
            {
                leftMine = SpawnMine(leftMineSpawnPoint);
            }
        }
        else if (CheckIfNpcSteppedOnLandmine(rightMine, e.Location))
        {
            rightMine = null;
            //Deduct landmine from inventory
            InventorySystem.Instance.Deduct(ItemId.Landmine, 1);
            InventorySystem.Instance.Save();
            if (minesForThisGame > 0)
            {
                rightMine = SpawnMine(rightMineSpawnPoint);
            }
        }
    }

    private void GameManager_GameStarted(object sender, EventArgs e)
    {
        minesForThisGame = InventorySystem.Instance.ReadValue(ItemId.Landmine);
        //Run the coroutene
        StopAllCoroutines();
        StartCoroutine(GameStartedCoroutine());
    }

    private void Awake()
    {
        GameManager.Instance.GameStarted += GameManager_GameStarted;
        NpcManager.Instance.NpcReachedFinalWaypoint += NpcManager_NpcReachedFinalWaypoint;
    }

    private IEnumerator GameStartedCoroutine()
    {
        //Delete all mines
        if (leftMine != null)
        {
            DestroyMine(leftMine);
            leftMine = null;
        }
        if (rightMine != null)
        {
            DestroyMine(rightMine);
            rightMine = null;
        }

        if (minesForThisGame > 0)
            leftMine = SpawnMine(leftMineSpawnPoint);

        //Wait 0.5s
        var gameId = GameManager.Instance.CurrentGameId;
        yield return new WaitForSeconds(0.5f);
        if (gameId != GameManager.Instance.CurrentGameId)
        {
            yield break;
        }

        //Spawn second mine (if any)
        if (minesForThisGame > 0)
            rightMine = SpawnMine(rightMineSpawnPoint);
    }

    /// <summary>
    /// Kinematic mines are still in their spawn animation and cannot be stepped on. An armed mine
    /// in range is exploded here, before the caller clears its slot.
    /// </summary>
    private bool CheckIfNpcSteppedOnLandmine(Landmine mine, Vector3 npcLocation)
    {
        if (mine != null && !mine.GetComponent<Rigidbody>().isKinematic)
        {
            if ((npcLocation - mine.transform.position).magnitude <= stepDist)
            {
                mine.Explode();
                return true;
            }
        }
        return false;
    }

    private Landmine SpawnMine(Vector3 atPosition)
    {
        var inst = Instantiate(landMinePrefab);
        inst.transform.localScale = Vector3.zero;
        StartCoroutine(SpawnMineCoroutine(inst, atPosition));

        // The per-game count drops when a mine is placed, not when it explodes; the inventory
        // itself is deducted only on explosion.
        minesForThisGame--;
        return inst.GetComponent<Landmine>();
    }

    private void DestroyMine(Landmine inst)
    {
        Destroy(inst.gameObject);
    }

    private IEnumerator SpawnMineCoroutine(GameObject inst, Vector3 atPosition)
    {
        //Wait a little
        yield return new WaitForSeconds(1f);

        // Unity's == reports a destroyed object as null, so this stops if the mine was removed
        // during the one-second wait.
        if (inst == null)
        {
            yield break;
        }

        inst.GetComponent<Rigidbody>().isKinematic = true;

        // Places the mine 10 units above its spawn point with a 15 degree tilt and a random yaw
        // between -15 and 15 degrees.
        inst.transform.position = new Vector3(0, 10, 0) + atPosition;
        inst.transform.rotation = Quaternion.identity;
        inst.transform.Rotate(new Vector3(15, UnityEngine.Random.Range(-15f, 15f), 0));

        audioSource.PlayOneShot(pocAudioClip);

        //Size it up nicely
        float duration = 0.35f;
        float startTime = Time.time;
        float endTime = startTime + duration;
        while (Time.time < endTime)
        {
            if (inst == null)
            {
                yield break;
            }
            var t = ((Time.time - startTime) / duration);
            // t runs from 0 to 1 over 0.35 s, and LerpUnclamped lets the scale follow
            // Helper.Outback even where its value leaves that range.
            inst.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, Helper.Outback(t));
            yield return null;
        }

        if (inst == null)
        {
            yield break;
        }
        inst.transform.localScale = Vector3.one;
        // Snaps to full size and turns physics back on, which also arms the mine for
        // CheckIfNpcSteppedOnLandmine.
        inst.GetComponent<Rigidbody>().isKinematic = false;
    }
}
