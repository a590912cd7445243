/*
 * An enemy that advances toward the scene's HeroStandingPoint and checks its distance every
 * physics step. Within 75 units it shows a warning icon that follows it on the canvas. Within 60
 * units it stops, throws its fire extinguisher at the hero, then walks on faster. The two
 * ever-reached flags make each threshold fire once, and the warning icon is destroyed on attack,
 * death, reaching the final waypoint or destruction.
 */
using UnityEngine;
using System.Collections;

public class SkelentonFireBehaviour : EnemyBehaviour
{
    private const float minimumDistToHero = 60.0f;
    private const float minimumDistToShowWarning = 75.0f;
    private bool everReachedAttackPosition;
    private bool everReachedWarningShowPoint;
    private Transform heroStandingPoint;
    private GameObject currentWarningIcon;
    private GameObject internalFireExt;
    private GameObject externalFireExt;

    [Header("SkelentionFire Settings")]
    public Camera mainCamera;
    public GameObject warningIconPrefab;
    public GameObject canvas;
    public ScoreManager scoreManager;
    public AudioClip fireExtShotAudioClip;
    public ObjectManager objectManager;

    protected void FixedUpdate()
    {
        // Once both flags are set, the distance is no longer computed.
        if (!everReachedAttackPosition || !everReachedWarningShowPoint)
        {
            var dist = (heroStandingPoint.transform.position - transform.position).magnitude;
            if (!everReachedAttackPosition)
            {
                if (dist < minimumDistToHero)
                {
                    ReachedAttackPosition();
                    everReachedAttackPosition = true;
                }
            }

            if (!everReachedWarningShowPoint)
            {
                if (dist < minimumDistToShowWarning)
                {
                    ReachedWarningShowPoint();
                    everReachedWarningShowPoint = true;
                }
            }
        }

    }

    protected override void StartedDying(KillType killType, GameObject killer = null)
    {
        base.StartedDying(killType, killer);
        if (currentWarningIcon != null) Destroy(currentWarningIcon);
    }

    protected override void ReachedFinalWayPoint()
    {
        base.ReachedFinalWayPoint();
        if (currentWarningIcon != null) Destroy(currentWarningIcon);
    }

    protected override void OnDestroyButNotQuit()
    {
        if (currentWarningIcon != null)
        {
            Destroy(currentWarningIcon);
            currentWarningIcon = null;
        }
        base.OnDestroyButNotQuit();
    }

    protected override void Start()
    {
        // Needs a scene object named HeroStandingPoint and both child paths, and resolves them
        // before the base Start runs.
        heroStandingPoint = GameObject.Find("HeroStandingPoint").transform;
        internalFireExt = transform.Find("LowerArm.L/FireExt").gameObject;
        externalFireExt = transform.Find("FlyingFireExt").gameObject;

        base.Start();
    }

    private void ReachedWarningShowPoint()
    {
        currentWarningIcon = Instantiate(warningIconPrefab);
        var warningIconBehaviour = currentWarningIcon.GetComponent<WarningIconBehaviour>();
        warningIconBehaviour.followingTarget = gameObject;
        warningIconBehaviour.mainCamera = mainCamera;
        currentWarningIcon.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform);
        currentWarningIcon.transform.localScale = Vector3.one;
    }

    private void ReachedAttackPosition()
    {
        movementBehaviourComponent.MovementEnabled = false;
        movementBehaviourComponent.Stop();
        
        movementBehaviourComponent.SetLookImmediate(heroStandingPoint.position, false);
        animator.SetTrigger("Attack");

        internalFireExt.SetActive(false);
        // The extinguisher held in the hand is removed; the detached flying one takes its place.
        Destroy(internalFireExt);
        
        
        var ffeScript = externalFireExt.GetComponent<FlyingFireExtBehaviour>();
        // The flying extinguisher receives this enemy's scoreManager and objectManager, and is
        // registered with objectManager once launched.
        ffeScript.scoreManager = scoreManager;
        ffeScript.objectManager = objectManager;


        // Detaching with worldPositionStays true leaves the extinguisher where it was, but no
        // longer carried by the enemy.
        externalFireExt.transform.SetParent(null, true);


        var targetLocation = heroStandingPoint.position;
        // Using the enemy's own height for the target keeps the hero point's height out of the
        // aim.
        targetLocation.y = transform.position.y;

        // This gives us our Z and X orientation
        var direction = targetLocation - externalFireExt.transform.position;
        var orientation = Quaternion.LookRotation(direction);

        externalFireExt.transform.rotation = orientation;

        externalFireExt.SetActive(true);

        var ps = externalFireExt.transform.Find("Particle System").GetComponent<ParticleSystem>();
        // Emits an initial burst of 15 white particles with a 3 s lifetime, then the system keeps
        // playing.
        ps.Emit(new ParticleSystem.EmitParams { startLifetime = 3.0f, startColor = Color.white }, 15);
        ps.Play();

        objectManager.ObjectCreated(externalFireExt);

        audioSource.PlayOneShot(fireExtShotAudioClip, 0.75f);
        
        // Movement stays off for 0.75 s of scaled time and resumes only if the enemy is not dead.
        // Max speed becomes 24 times the NPC speed multiplier.
        StartCoroutine(ContinueMovingTowardWaypoint());
        
        if (currentWarningIcon != null) Destroy(currentWarningIcon);

        GetComponent<MovementBehaviour>().maxVelocity = 24f * NpcManager.Instance.SpeedMultiplier;
    }

    private IEnumerator ContinueMovingTowardWaypoint()
    {
        yield return
            new WaitForSeconds(0.75f);
        movementBehaviourComponent.MovementEnabled = !isDead;

    }
}
