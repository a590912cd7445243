/*
 * Sets the app's target frame rate to 60 when the scene loads.
 */
using UnityEngine;

public class MainSceneManager : MonoBehaviour
{
	void Awake ()
	{
		Application.targetFrameRate = 60;

		if (MyApplication.IsTestingPerformanceMode)
			Application.targetFrameRate = 60;
	}
}
