/*
 * Bobs a UI pad up and down along a sine wave, and plays a click sound when its child button is
 * pressed.
 */
using UnityEngine;

public class MenuPadBehaviour : MonoBehaviour
{
	private const float durationPer2PI = 8f;
	private const float margin = 10f;

	public RectTransform rectTransformComponent;
	public AudioClip clickSound;

	private AudioSource audioSourceComponent;

	void Start ()
	{
		audioSourceComponent = GetComponent<AudioSource>();
		GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => {
			audioSourceComponent.PlayOneShot(clickSound);
		});
	}

	void Update ()
	{
		// Unscaled time keeps it moving at zero time scale. With an 8 s period and an amplitude of
		// 10, y is 10 at 2 s and -10 at 6 s.
		var x = Time.unscaledTime % durationPer2PI;
		var posY = Mathf.Sin (x * Mathf.PI * 2 / durationPer2PI) * margin;

		rectTransformComponent.anchoredPosition = new Vector3()
		{
			x = rectTransformComponent.localPosition.x,
			y = posY
		};
	}
}
