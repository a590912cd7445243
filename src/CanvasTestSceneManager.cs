/*
 * Freezes scaled time at start, while unscaled UI animations keep running.
 */
using UnityEngine;


public class CanvasTestSceneManager : MonoBehaviour {
	private void Start () {
		Time.timeScale = 0;
	}
}
