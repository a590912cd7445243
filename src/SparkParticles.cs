/*
 * A single scene-wide spark effect, found lazily by the object name SparkParticles. Play restarts
 * its particle system and plays the spark sound once on the assigned audio source.
 */
using UnityEngine;

public class SparkParticles : MonoBehaviour
{
    private ParticleSystem particleSystemComponent;

    public AudioClip sparkSound;
    public AudioSource audioSourceComponent;

    private static SparkParticles _instance;

    public static SparkParticles Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("SparkParticles").GetComponent<SparkParticles>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        particleSystemComponent = GetComponent<ParticleSystem>();
    }

    public void Play()
    {
        particleSystemComponent.Play();

        audioSourceComponent.PlayOneShot(sparkSound);
    }
}
