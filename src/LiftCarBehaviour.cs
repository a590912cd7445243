/*
 * A visiting vehicle character that electrocutes the enemy nearest the hero every third of a
 * second while it is alive, and that dies after five hits. Start launches it toward its second
 * target and starts special music. The engine's DestinationReached event counts laps, sends the
 * car to the exit point after the second lap and removes it on the next arrival. Kill and Update
 * share health and isDead. On the last hit, Kill builds a fading material shared by the body,
 * skinned mesh and loose tires, and reports the death to NpcManager only after the two-second fade
 * ends.
 */
using UnityEngine;
using System;
using System.Collections;

public class LiftCarBehaviour : GameCharacter
{
	/// <summary>
	/// Seconds between blasts, also used as the length of the black level flash.
	/// </summary>
	private const float blastInterval = 0.33f;

	private GameObject electrocutionStartPoint;
	
	[Header("Required Components")]
	public CarMovementEngine carEngineComponent;
	public Renderer carMesh;
	public AudioSource audioSourceComponent;
	
	[Header("Resources")]
	public AudioClip electricHitSound;
	public AudioClip explosionSound;

	private Coroutine currentFlashingCoroutine;

	private int health = 5;
	/// <summary>
	/// Starts far in the past so the first Update blasts at once.
	/// </summary>
	private float lastBlastTime = -100f;
	private int laps = 0;

	/// <summary>
	/// Set once the exit point is the destination, so the next arrival removes the car instead of
	/// counting a lap.
	/// </summary>
	private bool expectingExit = false;

	/// <summary>
	/// Created inside the fade coroutine and shared by every renderer switched to it, so they all
	/// fade together.
	/// </summary>
	private Material fadeOutMaterial;

	public override void Kill (Vector3 blastDirection, Vector3 blastContactPoint, KillType killType, AudioClip hitAudioClip = null, GameObject killer = null)
	{
		// Combo explosions never damage the car, and hits after death are ignored, so health drops
		// only on other kill types.
		if (killType == KillType.ByComboExplosion)
			return;
		
		if (isDead)
			return;

		rigidBodyComponent.AddForce(blastDirection * 30000, ForceMode.Impulse);
		
		// Each hit restarts the three-flash effect rather than stacking a second coroutine on the
		// mesh.
		if (currentFlashingCoroutine != null)
			StopCoroutine(currentFlashingCoroutine);

		hitAudioClip = hitAudioClip != null ? hitAudioClip : electricHitSound;
		audioSourceComponent.PlayOneShot(hitAudioClip, 1);

		if (blastContactPoint != Vector3.zero)
			ElectricParticleSystemManager.Instance.Blast(blastContactPoint, 15);

		currentFlashingCoroutine = StartCoroutine(FlashingCoroutine(0.1f, 3, carMesh));

		// Starting at 5, the fifth counted hit brings health to 0 and runs the death branch, which
		// sets isDead so later calls return early.
		--health;
		
		if (health == 0)
		{
			if (currentFlashingCoroutine != null)
				StopCoroutine(currentFlashingCoroutine);
			
			carEngineComponent.enabled = false;
			foreach (var animator in GetComponentsInChildren<Animator>())
				animator.Stop();
			
			// StartCoroutine runs the coroutine up to its first yield before returning, so
			// fadeOutMaterial already exists when the renderers are switched to it below.
			StartCoroutine(StartFadingOutTheFadeOutMaterial(() =>
			{
				NpcManager.Instance.NpcDied(this);
			}));

			GetComponentInChildren<SkinnedMeshRenderer>().material = fadeOutMaterial;
			carMesh.material = fadeOutMaterial;
			
			rigidBodyComponent.freezeRotation = false;
			rigidBodyComponent.AddForce(new Vector3(
				UnityEngine.Random.Range(-1f, 1f),
				1,
				UnityEngine.Random.Range(-1f, 1f)
				) * 30000, ForceMode.Impulse);
			
			ExplosionParticleSystemManager.Instance.PlayExplosion(transform.position + new Vector3(0, 3f, 0), 25, 50f);

			audioSourceComponent.PlayOneShot(explosionSound);

			BlowAndFadeOutTire(carEngineComponent.backWheelL);
			BlowAndFadeOutTire(carEngineComponent.backWheelR);
			BlowAndFadeOutTire(carEngineComponent.frontWheelL);
			BlowAndFadeOutTire(carEngineComponent.frontWheelR);

			isDead = true;
			
			NpcManager.Instance.NpcStartedDying(this, killType);

			GameManager.Instance.PlayNormalMusic();
			
			gameObject.layer = 11;
		}
	}

