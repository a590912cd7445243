/*
 * Drives one shared modal dialog under the main canvas in three modes: a yes/no prompt, a
 * single-button alert, and a wait message with no buttons. Each public entry point fills in the
 * title, message and button labels, switches child buttons on or off, stores its callbacks in two
 * shared fields and then calls Show. Show binds the button handlers and scales the background in.
 * A click plays a sound, calls Hide, clears both fields and then runs the callback it took from
 * them, so a callback can open a dialog with callbacks of its own. Hide unbinds the handlers and
 * scales out before deactivating, and a callback that opens another dialog cancels that fade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AlertBox : MonoBehaviour {
	/// <summary>
	/// Blocker tint when the dialog is fully shown; ShowCoroutine fades from the hidden colour to
	/// this one and HideCoroutine fades back.
	/// </summary>
	public Color blockerVisibleColor;
	public Color blockerHiddenColor;
	private static AlertBox _instance;

	/// <summary>
	/// Looked up lazily as a direct child named AlertBox of the main canvas; when that child is
	/// missing it returns null without caching, so the lookup repeats on every access.
	/// </summary>
	public static AlertBox Instance {
		get {
			if (_instance == null) {
				Transform t = MainCanvas.Instance.transform.FindChild ("AlertBox");
				if (t == null) {
					return null;
				}
				_instance = t.GetComponent<AlertBox> ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Yes receives the value of the don't-ask toggle, which is false whenever dontAsk is false; no
	/// may be null, and then the No button only closes the dialog. A null string or a null yes
	/// throws before any UI changes.
	/// </summary>
	public void PromptYesNo (string title, string message, Action<bool> yes, string yesLabel = "Yes", Action no = null, string noLabel = "No", bool dontAsk = false) {
		if (noLabel == null) throw new ArgumentNullException ("noLabel");
		if (yesLabel == null) throw new ArgumentNullException ("yesLabel");
		if (title == null) throw new ArgumentNullException ("title");
		if (message == null) throw new ArgumentNullException ("message");
		if (yes == null) throw new ArgumentNullException ("yes");

		currentOkCallback = yes;
		currentCancelCallback = no;
		transform.Find ("Background/TitleLabel").GetComponent<Text> ().text = title;
		transform.Find ("Background/MessageLabel").GetComponent<Text> ().text = message;
		transform.Find ("Background/CloseButton").gameObject.SetActive (false);
		transform.Find ("Background/NoButton").gameObject.SetActive (true);
		transform.Find ("Background/NoButton/Text").GetComponent<Text> ().text = noLabel;
		transform.Find ("Background/YesButton").gameObject.SetActive (true);
		transform.Find ("Background/YesButton/Text").GetComponent<Text> ().text = yesLabel;
		transform.Find ("Background/DontAskNextTime").gameObject.SetActive (dontAsk);
		if (dontAsk) {
			// The toggle is reset each time it is shown, so an earlier choice does not carry over
			// into this prompt.
			transform.Find ("Background/DontAskNextTime").GetComponent<Toggle> ().isOn = false;
		}
		Show ();
	}

	/// <summary>
	/// Completion, when given, runs from the close button and always receives false because the
	/// toggle is hidden; with animated false the dialog appears at full size at once.
	/// </summary>
	public void Alert (string title, string message, string label = "Ok", Action<bool> completion = null, bool animated = true) {
		if (label == null) throw new ArgumentNullException ("label");
		if (message == null) throw new ArgumentNullException ("message");
		if (title == null) throw new ArgumentNullException ("title");

		currentOkCallback = completion;
		currentCancelCallback = null;
		transform.Find ("Background/TitleLabel").GetComponent<Text> ().text = title;
		transform.Find ("Background/MessageLabel").GetComponent<Text> ().text = message;
		transform.Find ("Background/CloseButton").gameObject.SetActive (true);
		transform.Find ("Background/CloseButton/Text").GetComponent<Text> ().text = label;
		transform.Find ("Background/NoButton").gameObject.SetActive (false);
		transform.Find ("Background/YesButton").gameObject.SetActive (false);
		transform.Find ("Background/DontAskNextTime").gameObject.SetActive (false);
		Show (animated);
	}

	/// <summary>
	/// Shows no buttons and stores no callbacks, so the user cannot close it; only a Hide call or
	/// another dialog replaces it.
	/// </summary>
	public void NonDismissableAlert (string title, string message) {
		if (message == null) throw new ArgumentNullException ("message");
		if (title == null) throw new ArgumentNullException ("title");

		currentOkCallback = null;
		currentCancelCallback = null;
		transform.Find ("Background/TitleLabel").GetComponent<Text> ().text = title;
		transform.Find ("Background/MessageLabel").GetComponent<Text> ().text = message;
		transform.Find ("Background/CloseButton").gameObject.SetActive (false);
		transform.Find ("Background/NoButton").gameObject.SetActive (false);
		transform.Find ("Background/YesButton").gameObject.SetActive (false);
		transform.Find ("Background/DontAskNextTime").gameObject.SetActive (false);
		Show ();
	}

	private void CloseButton_Click () {
		MainCanvas.Instance.PlayClickSound ();
		// Hide runs before the callback, so the callback can open a new dialog, and that dialog's
		// Show stops the fade started here.
		Hide ();
		Action<bool> okCallback = currentOkCallback;
		currentOkCallback = null;
		currentCancelCallback = null;
		if (okCallback != null) {
			okCallback (GetDontAskNextTimeToggleValue ());
		}
	}

	/// <summary>
	/// The cancel callback takes no arguments, so only the yes path ever sees the toggle value.
	/// </summary>
	private void NoButton_Click () {
		MainCanvas.Instance.PlayClickSound ();
		Hide ();
		Action cancelCallback = currentCancelCallback;
		currentOkCallback = null;
		currentCancelCallback = null;
		if (cancelCallback != null) {
			cancelCallback ();
		}
	}
	
	private void YesButton_Click () {
		MainCanvas.Instance.PlayClickSound ();
		Hide ();
		Action<bool> okCallback = currentOkCallback;
		currentOkCallback = null;
		currentCancelCallback = null;
		if (okCallback != null) {
			okCallback (GetDontAskNextTimeToggleValue ());
		}
	}

	/// <summary>
	/// Moving to the last sibling draws the dialog above the rest of the canvas. Only an inactive
	/// dialog gets the grow-in animation. One that is already active, for example mid-fade after
	/// Hide, or one shown with animated false, has any running fade stopped and is set straight to
	/// full scale and the full blocker colour.
	/// </summary>
	private void Show (bool animated = true) {
		transform.SetAsLastSibling ();
		if (animated && !gameObject.activeSelf) {
			StopAllCoroutines ();
			gameObject.SetActive (true);
			StartCoroutine (ShowCoroutine ());

		} else {
			gameObject.SetActive (true);
			StopAllCoroutines ();
			BindEvents ();
			transform.Find ("Background").GetComponent<RectTransform> ().localScale = Vector3.one;
			transform.Find ("Blocker").GetComponent<RawImage> ().color = blockerVisibleColor;
		}
	}

	public void Hide () {
		StopAllCoroutines ();
		// The object is kept active because a coroutine cannot start on an inactive GameObject;
		// HideCoroutine deactivates it at the end.
		gameObject.SetActive (true);
		StartCoroutine (HideCoroutine ());
	}

	private void BindEvents () {
		// Unbind them first
		UnbindEvents ();

		// Bind the necessary events for the close button
		transform.Find ("Background/CloseButton").GetComponent<Button> ().onClick.AddListener (CloseButton_Click);

		// Bind the necessary events for the no button
		transform.Find ("Background/NoButton").GetComponent<Button> ().onClick.AddListener (NoButton_Click);
		
		// Bind the necessary events for the yes button
		transform.Find ("Background/YesButton").GetComponent<Button> ().onClick.AddListener (YesButton_Click);
	}

	private void UnbindEvents () {
		// Unbind the close button click handling
		transform.Find ("Background/CloseButton").GetComponent<Button> ().onClick.RemoveAllListeners ();

		// Unbind the No button click handling
		transform.Find ("Background/NoButton").GetComponent<Button> ().onClick.RemoveAllListeners ();

		// Unbind the Yes button click handling
		transform.Find ("Background/YesButton").GetComponent<Button> ().onClick.RemoveAllListeners ();
	}

	/// <summary>
	/// Reports false whenever the toggle is hidden, so plain alerts and prompts without the toggle
	/// never pass true.
	/// </summary>
	private bool GetDontAskNextTimeToggleValue () {
		Transform t = transform.Find ("Background/DontAskNextTime");
		if (!t.gameObject.activeSelf) {
			return false;
		}
		return t.GetComponent<Toggle> ().isOn;
	}

	/// <summary>
	/// Binds the handlers first, so the buttons work while the dialog is still growing. Runs on
	/// unscaled time, so it animates even when Time.timeScale is 0. Over 0.35 s the scale follows
	/// Helper.EasyOut from 0 to 1, while the blocker colour lerps linearly; at 0.175 s the colour
	/// is halfway.
	/// </summary>
	private IEnumerator ShowCoroutine (Action callback = null) {
		// Bind events to the buttons
		BindEvents ();

		RawImage blocker = transform.Find ("Blocker").GetComponent<RawImage> ();
		RectTransform bg = transform.Find ("Background").GetComponent<RectTransform> ();

		bg.localScale = new Vector3 (0f, 0f);
		blocker.color = blockerHiddenColor;

		float startTime = Time.unscaledTime;
		float duration = 0.35f;
		float endTime = startTime + duration;
		while (Time.unscaledTime <= endTime) {
			float t = Helper.EasyOut (Time.unscaledTime - startTime, duration, 0f, 1f);
			bg.localScale = new Vector3 (t, t, 1f);
			blocker.color = Color.Lerp (blockerHiddenColor, blockerVisibleColor, (Time.unscaledTime - startTime) / duration);

			yield return null;
		}
		bg.localScale = Vector3.one;
		blocker.color = blockerVisibleColor;

		if (callback != null) callback ();
	}

	/// <summary>
	/// Unbinds first, so clicks during the fade are ignored. The scale is 1 minus the eased value,
	/// shrinking the background to 0 over 0.35 s while the blocker fades to the hidden colour, and
	/// only then is the object deactivated.
	/// </summary>
	private IEnumerator HideCoroutine (Action callback = null) {
		// Unbind events
		UnbindEvents ();

		RawImage blocker = transform.Find ("Blocker").GetComponent<RawImage> ();
		RectTransform bg = transform.Find ("Background").GetComponent<RectTransform> ();
		
		bg.localScale = new Vector3 (0f, 0f);
		blocker.color = blockerVisibleColor;
		
		float startTime = Time.unscaledTime;
		float duration = 0.35f;
		float endTime = startTime + duration;
		while (Time.unscaledTime <= endTime) {
			float t = Helper.EasyOut (Time.unscaledTime - startTime, duration, 0f, 1f);
			bg.localScale = new Vector3 (1f - t, 1f - t, 1f);
			blocker.color = Color.Lerp (blockerVisibleColor, blockerHiddenColor, (Time.unscaledTime - startTime) / duration);
			
			yield return null;
		}

		gameObject.SetActive (false);

		if (callback != null) callback();
	}

	/// <summary>
	/// Shared by the entry points and the click handlers: set when a dialog opens and cleared by
	/// any button click before its callback runs.
	/// </summary>
	private Action<bool> currentOkCallback;
	private Action currentCancelCallback;
}
