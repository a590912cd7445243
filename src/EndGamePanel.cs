/*
 * Hides the panel while the settings menu is open by scaling it to zero, and restores scale one
 * when the menu closes; the object stays active throughout. The handlers are added in Awake and
 * removed when the panel is destroyed outside of quitting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EndGamePanel : BaseBehaviour {

    private void Awake()
    {
		MainCanvas.Instance.SettingsMenuShown += MainCanvas_Instance_SettingsMenuShown;
		MainCanvas.Instance.SettingsMenuHidden += MainCanvas_Instance_SettingsMenuHidden;
	}

	protected override void OnDestroyButNotQuit()
	{
		// Removing the handlers stops the canvas events from calling into a destroyed panel.
		MainCanvas.Instance.SettingsMenuShown -= MainCanvas_Instance_SettingsMenuShown;
		MainCanvas.Instance.SettingsMenuHidden -= MainCanvas_Instance_SettingsMenuHidden;
		base.OnDestroyButNotQuit();
	}

	private void MainCanvas_Instance_SettingsMenuShown(object sender, EventArgs e)
    {
		transform.GetComponent<RectTransform>().localScale = Vector3.zero;
    }

	private void MainCanvas_Instance_SettingsMenuHidden(object sender, EventArgs e)
	{
		transform.GetComponent<RectTransform>().localScale = Vector3.one;
	}
}
