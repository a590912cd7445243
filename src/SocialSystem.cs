/*
 * Signs the player in to Google Play Games at startup when social platforms are enabled, then
 * watches each game for completion of the current challenge. GameStarted captures the challenge
 * and the sign-in state, and Update checks the live final score every unpaused frame. A completed
 * challenge is reported once and cleared; GameEnded also clears it.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialSystem : MonoBehaviour
{
    private Challenge currentChallenge;
    private bool socialLocalUserAuthenticated;

    private static SocialSystem _instance;


    public static SocialSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                // Found lazily by name, so the scene needs an object called SocialSystem.
                _instance = GameObject.Find("SocialSystem").GetComponent<SocialSystem>();
            }

            return _instance;
        }
    }

    public void ShowLeaderboard()
    {
        Social.Active.ShowLeaderboardUI();
    }

    private void Start()
    {
        Debug.Log("SocialPlatformsEnabled: " + MyApplication.SocialPlatformsEnabled);
        if (!MyApplication.SocialPlatformsEnabled)
        {
            return;
        }

        var config = new PlayGamesClientConfiguration.Builder().RequireGooglePlus().Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = true;

        PlayGamesPlatform.Activate();
        
        Debug.Log("Authenticating social platform..");

        Social.localUser.Authenticate((bool isAuthenticated) =>
        {
            if (isAuthenticated)
            {
                Debug.Log("User name: " + Social.localUser.userName);
                Debug.Log("Authenticated: " + Social.localUser.authenticated);
            }
            else
            {
                Debug.Log("FAIL");
            }
        });

        // Game events are hooked only when social platforms are enabled; otherwise
        // currentChallenge stays null and Update does nothing.
        GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
        GameManager.Instance.GameEnded += GameManager_Instance_GameEnded;
    }

    void GameManager_Instance_GameStarted(object sender, EventArgs e)
    {
        // Sign-in state is captured once per game, so signing in mid-game takes effect from the
        // next game.
        socialLocalUserAuthenticated = Social.localUser.authenticated;
        currentChallenge = ChallengeManager.Instance.CurrentChallenge;
    }

    private void GameManager_Instance_GameEnded(object sender, GameEndedEventArgs e)
    {
        currentChallenge = null;
    }

    void Update()
    {
        if (currentChallenge == null
            || !socialLocalUserAuthenticated
            || Time.timeScale == 0
            || !MyApplication.SocialPlatformsEnabled) return;

        var finalScore = ScoreManager.Instance.CalculateFinalScore();

        // Every challenge type sets isCompleted, and an unknown type throws. The own-best types
        // count an equal result as beaten: a score matching HighScore completes BeatOwnScore.
        var isCompleted = true;

        switch (currentChallenge.ChallengeType)
        {
            case ChallengeType.BeatScore:
                isCompleted = finalScore.TotalScore >= currentChallenge.Value;
                break;
            case ChallengeType.BeatTime:
                isCompleted = finalScore.TotalTime.TotalSeconds >= currentChallenge.Value;
                break;
            case ChallengeType.BeatOwnScore:
                isCompleted = finalScore.TotalScore >= ChallengeManager.Instance.HighScore;
                break;
            case ChallengeType.BeatOwnTime:
                isCompleted = finalScore.TotalTime.TotalSeconds >= ChallengeManager.Instance.HighTime;
                break;
            case ChallengeType.RescureHuman:
                isCompleted = finalScore.PeopleRescued >= currentChallenge.Value;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (isCompleted)
        {
            // Reports 100 percent progress for the challenge id. Clearing currentChallenge means
            // it is reported once per game, whatever the callback result.
            Social.Active.ReportProgress(currentChallenge.Id, 100, (bool result) =>
            {
                Debug.Log("Reported progress with result: " + result);
            });

            currentChallenge = null;
        }
    }
}
