/*
 * The end-of-round panel that gives free coins: one coin for every 10 points of the final score.
 * Initialize fills the amount label and shows the panel when there are coins to give; its Continue
 * button adds the coins to the inventory, saves it and raises ContinueClicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FreeCoinsPanel : MonoBehaviour
{
    private int coinAmount;

    public event EventHandler ContinueClicked;

    /// <summary>
    /// 1 when the panel has coins to give, otherwise 0.
    /// </summary>
    public int ItemsCount { get; private set; }

    public void Initialize(FinalScore finalScore)
    {
        this.coinAmount = finalScore.TotalScore / 10;
        this.ItemsCount = this.coinAmount > 0 ? 1 : 0;
        this.transform.Find("CoinAmountLabel").GetComponent<Text>().text = "+" + this.coinAmount.ToString();

        // The panel is created parked off screen; it comes into view only with something to give.
        if (this.ItemsCount > 0)
        {
            this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
    }

    protected virtual void OnContinueClicked(EventArgs e)
    {
        if (this.ContinueClicked != null)
        {
            this.ContinueClicked(this, e);
        }
    }

    private void Awake()
    {
        var continueButton = this.transform.Find("ContinueButton").GetComponent<Button>();
        continueButton.onClick.AddListener(() =>
        {
            // Cleared on the first click, so a double tap cannot give the coins twice.
            continueButton.onClick.RemoveAllListeners();
            MainCanvas.Instance.PlayClickSound();
            InventorySystem.Instance.Add(ItemId.Coin, this.coinAmount);
            InventorySystem.Instance.Save();
            this.OnContinueClicked(EventArgs.Empty);
        });
    }
}
