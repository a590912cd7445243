/*
 * Drives a rigidbody car around a list of waypoint transforms, and animates and sounds it.
 * FixedUpdate pushes the car forward with on/off speed control and yaws it toward the current
 * waypoint. It advances the index when the collider reaches a waypoint and raises
 * DestinationReached when a looping route wraps. Update handles the cosmetic side from what
 * physics produced: engine pitch and volume from speed, periodic beep-and-flash coroutines,
 * front-wheel steering from accumulated yaw, a brake sound on hard deceleration, and wheel spin
 * from distance travelled. SetDestination may replace the route at any time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(Rigidbody))]
public class CarMovementEngine : MonoBehaviour {

    [Header("Required Components")]
    public Rigidbody rigidBodyComponent;
    public Collider colliderComponent;

    [Header("Internal Components")]
    public GameObject frontWheelL;
    public GameObject frontWheelR;

    public GameObject backWheelL;
    public GameObject backWheelR;

    public GameObject[] carLights;

    [Header("Engine Settings")]
    public AudioSource engineAudioSource;

    public AudioClip carBreakSound;
    public AudioSource mainAudioSource;

    [Range(5.0f, 100.0f)]
    public float minVelocity;
    [Range(5.0f, 100.0f)]
    public float maxVelocity;

    [Header("Waypoints")]
    public bool loop;

    [Range(0, 360)]
    public float turnSpeed = 90.0f;

    [Range(0, 500000)]
    public float force = 2000.0f;

    /// <summary>
    /// The index into allTargets; FixedUpdate does nothing while it lies outside the array, which
    /// is how a non-looping car stops being pushed and steered after its last point.
    /// </summary>
    public Transform[] allTargets;

    private int currentTargetIndex;
    
    [Range(0, 1)]
    public float beepVolume = 0.5f;
    
    [Range(0, 5)]
    public float beepInterval = 2.0f;

    [Header("Beeping")]
    public Material carLightDefaultMaterial;

    public AudioClip beepSound;

    /// <summary>
    /// Radii used only to turn distance travelled into degrees of wheel spin.
    /// </summary>
    private float frontWheelRadius = 2f;
    private float backWheelRadius = 1f;
    /// <summary>
    /// Starts far in the past, so the first Update beeps at once.
    /// </summary>
    private float lastBeep = -100f;

    private Material carLightUpMaterial;

    public event EventHandler DestinationReached;
    protected virtual void OnDestinationReached(EventArgs e)
    {
        if (this.DestinationReached != null) {
            this.DestinationReached(this, e);
        }
    }

    public void SetDestination(Transform[] points, int currentTargetIndex = 0)
    {
        if (points == null) {
            throw new ArgumentNullException("points");
        }

        if (points.Length == 0) {
            throw new ArgumentException("Empty points");
        }
        
        this.allTargets = points;
        // The index isn't checked against points; an out-of-range value just leaves the car idle
        // in FixedUpdate.
        this.currentTargetIndex = currentTargetIndex; 
    }

    private void OnDisable() 
    {
        // Stops the engine sound, so a disabled car falls silent.
        this.engineAudioSource.Stop();
    }

    // Use this for initialization
    void Start () {
        // A copy of the default material, tinted yellow, for the lit state; the default itself is
        // left untouched.
        this.carLightUpMaterial = new Material(this.carLightDefaultMaterial);
        this.carLightUpMaterial.color = Color.yellow;
        // The first Update measures travel and turn from where the car starts, not from the
        // origin and a heading of 0.
        this.lastFramePosition = this.transform.position;
        this.lastYRotation = this.transform.localRotation.eulerAngles.y;
    }

    private Vector3 lastFramePosition;

    private float lastYRotation;
    private float accumulatedRotation;
    private int accCount;
    private float lastCarBreakPlay;
    private Vector3 lastLocalVel;

    // Update is called once per frame
    private void Update () {
		// A beep sequence lasts 0.65 s, and a new one starts every beepInterval seconds, 2 by
		// default.
		if (Time.time - this.lastBeep >= this.beepInterval) {
            this.StartCoroutine(this.PlayBeepSoundCoroutine());
            this.lastBeep = Time.time;
        }

        if (Time.timeScale > 0f)
        {
            // Mathf.Lerp clamps, so pitch runs from 3 at minVelocity or below to 5 at maxVelocity
            // or above. Volume follows pitch from 0.4 to 0.75; a pitch of 4 gives 0.575. With a
            // time scale of zero the engine is muted instead.
            engineAudioSource.pitch = Mathf.Lerp(3, 5, (rigidBodyComponent.velocity.magnitude - minVelocity) / (maxVelocity - minVelocity));
            engineAudioSource.volume = Mathf.Lerp(0.4f, 0.75f, (engineAudioSource.pitch - 3) / 2.0f);
        }
        else if (engineAudioSource.volume != 0)
        {
            engineAudioSource.volume = 0;
        }

        // Once every 62 frames the front wheels are set from the yaw gathered since the last
        // reset. On the right wheel, +90° of turn gives 110°, none gives 90° and -90° gives 70°;
        // the left wheel uses 250–290°. Lerp clamps larger sums.
        if (this.accCount++ > 60) {
            var wheelAngle = Mathf.Lerp(70f, 110f, (this.accumulatedRotation + 90f) / 180.0f);
            this.frontWheelR.transform.localRotation = Quaternion.Euler(this.frontWheelR.transform.localRotation.eulerAngles.x, wheelAngle, this.frontWheelR.transform.localRotation.eulerAngles.z);
            wheelAngle = Mathf.Lerp(250, 290, (this.accumulatedRotation + 90f) / 180.0f);
            this.frontWheelL.transform.localRotation = Quaternion.Euler(this.frontWheelL.transform.localRotation.eulerAngles.x, wheelAngle, this.frontWheelL.transform.localRotation.eulerAngles.z);
            this.accCount = 0;
            this.accumulatedRotation = 0;
        }

        // The yaw change since the previous frame, taken from Euler y and folded into -180..180,
        // is added to the sum that the steering step reads.
        var yRotation = Mathf.DeltaAngle(this.lastYRotation, this.transform.localRotation.eulerAngles.y);
        this.lastYRotation = this.transform.localRotation.eulerAngles.y;
        this.accumulatedRotation += yRotation;

        var localVel = transform.InverseTransformDirection(this.rigidBodyComponent.velocity);
        var acc = (localVel - this.lastLocalVel) / Time.deltaTime;
        this.lastLocalVel = localVel;
        // A local forward deceleration beyond 50 units per second squared plays the brake clip at
        // breakVolume, at most once every 0.2 s.
        if (acc.z < -50.0f && Time.time - this.lastCarBreakPlay >= 0.2f) {
            this.mainAudioSource.PlayOneShot(this.carBreakSound, this.breakVolume);
            this.lastCarBreakPlay = Time.time;
        }
        var positionChange = transform.position - this.lastFramePosition;
        var distance = positionChange.magnitude;
        // 360° * distance / (2 * π * radius)
        var wheelRotation = this.frontWheelL.transform.localRotation;
        // One unit of travel turns a front wheel by 360/(2π·2) ≈ 28.6° and a back wheel by ≈
        // 57.3°. Left and right wheels turn with opposite signs about local z, since their
        // steering angles sit 180° apart.
        wheelRotation.eulerAngles = new UnityEngine.Vector3(wheelRotation.eulerAngles.x, wheelRotation.eulerAngles.y, wheelRotation.eulerAngles.z - distance * 360 / (2 * Mathf.PI * frontWheelRadius));
        this.frontWheelL.transform.localRotation = wheelRotation;
        wheelRotation = this.frontWheelR.transform.localRotation;
        wheelRotation.eulerAngles = new UnityEngine.Vector3(wheelRotation.eulerAngles.x, wheelRotation.eulerAngles.y, wheelRotation.eulerAngles.z + distance * 360 / (2 * Mathf.PI * frontWheelRadius));
        this.frontWheelR.transform.localRotation = wheelRotation;
        wheelRotation = this.backWheelL.transform.localRotation;
        wheelRotation.eulerAngles = new UnityEngine.Vector3(wheelRotation.eulerAngles.x, wheelRotation.eulerAngles.y, wheelRotation.eulerAngles.z - distance * 360 / (2 * Mathf.PI * backWheelRadius));
        this.backWheelL.transform.localRotation = wheelRotation;
        wheelRotation = this.backWheelR.transform.localRotation;
        wheelRotation.eulerAngles = new UnityEngine.Vector3(wheelRotation.eulerAngles.x, wheelRotation.eulerAngles.y, wheelRotation.eulerAngles.z + distance * 360 / (2 * Mathf.PI * backWheelRadius));
        this.backWheelR.transform.localRotation = wheelRotation;
        // Stored so that next frame's distance is measured from here.
        this.lastFramePosition = this.transform.position;
    }

    /// <summary>
    /// Hysteresis flag: it is set when speed drops below minVelocity and cleared once speed exceeds
    /// maxVelocity, so force comes in bursts rather than toggling every step.
    /// </summary>
    private bool isAddingForce;
    
    private void FixedUpdate()
    {
        
        if (this.allTargets == null || this.currentTargetIndex < 0 || this.currentTargetIndex >= this.allTargets.Length) {
            return;
        }

        Vector3 target = this.allTargets[this.currentTargetIndex].position;
        // Flattening the target to the car's height and testing a point 1 unit above it lets the
        // waypoint count as reached when it falls inside the collider's bounds, whatever the
        // waypoint's real height.
        target.y = transform.position.y;

        if (this.colliderComponent.bounds.Contains(target + new UnityEngine.Vector3(0, 1f, 0))) {
            this.currentTargetIndex++;
            // Without loop the index runs past the end and the car is no longer driven; with loop
            // it wraps to 0 and DestinationReached is raised once per lap.
            if (this.loop && this.currentTargetIndex >= this.allTargets.Length) {
                this.currentTargetIndex = 0;
                this.OnDestinationReached(EventArgs.Empty);
            }
        } else {
            var mag = this.rigidBodyComponent.velocity.magnitude;
            if (this.isAddingForce) {
                if (mag > this.maxVelocity) {
                    this.isAddingForce = false;
                }
            } else if (mag < this.minVelocity) {
                this.isAddingForce = true;
            }

            if (this.isAddingForce) {
                this.rigidBodyComponent.AddRelativeForce(Vector3.forward * this.force, ForceMode.Force);
            }

            var relativeRotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.forward, this.transform.InverseTransformPoint(target));
            // Euler y lies between 0 and 360, so values above 180 are folded into -180..180 to get
            // a signed left or right turn.
            float relativeAngle = relativeRotation.eulerAngles.y > 180 ? relativeRotation.eulerAngles.y - 360 : relativeRotation.eulerAngles.y;

            // At turnSpeed 90 and a 0.02 s fixed step, the car yaws at most 1.8° per step.
            float angleToTurn = this.turnSpeed * Time.fixedDeltaTime;

            if (Math.Abs(relativeAngle) > angleToTurn) {
                relativeAngle = angleToTurn * (relativeAngle > 0 ? 1 : -1);
            }

            // The turn is scaled by speed over 15, clamped by Lerp: a stopped car can't turn, one
            // at 7.5 turns half as much, and from 15 upward the full step applies.
            relativeAngle = UnityEngine.Mathf.Lerp(0, relativeAngle, this.rigidBodyComponent.velocity.magnitude / 15);

            var rotation = this.transform.rotation;
            rotation.eulerAngles = new UnityEngine.Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y + relativeAngle, rotation.eulerAngles.z);
            this.transform.rotation = rotation;
        }
    }

    [Range(0, 1)]
    public float breakVolume = 0.3f;

    /// <summary>
    /// Two 0.15 s flashes 0.35 s apart, each with the beep clip; every light's renderer gets the
    /// shared lit material and then the default back.
    /// </summary>
    private IEnumerator PlayBeepSoundCoroutine() {
        this.mainAudioSource.PlayOneShot(this.beepSound, this.beepVolume);
        for (int i = 0; i < this.carLights.Length; i++) {
            this.carLights[i].GetComponent<Renderer>().material = this.carLightUpMaterial;
        }
        yield return new WaitForSeconds(0.15f);
        for (int i = 0; i < this.carLights.Length; i++) {
            this.carLights[i].GetComponent<Renderer>().material = this.carLightDefaultMaterial;
        }
        yield return new WaitForSeconds(0.35f);
        this.mainAudioSource.PlayOneShot(this.beepSound, this.beepVolume);
        for (int i = 0; i < this.carLights.Length; i++) {
            this.carLights[i].GetComponent<Renderer>().material = this.carLightUpMaterial;
        }
        yield return new WaitForSeconds(0.15f);
        for (int i = 0; i < this.carLights.Length; i++) {
            this.carLights[i].GetComponent<Renderer>().material = this.carLightDefaultMaterial;
        }
    }
}
