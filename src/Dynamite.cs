/*
 * A thrown stick of dynamite. It flies along its forward, plays its fuse sound on the given audio
 * source, and after 1.5 seconds of game time explodes and is destroyed.
 */
using System.Collections;
using UnityEngine;

public class Dynamite : MonoBehaviour
{
    private const float speed = 60f;
    private const float fuseTime = 1.5f;

    public AudioSource audioSourceComponent;
    public AudioClip fuseAudioClip;

    private void Start()
    {
        this.audioSourceComponent.PlayOneShot(this.fuseAudioClip);
        this.StartCoroutine(this.ExplodeCoroutine());
    }

    private void Update()
    {
        this.transform.position += this.transform.forward * speed * Time.deltaTime;
    }

    private IEnumerator ExplodeCoroutine()
    {
        yield return new WaitForSeconds(fuseTime);

        ScoreManager.Instance.Explosed(this.gameObject, this.transform.position);
        Destroy(this.gameObject);
    }
}
