/*
 * Data-only component carrying a layer name and an ads flag, with no behaviour of its own.
 */
using UnityEngine;

public class CanvasContentLayer : MonoBehaviour {
	public string name = string.Empty;
	
	/// <summary>
	/// Denotes whether we should wait for ads before hiding this canvas layer or not.
	/// </summary>
	public bool supportAds = true;
}
