/*
 * Decides how fast, how many and which units come out of the lab as a round goes on. Rates, limits
 * and speed grow with the game time up to their caps, with gentler easy variants. The unit to
 * spawn is a bonus carrier (red button, reactor, disco, in turn) when the next bonus time has come
 * and no bonus is running, otherwise now and then a human from 10 s, otherwise a monster among
 * those unlocked so far.
 */
using UnityEngine;

public class SpawnLogic
{
    private const float firstBonusTime = 20f;
    private const float bonusInterval = 30f;
    private const float bonusDelayAfterPerformed = 20f;

    private float nextBonusTime = firstBonusTime;
    private int bonusIndex;
    private float lastGameTime;

    public GameObject skelentonNursePrefab;
    public GameObject skelentonMelePrefab;
    public GameObject personPerfab;
    public GameObject skelentonFirePrefab;
    public GameObject skelentonFireMelePrefab;
    public GameObject zapperPrefab;
    public GameObject skelentonRedButton;
    public GameObject skelentonFireReactorPrefab;
    public GameObject skelentonNurseDiscoPrefab;

    /// <summary>
    /// Spawns per second: 0.5 at the start, 1 at 30 s, capped at 2 from 90 s.
    /// </summary>
    public float CalculateSpawnRate(float gameTime)
    {
        return Mathf.Min(0.5f + gameTime / 60f, 2f);
    }

    public float CalculateNpcLimit(float gameTime)
    {
        return Mathf.Min(4f + gameTime / 10f, 20f);
    }

    public float CalculateNpcLimitEasy(float gameTime)
    {
        return Mathf.Min(3f + gameTime / 20f, 12f);
    }

    public float CalculateSpeedMultiplier(float gameTime)
    {
        return Mathf.Min(1f + gameTime / 120f, 2f);
    }

    public float CalculateSpeedMultiplierEasy(float gameTime)
    {
        return Mathf.Min(1f + gameTime / 240f, 1.5f);
    }

    public GameObject GetPrefabForSpawning(float gameTime)
    {
        this.lastGameTime = gameTime;

        if (gameTime >= this.nextBonusTime && !BonusManager.Instance.IsBonusBeingPerformed)
        {
            var bonusPrefabs = new[] { this.skelentonRedButton, this.skelentonFireReactorPrefab, this.skelentonNurseDiscoPrefab };
            this.nextBonusTime += bonusInterval;
            return bonusPrefabs[this.bonusIndex++ % bonusPrefabs.Length];
        }

        // One spawn in five is a human once 10 s have passed.
        if (gameTime >= 10f && Random.Range(0, 5) == 0)
        {
            return this.personPerfab;
        }

        // Nurse and melee from the start, fire from 30 s, fire melee from 45 s, zapper from 60 s.
        var monsterPrefabs = new[] { this.skelentonNursePrefab, this.skelentonMelePrefab, this.skelentonFirePrefab, this.skelentonFireMelePrefab, this.zapperPrefab };
        int unlocked = gameTime >= 60f ? 5 : gameTime >= 45f ? 4 : gameTime >= 30f ? 3 : 2;
        return monsterPrefabs[Random.Range(0, unlocked)];
    }

    /// <summary>
    /// The next bonus comes 20 s after the last game time seen by GetPrefabForSpawning.
    /// </summary>
    public void BonusPerformed()
    {
        this.nextBonusTime = this.lastGameTime + bonusDelayAfterPerformed;
    }

    public void ResetForNewGame()
    {
        this.nextBonusTime = firstBonusTime;
        this.bonusIndex = 0;
        this.lastGameTime = 0f;
    }
}
