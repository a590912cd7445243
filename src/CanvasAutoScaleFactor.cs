/*
 * Sets the canvas scale factor once at start from screen height and pixel density, then notifies
 * MainCanvas; static helpers convert between centimetres, pixels and canvas points.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAutoScaleFactor : MonoBehaviour {
	private void Start () {
		// This component runs only one time
		int height = Screen.height;
		float maximumScaleReferenceHeight = height * MyApplication.AutoScalerReferenceHeightMaxPercentage / MyApplication.AutoScalerReferenceHeight;
		
		float dpc = GetScreenDpc ();
		float maximumScaleReferenceHeightByPhysicalLength = MyApplication.AutoScalerReferenceHeightMaxPhysicalLength * dpc / MyApplication.AutoScalerReferenceHeight;
		// When the dpi is unknown the physical cap is dropped, so only the height cap applies.
		if ( dpc == 0 ) {
			maximumScaleReferenceHeightByPhysicalLength = float.MaxValue;
		}
		
		// Takes the smaller cap but never goes below 1: caps of 2.4 and 1.8 give 1.8, and caps of
		// 0.7 and 0.9 give 1.
		float newScaleFactor = Mathf.Max (1, Mathf.Min (maximumScaleReferenceHeight, maximumScaleReferenceHeightByPhysicalLength));

		GetComponent<CanvasScaler> ().scaleFactor = newScaleFactor;
		GetComponent<MainCanvas>().TriggerScaleFactorChanged();
	}

	public static float CentimetersToCanvasPoint(float cm) {
		return CentimetersToPixel(cm) / MainCanvas.Instance.GetComponent<CanvasScaler> ().scaleFactor;
	}

	public static float CentimetersToPixel(float cm) {
		float dpc = GetScreenDpc();
		return dpc * cm;
	}

	public static float PixelToCentimeters(float pixels) {
		if (GetScreenDpc() == 0) return 0;
		return pixels / GetScreenDpc();
	}
	
	public static float GetScreenDpc () {
		float inch = Screen.dpi;
		if (inch <= 0) {
			return 0;
		}
		// Converts dots per inch to dots per centimetre; 326 dpi gives about 128.3.
		return inch * 0.393701f;
	}
}
