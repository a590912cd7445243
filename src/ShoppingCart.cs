/*
 * Controls the open shop: it stacks the item rows, swaps the game's audio for shopping music, and
 * keeps the title's coin total in step with inventory field 3. When the balance changes, the total
 * counts up or down with sounds. The displayed text itself is the counter's starting point.
 * purchasedSomething and dontAsk are written by shop items and read by ShopButton; since they are
 * NonSerialized, both start false in each new shop.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShoppingCart : BaseBehaviour
{
    private Text coinText;

    [Header("Resources")]
    public AudioClip shoppingMusic;
    public AudioClip scoreCountingAudioClip;
    public AudioClip cashAudioClip;

    public AudioSource audioSourceComponent;

    /// <summary>
    /// If the user has purchased something, change the field
    /// hasPurchased to 1 to let the game know the user can see the alert
    /// </summary>
    [NonSerialized]
    public bool purchasedSomething;
    [NonSerialized]
    public bool dontAsk;

    private void Awake()
    {
        coinText = transform.Find("Background/TitleCoinAmount").GetComponent<Text>();
        InventorySystem.Instance.InventoryChanged += InventorySystem_Instance_InventoryChanged;

        AlignItems();
    }

    private void AlignItems()
    {
        var insertIndex = 0;
        // Rows are 150 units apart and each item is 140 tall. Only a Seperator child advances the
        // row, so every item needs a separator after it or the next item overlaps it. Example: row
        // 0's item spans 0 to -140, its separator -138 to -142, and the next item starts at -150.
        foreach (Transform child in transform.Find("Background/Scroll View/Viewport/Content"))
        {
            var rect = child.gameObject.GetComponent<RectTransform>();
            if (child.name != "Seperator")
            {
                rect.offsetMax = new Vector2 { x = 0, y = -insertIndex * 150 };
                rect.offsetMin = new Vector2 { x = 0, y = -(insertIndex * 150 + 140) };
            }
            else
            {
                rect.offsetMax = new Vector2 { x = 0, y = -(insertIndex * 150 + 140 - 2) };
                rect.offsetMin = new Vector2 { x = 0, y = -(insertIndex * 150 + 140 + 2) };
                insertIndex++;
            }
        }

        var containerRect = transform.Find("Background/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        containerRect.offsetMax = new Vector2 { x = 0, y = 0 };
        // Content height is one row more than the separator count, so three separators give 600
        // units.
        containerRect.offsetMin = new Vector2 { x = 0, y = -((insertIndex + 1) * 150) };
    }

    protected override void OnDestroyButNotQuit()
    {

        if (InventorySystem.Instance != null)
        {
            InventorySystem.Instance.InventoryChanged -= InventorySystem_Instance_InventoryChanged;
        }

        if (MainCanvas.Instance != null)
        {
            // Stops the shopping music when the shop is destroyed.
            MainCanvas.Instance.MusicPlayerAudioSource.Stop();
        }
        base.OnDestroyButNotQuit();
    }

    private void Start()
    {
        UpdateView(false);

        // The game's own audio is stopped, the music player switches to shoppingMusic at full
        // volume, and the list scrolls back to the top.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.audioSourceComponent.Stop();
        }

        MainCanvas.Instance.MusicPlayerAudioSource.clip = shoppingMusic;
        MainCanvas.Instance.MusicPlayerAudioSource.volume = 1;
        MainCanvas.Instance.MusicPlayerAudioSource.Play();

        transform.Find("Background/Scroll View/Viewport/Content").GetComponent<RectTransform>().anchoredPosition =
            new Vector2(0, 0);
    }

    private void InventorySystem_Instance_InventoryChanged(object sender, InventoryChangedEventArgs e)
    {
        if (e.Field != ItemId.Coin) return;

        UpdateView(true);

    }

    private void UpdateView(bool animated=true)
    {
        if (!animated)
        {
            coinText.text = InventorySystem.Instance.ReadValue(ItemId.Coin).ToString();
        }
        else
        {

            int currentAmount;
            // Prevent looping if not a number
            if (!int.TryParse(coinText.text, out currentAmount))
            {
                // If the title text isn't a number, the total is written directly instead of
                // counted.
                UpdateView(false);
                return;
            }

            StopAllCoroutines();
            StartCoroutine(UpdateCoroutine(currentAmount, InventorySystem.Instance.ReadValue(ItemId.Coin)));
        }
    }
    

    private IEnumerator UpdateCoroutine(int fromAmount, int toAmount)
    {
        
        var startTime = Time.unscaledTime;
        // The count runs at 60 coins per second, capped at 0.5 s when the balance drops and 1.5 s
        // when it rises. For example, 100 to 250 would take 2.5 s and is cut to 1.5 s.
        var duration = Mathf.Abs((toAmount - fromAmount) / 60.0f);


        if (fromAmount > toAmount)
        {
            // Max 0.5
            if (duration > 0.5f)
            {
                duration = 0.5f;
            }
        }
        else if (fromAmount < toAmount)
        {
            // Max 1.5
            if (duration > 1.5f)
            {
                duration = 1.5f;
            }
        }


        var endTime = startTime + duration;

        // Unscaled time keeps the count running while the game is paused, and the counting clip
        // restarts whenever it finishes.
        while (Time.unscaledTime <= endTime)
        {
            if (!audioSourceComponent.isPlaying)
            {
                audioSourceComponent.PlayOneShot(scoreCountingAudioClip, 0.5f);
            }


            coinText.text = ((int)Mathf.Floor(Mathf.Lerp(fromAmount, toAmount, (Time.unscaledTime - startTime)/duration))).ToString();
            yield return null;
        }

        if (audioSourceComponent.isPlaying)
        {
            audioSourceComponent.Stop();
        }

        // The exact target is written after the loop because the floored interpolation can stop
        // short of it; the cash sound marks the end.
        coinText.text = toAmount.ToString();
        audioSourceComponent.PlayOneShot(cashAudioClip);
    }
}
