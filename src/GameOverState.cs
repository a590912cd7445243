/*
 * Runs the end-of-round screens when the machine enters GameOver. Enter records the previous
 * bests, checks for a completed challenge, reports time and score to leaderboards, logs the result
 * and slides in the end panel. The panel's Continue button starts a chain of windows: the
 * free-coins panel when it has items, possibly a one-time coin help hint, an interval ad, the
 * score pad, and then the challenge reward window when a challenge was completed. Each window's
 * completion callback opens the next, and the last one moves the machine back to Playing, which
 * resets the level.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

internal class GameOverState : GameState
{
    private GameManager gameManager;
    /// <summary>
    /// Null when no challenge was completed this round; this decides whether the reward window is
    /// shown.
    /// </summary>
    private Challenge completedChallenge;

    /// <summary>
    /// The bests as they stood before this round, captured in Enter and shown on the score pad and
    /// in the own-best messages.
    /// </summary>
    private int lastHighScore;
    private float lastHighTime;

    public GameOverState(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    public override string GetName()
    {
        return "GameOver";
    }

    public override void Enter(GameStateMachine stateMachine)
    {
        // Read before CheckChallengeCompletionAndRegisterHighScore, which may register this
        // round's result, so the old records stay available.
        this.lastHighTime = ChallengeManager.Instance.HighTime;
        this.lastHighScore = ChallengeManager.Instance.HighScore;
        this.completedChallenge = ChallengeManager.Instance.CheckChallengeCompletionAndRegisterHighScore();
        FinalScore score = ScoreManager.Instance.CalculateFinalScore();

        // Whole seconds, rounded down: 95.8 seconds is reported as 95.
        int timeInt = (int)Math.Floor(score.TotalTime.TotalSeconds);
        // Attempt to send the score before going to the end game panel
        try
        {
            // The score is reported only after the time report succeeds. Results arrive in
            // callbacks and are only logged, so the end panel appears without waiting for them.
            // The catch covers exceptions thrown by the call itself, not failures reported to the
            // callbacks.
            Social.Active.ReportScore(timeInt, "YOUR_BEST_TIME_LEADERBOARD_ID", success => {
                    if (success)
                    {
                        Debug.Log("Sent " + timeInt + " to best_time");

                        Social.Active.ReportScore(score.TotalScore, "YOUR_BEST_SCORE_LEADERBOARD_ID", success2 => {
                                if (success2)
                                {
                                    Debug.Log("Sent " + score.TotalScore + " to best_score");
                                }
                                else
                                {
                                    Debug.Log("Failed to send " +  score.TotalScore + " to best_score");
                                }
                            }
                        );
                    }
                    else
                    {
                        Debug.Log("Failed to send " + timeInt + " to best_time");
                    }
                }
            );
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        // The challenge value is -1 when no challenge was completed, and an empty string when the
        // completed one has no Id.
        FB.LogAppEvent("GameOver",
            parameters: new Dictionary<string, object>()
            {
                {"score", score.TotalScore},
                {"time", timeInt},
                {"challenge", this.completedChallenge != null ? (!string.IsNullOrEmpty(this.completedChallenge.Id) ? this.completedChallenge.Id : string.Empty) : "-1"}
            });

        var endGamePanel = MonoBehaviour.Instantiate(gameManager.endGamePanelPrefab);
        // Named Menu so the Continue handler can find it again under the main content layer.
        endGamePanel.name = "Menu";
        endGamePanel.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform, true);
        endGamePanel.transform.localScale = new Vector3(1, 1, 1);
        endGamePanel.transform.localPosition = Vector3.zero;

        // Death by monsters and too many escapes are the two endings told apart here, each with
        // its own text and image.
        if (gameManager.hero.GetComponent<Hero>().IsDead)
        {
            endGamePanel.transform.Find("Description").GetComponent<Text>().text = "You were killed by the monsters.";
            endGamePanel.transform.Find("DieImage").gameObject.SetActive(true);
        }
        else
        {
            endGamePanel.transform.Find("Description").GetComponent<Text>().text = "Do not let more than 3 monsters escape";
            endGamePanel.transform.Find("ScratchesImage").gameObject.SetActive(true);
        }
        
        this.gameManager.StartCoroutine(ShowMenuCoroutine(endGamePanel,
            () =>
            {
                var continueButton =
                    endGamePanel.transform.Find("ContinueButton").gameObject
                        .GetComponent<Button>();
                // Wired only after the slide-in ends. All listeners are cleared on the first
                // click, so a double tap cannot run the chain twice.
                continueButton.onClick.AddListener(() =>
                {
                    continueButton.onClick.RemoveAllListeners();
                    this.EndGamePanel_ContinueButtonClicked(stateMachine);
                });
            }));
    }

    private void EndGamePanel_ContinueButtonClicked(GameStateMachine stateMachine)
    {
        // The panel shrinks away while the next window is prepared, so the two animations overlap.
        this.gameManager.StartCoroutine(HideMenuCoroutine(MainCanvas.Instance.MainContentLayer.transform.Find("Menu").gameObject));

        // With no free-coin items the panel is skipped and the flow goes straight to the ad check
        // and the score pad.
        if (!this.TryShowFreeCoinsPanel())
        {
            this.ShowScorePadThenChallengeCompletedWindow();
        }
    }

    private void FreeCoinsPanel_ContinueClicked(object sender, EventArgs e)
    {
        ((FreeCoinsPanel)sender).ContinueClicked -= FreeCoinsPanel_ContinueClicked;
        var window = ((FreeCoinsPanel) sender).gameObject;

        this.gameManager.StartCoroutine(HideMenuCoroutine(window,  () =>
        {
            var count = InventorySystem.Instance.ReadValue(ItemId.Coin);
            // The pointing help is shown once, and only when the player now holds coins and
            // HelpedUsedFreeCoin is still 0. Its callback sets the flag before continuing.
            var shouldShowHelp = count > 0 && InventorySystem.Instance.ReadValue(ItemId.HelpedUsedFreeCoin) == 0;
            if (shouldShowHelp)
            {
                CanvasTop.Instance.ShowPointingHelp(() =>
                {
                    InventorySystem.Instance.SetValue(ItemId.HelpedUsedFreeCoin, 1);
                    InventorySystem.Instance.Save();
                    this.ShowScorePadThenChallengeCompletedWindow();
                });
            }
            else
            {
                this.ShowScorePadThenChallengeCompletedWindow();
            }
        }));
    }

    private void PlayMusic()
    {
        // Restarts the score music only when another clip is loaded, so calling this again during
        // the chain does not restart the track.
        if (MainCanvas.Instance.MusicPlayerAudioSource.clip != gameManager.scoreMusic)
        {
            MainCanvas.Instance.MusicPlayerAudioSource.clip = gameManager.scoreMusic;
            MainCanvas.Instance.MusicPlayerAudioSource.volume = 0.75f;
            MainCanvas.Instance.MusicPlayerAudioSource.Play();
        }
    }

    private void StopMusic()
    {
        // Clearing the clip makes the next PlayMusic start the track again.
        MainCanvas.Instance.MusicPlayerAudioSource.clip = null;
        MainCanvas.Instance.MusicPlayerAudioSource.Stop();
    }

    private void PlayAgain()
    {
        // Guards against requesting Playing while the machine is already there.
        if (this.gameManager.StateMachine.CurrentState.GetName() != "Playing")
        {
            this.gameManager.StateMachine.ChangeState("Playing");
        }
    }

    private bool TryShowFreeCoinsPanel()
    {
        this.PlayMusic();

        var window = GameObject.Instantiate(this.gameManager.freeCoinsPanelPrefab);
        var panel = window.GetComponent<FreeCoinsPanel>();
        panel.gameObject.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform);
        // Parked at anchored position 10000, 10000 when created, before Initialize fills it.
        panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(10000, 10000);
        panel.GetComponent<RectTransform>().localScale = Vector3.one;

        panel.Initialize(ScoreManager.Instance.CalculateFinalScore());

        // A panel with no items is destroyed and false is returned, letting the caller continue
        // directly.
        if (panel.ItemsCount == 0)
        {
            UnityEngine.Object.Destroy(panel.gameObject);
            return false;
        }
        panel.ContinueClicked += FreeCoinsPanel_ContinueClicked;
        return true;
    }

    private void ShowScorePadThenChallengeCompletedWindow()
    {
        // Shows the score pad, then the challenge window when there is one, and finally starts the
        // next round. The music stops when the score pad closes.
        Action reallyShowIt = () =>
        {
            PlayMusic();
            if (this.completedChallenge != null)
            {
                this.ShowScorePad(() =>
                {
                    this.StopMusic();
                    this.ShowChallengeCompleteWindow(() =>
                    {
                        this.PlayAgain();
                    });
                });
            }
            else
            {
                this.ShowScorePad(() =>
                {
                    this.StopMusic();
                    this.PlayAgain();
                });
            }
        };

        // NonSkippableAdCount holds the Unix time, in seconds, of the last ad or of the first
        // check. A value of 0 means it was never set, so the stored time starts now and the first
        // ad waits a full interval.
        var startTimestamp = InventorySystem.Instance.ReadValue(ItemId.NonSkippableAdCount);
        var nowTimestamp = (int)Math.Floor(((UnixTimestamp)DateTime.Now).TotalSeconds);
        if (startTimestamp == 0)
        {
            startTimestamp = nowTimestamp;
            InventorySystem.Instance.SetValue(ItemId.NonSkippableAdCount, nowTimestamp);
            InventorySystem.Instance.Save();
        }

        // An ad needs the interval to have passed, SceneSkipPaidFlag at 0 and a ready video
        // placement. Example: with ShowAdsFrequencyMinutes at 5 the limit is 300 seconds, so a
        // stored 1000 and a current 1301 shows the ad, while a current 1300 does not.
        if (nowTimestamp - startTimestamp > MyApplication.ShowAdsFrequencyMinutes*60 && InventorySystem.Instance.ReadValue(ItemId.SceneSkipPaidFlag) == 0 && Advertisement.IsReady("video"))
        {
            // The timestamp is saved before showing, so the interval counts from this ad whatever
            // its outcome.
            InventorySystem.Instance.SetValue(ItemId.NonSkippableAdCount, nowTimestamp);
            InventorySystem.Instance.Save();

            Advertisement.Show("video", new ShowOptions()
            {
                resultCallback = delegate(ShowResult result)
                {
                    // Runs for every result, whether finished, skipped or failed, so the chain
                    // always continues.
                    reallyShowIt();
                }
            });
        }
        else
        {
            reallyShowIt();
        }
    }

    private void ShowChallengeCompleteWindow(Action completion)
    {
        var window = GameObject.Instantiate(this.gameManager.challengeCompletedWindowPrefab)
            .GetComponent<ChallengeCompletedWindow>();
        window.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform);
        window.transform.localScale = new Vector3(1f, 1f, 1f);
        // With a centred anchor and pivot, this puts the window just below the canvas. For a
        // canvas 1920 high and a window 400 high, y is -1160.
        window.GetComponent<RectTransform>().anchoredPosition =
            new Vector2()
            {
                x = 0,
                y = -MainCanvas.Instance.GetComponent<RectTransform>().rect.height/2 -
                    window.GetComponent<RectTransform>().rect.height/2
            };

        // Handed to the window's Show; it adds the challenge's CoinReward to the coin count and
        // saves.
        Action rewardPlayer = () =>
                              {
                                  InventorySystem.Instance.Add(ItemId.Coin, this.completedChallenge.CoinReward);
                                  InventorySystem.Instance.Save();
                              };

        // Each challenge type gets its own message. The own-best types quote the records captured
        // before this round, and an unknown type throws.
        switch (this.completedChallenge.ChallengeType)
        {
            case ChallengeType.BeatScore:
                window.Show(this.completedChallenge.CoinReward,
                    String.Format("For beating a score challenge of {0}", ((int) this.completedChallenge.Value).ToString()), rewardPlayer);
                break;
            case ChallengeType.BeatTime:
                window.Show(this.completedChallenge.CoinReward,
                    String.Format("For beating a time challenge of {0}", Helper.FormatTime(this.completedChallenge.Value)),
                    rewardPlayer);
                break;
            case ChallengeType.BeatOwnScore:
                window.Show(this.completedChallenge.CoinReward,
                    String.Format("For beating your own high score of {0}", this.lastHighScore.ToString()),
                    rewardPlayer);
                break;
            case ChallengeType.BeatOwnTime:
                window.Show(this.completedChallenge.CoinReward,
                    String.Format("For beating your own time of {0}", Helper.FormatTime(this.lastHighTime)),
                    rewardPlayer);
                break;
            case ChallengeType.RescureHuman:
                window.Show(this.completedChallenge.CoinReward,
                    String.Format("For beating challenge of rescuing {0} people", ((int) this.completedChallenge.Value).ToString()),
                    rewardPlayer);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        this.gameManager.StartCoroutine(ShowMenuCoroutine(window.gameObject,
            delegate
            {
                // Subscribed only after the slide-in. The hide animation and the completion start
                // together, so the next round begins while the window shrinks.
                window.ContinueClicked += delegate(object sender, EventArgs e)
                                          {
                                              this.gameManager.StartCoroutine(HideMenuCoroutine(window.gameObject));
                                              completion?.Invoke();
                };
            }));
    }

    private void ShowScorePad(Action completion)
    {
        //show udpated score pad
        GameObject scorePad = GameObject.Instantiate(this.gameManager.scoreCountingMenuPrefab);
        var scorePadController = scorePad.GetComponent<ScorePadController>();
        // Named Menu like the other panels placed here.
        scorePad.name = "Menu";
        scorePad.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform, true);
        scorePad.transform.localScale = new Vector3(1, 1, 1);
        scorePad.transform.localPosition = Vector3.zero;

        // Counting starts when the pad's own show animation reaches its callback. It uses a
        // freshly calculated final score and the previous bests.
        scorePadController.StartCoroutine(scorePadController.ShowCoroutine(delegate
                                                                           {
                                                                               var s = this.gameManager.scoreManager.CalculateFinalScore();
                                                                               scorePadController.StartCountingScore((float)s.TotalTime.TotalSeconds, s.Score, s.LongDistanceShotCount, s.ScoreForOneBonus, s.TotalScore, this.lastHighScore, this.lastHighTime);
                                                                           }));
        scorePadController.ReplayButtonClicked += (sender, args) =>
                                                  {
                                                      // Replay shrinks and destroys the pad, then runs the
                                                      // completion, which leads on to the challenge window
                                                      // or the next round.
                                                      this.gameManager.StartCoroutine(HideMenuCoroutine(scorePad, completion));
                                                  };
    }
}
