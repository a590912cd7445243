/*
 * Opens the shop on its own content layer of the main canvas, slides it down from above, and
 * removes it when the shop's close button is pressed. The `shop` field is the only state: while it
 * is non-null a second shop cannot open, and closing clears it. A badge on the button shows 1 to 3
 * based on the coin balance in inventory field 3 and refreshes whenever that field changes.
 * ShoppingCartCloseClicked fires before the close work runs.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : BaseBehaviour
{
    public GameObject shopPrefab;
    private GameObject shop;

    public event EventHandler ShoppingCartCloseClicked;

    protected virtual void OnShoppingCartCloseClicked(EventArgs e)
    {
        EventHandler handler = ShoppingCartCloseClicked;
        if (handler != null) handler(this, e);
    }


    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ShopButton_Clicked);
        InventorySystem.Instance.InventoryChanged += InventorySystem_Instance_InventoryChanged;
    }


    private void Start()
    {
            UpdateNotifications();
    }

    protected override void OnDestroyButNotQuit()
    {
        if (InventorySystem.Instance != null)
        {
            InventorySystem.Instance.InventoryChanged -= InventorySystem_Instance_InventoryChanged;
        }
        GetComponent<Button>().onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Badge thresholds are 40, 70 and 90 coins, giving 1, 2 and 3. For example, 75 coins shows
    /// "2", and below 40 both badge objects are hidden.
    /// </summary>
    private void UpdateNotifications()
    {
        var cash = InventorySystem.Instance.ReadValue(ItemId.Coin);
        var badgeCount = 0;
        if (cash >= 40) badgeCount = 1;
        if (cash >= 70) badgeCount = 2;
        if (cash >= 90) badgeCount = 3;
        if (badgeCount > 0)
        {


            transform.Find("NotificationBackground").gameObject.SetActive(true);
            transform.Find("NotificationText").GetComponent<Text>().text = badgeCount.ToString();
            transform.Find("NotificationText").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("NotificationBackground").gameObject.SetActive(false);
            transform.Find("NotificationText").gameObject.SetActive(false);
        }
    }

    private void ShopButton_Clicked()
    {
        MainCanvas.Instance.PlayClickSound();

        // While a shop is open, clicks still play the click sound but open nothing.
        if (shop != null) return;

        shop = Instantiate(shopPrefab);

        var topContentLayer = MainCanvas.Instance.CreateContentLayer("Shop");

        var topPadding = 10 + 50;
        // On tablets the width cap is 10 cm converted to canvas points, otherwise 310. A cap of 0
        // means the full layer width; otherwise the layer width wins if it is narrower.
        var shopMaxWidth = MyApplication.IsTablet ? CanvasAutoScaleFactor.CentimetersToCanvasPoint(10f) : 10 + 300;
        var width = shopMaxWidth == 0 ? topContentLayer.rect.width : Mathf.Min(shopMaxWidth, topContentLayer.rect.width);

        // The sop
        shop.transform.SetParent(topContentLayer);
        shop.transform.localScale = Vector3.one;
   
        shop.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        shop.GetComponent<RectTransform>().anchorMax = Vector2.one;
        // Equal left and right insets center the shop: a 500-point layer with a 310-point width
        // leaves 95 on each side. The bottom inset leaves 60 points free.
        shop.GetComponent<RectTransform>().offsetMin = new Vector2((topContentLayer.rect.width - width) / 2, topPadding); // left, bottom
        shop.GetComponent<RectTransform>().offsetMax = new Vector2(-((topContentLayer.rect.width - width) / 2), 0); // right, top
        
        // Animate the sop
        const float duration = 0.5f;
        RectTransform shopRect = shop.GetComponent<RectTransform>();
        // The shop starts one full canvas height above its laid-out position and eases down over
        // half a second of unscaled time, so it still animates while the game is paused.
        Vector2 start = new Vector2(0, 0 + MainCanvas.Instance.RectTransform.rect.height);
        Vector2 end = shopRect.anchoredPosition;
        shopRect.anchoredPosition = start;

        shop.GetComponent<BaseBehaviour>().AnimateUnsacledTime(duration, (t, tp) =>
        {
            shopRect.anchoredPosition = Vector3.Lerp(start, end, Helper.EasyOut(tp));
        }, () =>
        {
            shopRect.anchoredPosition = end;
            // The close listener is attached only after the slide finishes, so the shop cannot be
            // closed mid-animation.
            shop.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(ShoppingCart_CloseClick);
        });


        FB.LogAppEvent("ShopOpens", null, new Dictionary<string, object>
        {
            {"cash", InventorySystem.Instance.ReadValue(ItemId.Coin).ToString()}
        });
    }

    private void ShoppingCart_CloseClick()
    {
        if (shop == null) return;

        OnShoppingCartCloseClicked(EventArgs.Empty);

        // Field 5 works as a saved once-only flag. The alert shows on the first close after a
        // purchase and never again once field 5 is 1.
        if (shop.GetComponent<ShoppingCart>().purchasedSomething &&
            InventorySystem.Instance.ReadValue(5) == 0)
        {

            InventorySystem.Instance.SetValue(5, 1);
            InventorySystem.Instance.Save();
            AlertBox.Instance.Alert("Purchased Items",
                "Your purchased items will be used automatically on your next game. Thank you for shopping.", "Continue", null, true);
        }

        shop.transform.Find("CloseButton").GetComponent<Button>().onClick.RemoveAllListeners();
        // Clearing shop here is what lets the next click open a new shop.
        shop = null;
        MainCanvas.Instance.PlayClickSound();
        MainCanvas.Instance.RemoveTopContentLayer();
        FB.LogAppEvent("ShopCloses");
    }


    private void InventorySystem_Instance_InventoryChanged(object sender, InventoryChangedEventArgs e)
    {
        if (e.Field != ItemId.Coin) return;

        UpdateNotifications();

    }
}
