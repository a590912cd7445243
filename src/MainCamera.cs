/*
 * Caches the Camera on the object named Camera, finding it again once destroyed.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	private static Camera _instance;
	
	public static Camera Instance
	{
		get
		{
			if (_instance == null)
				_instance = GameObject.Find ("Camera").GetComponent<Camera> ();
			return _instance;
		}
	}
}
