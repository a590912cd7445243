/*
 * Keeps the top bar's coin label in step with the inventory's coin count and runs the tutorial
 * pointer overlay. Inventory changes go through UpdateView, which either writes the balance at
 * once or starts UpdateCoroutine to count from the number now shown to the new one, with sounds
 * and an enlarged label. Game-state and settings-menu events feed UpdateVisibilty, which
 * deactivates the bar during the "Playing" state or while settings are open; OnEnable then brings
 * the label up to date. ShowPointingHelp instantiates the pointer, animates it in, and stores one
 * callback that both its button and the shop's cart-close event use to animate it out and destroy
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasTop : BaseBehaviour
{
    /// <summary>
    /// The label's text is parsed back as the starting number of an animated count, so between
    /// updates it must hold a plain integer.
    /// </summary>
    private Text coinText;
	
    public AudioClip scoreCountingAudioClip;
    public AudioClip cashAudioClip;
    public AudioClip flashAudioClip;
    public AudioSource audioSourceComponent;

	public GameObject pointingHelp;

    private bool isSettingsMenuShow;

    private static CanvasTop _instance;

    /// <summary>
    /// Found lazily under the main canvas at "Content/Top" on first access and then cached, so that
    /// path and component must exist by then.
    /// </summary>
    public static CanvasTop Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = MainCanvas.Instance.transform.Find("Content/Top").GetComponent<CanvasTop>();
            }
            return _instance;
        }
    }
    
    private void Awake()
    {
        this.coinText = this.transform.Find("ShopButton/TitleCoinAmount").GetComponent<Text>();
        // Closing the shop cart runs the pending pointer callback, so it dismisses a shown pointer
        // just as tapping its button does; when no pointer is shown nothing happens.
        this.transform.Find("ShopButton").GetComponent<ShopButton>().ShoppingCartCloseClicked += (a, b) => {
            if (this.currentPointingHelpCallback != null) {
                this.currentPointingHelpCallback();
            }    
        };

        InventorySystem.Instance.InventoryChanged += this.InventorySystem_Instance_InventoryChanged;

        MainCanvas.Instance.SettingsMenuShown += this.MainCanvas_Instance_SettingsMenuShown;
        MainCanvas.Instance.SettingsMenuHidden += this.MainCanvas_Instance_SettingsMenuHidden;

        GameManager.Instance.StateMachine.StateChanged += this.GameManager_Instance_StateMachine_StateChanged;
    }

    protected override void OnDestroyButNotQuit()
    {
        if (InventorySystem.Instance != null) {
            InventorySystem.Instance.InventoryChanged -= this.InventorySystem_Instance_InventoryChanged;
        }

        base.OnDestroyButNotQuit();
    }

    private void Start()
    {
        this.UpdateView(false);
    }

    private void OnEnable()
    {
        // Coroutines stop when the object is deactivated, so a count cut short can leave the label
        // at double scale; this resets it, and the next call writes the current balance without
        // animation.
        this.coinText.GetComponent<RectTransform>().localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
        this.UpdateView(false);
    }

    private void InventorySystem_Instance_InventoryChanged(object sender, InventoryChangedEventArgs e)
    {
        if (e.Field == ItemId.Coin) {
            // A world scale whose magnitude is 0.1 or less means the bar is effectively invisible,
            // so the balance is written at once instead of counted.
            if (this.gameObject.transform.lossyScale.magnitude > 0.1f) {
                this.UpdateView();
            } else {
                this.UpdateView(false);
            }
        }
    }

    private void GameManager_Instance_StateMachine_StateChanged(object sender, EventArgs e)
    {
        this.UpdateVisibilty();
    }

    private void MainCanvas_Instance_SettingsMenuHidden(object sender, EventArgs e)
    {
        this.isSettingsMenuShow = false;
        this.UpdateVisibilty();
    }

    private void MainCanvas_Instance_SettingsMenuShown(object sender, EventArgs e)
    {
        this.isSettingsMenuShow = true;
        this.UpdateVisibilty();
    }

    /// <summary>
    /// Non-null exactly while a pointer is shown or animating in; it also acts as the lock that
    /// allows only one pointer at a time.
    /// </summary>
    private Action currentPointingHelpCallback;

    public void ShowPointingHelp(Action callback = null)
    {
        // A second request while a pointer is active is ignored, and that request's callback is
        // dropped.
        if (this.currentPointingHelpCallback != null) {
            return;
        }

        // The callback clears itself and removes the button's listeners first, so a second tap or
        // cart close during the hide animation can't run it again.
        this.currentPointingHelpCallback = () => {
            this.currentPointingHelpCallback = null;
            this.transform.Find("PointingHelp/Button").GetComponent<Button>().onClick.RemoveAllListeners();
            this.StartCoroutine(this.HidePointingHelp(() => {
                if (callback != null) {
                    callback();
                }
            }));
        };
        this.StartCoroutine(this.ShowPointingHelpCoroutine());
    }
    
    private IEnumerator HidePointingHelp(Action completionCallback) {
        var helper = this.transform.Find("PointingHelp");
        var button = helper.transform.Find("Button").GetComponent<RectTransform>();
        var panel = helper.transform.Find("Background/Image").GetComponent<RectTransform>();

        this.audioSourceComponent.PlayOneShot(this.flashAudioClip);

        var duration = 0.2f;
        // Unscaled time keeps the animation running while the game is paused with a time scale of
        // zero.
        var startTime = Time.unscaledTime;
        var endTime = startTime + duration;
        while (Time.unscaledTime < endTime) {
            var t = (Time.unscaledTime - startTime) / duration;
            button.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, UnityEngine.Vector3.one, 1.0f - Helper.EasyOut(t, 1, 0, 1));
            yield return null;
        }

        this.audioSourceComponent.PlayOneShot(this.flashAudioClip);

        duration = 0.2f;
        startTime = Time.unscaledTime;
        endTime = startTime + duration;
        while (Time.unscaledTime < endTime) {
            var t = (Time.unscaledTime - startTime) / duration;
            panel.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, UnityEngine.Vector3.one, 1.0f - Helper.EasyOut(t, 1, 0, 1));
            yield return null;
        }

        // Destroying the instance frees the "PointingHelp" name, so a later pointer can be found
        // by the same path.
        GameObject.Destroy(helper.gameObject);

        if (completionCallback != null) {
            completionCallback();
        }
    }

    private IEnumerator ShowPointingHelpCoroutine() {
        var helper = UnityEngine.GameObject.Instantiate(this.pointingHelp);
        helper.name = "PointingHelp";
        // SetAsFirstSibling places the overlay first among the bar's children, so it renders
        // behind them.
        helper.transform.SetParent(this.transform, false);
        helper.transform.SetAsFirstSibling();

        var button = helper.transform.Find("Button").GetComponent<RectTransform>();
        var panel = helper.transform.Find("Background/Image").GetComponent<RectTransform>();
        
        button.localScale = UnityEngine.Vector3.zero;
        panel.localScale = UnityEngine.Vector3.zero;
        
        this.audioSourceComponent.PlayOneShot(this.flashAudioClip);

        var duration = 0.35f;
        var startTime = Time.unscaledTime;
        var endTime = startTime + duration;
        while (Time.unscaledTime < endTime) {
            var t = (Time.unscaledTime - startTime) / duration;
            // LerpUnclamped lets curve values above 1 take effect instead of being clipped. After
            // the loop the scale is set to exactly one because the last frame's t is below 1.
            panel.localScale = UnityEngine.Vector3.LerpUnclamped(UnityEngine.Vector3.zero, UnityEngine.Vector3.one, Helper.Outback(t, 0, 1, 1));
            yield return null;
        }

        panel.localScale = UnityEngine.Vector3.one;

        this.audioSourceComponent.PlayOneShot(this.flashAudioClip);

        duration = 0.35f;
        startTime = Time.unscaledTime;
        endTime = startTime + duration;
        while (Time.unscaledTime < endTime) {
            var t = (Time.unscaledTime - startTime) / duration;
            button.localScale = UnityEngine.Vector3.LerpUnclamped(UnityEngine.Vector3.zero, UnityEngine.Vector3.one, Helper.Outback(t, 0, 1, 1));
            yield return null;
        }

        button.localScale = UnityEngine.Vector3.one;

        // The listener is attached only after both grow animations, so the button can't dismiss
        // the pointer while it is still appearing, though a shop cart close can.
        button.GetComponent<Button>().onClick.AddListener(() => {
            if (this.currentPointingHelpCallback != null) {
                this.currentPointingHelpCallback();
            }
        });

        yield return null;
    }

    private void UpdateVisibilty()
    {
        // Visibility depends on the current state's name string and the settings flag together;
        // either one alone hides the bar.
        this.gameObject.SetActive(GameManager.Instance.StateMachine.CurrentState.GetName() != "Playing" && !this.isSettingsMenuShow);
    }

    private Coroutine updateCoroutine;

    private void UpdateView(bool animated = true)
    {
        // An inactive bar skips updates entirely; OnEnable catches up when the bar is shown again.
        if (!this.gameObject.activeInHierarchy) {
            return;
        }

        if (!animated) {
            this.coinText.text = InventorySystem.Instance.ReadValue(ItemId.Coin).ToString();
        } else {
            int fromValue;
            // The count starts from the number currently shown; if the text doesn't parse, the new
            // balance is written directly instead.
            if (Int32.TryParse(this.coinText.text, out fromValue)) {
                // Only a previous count is stopped; a pointing-help animation in progress runs on.
                if (this.updateCoroutine != null) {
                    StopCoroutine(this.updateCoroutine);
                }
                this.updateCoroutine = this.StartCoroutine(this.UpdateCoroutine(fromValue, InventorySystem.Instance.ReadValue(ItemId.Coin)));
            } else {
                this.UpdateView(false);
            }
        }
    }

    private IEnumerator UpdateCoroutine(int fromAmount, int toAmount)
    {
        var startTime = Time.unscaledTime;
        // Counting runs at 60 coins per second, capped at 0.5 s for decreases and 1.5 s for
        // increases: 100 to 400 gives 5 s, cut to 1.5 s; 400 to 370 gives exactly 0.5 s.
        var duration = Math.Abs((toAmount - fromAmount) / 60.0f);
        if (fromAmount > toAmount) {
            if (duration > 0.5f) {
                duration = 0.5f; 
            }
        } else if (fromAmount < toAmount) {
            if (duration > 1.5f) {
                duration = 1.5f;
            }
        }

        this.coinText.GetComponent<RectTransform>().localScale = new UnityEngine.Vector3(2.0f, 2.0f, 1.0f);
        var endTime = startTime + duration;
        while (Time.unscaledTime < endTime) {
            // The counting clip restarts whenever the source falls silent, so it loops for the
            // whole count; the Stop afterwards cuts it off before the cash sound.
            if (!this.audioSourceComponent.isPlaying) {
                this.audioSourceComponent.PlayOneShot(this.scoreCountingAudioClip, 0.5f);
            }
            // The interpolated value is floored, so halfway through a count from 100 to 400 the
            // label shows 250.
            this.coinText.text = Math.Floor(
                UnityEngine.Mathf.Lerp(fromAmount, toAmount, (Time.unscaledTime - startTime) / duration)
            ).ToString();
            yield return null;
        }
        if (this.audioSourceComponent.isPlaying) {
            this.audioSourceComponent.Stop();
        }

        this.coinText.text = toAmount.ToString();
        this.audioSourceComponent.PlayOneShot(this.cashAudioClip);

        this.coinText.GetComponent<RectTransform>().localScale = UnityEngine.Vector3.one;
    }
}
