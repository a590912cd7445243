/*
 * Shows the pause menu while the round is paused, and leaves through either Resume or Reload.
 * Enter slides the menu in and wires its buttons once the menu is visible. Resume moves back to
 * Playing, and Reload does the same through the transition named Reset, first asking for
 * confirmation when fast arrows would be lost. Exit holds back the machine's completion until the
 * menu has shrunk away.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;


internal class GamePausedState : GameState
{
    private GameObject pauseMenu;
    protected readonly GameManager gameManager;

    public GamePausedState(GameManager gameManager)
    {
        if (gameManager == null)
        {
            throw new ArgumentNullException("gameManager");
        }

        this.gameManager = gameManager;
    }

    public override string GetName()
    {
        return "Paused";
    }

    public override void Enter(GameStateMachine stateMachine)
    {
        this.pauseMenu = MonoBehaviour.Instantiate(this.gameManager.pauseMenuPrefab);
        // Named Menu to match the other panels placed in the main content layer.
        this.pauseMenu.name = "Menu";
        pauseMenu.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform, true);
        pauseMenu.transform.localScale = new Vector3(1, 1, 1);
        pauseMenu.transform.localPosition = Vector3.zero;

        this.gameManager.StartCoroutine(ShowMenuCoroutine(pauseMenu, delegate
                                                                     {
                                                                         var resumeButton =
                                                                             this.pauseMenu.transform.Find("ResumeButton").gameObject.GetComponent<Button>();
                                                                         var resetButton =
                                                                             this.pauseMenu.transform.Find("ReloadButton").gameObject.GetComponent<Button>();

                                                                         resumeButton.onClick.AddListener(delegate
                                                                                                          {
                                                                                                              // Clearing listeners on the first click keeps a
                                                                                                              // double tap from requesting Playing twice.
                                                                                                              resumeButton.onClick
                                                                                                                  .RemoveAllListeners();
                                                                                                              this.ResumeClicked(stateMachine);
                                                                                                          });
                                                                         resetButton.onClick.AddListener(delegate { this.RetryButtonClicked(resetButton, stateMachine); });
                                                                     }));
        FB.LogAppEvent("GamePaused");
    }

    public override void Exit(GameStateMachine stateMachine, Action completionCallback)
    {      
        // The hide runs on unscaled time because timeScale is still 0 here. base.Exit, and with it
        // the completion callback, runs only after the menu is destroyed.
        this.gameManager.StartCoroutine(HideMenuCoroutine(this.pauseMenu,
            delegate
            {
                this.pauseMenu = null;
                base.Exit(stateMachine, completionCallback);
            }));
    }

    private void ResumeClicked(GameStateMachine stateMachine)
    {
        stateMachine.ChangeState("Playing");
        FB.LogAppEvent("GameResumed");
    }

    private void RetryButtonClicked(Button sender, GameStateMachine stateMachine)
    {
        var confirmationStatus = InventorySystem.Instance.ReadValue(ItemId.ConfirmationAlert);

        // A nonzero ConfirmationAlert turns the prompt off. Otherwise the prompt appears only
        // while the hero exists and is using fast arrows.
        var maskConfirmation = confirmationStatus != 0;
        if (!maskConfirmation && this.gameManager.hero != null && this.gameManager.hero.IsFastArrowBeingUsed)
        {
            // The reset, the listener clear and the log all happen inside the prompt's callback.
            // The return below keeps the reset from also running at once.
            AlertBox.Instance.PromptYesNo("Confirmation", "You are using fast arrows for this game and it will be lost, do you really wish to restart the game?",  delegate (bool a)
            {
                stateMachine.ChangeState("Playing", "Reset");
                sender.onClick.RemoveAllListeners();
                FB.LogAppEvent("GameReseted");
            }, "Yes", null, "No", false);

            return;
        }

        stateMachine.ChangeState("Playing", "Reset");
        sender.onClick.RemoveAllListeners();
        FB.LogAppEvent("GameReseted");
    }
}
