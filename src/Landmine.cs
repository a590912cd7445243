/*
 * Drives one landmine. Its emission glows in a sine pulse that repeats every interval seconds.
 * Explode kills nearby NPCs, plays particles, camera shake, a level flash and a sound, then
 * destroys the mine.
 */
using UnityEngine;

/// <summary>
/// Landmine Model
/// </summary>	
public class Landmine : MonoBehaviour
{
    public float interval = 1;
    public float killDist = 12.5f;
    public Color emmisionColorMax;
    public Color flashLevelColor;
    public AudioClip explosionAudioClip;

    private Material meshMaterial;

    private void Awake()
    {
        // Needs a child named LandmineMesh with a MeshRenderer, because the pulse writes to that
        // material every frame.
        meshMaterial = transform.Find("LandmineMesh").GetComponent<MeshRenderer>().material;
    }

    private void Update()
    {
        // Maps the position within each interval to one full sine cycle. With interval 1,
        // Time.time 0.25 gives π/2 and the full emmisionColorMax, while 0.75 gives black.
        var phase = (Time.time % interval) / interval * Mathf.PI * 2;
        var lerpValue = (Mathf.Sin(phase) + 1) / 2;
        meshMaterial.SetColor("_EmissionColor", Color.Lerp(Color.black, emmisionColorMax, lerpValue));
    }

    public void Explode()
    {
        //Kill NPCs
        NpcManager.Instance.KillMonstersWithinRadius(transform.position, killDist, KillType.ByPlayer, true);

        //Explosion particles (no damage)
        ExplosionParticleSystemManager.Instance.PlayExplosion(transform.position, 15, 70, false);
        //Vibrate the camera
        LevelEffectManager.Instance.Vibrate(false);
        //Flash the level
        LevelEffectManager.Instance.FlashLevel(flashLevelColor);
        //Sound
        CentralAudioSource.Instance.AudioSource.PlayOneShot(explosionAudioClip);
        //Destroy ourself
        Destroy(gameObject);
    }
}
