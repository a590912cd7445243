/*
 * Shows a challenge-completed popup that centres the reward amount and coin icon, counts the
 * amount up with sounds, then calls the caller's completion; the continue button separately raises
 * ContinueClicked. While the settings menu is open, the window is scaled to zero rather than
 * deactivated, so a running count keeps going underneath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCompletedWindow : BaseBehaviour
{
    public AudioClip winSound;
    public AudioClip scoreCountingSound;

    public event EventHandler ContinueClicked;
    protected virtual void OnContinueClicked(EventArgs e)
    {
        if (this.ContinueClicked != null) {
            this.ContinueClicked(this, e);
        }
    }

    public void Awake()
    {
        MainCanvas.Instance.SettingsMenuShown += this.MainCanvas_SettingsMenuShown;
        MainCanvas.Instance.SettingsMenuHidden += this.MainCanvas_SettingsMenuHidden;
    }

    protected override void OnDestroyButNotQuit()
    {
        MainCanvas.Instance.SettingsMenuShown -= this.MainCanvas_SettingsMenuShown;
        MainCanvas.Instance.SettingsMenuHidden -= this.MainCanvas_SettingsMenuHidden;
    }

    private void MainCanvas_SettingsMenuHidden(object sender, EventArgs e)
    {
        this.GetComponent<RectTransform>().localScale = new UnityEngine.Vector3(1, 1, 1); 
    }
    
    private void MainCanvas_SettingsMenuShown(object sender, EventArgs e)
    {
        this.GetComponent<RectTransform>().localScale = new UnityEngine.Vector3(0, 0, 0); 
    }

    // Use this for initialization
    private void Start ()
    {
        this.transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(() => {
            MainCanvas.Instance.PlayClickSound();
            // Continuing is reported only through this event; the completion passed to Show fires
            // earlier, when the count finishes.
            this.OnContinueClicked(EventArgs.Empty);
        });
    }

    public void Show(int rewardAmount, string description, System.Action completion)
    {
        this.StartCoroutine(ShowCoroutine(rewardAmount, description, completion));
    }

    private IEnumerator ShowCoroutine(int rewardAmount, string description, System.Action completion)
    {
        MainCanvas.Instance.AudioSource.PlayOneShot(this.winSound);
        var rectTransform = this.GetComponent<RectTransform>();

        var amountLabel = this.transform.Find("RewardCoinAmountLabel").GetComponent<Text>();
        var amountRectTransform = amountLabel.GetComponent<RectTransform>();
        // The label is sized to the final amount's width up front, so the counting digits never
        // resize it.
        var amountLabelWidth = Helper.GetTextWidth(amountLabel, rewardAmount.ToString());

        var coinRectTransform = this.transform.Find("Coin").GetComponent<RectTransform>();
        
        this.transform.Find("RewardReasonLabel").GetComponent<Text>().text = description;
        
        amountRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, amountLabelWidth);
        // Label and coin are centred as one group: a 600-wide window, a 100-wide label and a
        // 60-wide coin put the label at x 220. The coin goes at 220 + 100 + 30 = 350, its x offset
        // by half its width.
        amountRectTransform.anchoredPosition =  new Vector2() { x = (rectTransform.rect.width - amountLabelWidth - coinRectTransform.rect.width) / 2f, y = amountRectTransform.anchoredPosition.y, };
        coinRectTransform.anchoredPosition = new Vector2() { x = amountRectTransform.anchoredPosition.x + amountLabelWidth + coinRectTransform.rect.width / 2f, y = coinRectTransform.anchoredPosition.y, };

        MainCanvas.Instance.AudioSource.PlayOneShot(this.scoreCountingSound);
        // The count takes 0.1 s per coin, at most 1.5 s: 5 coins count for 0.5 s and 40 coins for
        // 1.5 s. A reward of zero skips the loop.
        var duration = 0.1 * rewardAmount;
        if (duration > 1.5) {
            duration = 1.5;
        }
        var startTime = Time.unscaledTime;
        var endTime = startTime + duration;
        while (Time.unscaledTime < endTime) {
            var progress = (Time.unscaledTime - startTime) / (float)duration;
            // Values are rounded rather than floored, so the count reaches the final number
            // slightly before the time runs out.
            amountLabel.text = ((int)Mathf.Round(progress * rewardAmount)).ToString();
            yield return null;
        }

        // The last frame's progress is below 1, so the exact reward is written once the loop ends.
        amountLabel.text = rewardAmount.ToString();

        if (completion != null) {
            completion();
        }

        yield return null;
    }
}
