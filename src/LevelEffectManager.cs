/*
 * Runs level-wide feedback effects: camera shake, a brief colour flash of the level mesh, a fade
 * to a new level colour, a three-colour disco cycle and a combined door explosion. Each effect
 * runs as a coroutine, and its handle is stored so that a new request stops the old one first.
 * defaultLevelColor is the shared state. Flashes play only while it is white, and flash, disco and
 * fade all return the mesh to it. GameReseted stops the running effects and sets the colour back
 * to white.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Level Effect Manager Singleton
/// This script controls the highly important CAMERASHAKE and LEVELFLASH
/// which is amazing for creating highly interesting dynamic game moments.
/// </summary>
public class LevelEffectManager : MonoBehaviour
{
    static LevelEffectManager _instance;
    public static LevelEffectManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("LevelEffectManager").GetComponent<LevelEffectManager>();
            }
            return _instance;
        }
    }

    //The current level color
    Color defaultLevelColor = Color.white;
    /// <summary>
    /// Exposes the colour last given to SetLevelColor, white by default; flashes do not change it.
    /// </summary>
    public Color LevelColor
    {
        get { return defaultLevelColor; }
    }

    /// <summary>
    /// Handles of running effects; a non-null handle lets the next request or a reset stop that
    /// effect.
    /// </summary>
    private Coroutine currentCameraVibrationCoroutine;
    private Coroutine currentFlashLevelCoroutine;
    private Coroutine currentSetLevelCoroutine;
    private Coroutine currentDiscoCoroutine;
    ParticleSystem doorExplosionParticles;

    [Header("Dependencies")]
    public Camera mainCamera;
    public GameObject levelMesh;
    public Transform cameraOriginalPosition;

    [Header("Required Components")]
    public AudioSource audioSourceComponent;

    [Header("Door Explosion Settings")]
    public AudioClip doorExplosionSound;
    public Color doorExplosionFlashLevelColor;

    /// <summary>
    /// The device vibrates only when asked to and when vibration is enabled in DataStorageSystem.
    /// The camera shake restarts every time, replacing any shake in progress.
    /// </summary>
    public void Vibrate(bool vibrateDevice = true, float margin = 1f, float duration = 1f)
    {
        if (vibrateDevice && DataStorageSystem.Instance.IsDeviceVibrationEnabled)
        {
            Handheld.Vibrate();
        }

        if (currentCameraVibrationCoroutine != null)
            StopCoroutine(currentCameraVibrationCoroutine);

        //Create the coroutine
        currentCameraVibrationCoroutine = StartCoroutine(VibrateCameraCoroutine(margin, duration));
    }

    // Coroutine which moves the main camera in randomized directions for a short
    // period of time.
    IEnumerator VibrateCameraCoroutine(float maxMargin = 1f, float duration = 1f)
    {
        float startTime = Time.time;

        try
        {
            while (Time.time < startTime + duration)
            {
                if (mainCamera != null)
                {
                    // Shake strength falls linearly from maxMargin to zero. With margin 1 and
                    // duration 1, at 0.25 s each axis offset is picked between -0.75 and 0.75.
                    var amount = -(((Time.time - startTime) / duration) - 1) * maxMargin;

                    var randX = Random.Range(-amount, amount);
                    var randY = Random.Range(-amount, amount);
                    var randZ = Random.Range(-amount, amount);

                    // Offsets are taken from cameraOriginalPosition every frame, so shakes do not
                    // build up drift, and the rotation is reset to it as well.
                    mainCamera.transform.position = cameraOriginalPosition.transform.position + new Vector3(randX, randY, randZ);
                    mainCamera.transform.rotation = cameraOriginalPosition.transform.rotation;

                    yield return null;
                }
            }
        }
        finally
        {
            //Finally end it.
            currentCameraVibrationCoroutine = null;
        }
    }

    public void FlashLevel(Color color, float duration = 1f)
    {
        // A colour other than white means SetLevelColor set a custom level colour, so the flash is
        // skipped and that colour stays.
        if (defaultLevelColor != Color.white)
        {
            //do not if custom level color has been set
            return;
        }

        if (currentFlashLevelCoroutine != null)
            StopCoroutine(currentFlashLevelCoroutine);

        //Create the coroutine
        currentFlashLevelCoroutine = StartCoroutine(FlashLevelCoroutine(color, duration));
    }
    private IEnumerator FlashLevelCoroutine(Color toColor, float duration = 1f)
    {
        float startTime = Time.time;

        // The flash is split into halves. With duration 1 it spends 0.5 s fading toward the colour
        // and 0.5 s fading back to defaultLevelColor.
        float endTime = startTime + duration / 2;

        //Find the level mesh and set its color
        Material levelMaterial = levelMesh.GetComponent<Renderer>().material;
        try
        {
            while (Time.time < endTime)
            {
                levelMaterial.color = Color.Lerp(defaultLevelColor, toColor, (Time.time - startTime) / (duration / 2));
                yield return null;
            }

            startTime = Time.time;
            endTime = startTime + duration / 2;

            while (Time.time < endTime)
            {
                levelMaterial.color = Color.Lerp(toColor, defaultLevelColor, (Time.time - startTime) / (duration / 2));
                yield return null;
            }

            // The last frame usually stops short of t = 1, so the default colour is set exactly at
            // the end.
            levelMaterial.color = defaultLevelColor;
        }
        finally
        {
            //Finally end it.
            currentFlashLevelCoroutine = null;
        }
    }

    /// <summary>
    /// Needs Start to have found the DoorExplosion child first. It shakes the camera at half margin
    /// and half duration without vibrating the device, and the flash still obeys FlashLevel's
    /// white-only rule.
    /// </summary>
    public void DoorExplosion(int particlesAmount = 15, bool flashLevel = true)
    {
        //Emit particles
        doorExplosionParticles.Emit(particlesAmount);
        //Play explosion sound
        audioSourceComponent.PlayOneShot(doorExplosionSound);
        //Vibrate
        Vibrate(false, 0.5f, 0.5f);
        //Flash the level
        if (flashLevel)
            FlashLevel(doorExplosionFlashLevelColor);
    }

    /// <summary>
    /// Stops any flash or earlier fade so that two coroutines never drive the mesh at once, then
    /// stores the colour.
    /// </summary>
    public void SetLevelColor(Color color)
    {
        if (currentFlashLevelCoroutine != null)
        {
            //turn off the flash
            StopCoroutine(currentFlashLevelCoroutine);
        }

        if (currentSetLevelCoroutine != null)
        {
            StopCoroutine(currentSetLevelCoroutine);
        }

        //The new level color
        defaultLevelColor = color;

        if (currentDiscoCoroutine == null)
        {
            /*
			Disco chaos!!! We can fade in the next level color i
			f we haven't entered a disco mode. If we did enter a disco mode,
			we will let it capture as soon as we finish disco time.
			 */
            currentSetLevelCoroutine = StartCoroutine(FadeInNewLevelColor());
        }
    }

    /// <summary>
    /// Stops and clears every colour coroutine, including an earlier disco, before starting a new
    /// cycle.
    /// </summary>
    public void Disco(Color discoColor1, Color discoColor2, Color discoColor3, float totalDuration)
    {
        if (currentSetLevelCoroutine != null)
        {
            StopCoroutine(currentSetLevelCoroutine);
            currentSetLevelCoroutine = null;
        }

        if (currentFlashLevelCoroutine != null)
        {
            StopCoroutine(currentFlashLevelCoroutine);
            currentFlashLevelCoroutine = null;
        }

        if (currentDiscoCoroutine != null)
        {
            StopCoroutine(currentDiscoCoroutine);
            currentDiscoCoroutine = null;
        }

        currentDiscoCoroutine = StartCoroutine(DiscoCoroutine(discoColor1, discoColor2, discoColor3, totalDuration));
    }

    private IEnumerator DiscoCoroutine(Color discoColor1, Color discoColor2, Color discoColor3, float totalDuration)
    {
        Material levelMaterial = levelMesh.GetComponent<Renderer>().material;

        var superStartTime = Time.time;

        //Fade into discoColor1
        float duration = 0.2f;
        float startTime = Time.time;
        float endTime = startTime + duration;

        // Starts from whatever colour the mesh shows now, which may be mid-flash or mid-fade.
        var currLevelColor = levelMaterial.color;

        while (Time.time < endTime)
        {
            levelMaterial.color = Color.Lerp(currLevelColor, discoColor1, (Time.time - startTime) / duration);
            yield return null;
        }

        var lerpColorFrom = discoColor1;
        var lerpColorTo = discoColor2;

        // totalDuration counts from the first fade, but a 0.2 s step already begun runs to its
        // end. With totalDuration 1 the steps end near 1.0 s and the fade-out ends near 1.2 s.
        while (Time.time < superStartTime + totalDuration)
        {
            duration = 0.2f;
            startTime = Time.time;
            endTime = startTime + duration;

            while (Time.time < endTime)
            {
                levelMaterial.color = Color.Lerp(lerpColorFrom, lerpColorTo, (Time.time - startTime) / duration);
                yield return null;
            }

            // Advances the pair through the cycle 1→2, 2→3, 3→1, matching the colours by value.
            lerpColorFrom = lerpColorFrom == discoColor1 ? discoColor2 : (lerpColorFrom == discoColor2 ? discoColor3 : discoColor1);
            lerpColorTo = lerpColorFrom == discoColor1 ? discoColor2 : (lerpColorFrom == discoColor2 ? discoColor3 : discoColor1);
        }

        //Fade out to the default color
        currLevelColor = levelMaterial.color;
        // Reuses the 0.2 s step length for the fade back to defaultLevelColor, which picks up any
        // colour SetLevelColor stored during the disco.
        startTime = Time.time;
        endTime = startTime + duration;
        while (Time.time < endTime)
        {
            levelMaterial.color = Color.Lerp(currLevelColor, defaultLevelColor, (Time.time - startTime) / duration);
            yield return null;
        }

        levelMaterial.color = defaultLevelColor;

        // Clearing the handle lets the next SetLevelColor fade in its colour again.
        currentDiscoCoroutine = null;
    }

    private IEnumerator FadeInNewLevelColor()
    {
        //Find the level mesh and set its color
        Material levelMaterial = levelMesh.GetComponent<Renderer>().material;

        var currLevelColor = levelMaterial.color;

        // A new level colour fades in from the mesh's current colour over one second.
        float duration = 1f;
        float startTime = Time.time;
        float endTime = startTime + duration;

        try
        {
            while (Time.time < endTime)
            {
                levelMaterial.color = Color.Lerp(currLevelColor, defaultLevelColor, (Time.time - startTime) / duration);
                yield return null;
            }

            levelMaterial.color = defaultLevelColor;
        }
        finally
        {
            currentSetLevelCoroutine = null;
        }
    }

    public void GameReseted()
    {
        //Stop everything
        if (currentCameraVibrationCoroutine != null)
        {
            StopCoroutine(currentCameraVibrationCoroutine);
        }

        if (currentFlashLevelCoroutine != null)
        {
            StopCoroutine(currentFlashLevelCoroutine);
        }

        if (currentDiscoCoroutine != null)
        {
            StopCoroutine(currentDiscoCoroutine);
            currentDiscoCoroutine = null;
        }

        // Sets the default back to white through SetLevelColor, which lets flashes play again.
        SetLevelColor(Color.white);
    }

    // Use this for initialization
    void Start()
    {
        // Replaces any inspector-assigned camera with the object named Camera and caches the
        // DoorExplosion particle child.
        mainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        doorExplosionParticles = transform.Find("DoorExplosion").GetComponent<ParticleSystem>();
    }
}
