/*
 * Holds the fixed list of challenges, the index of the current one and the player's best score
 * and time, all kept in PlayerPrefs. At the end of a round
 * CheckChallengeCompletionAndRegisterHighScore checks the current challenge against the final
 * score by the same rules as SocialSystem, moves on to the next one when it is completed, and
 * raises the bests that were beaten.
 */
using System;
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
    private static ChallengeManager _instance;

    private readonly Challenge[] challenges =
    {
        new Challenge {Id = "YOUR_CHALLENGE_1_ACHIEVEMENT_ID", ChallengeType = ChallengeType.BeatScore, Value = 10, CoinReward = 10},
        new Challenge {Id = "YOUR_CHALLENGE_2_ACHIEVEMENT_ID", ChallengeType = ChallengeType.BeatTime, Value = 60, CoinReward = 15},
        new Challenge {Id = "YOUR_CHALLENGE_3_ACHIEVEMENT_ID", ChallengeType = ChallengeType.RescureHuman, Value = 3, CoinReward = 20},
        new Challenge {Id = "YOUR_CHALLENGE_4_ACHIEVEMENT_ID", ChallengeType = ChallengeType.BeatScore, Value = 30, CoinReward = 25},
        new Challenge {Id = "YOUR_CHALLENGE_5_ACHIEVEMENT_ID", ChallengeType = ChallengeType.BeatTime, Value = 120, CoinReward = 30},
        new Challenge {Id = "YOUR_CHALLENGE_6_ACHIEVEMENT_ID", ChallengeType = ChallengeType.BeatOwnScore, CoinReward = 40},
        new Challenge {Id = "YOUR_CHALLENGE_7_ACHIEVEMENT_ID", ChallengeType = ChallengeType.BeatOwnTime, CoinReward = 50}
    };

    public static ChallengeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("ChallengeManager").GetComponent<ChallengeManager>();
            }

            return _instance;
        }
    }

    public int CurrentChallengeIndex
    {
        get { return PlayerPrefs.GetInt("CurrentChallengeIndex", 0); }
        private set { PlayerPrefs.SetInt("CurrentChallengeIndex", value); }
    }

    /// <summary>
    /// Null once every challenge is completed.
    /// </summary>
    public Challenge CurrentChallenge
    {
        get
        {
            var index = this.CurrentChallengeIndex;
            return index < this.challenges.Length ? this.challenges[index] : null;
        }
    }

    public int HighScore
    {
        get { return PlayerPrefs.GetInt("HighScore", 0); }
        private set { PlayerPrefs.SetInt("HighScore", value); }
    }

    public float HighTime
    {
        get { return PlayerPrefs.GetFloat("HighTime", 0f); }
        private set { PlayerPrefs.SetFloat("HighTime", value); }
    }

    /// <summary>
    /// Returns the challenge completed by this round, or null. The own-best challenges compare
    /// with the bests as they stood before this round.
    /// </summary>
    public Challenge CheckChallengeCompletionAndRegisterHighScore()
    {
        var finalScore = ScoreManager.Instance.CalculateFinalScore();
        var challenge = this.CurrentChallenge;
        var isCompleted = false;

        if (challenge != null)
        {
            switch (challenge.ChallengeType)
            {
                case ChallengeType.BeatScore:
                    isCompleted = finalScore.TotalScore >= challenge.Value;
                    break;
                case ChallengeType.BeatTime:
                    isCompleted = finalScore.TotalTime.TotalSeconds >= challenge.Value;
                    break;
                case ChallengeType.BeatOwnScore:
                    isCompleted = finalScore.TotalScore >= this.HighScore;
                    break;
                case ChallengeType.BeatOwnTime:
                    isCompleted = finalScore.TotalTime.TotalSeconds >= this.HighTime;
                    break;
                case ChallengeType.RescureHuman:
                    isCompleted = finalScore.PeopleRescued >= challenge.Value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        if (isCompleted)
        {
            this.CurrentChallengeIndex++;
        }

        if (finalScore.TotalScore > this.HighScore)
        {
            this.HighScore = finalScore.TotalScore;
        }

        if (finalScore.TotalTime.TotalSeconds > this.HighTime)
        {
            this.HighTime = (float)finalScore.TotalTime.TotalSeconds;
        }

        PlayerPrefs.Save();

        return isCompleted ? challenge : null;
    }
}
