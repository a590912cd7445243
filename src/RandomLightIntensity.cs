/*
 * Start and Update are empty, so this component has no effect.
 */
using UnityEngine;

public class RandomLightIntensity : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	}
}
