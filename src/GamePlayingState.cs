/*
 * Turns the round on and off as the machine enters and leaves Playing. Enter restores normal time,
 * shows the timer and score HUD, the pause button and RedButton, hides the settings and
 * leaderboard buttons, and plays the current gameplay clip. Exit undoes each step and freezes time
 * with timeScale 0, which also stops the HUD clock. Pause, game over and resets all pass through
 * this Exit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal class GamePlayingState : GameState
{
    private readonly GameManager gameManager;

    public GamePlayingState(GameManager gameManager)
    {
        if (gameManager == null)
        {
            throw new ArgumentNullException("gameManager");
        }

        this.gameManager = gameManager;
    }

    public override string GetName()
    {
        return "Playing";
    }

    public override void Enter(GameStateMachine stateMachine)
    {
        Time.timeScale = 1f;

        this.gameManager.uiTimeLabel.gameObject.SetActive(true);
        this.gameManager.uiTimeLabelIcon.SetActive(true);
        this.gameManager.uiScoreLabel.SetActive(true);
        this.gameManager.uiScoreLabelIcon.SetActive(true);

        // The clip restarts from its beginning on every entry, including a resume.
        this.gameManager.audioSourceComponent.clip = this.gameManager.currentGamePlayMusic;
        this.gameManager.audioSourceComponent.Play();

        GameObject pauseLabel = this.gameManager.pauseLabel;
        pauseLabel.SetActive(true);

        SettingsButton.Instance.gameObject.SetActive(false);
        LeaderboardButton.Instance.gameObject.SetActive(false);

        var button = pauseLabel.GetComponent<Button>();
        // Enter runs on every resume, so old listeners are cleared before adding one. The click
        // clears it again, so one tap pauses only once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate
                                   {
                                       button.onClick.RemoveAllListeners();
                                       stateMachine.ChangeState("Paused");
                                   });
        RedButton.Instance.Visible = true;
    }

    public override void Exit(GameStateMachine stateMachine, Action completionCallback)
    {
        this.gameManager.audioSourceComponent.Stop();

        this.gameManager.uiTimeLabel.gameObject.SetActive(false);
        this.gameManager.uiTimeLabelIcon.SetActive(false);
        this.gameManager.uiScoreLabel.SetActive(false);
        this.gameManager.uiScoreLabelIcon.SetActive(false);
        RedButton.Instance.Visible = false;

        Time.timeScale = 0f;
        this.gameManager.pauseLabel.SetActive(false);

        SettingsButton.Instance.gameObject.SetActive(true);
        LeaderboardButton.Instance.gameObject.SetActive(true);

        base.Exit(stateMachine, completionCallback);
    }
}