	/// <summary>
	/// Any arrow hit counts as one player hit pushing away from the hero, and is always reported as
	/// taken.
	/// </summary>
	public override bool ArrowHit (Vector3 contactPoint, Vector3 arrowVelocityOnCollision)
	{
		Kill((transform.position - GameManager.Instance.hero.transform.position).normalized, contactPoint, KillType.ByPlayer);
		return true;
	}
	
	protected override void Start()
	{
		// Needs at least two entries in allTargets; the car is launched at 100 units per second
		// toward index 1.
		var direction = (carEngineComponent.allTargets[1].transform.position - transform.position).normalized;
		transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
		rigidBodyComponent.velocity = direction * 100f;
		
		GameManager.Instance.PlaySpecialMusic (0);
		
		// Start throws if the child named BlastPoint is missing.
		electrocutionStartPoint = transform.Find ("BlastPoint").gameObject;
		
		carEngineComponent.DestinationReached += CarEngineComponent_DestinationReached;
	}

	void CarEngineComponent_DestinationReached (object sender, EventArgs e)
	{
		if (expectingExit)
		{
			GameManager.Instance.PlayNormalMusic();
			NpcManager.Instance.DestroyNpc(this);
			return;
		}

		// First arrival sets laps to 1 and keeps the route; the second sets 2 and switches to the
		// exit; the third takes the expectingExit branch.
		++laps;
		if (laps == 2)
		{
			carEngineComponent.SetDestination(new Transform[] {GameObject.Find("CarExitPoint").transform});
			expectingExit = true;
		}
	}
	
	void Update ()
	{
		if (isDead)
			return;
		
		// The time is reset whether or not a target was found, so an empty scene is checked again
		// every 0.33 s.
		if (Time.time - lastBlastTime > blastInterval)
		{
			GameCharacter closest = null;
			float closestDist = 0;
			NpcManager.Instance.ForEachLivingNpc((GameCharacter character) =>
			{
				if (character == this || character.isHuman)
					return;

				if (character.IsJustSpawned)
					return;

				// Distance is measured from the hero, not from the car.
				float dist = (GameManager.Instance.hero.transform.position - character.transform.position).magnitude;
				if (closest == null || dist < closestDist)
				{
					closestDist = dist;
					closest = character;
				}
			});

			if (closest != null)
			{
				var electricLine = ElectricLineManager.Instance.GetElectricLine().GetComponent<ElectricLineAnimator>();
				electricLine.Blast(electrocutionStartPoint, closest.gameObject, 0.25f);
				closest.Kill((closest.transform.position - electrocutionStartPoint.transform.position).normalized, closest.transform.position, KillType.ByPlayer, electricHitSound);
				ElectricParticleSystemManager.Instance.Blast(closest.transform.position, 15);
				lastBlastTime = Time.time;
				
				LevelEffectManager.Instance.Vibrate(false);
				LevelEffectManager.Instance.FlashLevel(Color.black, blastInterval);
			}

			lastBlastTime = Time.time;
		}
	}

	/// <summary>
	/// Guarded so it still runs when those singletons no longer exist; any removal of the car
	/// restores normal music and records the bonus.
	/// </summary>
	protected override void OnDestroyButNotQuit ()
	{
		if (GameManager.Instance != null)
			GameManager.Instance.PlayNormalMusic();

		if (BonusManager.Instance != null)
			BonusManager.Instance.BonusPerformed();

		base.OnDestroyButNotQuit ();
	}

	/// <summary>
	/// Turns one wheel into a free physics body of mass 10, thrown upward with a random sideways
	/// impulse; call only after fadeOutMaterial exists.
	/// </summary>
	protected void BlowAndFadeOutTire(GameObject tire)
	{
		tire.GetComponent<Collider>().enabled = true;
		
		var rb = tire.AddComponent<Rigidbody>();
		rb.mass = 10;
		
		rb.AddForce(new Vector3(
			UnityEngine.Random.Range(-1f, 1f),
			1,
			UnityEngine.Random.Range(-1f, 1f)
			) * 500, ForceMode.Impulse);
		
		tire.GetComponent<Renderer>().material = fadeOutMaterial;
	}

	protected virtual IEnumerator StartFadingOutTheFadeOutMaterial(Action completion)
	{
		fadeOutMaterial = new Material(alphaShader);
		fadeOutMaterial.color = Color.black;
		
		var duration = 2f;
		
		var startTime = Time.time;
		var endtime = startTime + duration;
		
		while (Time.time <= endtime)
		{
			// Alpha falls linearly from 1 to 0 over two seconds, e.g. 0.75 at 0.5 s; completion
			// runs on the first frame past the end time.
			var alpha = Mathf.Lerp(1f, 0f, (Time.time - startTime) / duration);
			
			var color = fadeOutMaterial.color;
			color.a = alpha;
			fadeOutMaterial.color = color;
			
			yield return null;
		}
		
		if (completion != null)
			completion();
	}
}
