/*
 * Spins the reactor's inner circle at rotationSpeed degrees per second and, while originalPosition
 * is non-zero, shakes the reactor around it in proportion to that speed. ActivateReward runs a
 * timed sequence. It slows NPCs, mutes music and tints the level, then lifts and spins up the
 * reactor over two seconds and holds for three. It then explodes and kills nearby monsters,
 * restores slowness and music, drops the reactor under physics, fades it out and destroys it. The
 * object is registered with ObjectManager for the length of that sequence.
 */
using System.Collections;
using UnityEngine;

public class ReactorBehaviour : BaseBehaviour
{
    /// <summary>
    /// Spin speed approached at the end of the lift. Jitter size is measured against it.
    /// </summary>
    private const float MaxRotationSpeed = 1600;
	
	[Range(0,1800)]
	public float rotationSpeed;

    [Header("Resources")]
    public AudioClip electricHitSound;
    public AudioClip operaAudioClip;
    public AudioClip explosionAudioClip;
    public AudioClip spinAudioClip;
    public AudioClip magicAudioClip;
    public Shader transparentShader;
    public GameObject reactorProjector;

    private Rigidbody rigidBodyComponent;
    private MeshRenderer innerCircle;
    /// <summary>
    /// Centre of the shake in Update. Vector3.zero means no shake.
    /// </summary>
    private Vector3 originalPosition;
    private AudioSource audioSourceComponent;

    // Use this for initialization
    void Start()
    {
        this.innerCircle = GetComponentInChildren<MeshRenderer>();

        this.rigidBodyComponent = GetComponent<Rigidbody>();
        // Kinematic so physics leaves the reactor in place until the explosion releases it.
        this.rigidBodyComponent.isKinematic = true;

        this.audioSourceComponent = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (this.rotationSpeed != 0)
        {
            // Degrees to add this frame. They are added to the current z angle while x and y are
            // held at 0.
            float rotation = this.rotationSpeed * Time.deltaTime;

            this.innerCircle.transform.localRotation = Quaternion.Euler(
                new Vector3
                {
                    x = 0,
                    y = 0,
                    z = this.innerCircle.transform.localRotation.eulerAngles.z + rotation
                });
        }

        // Offset per axis is up to rotationSpeed / 1600 × 0.3 units. Example: ±0.3 at full speed,
        // ±0.15 at a speed of 800.
        if (this.originalPosition != Vector3.zero)
        {
            this.transform.position = this.originalPosition + new Vector3
                                      {
                                          x = Random.Range(-1f, 1f),
                                          y = Random.Range(-1f, 1f),
                                          z = Random.Range(-1f, 1f)
                                      } * this.rotationSpeed / MaxRotationSpeed * .3f;
        }
    }

    protected override void OnDestroyButNotQuit()
    {
        // BonusManager may be absent, so it is checked before being told the bonus was performed.
        if (BonusManager.Instance != null)
        {
            BonusManager.Instance.BonusPerformed();
        }

        base.OnDestroyButNotQuit();
    }

    public void ActivateReward()
    {
        StartCoroutine(this.ActivateRewardCoroutine());
    }

    private IEnumerator ActivateRewardCoroutine()
    {
        // Unparented so the lift and the later physics drop work in world space, independent of
        // the former parent.
        this.transform.parent = null;

        ObjectManager.Instance.ObjectCreated(this.gameObject);

        this.audioSourceComponent.PlayOneShot(this.magicAudioClip);
        // Paired with RestoreSlowness after the explosion, so the 0.3 factor stays on the stack
        // for the whole sequence.
        NpcManager.Instance.SetSlowness(0.3f);
        GameManager.Instance.MuteMusic();
        LevelEffectManager.Instance.SetLevelColor(new Color(0.3764706f, 0.52156866f, 0.53333336f));
        this.audioSourceComponent.PlayOneShot(this.operaAudioClip, 0.4f);
        this.audioSourceComponent.PlayOneShot(this.spinAudioClip);

        Vector3 origPos = this.transform.position;
        Quaternion origRot = this.transform.rotation;

        float duration = 2.0f;
        float startTime = Time.time;
        float endTime = startTime + duration;

        // Over 2 seconds the reactor rises 5 units and turns toward a fixed rotation while spin
        // climbs toward 1600, all driven by the same eased t. Noise is added here because
        // originalPosition is still zero, so Update does not shake it.
        while (Time.time < endTime)
        {
            var posNoise = new Vector3
            {
                x = Random.Range(-1f, 1f),
                y = Random.Range(-1f, 1f),
                z = Random.Range(-1f, 1f)
            } * this.rotationSpeed / MaxRotationSpeed * .3f;
            float t = Helper.EasyOut(Time.time - startTime, duration, 0.0f, 1.0f);
            this.transform.position = Vector3.Lerp(origPos, origPos + new Vector3(0f, 5.0f, 0f), t) + posNoise;
            this.transform.rotation = Quaternion.Lerp(origRot, Quaternion.Euler(new Vector3(48f, 224f, 0)), t);
            this.rotationSpeed = Mathf.Lerp(0, MaxRotationSpeed, t);
            yield return null;
        }

        // Enables Update's shake around the raised position for the 3-second hold.
        this.originalPosition = this.transform.position;

        yield return new WaitForSeconds(3.0f);

        LevelEffectManager.Instance.SetLevelColor(Color.white);

        ExplosionParticleSystemManager.Instance.PlayExplosion(
            this.transform.position,
            20,
            70);

        // Kills non-human NPCs within 15 units of the raised reactor. Escaping ones are spared
        // because includeEscaping keeps its default of false.
        NpcManager.Instance.KillMonstersWithinRadius(
            this.transform.position,
            15,
            KillType.ByPlayer);
        LevelEffectManager.Instance.Vibrate(false, 0.5f);
        this.audioSourceComponent.PlayOneShot(this.explosionAudioClip);
        NpcManager.Instance.RestoreSlowness();
        GameManager.Instance.UnmuteMusic();

        // Stops the shake and the spin before gravity takes over.
        this.originalPosition = Vector3.zero;
        this.rotationSpeed = 0;
        this.rigidBodyComponent.isKinematic = false;
        GetComponent<Collider>().enabled = true;

        var renderer = this.GetComponentInChildren<Renderer>();
        // Accessing material gives this renderer its own copy, so the shader and color change
        // affect only this reactor.
        renderer.material.shader = this.transparentShader;
        renderer.material.color = new Color(0.30980393f, 0.30980393f, 0.30980393f);

        duration = 1.0f;
        startTime = Time.time;
        endTime = startTime + duration;

        Color fadeColor = renderer.material.color;
        while (Time.time < endTime)
        {
            // Alpha falls linearly from 1 to 0 over one second. The last frame may stop short of
            // 0, so alpha is set to 0 after the loop.
            fadeColor.a = Mathf.Lerp(1.0f, 0.0f, (Time.time - startTime) / duration);
            renderer.material.color = fadeColor;
            yield return null;
        }
			
        fadeColor.a = 0.0f;
        renderer.material.color = fadeColor;

        // Destroy is deferred to the end of the frame, so the object is still valid when it is
        // unregistered on the next line.
        Destroy(this.gameObject);
        ObjectManager.Instance.ObjectDestroyed(this.gameObject);
    }
}
