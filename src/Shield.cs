/*
 * Flashes a shield once: over 0.35 s the emission of the BezierCurve child fades from full to
 * black at hue 0.125, then the object destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Shield : MonoBehaviour {
	void Start()
	{
		StartCoroutine(this.Animate());
	}

	private IEnumerator Animate()
	{
		Material material = transform.Find("BezierCurve").GetComponent<Renderer>().material;

		float duration = 0.35f;
		float startTime = Time.time;
		float endTime = startTime + duration;

		while (Time.time < endTime) {
			// The angle runs from π/2 to 3π/2, so t = (sin + 1) / 2 falls from 1 to 0.
			float angle = Mathf.PI / 2 + ((Time.time - startTime) / duration * Mathf.PI);
			float t = (Mathf.Sin(angle) + 1) / 2;
			Debug.Log(t);
			material.SetColor("_EmissionColor", Color.HSVToRGB(0.125f, 1, t));
			
			yield return null;
		}

		Destroy(gameObject);
	}
}
