/*
 * Keeps a UI icon 3 world units above the hero and fades the icon and its text in and out once per
 * second, keeping the text's own RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShieldIcon : MonoBehaviour {
	/// <summary>
	/// Reads and writes the child Text, so it works only after Awake has cached it.
	/// </summary>
	public string Label
	{
		get {
			return this.textComponent.text;
		}

		set {
			this.textComponent.text = value;
		}
	}

	private RectTransform rectTransformComponent;
	private Image imageComponent;
	private Text textComponent;
	private Color originalTextColor;
	
	void Awake()
	{
		rectTransformComponent = this.GetComponent<RectTransform>();
		imageComponent = this.GetComponent<Image>();
		textComponent = this.GetComponentInChildren<Text>();
		originalTextColor = textComponent.color;
	}

	void Update () {
		if (GameManager.Instance.hero != null) {
			// The screen point is divided by the canvas scale factor to give canvas units for
			// anchoredPosition.
			this.rectTransformComponent.anchoredPosition = MainCamera.Instance.WorldToScreenPoint(GameManager.Instance.hero.transform.position + new Vector3(0, 3f, 0)) / MainCanvas.Instance.ScaleFactor;
		}
		
		float cycle = 1.0f; // animate cycle (in seconds)
		float modTime = Time.time % cycle;
		// One full sine cycle per second: alpha is 0.5 at 0 s, 1 at 0.25 s and 0 at 0.75 s.
		float angle = modTime / cycle * Mathf.PI * 2;
		float t = (Mathf.Sin(angle) + 1) / 2;
		this.imageComponent.color = new Color(1, 1, 1, t);
		this.textComponent.color = new Color(this.originalTextColor.r, this.originalTextColor.g, this.originalTextColor.b, t);
	}
}
