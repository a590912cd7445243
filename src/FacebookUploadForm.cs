/*
 * Declares a MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class FacebookUploadForm : MonoBehaviour {

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
