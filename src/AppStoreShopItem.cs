/*
 * Sells coins for real money through the store. Start writes the store price onto the buy button,
 * and Awake wires both the buy button and the thumbnail to the same handler. A click asks for
 * confirmation and shows a wait message, then either adds the coins, sets the purchase flag and
 * saves the inventory, or replaces the message with the error.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppStoreShopItem : BaseBehaviour {
	public string appStoreId;
	public int coinAmount;
	public string confirmationTitle;
	public string confirmationDesc;
	private void BuyButton_Click () {
		MainCanvas.Instance.PlayClickSound ();
		
		// The flag passed to this callback goes unused; the wait alert replaces the prompt, and a
		// successful purchase hides it.
		AlertBox.Instance.PromptYesNo (confirmationTitle, confirmationDesc, delegate(bool a) {
			AlertBox.Instance.NonDismissableAlert ("Please wait..", "Getting the coins ready for you, please be patient..");
			Debug.Log ("purchasing..");

			PurchaseSystem.Instance.Purchase (appStoreId, delegate () {
				// Success
				InventorySystem.Instance.Add (ItemId.Coin, coinAmount);
				InventorySystem.Instance.SetValue (ItemId.HaveMadeAppStorePurchase, 1);
				InventorySystem.Instance.Save ();
				AlertBox.Instance.Hide ();
			}, delegate (string err) {
				// Failure
				Debug.Log ("FAILURE");
				AlertBox.Instance.Alert ("Error", "Purchase failed, please try again. Error message: " + err, "Dismiss");
			});
		}, "Confirm", null, "Cancel", false);

		// Logged as soon as the prompt opens, whether or not the user confirms.
		Facebook.Unity.FB.LogAppEvent ("ShopAppStoreItemClicked_" + appStoreId);
	}
	
	private void Start () {
		PurchaseSystem.Instance.GetPrice (appStoreId, delegate(decimal price, string dollar, string priceStr) {
			// The price can arrive after this item was destroyed; Unity's overloaded null check
			// then skips the label update.
			if (this == null) return;
			transform.Find ("BuyButton/Text").GetComponent<Text> ().text = "Buy for " + priceStr;
		}, delegate (string a) {
			Debug.Log ("Failed to get price for item " + appStoreId);
		});
	}

	private void Awake () {
		transform.Find ("BuyButton").GetComponent<Button> ().onClick.AddListener (BuyButton_Click);
		transform.Find ("Thumbnail").GetComponent<Button> ().onClick.AddListener (BuyButton_Click);
	}

	// Additional unbind events
	protected override void OnDestroyButNotQuit () {
		transform.Find ("BuyButton").GetComponent<Button> ().onClick.RemoveAllListeners ();
		transform.Find ("Thumbnail").GetComponent<Button> ().onClick.RemoveAllListeners ();
		base.OnDestroyButNotQuit ();
	}
}
