/*
 * Shows the main menu before the first round. Enter freezes the world behind the menu, plays the
 * menu music and slides the menu in, wiring its Play button once the menu is visible. Play moves
 * the machine to Playing, which builds the first round. Exit stops the music and holds back the
 * machine's completion until the menu has shrunk away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


internal class GameJustStartedState : GameState
{
    private GameObject mainMenu;
    protected readonly GameManager gameManager;

    public GameJustStartedState(GameManager gameManager)
    {
        if (gameManager == null)
        {
            throw new ArgumentNullException("gameManager");
        }

        this.gameManager = gameManager;
    }

    public override string GetName()
    {
        return "JustStarted";
    }

    public override void Enter(GameStateMachine stateMachine)
    {
        Time.timeScale = 0f;

        this.gameManager.audioSourceComponent.clip = this.gameManager.menuMusic;
        this.gameManager.audioSourceComponent.Play();

        this.mainMenu = MonoBehaviour.Instantiate(this.gameManager.mainMenuPrefab);
        // Named Menu to match the other panels placed in the main content layer.
        this.mainMenu.name = "Menu";
        this.mainMenu.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform, true);
        this.mainMenu.transform.localScale = new Vector3(1, 1, 1);
        this.mainMenu.transform.localPosition = Vector3.zero;

        var menu = this.mainMenu;
        this.gameManager.StartCoroutine(ShowMenuCoroutine(menu, delegate
                                                                {
                                                                    var playButton =
                                                                        menu.transform.Find("PlayButton").gameObject.GetComponent<Button>();

                                                                    playButton.onClick.AddListener(delegate
                                                                                                   {
                                                                                                       // Cleared on the first click so a double
                                                                                                       // tap requests Playing only once.
                                                                                                       playButton.onClick.RemoveAllListeners();
                                                                                                       stateMachine.ChangeState("Playing");
                                                                                                   });
                                                                }));
    }

    public override void Exit(GameStateMachine stateMachine, Action completionCallback)
    {
        this.gameManager.audioSourceComponent.Stop();

        this.gameManager.StartCoroutine(HideMenuCoroutine(this.mainMenu,
            delegate
            {
                this.mainMenu = null;
                base.Exit(stateMachine, completionCallback);
            }));
    }
}
