/*
 * Plain data for one challenge: its id, kind, target value and coin reward.
 */
using UnityEngine;

public class Challenge
{
    public string Id { get; set; }

    public ChallengeType ChallengeType { get; set; }

    public float Value { get; set; }

    public int CoinReward { get; set; }
}
