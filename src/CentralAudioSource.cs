/*
 * A lazily located singleton over the scene object named "CentralAudioSource" that exposes its
 * AudioSource; the AudioSource property stays null until this component's Start has run.
 */
using UnityEngine;

public class CentralAudioSource : MonoBehaviour
{
    public AudioSource AudioSource {
        get;
        private set;
    }

    private static CentralAudioSource _instance;

    public static CentralAudioSource Instance {
        get {
            if (_instance == null) {
                _instance = GameObject.Find("CentralAudioSource").GetComponent<CentralAudioSource>();
            }
            return _instance;
        }
    }

    // Use this for initialization
    void Start () {
        this.AudioSource = GetComponent<AudioSource>();
    }
}
