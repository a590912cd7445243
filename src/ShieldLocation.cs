/*
 * Finds the scene object named ShieldLocation on the first access to Instance and caches its
 * component.
 */
using UnityEngine;

public class ShieldLocation : MonoBehaviour {
	private static ShieldLocation instance;
	public static ShieldLocation Instance {
		get {
			if (instance == null) {
				instance = GameObject.Find("ShieldLocation").GetComponent<ShieldLocation>();
			}
			return instance;
		}
	}
}
