/*
 * Runs a timed bonus button that appears, prompts the player, then hides itself if it is not
 * clicked. ActivateReward turns the object on. OnEnable then starts the show coroutine and records
 * enabledAt, which Update uses as its clock: after 5 s the hand cursor appears, and at 15 s
 * HideCoroutine shrinks the button and reports the bonus as performed through BonusManager.
 * Clicking spawns a lift car through NpcManager instead. Every activation and deactivation raises
 * ActiveSelfChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class RedButton : MonoBehaviour
{
    /// <summary>
    /// Time of the last OnEnable. A value of 0 keeps both timers in Update idle, so GameReseted
    /// sets it back to 0.
    /// </summary>
    float enabledAt;
    Image imageComponent;
    Image handCursorImage;

    public event System.EventHandler ActiveSelfChanged;

    [Header("Required Components")]
    public RectTransform rectTransformComponent;
    public AudioSource canvasAudioSource;

    [Header("Resources")]
    public AudioClip clickSound;
    public AudioClip onShowSound;

    static RedButton _instance;
    bool visible;

    Vector3 animateFromWorldPosition;
    Vector3 originalPosition;

    /// <summary>
    /// Kept so GameReseted can stop the show coroutine before deactivating the object.
    /// </summary>
    Coroutine currentShowCoroutine;

    public static RedButton Instance
    {
        get
        {
            if (_instance == null)
            {
                // Looked up once by child name under the main content layer, then cached.
                _instance = MainCanvas.Instance.MainContentLayer.transform.Find("RedButton").GetComponent<RedButton>();
            }

            return _instance;
        }
    }

    public bool Visible
    {
        get
        {
            return visible;
        }

        // Hides or shows only the Image, Button and cursor components, not the GameObject, so
        // Update and its timers keep running while the button is invisible.
        set
        {
            visible = value;

            if (value)
            {
                GetComponent<Image>().enabled = true;
                GetComponent<Button>().enabled = true;
                transform.Find("HandCursor").GetComponent<Image>().enabled = true;
            }
            else
            {
                GetComponent<Image>().enabled = false;
                GetComponent<Button>().enabled = false;
                transform.Find("HandCursor").GetComponent<Image>().enabled = false;
            }
        }
    }

    public void ActivateReward(Vector3 animateFromWorldPosition)
    {
        // Set before SetActive(true), because activation runs OnEnable at once and that starts the
        // show coroutine.
        this.animateFromWorldPosition = animateFromWorldPosition;
        gameObject.SetActive(true);

        LevelEffectManager.Instance.FlashLevel(Color.green, 1f);
        LevelEffectManager.Instance.Vibrate(false, 1f, 1f);
    }

    public void GameReseted()
    {
        if (currentShowCoroutine != null)
        {
            StopCoroutine(currentShowCoroutine);
            currentShowCoroutine = null;
        }

        // Deactivating also stops any HideCoroutine still running and raises ActiveSelfChanged
        // through OnDisable.
        gameObject.SetActive(false);

        isHiding = false;
        enabledAt = 0;
        transform.Find("HandCursor").gameObject.SetActive(false);
    }

    public void Click()
    {
        canvasAudioSource.PlayOneShot(clickSound, 1f);
        // Deactivation raises ActiveSelfChanged, and no hide follows, so BonusPerformed is not
        // reported on this path.
        gameObject.SetActive(false);
        NpcManager.Instance.SpawnLiftCar();

        transform.Find("HandCursor").gameObject.SetActive(false);
    }

    void OnEnable()
    {
        currentShowCoroutine = StartCoroutine(ShowCoroutine());
        enabledAt = Time.time;
        imageComponent = GetComponent<Image>();
        // Resets the colour in case a blink left the alpha at .33.
        imageComponent.color = Color.white;
        isHiding = false;
        transform.Find("HandCursor").gameObject.SetActive(false);
        OnActiveSelfChanged(EventArgs.Empty);
    }

    void OnDisable()
    {
        OnActiveSelfChanged(EventArgs.Empty);
    }

    void Start()
    {
        // Set the original position after we found the canvas has already been assigned its  transform.scale
        originalPosition = new Vector3(28.5f, 33.9f, 0f) * MainCanvas.Instance.GetComponent<CanvasScaler>().scaleFactor;
        imageComponent = GetComponent<Image>();
        transform.Find("HandCursor").gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts far in the past so the first blink fires as soon as the 25 s mark passes.
    /// </summary>
    float lastBlink = -100;
    void Update()
    {
        // Enabled at t=10, the cursor appears once t passes 15 and the hide, which turns it off,
        // starts once t reaches 25.
        if (enabledAt != 0f
            && !isHiding
            && Time.time - enabledAt > 5f)
        {
            transform.Find("HandCursor").gameObject.SetActive(true);

            if (Time.time - enabledAt > 25f
                && Time.time - lastBlink > .33f)
            {
                lastBlink = Time.time;
                // Toggles the alpha between 1 and .33 every .33 s.
                imageComponent.color = imageComponent.color.a != 1 ? Color.white : new Color(1, 1, 1, .33f);
            }
        }

        if (enabledAt != 0f
            && !isHiding
            && Time.time - enabledAt >= 15f)
        {
            // Set before starting the coroutine so later frames past the 15 s mark do not start it
            // again.
            isHiding = true;
            StartCoroutine(HideCoroutine());
        }
    }

    bool isHiding = false;
    IEnumerator HideCoroutine()
    {
        transform.Find("HandCursor").gameObject.SetActive(false);

        float duration = 0.5f;
        float startTime = Time.time;
        float endTime = startTime + duration;
        while (Time.time < endTime)
        {
            float t = Helper.EasyInOut((Time.time - startTime), duration, 0, 1);
            Debug.Log("t=" + t + ";Time=" + Time.time + ";startTime=" + startTime + ";endTime=" + endTime);
            // Scale runs from 1 toward 0 as the eased t grows over the 0.5 s.
            transform.localScale = new Vector3(1 - t, 1 - t, 1 - t);

            yield return null;
        }

        gameObject.SetActive(false);
        BonusManager.Instance.BonusPerformed();
    }

    protected virtual void OnActiveSelfChanged(EventArgs e)
    {
        // Copied to a local so an unsubscribe between the null check and the call cannot leave a
        // null handler.
        EventHandler handler = ActiveSelfChanged;
        if (handler != null)
            handler(this, e);
    }
}
