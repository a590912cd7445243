/*
 * Opens the settings menu: Click plays the click sound and creates the menu prefab centred in
 * MainCanvas's main content layer, while Instance finds the button at Bottom/SettingsButton under
 * that layer on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour
{
	public GameObject settingsMenuPrefab;

	private static SettingsButton _instance;

	public static SettingsButton Instance
	{
		get
		{
			if (_instance == null) {
				_instance = MainCanvas.Instance.MainContentLayer.transform.Find("Bottom/SettingsButton").GetComponent<SettingsButton>();
			}
			return _instance;
		}
	}

	public void Click()
	{
		MainCanvas.Instance.PlayClickSound();

		var obj = GameObject.Instantiate(this.settingsMenuPrefab);
		// Passing false keeps the prefab's local layout rather than its world position; scale and
		// position are then reset.
		obj.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform, false);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
	}
}
