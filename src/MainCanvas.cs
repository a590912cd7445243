/*
 * Manages the UI canvas as a stack of full-screen content layers, with the Content child at the
 * bottom from Awake onward. Creating a layer hides every lower layer by scaling it to zero and
 * pushes the new one. Removing the top layer restores the one beneath it, disables the removed
 * layer's buttons and slides it off screen before destroying it. The class also exposes the canvas
 * audio sources and a cached scale factor, and raises events for layer, scale and settings-menu
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasScaler))]
public class MainCanvas : BaseBehaviour
{
	public event EventHandler ContentLayerAdded;
	public event EventHandler ContentLayerRemoved;
	public event EventHandler ScaleFactorChanged;
	public event EventHandler SettingsMenuShown;
	public event EventHandler SettingsMenuHidden;
	
	private static MainCanvas _instance;
	
	/// <summary>
	/// Bottom layer first; Awake adds the base layer, so the Top properties have an element to
	/// index.
	/// </summary>
	private readonly List<RectTransform> contentLayers = new List<RectTransform> ();

	private GameObject content;
	private RectTransform contentRectTransform;
	private RectTransform rectTransform;
	private AudioSource audioSource;
	private AudioSource musicPlayerAudioSource;
	private Canvas canvas;

	public AudioClip clickSound;

	public static MainCanvas Instance
	{
		get
		{
			if (_instance == null)
				_instance = GameObject.Find ("Canvas").GetComponent<MainCanvas> ();
			return _instance;
		}
	}

	public IEnumerable<RectTransform> ContentLayers
	{
		get
		{
			return contentLayers;
		}
	}

	public AudioSource AudioSource
	{
		get
		{
			return audioSource;
		}
	}

	public AudioSource MusicPlayerAudioSource
	{
		get
		{
			if (musicPlayerAudioSource == null)
				musicPlayerAudioSource = transform.Find ("MusicPlayer").GetComponent<AudioSource> ();
			return musicPlayerAudioSource;
		}
	}

	public Canvas Canvas
	{
		get
		{
			return canvas;
		}
	}

	/// <summary>
	/// Copied from the CanvasScaler in Awake and refreshed only by TriggerScaleFactorChanged, so it
	/// can lag behind the scaler until that is called.
	/// </summary>
	public float ScaleFactor
	{
		get;
		private set;
	}

	public RectTransform RectTransform
	{
		get
		{
			if (rectTransform == null)
				rectTransform = GetComponent<RectTransform> ();
			return rectTransform;
		}
	}

	public GameObject MainContentLayer
	{
		get
		{
			if (content == null)
				content = transform.Find ("Content").gameObject;
			return content;
		}
	}

	public RectTransform ContentLayerRectTransform
	{
		get
		{
			if (contentRectTransform == null)
				contentRectTransform = transform.Find ("Content").gameObject.GetComponent<RectTransform> ();
			return contentRectTransform;
		}
	}

	public GameObject TopContentLayer
	{
		get
		{
			return contentLayers [contentLayers.Count - 1].gameObject;
		}
	}
	
	public RectTransform TopContentLayerRectTransform
	{
		get
		{
			return contentLayers [contentLayers.Count - 1];
		}
	}

	public void PlayClickSound()
	{
		audioSource.PlayOneShot (clickSound);
	}

	public void TriggerScaleFactorChanged ()
	{
		ScaleFactor = GetComponent<CanvasScaler> ().scaleFactor;
		if (ScaleFactorChanged != null)
			ScaleFactorChanged (this, EventArgs.Empty);
	}
	
	public void TriggerSettingsMenuShown ()
	{
		OnSettingsMenuShown(EventArgs.Empty);
	}

	public void TriggerSettingsMenuHidden ()
	{
		OnSettingsMenuHidden(EventArgs.Empty);
	}
	
	public RectTransform CreateContentLayer (string name, bool supportAds = false)
	{
		if (name == null)
			throw new ArgumentNullException ("name");

		var newLayer = new GameObject ("Content." + name);
		var canvasContentLayer = newLayer.AddComponent<CanvasContentLayer> ();
		canvasContentLayer.name = name;
		canvasContentLayer.supportAds = supportAds;

		var newLayerRect = newLayer.AddComponent<RectTransform> ();
		newLayerRect.SetParent (transform);
		newLayerRect.localScale = Vector3.one;
		// Anchors stretched over the parent, plus sizing to the canvas rect, make the layer cover
		// the whole canvas.
		newLayerRect.anchorMin = Vector2.zero;
		newLayerRect.anchorMax = Vector3.one;
		newLayerRect.anchoredPosition = Vector3.zero;
		newLayerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, RectTransform.rect.width);
		newLayerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, RectTransform.rect.height);
		
		// Lower layers are hidden by zero scale, not deactivated, so they keep their state and
		// return when the layer above is removed.
		foreach (var i in contentLayers)
			i.transform.localScale = Vector3.zero;
		
		contentLayers.Add (newLayerRect);

		OnContentLayerAdded (EventArgs.Empty);

		return newLayerRect;
	}

	public void RemoveTopContentLayer ()
	{
		// Calling this when only the base layer remains empties the list, and Last() then throws.
		var top = TopContentLayer;
		var topRect = TopContentLayerRectTransform;
		contentLayers.Remove (TopContentLayerRectTransform);
		
		// Listeners run before the layer beneath is shown again, while the removed layer is still
		// on screen.
		OnContentLayerRemoved (EventArgs.Empty);
		contentLayers.Last ().localScale = Vector3.one;
		// Buttons on the outgoing layer are disabled so they can't be pressed during the 0.5 s
		// slide.
		var buttons = top.GetComponentsInChildren<Button> ();
		foreach (var i in buttons)
		{
			i.enabled = false;
		}

		var fromPos = topRect.anchoredPosition;
		// Moves the layer up by one canvas height, e.g. from (0,0) to (0,480) on a canvas 480
		// tall, and destroys it when the animation completes.
		var toPos = fromPos + new Vector2 (0, RectTransform.rect.height);
		AnimateUnsacledTime (0.5f, (t, tp) => {
			topRect.anchoredPosition = Vector3.Lerp (fromPos, toPos, Helper.EasyOut (tp, 0.5f, 0, 1));
		}, () => {
			Destroy (top);
		});
	}

	/// <summary>
	/// Registers the Content child as the base layer, so the stack is never empty unless that layer
	/// is removed.
	/// </summary>
	private void Awake ()
	{
		audioSource = GetComponent<AudioSource>();
		canvas = GetComponent<Canvas>();
		ScaleFactor = GetComponent<CanvasScaler> ().scaleFactor;
		contentLayers.Add (ContentLayerRectTransform);
	}
	
	protected virtual void OnSettingsMenuShown(EventArgs e)
	{
		var handler = SettingsMenuShown;
		if (handler != null)
			handler(this, e);
	}

	protected virtual void OnSettingsMenuHidden(EventArgs e)
	{
		var handler = SettingsMenuHidden;
		if (handler != null)
			handler(this, e);
	}
	
	protected virtual void OnContentLayerAdded(EventArgs e)
	{
		var handler = ContentLayerAdded;
		if (handler != null)
			handler(this, e);
	}

	protected virtual void OnContentLayerRemoved(EventArgs e)
	{
		var handler = ContentLayerRemoved;
		if (handler != null)
			handler(this, e);
	}
}
