/*
 * Runs the button that throws dynamite. Each press spawns the dynamite prefab, plays the throw
 * sound and the hero's attack trigger, and takes one from the stored inventory. The per-game count
 * is loaded from the inventory when a game starts. The button shows only while that count is above
 * zero and the state machine is in "Playing". Its position depends on whether the red button is
 * visible, so the view is redrawn on game start, on state change and when the red button's
 * visibility changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DynamiteButton : MonoBehaviour {

	private Text label;

	private Button button;

	public AudioClip dynamiteThrowSound;

	public GameObject dynamitePrefab;

	public Transform dynamiteThrowStartPoint;

	public AudioSource audioSourceComponent;

	/// <summary>
	/// Copied from the inventory at game start and decremented locally on each throw.
	/// </summary>
	private int dynamitesCountForThisGame;

	/// <summary>
	/// Starts far in the past so the first press always passes the 0.25 s check.
	/// </summary>
	private float lastClick = -100.0f;

	private void StateMachine_StateChanged(object sender, EventArgs e)
    {
		UpdateView ();
	}

	private void RedButton_ActiveSelfChanged(object sender, EventArgs e)
    {
		UpdateView ();
	}

	private void Button_Click()
    {
		MainCanvas.Instance.PlayClickSound ();
		// Ignores presses within 0.25 s of the last accepted one. Unscaled time keeps this check
		// independent of Time.timeScale. The click sound above still plays for ignored presses.
		if (Time.unscaledTime - lastClick < 0.25f) {
			return;
		}
		lastClick = Time.unscaledTime;
		if (dynamitesCountForThisGame > 0) {
            GameObject dynamite = Instantiate(this.dynamitePrefab);
			// The dynamite spawns 5 units further along z than the throw start point.
			dynamite.transform.position = this.dynamiteThrowStartPoint.transform.position
				+ new Vector3 (0, 0, 5.0f);

            Dynamite dynamiteComponent = dynamite.GetComponent<Dynamite>();
            dynamiteComponent.audioSourceComponent = audioSourceComponent;
			audioSourceComponent.PlayOneShot (this.dynamiteThrowSound);
			if (GameManager.Instance.hero != null) {
				GameManager.Instance.hero.GetComponent<Animator> ().SetTrigger ("MeleAttack");
			}
			InventorySystem.Instance.Deduct (1, 1);
			// Saves the inventory change at once; the local counter is decremented separately just
			// after.
			InventorySystem.Instance.Save ();
			dynamitesCountForThisGame--;

			UpdateView ();
		}

	}

	private void GameManager_Instance_GameStarted (object sender, EventArgs e)
    {
		dynamitesCountForThisGame = InventorySystem.Instance.ReadValue (1);
		UpdateView ();
	}



    private void Awake()
    {
        label = transform.Find("CountLabel").GetComponent<Text>();
        button = transform.Find("DynamiteButtonImage").GetComponent<Button>();
        button.onClick.AddListener(Button_Click);
		GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
		GameManager.Instance.StateMachine.StateChanged += StateMachine_StateChanged;
		RedButton.Instance.ActiveSelfChanged += RedButton_ActiveSelfChanged;
    }

    private void Start () 
    {
		UpdateView ();
	}

	/// <summary>
	/// Deactivating this object leaves the event subscriptions from Awake in place, so later events
	/// still arrive here and can show the button again.
	/// </summary>
	private void UpdateView()
    {
        gameObject.SetActive (dynamitesCountForThisGame > 0 && GameManager.Instance
			.StateMachine.CurrentState.GetName () == "Playing");

		// Sits at x 65 while the red button is visible and at x 7.5 otherwise.
		if (RedButton.Instance.gameObject.activeSelf) {
			GetComponent<RectTransform> ().anchoredPosition = new Vector2 {
				x = 65.0f,
				y = 5.5f
			};
		} else {
			GetComponent<RectTransform> ().anchoredPosition = new Vector2 {
				x = 7.5f,
				y = 5.5f
			};
		}
		label.text = dynamitesCountForThisGame.ToString ();
    }
}
