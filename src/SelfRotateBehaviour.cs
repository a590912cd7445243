/*
 * Spins the object on the chosen axes at a degrees-per-second rate and can pulse its uniform
 * scale, both on scaled time.
 */
using UnityEngine;

public class SelfRotateBehaviour : MonoBehaviour {
	public float roationDegPerSeconds = 360;
	public bool rotateY;
	public bool rotateZ;
	public bool rotateX;
	public bool animateScale;
	public float scaleAnimateRangeMin = 0.8f;
	public float scaleAnimateRangeMax = 1f;

	private float lastRotateTime;

	void Update ()
	{
		// Each step is the time since the last frame times the rate; lastRotateTime starts at 0,
		// so the first step covers all time since startup.
		float distanceToRotate = (Time.time - lastRotateTime) * this.roationDegPerSeconds;
		Quaternion newRotation = transform.rotation;
		newRotation.eulerAngles += new Vector3 (this.rotateX ? distanceToRotate : 0, this.rotateY ? distanceToRotate : 0, this.rotateZ ? distanceToRotate : 0);
		transform.rotation = newRotation;

		lastRotateTime = Time.time;

		if (animateScale) {
			int cycle = 1; // animate cycle (in seconds)
			float modTime = Time.time % cycle;
			// The angle spans 0 to π each second, so (sin + 1) / 2 runs 0.5 to 1 and back: with a
			// range of 0.8 to 1 the scale pulses between 0.9 and 1.
			float angle = modTime / cycle * Mathf.PI;
			float sin = (Mathf.Sin(angle) + 1) / 2;
			float t = scaleAnimateRangeMin + (sin * (scaleAnimateRangeMax - scaleAnimateRangeMin));
			transform.localScale = new Vector3(t, t, t);
		}
	}
}
