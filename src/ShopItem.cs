/*
 * Drives one shop entry: it shows its price and owned count, and on a click either buys the item
 * with coins or, when coins fall short, offers a coin pack through PurchaseSystem. Inventory field
 * 3 is the coin balance, and itemId names the field this entry stocks; a change to that field
 * makes the count blink. The shared ShoppingCart carries two flags across entries: dontAsk skips
 * the confirmation prompt, and purchasedSomething is read by ShopButton when the shop closes.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : BaseBehaviour
{
    public int itemId;
    public int itemAmountPerTransaction;
    public int price;
    public string amountFormat;
    public string confirmationMessage;
    public ShoppingCart shoppingCart;

    private void Awake()
    {
        InventorySystem.Instance.InventoryChanged += InventorySystem_InventoryChanged;
        // The buy button and the thumbnail both start the same purchase flow.
        transform.Find("BuyButton").GetComponent<Button>().onClick.AddListener(BuyButton_Clicked);


        transform.Find("Thumbnail").GetComponent<Button>().onClick.AddListener(BuyButton_Clicked);
    }
    private void Start()
    {
        UpdateView(false);
    }

    protected override void OnDestroyButNotQuit()
    {
        if (InventorySystem.Instance != null)
        {
            InventorySystem.Instance.InventoryChanged -= InventorySystem_InventoryChanged;
        }
        transform.Find("BuyButton").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Thumbnail").GetComponent<Button>().onClick.RemoveAllListeners();
    }

    private void InventorySystem_InventoryChanged(object sender, InventoryChangedEventArgs e)
    {
        if (e.Field == itemId)
        {
            UpdateView(true);
        }
    }

    private void BuyButton_Clicked()
    {
        MainCanvas.Instance.PlayClickSound();

        // If is Fast arrow check if already bought then don't buy again..
        if ((itemId == 0 || itemId == 7) &&
            InventorySystem.Instance.ReadValue(7) > 0)
        {
            // Items 0 and 7 are refused once field 7 is above zero, so this permanent item can be
            // bought only once.
            AlertBox.Instance.Alert(
                "Item already bought",
                "You have already bought fast arrows (permanently).",
                "Ok", null, true);

            return;
        }

        if (InventorySystem.Instance.ReadValue(3) >= price)
        {
            if (shoppingCart.dontAsk)
            {
                BuyThisItem();
            }
            else
            {
                // The prompt formats confirmationMessage with the price as {0}. Confirming buys
                // the item and stores the prompt's dontAsk choice on the cart, so later purchases
                // in this shop skip the prompt.
                AlertBox.Instance.PromptYesNo("Confirmation", string.Format(confirmationMessage, price), (dontAsk) =>
                {
                    BuyThisItem();
                    shoppingCart.dontAsk = dontAsk;
                },
                "Confirm", null,
                "Cancel", true);
            }
        }
        else
        {
            var userDismissed = false;
            var title = "Not enough coins";
            // coinsWeHaveRemaining holds the shortfall. A price of 300 with 100 coins gives 200,
            // which picks the 250-coin pack; a shortfall of 400 picks the 1250-coin pack.
            var coinsWeHaveRemaining = price - InventorySystem.Instance.ReadValue(3);
            var productId = coinsWeHaveRemaining > 250 ? "LabOutbreak1250Coins" : "LabOutbreak250Coins";
            var productCoinAmount = coinsWeHaveRemaining > 250 ? 1250 : 250;
            // Dismissing this waiting alert sets userDismissed, which makes both GetPrice
            // callbacks return without showing anything.
            AlertBox.Instance.Alert(title, "Please wait while we are checking the coin price..", "Dismiss", a =>
            {
                userDismissed = true;
            }, true);

            // Try to check price..
            PurchaseSystem.Instance.GetPrice(productId, (amount, currCode, amountStr) =>
            {
                if (userDismissed) return;
                // Unity's overloaded comparison makes a destroyed item equal null, so a price that
                // arrives after the item is gone is ignored.
                if (this == null) return;

                AlertBox.Instance.PromptYesNo(title, string.Format("You dont have enough coins, do you wish to purchase {0} coins for {1}?", productCoinAmount, amountStr), a =>
                {
                    AlertBox.Instance.NonDismissableAlert("Please wait..", "Contacting the store..");
                    // On success the pack's coins are added, field 4 is set to 1 and the inventory
                    // is saved before the waiting alert is hidden. On failure the alert is
                    // replaced with the store's error text.
                    PurchaseSystem.Instance.Purchase(productId, () =>
                    {
                        // Success
                        InventorySystem.Instance.Add(3, productCoinAmount);
                        InventorySystem.Instance.SetValue(4, 1);
                        InventorySystem.Instance.Save();

                        AlertBox.Instance.Hide();
                    }, delegate(string err)
                    {
                        // Failure
                        AlertBox.Instance.Alert("Purchase failed", err, "Ok", null, true);
                    });
                }, "Purchase coins", null, "No", false);
            }, delegate(string a)
            {
                if (userDismissed) return;
                AlertBox.Instance.Alert(title, "Failed to purchase this item, please make sure you are connected to the internet then try again.", "Dismiss", null, true);
            });
        }
    }

    private void UpdateView(bool animated)
    {

        transform.Find("BuyButton/Text").GetComponent<Text>().text = "Buy for " + price;

        var amount = InventorySystem.Instance.ReadValue(itemId);
        if (amount > 0)
        {
            var amountText = transform.Find("Amount").GetComponent<Text>();
            amountText.text = string.Format(amountFormat, InventorySystem.Instance.ReadValue(itemId));

            if (animated)
            {

                // The amount text toggles visibility each time 0.1 s of unscaled time passes,
                // about ten blinks over the one-second animation. It is forced visible at the end
                // so it never stays hidden.
                var lastFlip = Time.unscaledTime;
                var flipInterval = 100f/1000f;

                StopAllCoroutines();


                AnimateUnsacledTime(1, (t, tp) =>
                {
                    if (Time.unscaledTime - lastFlip >= flipInterval)
                    {
                        lastFlip = Time.unscaledTime;
                        amountText.enabled = !amountText.enabled;
                    }

                }, () =>
                {
                    amountText.enabled = true;
                });
            }
        }
        else
        {
            // A zero or negative count shows no amount text.
            transform.Find("Amount").GetComponent<Text>().text = string.Empty;
        }
    }


    /// <summary>
    /// Adds itemAmountPerTransaction to the item's field, deducts price from the coins and saves.
    /// Both callers run only after the balance has been checked against price.
    /// </summary>
    private void BuyThisItem()
    {
        InventorySystem.Instance.Add(itemId, itemAmountPerTransaction);
        InventorySystem.Instance.Deduct(3, price);
        InventorySystem.Instance.Save();
        shoppingCart.purchasedSomething = true;

        FB.LogAppEvent("ShopItemBought_" + itemId);
    }
}
