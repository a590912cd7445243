/*
 * Owns the round state machine and the shared scene references that every state reads. The
 * constructor registers the four states and their transitions, and Awake starts the machine in
 * JustStarted. Moving from JustStarted to Playing runs SetupLevel, which spawns the hero, restarts
 * the clock and raises GameStarted. EndGame, optionally delayed, moves Playing to GameOver, and
 * that transition raises GameEnded with the final score. Returning to Playing from GameOver, or
 * through the pause menu's Reset, runs ResetLevel: it clears the ending flags, resets every
 * manager and spawns a fresh hero. Update keeps the HUD timer text current while the timer is
 * visible.
 */
using System;
using System.Collections;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Built in the constructor, before Awake runs, so the states already exist when Awake starts
    /// the machine.
    /// </summary>
    private readonly GameStateMachine stateMachine;

    public Hero hero;

    public event EventHandler GameStarted
    {
        add
        {
            this._gameStarted += value;
        }
        remove
        {
            this._gameStarted -= value;
        }
    }

    public event EventHandler<GameEndedEventArgs> GameEnded
    {
        add
        {
            this._gameEnded += value;
        }
        remove
        {
            this._gameEnded -= value;
        }
    }

    /// <summary>
    /// Replaced with a fresh object in every SetupLevel, so comparing references tells one round
    /// from another. It stays null until the first round begins.
    /// </summary>
    public object CurrentGameId { get; private set; }

    /// <summary>
    /// Time.time when the round started; Update subtracts it to get the elapsed play time.
    /// </summary>
    public float gameClockStartTime;
    public bool testMode;
    public bool spawnOnTest;

    public AudioClip scoreMusic;
    public AudioClip gamePlayMusic;
    public AudioClip gamePlaySpecialMusic;
    public AudioClip gamePlaySpecialMusic2;
    /// <summary>
    /// The clip GamePlayingState plays on entering Playing. Special music stays selected across a
    /// pause until PlayNormalMusic or ResetLevel puts gamePlayMusic back.
    /// </summary>
    public AudioClip currentGamePlayMusic;
    public AudioClip menuMusic;
    public GameObject mainMenuPrefab;
    public GameObject pauseMenuPrefab;
    public GameObject heroPrefab;
    public GameObject pauseLabel;
    public GameObject endGamePanelPrefab;
    public GameObject freeCoinsPanelPrefab;
    public AudioSource audioSourceComponent;
    public GameObject scoreCountingMenuPrefab;
    public GameObject challengeCompletedWindowPrefab;
    public Text uiTimeLabel;
    public GameObject uiTimeLabelIcon;
    public GameObject uiScoreLabel;
    public GameObject uiScoreLabelIcon;
    public CanvasScaler canvasScaler;
    public GameObject level;
    public Camera mainCamera;
    public Transform mainCameraOriginalPosition;

    //arrow/gift related
    public Sprite arrowIconSprite;
    public Sprite rocketLauncherIconSprite;

    //manager classes
    public NpcManager npcManager;
    public ScoreManager scoreManager;
    public DummyArrowManager dummyArrowManager;
    public BloodParticleManager bloodParticleManager;
    public ArrowManager arrowManager;
    public ObjectManager objectManager;

    //singleton
    private static GameManager _instance;
    /// <summary>
    /// Set by the first EndGame call so that later calls in the same round do nothing; only
    /// ResetLevel clears it.
    /// </summary>
    private bool isGameFlaggedForEnding;
    /// <summary>
    /// Identifies the latest delayed EndGame. ResetLevel nulls it, so a coroutine that is still
    /// waiting finds no match and stops.
    /// </summary>
    private object endGameCoroutineCurrentToken;

    private EventHandler _gameStarted;
    private EventHandler<GameEndedEventArgs> _gameEnded;
    /// <summary>
    /// Last volume set by SetMusicVolumeMultiplier, restored by UnmuteMusic; it starts at full
    /// volume.
    /// </summary>
    private float currentVolumeMultiplier = 1f;

    public static GameManager Instance
    {
        get
        {
            // Looks up a scene object named GameManager on first use. If none exists it returns
            // null without caching anything, so later calls search again.
            if (_instance == null)
            {
                var managerObject = GameObject.Find("GameManager");
                if (managerObject == null)
                {
                    return null;
                }

                _instance = managerObject.GetComponent<GameManager>();
            }

            return _instance;
        }
    }

    internal GameStateMachine StateMachine
    {
        get { return this.stateMachine; }
    }

    public GameManager()
    {
        this.stateMachine = new GameStateMachine();

        this.stateMachine.AddState(new GameJustStartedState(this));
        this.stateMachine.AddState(new GamePlayingState(this));
        this.stateMachine.AddState(new GamePausedState(this));
        this.stateMachine.AddState(new GameOverState(this));

        // Entering Playing from JustStarted builds the first round. Entering it from GameOver, or
        // from Paused through the transition named Reset, rebuilds the round with ResetLevel. A
        // plain resume from Paused uses the default transition and runs neither.
        this.stateMachine.AddTransition("JustStarted", "Playing", new GameTransition(this.SetupLevel));
        this.stateMachine.AddTransition("Playing", "Paused", GameTransition.Default);
        this.stateMachine.AddTransition("Playing", "GameOver", new GameTransition(this.TransitionFromPlayingToGameOver));

        this.stateMachine.AddTransition("GameOver", "Playing", new GameTransition(this.ResetLevel));

        this.stateMachine.AddTransition("Paused", "Playing", GameTransition.Default);
        this.stateMachine.AddTransition("Paused", "Playing", new GameTransition("Reset", this.ResetLevel));
    }

    private void Awake()
    {
        currentGamePlayMusic = gamePlayMusic;
        // In test mode the round starts straight away, which runs SetupLevel through the
        // JustStarted to Playing transition.
        this.stateMachine.Start("JustStarted");

        if (this.testMode)
        {
            this.stateMachine.ChangeState("Playing");
        }
    }

    void Update()
    {
        if (this.uiTimeLabel.gameObject.activeSelf)
        {
            // Time.time stops while GamePlayingState holds timeScale at 0, so paused time is left
            // out of the clock. Example: 75 seconds shows as 01:15, and 3725 seconds, past the
            // hour, shows as 01:02:05.
            var t = TimeSpan.FromSeconds(Time.time - this.gameClockStartTime);
            string answer;
            if (t.TotalMinutes >= 60)
            {
                answer = string.Format("{0:00}:{1:00}:{2:00}",
                    t.Hours,
                    t.Minutes,
                    t.Seconds);
            }
            else
            {
                answer = string.Format("{0:00}:{1:00}",
                    t.Minutes,
                    t.Seconds);
            }

            // Assigning only on change avoids rewriting the label on frames where the displayed
            // second has not moved.
            if (answer != this.uiTimeLabel.text)
                this.uiTimeLabel.text = answer;
        }
    }

    /// <summary>
    /// Zero selects gamePlaySpecialMusic and any other value selects gamePlaySpecialMusic2; either
    /// way the clip restarts from its beginning.
    /// </summary>
    public void PlaySpecialMusic(int file = 0)
    {
        if (file == 0) currentGamePlayMusic = gamePlaySpecialMusic;
        if (file != 0) currentGamePlayMusic = gamePlaySpecialMusic2;
        audioSourceComponent.Stop();
        audioSourceComponent.clip = currentGamePlayMusic;
        audioSourceComponent.Play();
    }
    public void PlayNormalMusic()
    {
        currentGamePlayMusic = gamePlayMusic;
        audioSourceComponent.Stop();
        audioSourceComponent.clip = currentGamePlayMusic;
        audioSourceComponent.Play();
    }

    public void MuteMusic()
    {
        // Leaves currentVolumeMultiplier untouched so UnmuteMusic can restore it.
        audioSourceComponent.volume = 0f;
    }

    public void UnmuteMusic()
    {
        audioSourceComponent.volume = currentVolumeMultiplier;
    }
    public void SetMusicVolumeMultiplier(float volumeMultiplier)
    {
        audioSourceComponent.volume = volumeMultiplier;
        currentVolumeMultiplier = volumeMultiplier;
    }

    /// <summary>
    /// A positive delay stops the music at once and moves to GameOver after that many seconds. A
    /// delay of zero or less changes state immediately.
    /// </summary>
    public void EndGame(float delay = 0.0f)
    {
        if (this.isGameFlaggedForEnding)
        {
            return;
        }

        this.isGameFlaggedForEnding = true;

        if (delay > 0.0f)
        {
            var token = new object();
            this.endGameCoroutineCurrentToken = token;
            audioSourceComponent.Stop();
            this.StartCoroutine(EndGameCoroutine(token, delay));
        }
        else
        {
            this.stateMachine.ChangeState("GameOver");
        }
    }

    private void TransitionFromPlayingToGameOver()
    {
        this.OnGameEnded(new GameEndedEventArgs(scoreManager.CalculateFinalScore()));
    }

    private void SetupLevel()
    {
        // Needs scene objects named HitPlane, HeroStandingPoint, ArrowManager and HeroSpawnPoint;
        // if any of them is missing, this setup fails.
        this.hero = Instantiate(this.heroPrefab).GetComponent<Hero>();
        this.hero.hitPlane = GameObject.Find("HitPlane").transform;
        this.hero.heroStandingPoint = GameObject.Find("HeroStandingPoint").transform;
        this.hero.arrowManager = GameObject.Find("ArrowManager").GetComponent<ArrowManager>();
        this.hero.transform.position = GameObject.Find("HeroSpawnPoint").transform.position;

        var e = new GameStartedEvent {heroInstance = this.hero};

        this.npcManager.GameStarted(e);
        this.npcManager.gameObject.SetActive(true);
        this.scoreManager.gameObject.SetActive(true);
        level.GetComponent<Renderer>().material.color = Color.white;
        mainCamera.transform.position = mainCameraOriginalPosition.position;
        this.gameClockStartTime = Time.time;
        this.CurrentGameId = new object();
        this.OnGameStarted(EventArgs.Empty);
    }

    private IEnumerator EndGameCoroutine(object token, float delay)
    {
        yield return new WaitForSeconds(delay);

        // A ResetLevel during the wait nulls the token, so a round that ended and restarted is not
        // ended again by this older coroutine.
        if (this.endGameCoroutineCurrentToken == null || this.endGameCoroutineCurrentToken != token)
        {
            yield break;
        }

        this.stateMachine.ChangeState("GameOver");
    }


    private void ResetLevel()
    {
        // Cleared first so that EndGame works again in the new round and any waiting delayed end
        // sees a mismatched token.
        this.isGameFlaggedForEnding = false;
        this.endGameCoroutineCurrentToken = null;

        // reset music
        currentGamePlayMusic = this.gamePlayMusic;
        this.UnmuteMusic();

        //reset managers
        this.npcManager.GameReseted();
        this.scoreManager.GameReseted();
        this.arrowManager.GameReseted();
        this.objectManager.GameReseted();

        //reset singletons
        FenzyBonus.Instance.GameReseted();
        LevelEffectManager.Instance.GameReseted();
        RedButton.Instance.GameReseted();
        BonusManager.Instance.GameReseted();

        //destroy hero
        this.hero.gameObject.SetActive(false);
        Destroy(this.hero.gameObject);
        this.hero = null;

        //spawn new hero
        this.SetupLevel();
    }

    protected virtual void OnGameStarted(EventArgs e)
    {
        var handler = this._gameStarted;
        handler?.Invoke(this, e);
        // After subscribers run, the start is logged as an app event through the Facebook SDK. One
        // game is then added to GamesPlayed and saved, for first rounds and resets alike.
        FB.LogAppEvent("GameStarted");
        InventorySystem.Instance.Add(ItemId.GamesPlayed, 1);
        InventorySystem.Instance.Save();
    }

    protected virtual void OnGameEnded(GameEndedEventArgs e)
    {
        var handler = this._gameEnded;
        handler?.Invoke(this, e);
        FB.LogAppEvent("GameEnded");
    }
}
