/*
 * Drives the shop and its dialogs through scripted clicks and waits, on a Game seeded with a coin
 * balance. It then reads back inventory counts and label texts. The tests cover confirmations and
 * the one-time thank-you, the badge count on the shop button, refusal of items owned for good, and
 * coin packs offered when coins run short.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    private const string Alert = "AlertBox/Background/";
    private const string Badge = "ShopButton/NotificationText";

    [Fact]
    public void BuyingWithCoinsAsksOnceThenThanksOnceOnClose()
    {
        // Starts with 130 coins; dynamites cost 30, so the first buy leaves 100.
        using var game = new Game((Game.Field(ItemId.Coin), 130));
        game.Run("click ShopButton", "wait 1", "click Dynamite/BuyButton", "wait 0.5");
        Assert.Equal("Buy 3 dynamites for 30 coins?", game.Text(Alert + "MessageLabel"));
        // With the don't-ask toggle set, the landmines are bought without a prompt; the balance
        // falls from 100 to 60, so two landmines cost 40.
        game.Run("toggle DontAskNextTime", "click YesButton", "click Landmines/BuyButton", "wait 2");
        Assert.Equal(3, game.Inventory(1));
        Assert.Equal(2, game.Inventory(ItemId.Landmine));
        Assert.Equal(60, game.Inventory(ItemId.Coin));
        Assert.Equal("60", game.Text("Shop(Clone)/Background/TitleCoinAmount"));
        Assert.Equal("You have 2", game.Text("Landmines/Amount"));

        // Closing the shop after buying shows the thank-you. The badge reads 1 because 60 lies
        // between the 40 and 70 thresholds tested below.
        game.Run("click Shop(Clone)/CloseButton", "wait 1");
        Assert.Equal("Purchased Items", game.Text(Alert + "TitleLabel"));
        Assert.Equal("60", game.Text("Top/ShopButton/TitleCoinAmount"));
        Assert.Equal("1", game.Text(Badge));

        // After the shop is reopened, the confirmation appears again, so the don't-ask choice held
        // only for the earlier visit.
        game.Run("click Background/CloseButton", "wait 1", "click ShopButton", "wait 1", "click FastArrows/BuyButton", "wait 0.5");
        Assert.Equal("Confirmation", game.Text(Alert + "TitleLabel"));
        game.Run("click YesButton", "wait 1", "click Shop(Clone)/CloseButton", "wait 1");
        Assert.Equal(1, game.Inventory(0));
        // This second close shows no dialog, so the thank-you came only once.
        Assert.Null(game.Text(Alert + "TitleLabel"));
    }

    [Fact]
    public void ADialogOpenedByAnotherDialogsButtonKeepsItsOwnCallbacks()
    {
        using var game = new Game();
        bool closed = false;
        // The first prompt's no action opens a second prompt from within its own button handler.
        // The clicks below must still reach that prompt's yes action and then the alert's close
        // action.
        AlertBox.Instance.PromptYesNo("Leave?", "Sure?", yes => { }, "Yes", () =>
            AlertBox.Instance.PromptYesNo("Restart?", "Sure?", yes => AlertBox.Instance.Alert("Done", "Restarted", "Ok", ok => closed = true)));
        game.Run("wait 0.5", "click NoButton", "wait 0.5", "click YesButton", "wait 0.5");
        Assert.Equal("Done", game.Text(Alert + "TitleLabel"));
        game.Run("click Background/CloseButton", "wait 0.5");
        Assert.True(closed);
    }

    [Theory]
    [InlineData(39, null)]
    [InlineData(40, "1")]
    [InlineData(70, "2")]
    [InlineData(90, "3")]
    public void BadgeCountsCoinThresholds(int coins, string badge)
    {
        // At 39 coins no badge shows; 40, 70 and 90 coins give 1, 2 and 3.
        using var game = new Game((Game.Field(ItemId.Coin), coins));
        Assert.Equal(badge, game.Text(Badge));
    }

    [Fact]
    public void FastArrowsAreRefusedOnceOwnedForGood()
    {
        // PermanentFastArrows takes 150 of the 200 coins, leaving the 50 checked at the end.
        using var game = new Game((Game.Field(ItemId.Coin), 200));
        game.Run("click ShopButton", "wait 1", "click PermanentFastArrows/BuyButton", "wait 0.5", "click YesButton", "wait 1");
        Assert.Equal(1, game.Inventory(7));
        foreach (var item in new[] { "FastArrows", "PermanentFastArrows" })
        {
            game.Run("click " + item + "/BuyButton", "wait 0.5");
            Assert.Equal("Item already bought", game.Text(Alert + "TitleLabel"));
            game.Run("click Background/CloseButton", "wait 0.5");
        }
        Assert.Equal(0, game.Inventory(0));
        Assert.Equal(50, game.Inventory(ItemId.Coin));
    }

    [Theory]
    [InlineData(250, 250, "$0.99")]
    [InlineData(251, 1250, "$3.99")]
    public void TooFewCoinsOffersACoinPackThatTheStoreDeclines(int shortfall, int pack, string price)
    {
        using var game = new Game((Game.Field(ItemId.Coin), 30));
        game.Run("click ShopButton", "wait 1");
        // Setting the price after the shop opens leaves the buyer exactly shortfall coins short.
        Commands.Find<ShopItem>("PermanentFastArrows").price = 30 + shortfall;
        game.Run("click PermanentFastArrows/BuyButton", "wait 0.5");
        // A shortfall of 250 is met by the 250 pack, while 251 needs the 1250 pack.
        Assert.Equal($"You dont have enough coins, do you wish to purchase {pack} coins for {price}?", game.Text(Alert + "MessageLabel"));
        game.Run("click YesButton", "wait 0.5");
        Assert.True(game.Logged($"payment declined for LabOutbreak{pack}Coins"));
        Assert.Equal("Purchase failed", game.Text(Alert + "TitleLabel"));
        Assert.Equal("PaymentDeclined", game.Text(Alert + "MessageLabel"));
        Assert.Equal(30, game.Inventory(ItemId.Coin));
    }

    [Fact]
    public void PaidCoinPacksAddTheirCoins()
    {
        using var game = new Game((Game.Field(ItemId.Coin), 30));
        StandInStore.Pays = true;
        game.Run("click ShopButton", "wait 1", "click PermanentFastArrows/BuyButton", "wait 0.5", "click YesButton", "wait 0.5");
        // At its price of 150, 30 coins are 120 short, so the 250 pack is offered. Once it is
        // paid, the balance is 30 + 250 = 280, and the arrows themselves are not bought.
        Assert.Equal(280, game.Inventory(ItemId.Coin));
        Assert.Equal(1, game.Inventory(ItemId.HaveMadeAppStorePurchase));
        Assert.Null(game.Text(Alert + "TitleLabel"));

        game.Run("click Coins1250/BuyButton", "wait 0.5");
        Assert.Equal("Buy 1250 coins?", game.Text(Alert + "MessageLabel"));
        game.Run("click YesButton", "wait 2");
        // 280 + 1250 = 1530, shown in the shop title as well.
        Assert.Equal(1530, game.Inventory(ItemId.Coin));
        Assert.Equal("1530", game.Text("Shop(Clone)/Background/TitleCoinAmount"));
    }
}
