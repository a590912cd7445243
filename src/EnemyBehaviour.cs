/*
 * Drives an enemy along a waypoint graph and through its death, escape and electric hits. Waypoint
 * triggers choose the next target and pass it to the movement component until an escape point is
 * reached. There, non-human units jump away before NpcManager hears that they escaped. Kill runs
 * once: it grants any reward flags, plays a random death animation and sounds, emits blood, and
 * reports to NpcManager after a fade. An electric hit counts down its duration. Unless the unit
 * died, it then clears the electrocuted state and re-enables movement.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemyBehaviour : GameCharacter, IDeadable, IElectrocutable {

	private const float restoreControlVelThreshold = 10.0f;
	private const float idleVelocity = 0.3f;

	/// <summary>
	/// Set when electric contact stops while the unit is being electrocuted.
	/// </summary>
	private bool exitFromEletrocutionTrigger;
	/// <summary>
	/// Once true, OnTriggerEnter ignores all waypoints; it is set on reaching an escape point, at a
	/// dead end, or by StopFollowingWayPoints.
	/// </summary>
	private bool stopFollowingWaypoint;
	protected bool isBeingElectrocuted;

	[Header("Required Components")]
	public Animator animator;
	public MovementBehaviour movementBehaviourComponent;

	[Header("Audio Settings")]
	public AudioClip electrocutedAudioClip;
	public AudioClip electrocutionSound;
	public AudioClip electricHitSound;
	public AudioClip audioClipDown1;
	public AudioClip audioClipDown2;
	public AudioClip audioClipDown3;
	public AudioClip audioClipJump;

	public AudioClip audioClipArrowHit1;
	public AudioClip audioClipArrowHit2;
	public AudioClip audioClipArrowHit3;

	[Header("Waypoint System")]
	public WaypointBehavior nextWaypoint;

	/// <summary>
	/// Every enemy plays through one shared source; PlayOneShot lets their clips overlap on it.
	/// </summary>
	protected AudioSource audioSource => CentralAudioSource.Instance.AudioSource;

	public float SpawnedAt => spawnedAt;

    public bool IsBeingElectrocuted => isBeingElectrocuted;

    public override void Kill(Vector3 blastDirection, Vector3 blastContactPoint, KillType killType, AudioClip hitAudioClip = null, GameObject killer = null)
    {
		// Makes Kill run once, so a second hit after death repeats no rewards, sounds or
		// NpcManager reports.
		if (isDead)
        {
			return;
        }

		if (redButtonReward)
        {
			RedButton.Instance.ActivateReward(transform.position);
        }

		if (reactorReward)
        {
			// A unit flagged with the reactor reward needs a ReactorBehaviour among its children.
			var reactor = GetComponentInChildren<ReactorBehaviour>();
			reactor.ActivateReward();
        }

		if (discoReward)
        {
			FenzyBonus.Instance.Activate(this);
        }

        // Set before the jump coroutine's next frame, so an escape jump in progress sees it and
        // stops.
        isDead = true;
		StartedDying(killType, killer);
		movementBehaviourComponent.MovementEnabled = false;
		animator.SetFloat("Velocity", 0);
        // The integer Range excludes its maximum, so the impulse strength is 1500 to 1999 along
        // the blast direction.
        rigidBodyComponent.AddForce(blastDirection * UnityEngine.Random.Range(1500, 2000), ForceMode.Impulse);

		// Yields 1, 2 or 3, matching the animator bools Die1 to Die3 and the three down clips
		// below.
		int randomAnimation = UnityEngine.Random.Range(1, 4);
		animator.SetBool("LoopAttack", false);
		animator.SetBool("Electrocuted", false);
		animator.SetBool("Die" + randomAnimation, true);

		if (randomAnimation == 1)
        {
			audioSource.PlayOneShot(audioClipDown1);
		}
		else if (randomAnimation == 2)
        {
			audioSource.PlayOneShot(audioClipDown2);
		}
		else if (randomAnimation == 3)
        {
			audioSource.PlayOneShot(audioClipDown3);
        }

		if (hitAudioClip == null)
        {
			// Yields 1 or 2, an even choice between the second and third arrow-hit clips.
			if (UnityEngine.Random.Range(1, 3) == 1)
			{
				audioSource.PlayOneShot(audioClipArrowHit2);
			}
			else
			{
				audioSource.PlayOneShot(audioClipArrowHit3);
			}
		}
		else
        {
			audioSource.PlayOneShot(hitAudioClip);
        }

		// A zero vector stands for no contact point, so no blood is emitted. The rotation faces
		// along the vector from the world origin to the contact point.
		if (blastContactPoint != Vector3.zero)
        {
			var bloodParticleObj = BloodParticleManager.Instance.GetBloodParticleSystem();
			bloodParticleObj.transform.position = blastContactPoint;
			bloodParticleObj.transform.rotation = Quaternion.LookRotation(blastContactPoint);
			var particles = bloodParticleObj.GetComponent<ParticleSystem>();
			particles.startColor = dieTintColor;
            particles.Emit(10);
        }

        gameObject.layer = 11;
        // NpcManager hears StartedDying at once and NpcDied only after the flash-and-fade
        // coroutine completes.
        StartCoroutine(FlashingThenFadeOutCoroutine(() => {
			NpcManager.Instance.NpcDied(this);
		}));
    }

	public virtual void ElectricHit(float duration, GameObject killer)
    {
		ElectricParticleSystemManager.Instance.Blast(transform.position);
		audioSource.PlayOneShot(electricHitSound, 1.5f);
		// Plays the hit effects, then waits out the duration in ElectricHitCoroutine.
		StartCoroutine(ElectricHitCoroutine(duration));
    }

	public virtual void ElectricStoppedHitting()
    {
		if (!IsBeingElectrocuted)
        {
			return;
        }
		exitFromEletrocutionTrigger = true;
    }

    public override bool ArrowHit(Vector3 contactPoint, Vector3 arrowVelocityOnCollision)
    {
		// Just-spawned units may ignore arrows; false reports that no kill happened.
		if (cannotBeShotIfJustSpawned && IsJustSpawned)
        {
			return false;
        }
		// A kinematic body ignores AddForce, so it is made dynamic before Kill applies its
		// impulse.
		if (rigidBodyComponent.isKinematic)
        {
			rigidBodyComponent.isKinematic = false;
        }
		// Pushes the body away from the hero, so a hero must exist.
		Kill((transform.position - GameManager.Instance.hero.transform.position).normalized, contactPoint, KillType.ByArrow);
        
        return true;
    }

	protected virtual void StartedDying(KillType killType, GameObject killer = null)
    {
		NpcManager.Instance.NpcStartedDying(this, killType, killer);
	}

	protected virtual void ReachedFinalWayPoint()
    {
		// Humans report their escape at once, with no jump.
		if (isHuman)
        {
			NpcManager.Instance.NpcEscaped(isHuman, this);
        }
		else
        {
			NpcManager.Instance.NpcReachedFinalWaypoint_Internal(this);
			// Checked after the report, so a unit that is dead by then does not start escaping.
			if (isDead)
            {
				return;
            }
			NpcManager.Instance.NpcStartedEscaping(this);
			stopFollowingWaypoint = true;
			PlayJumpEscapeKinematic(() => {
				NpcManager.Instance.NpcEscaped(isHuman, this);
			});
			// Reward units report their escape when the jump starts, before it finishes.
			if (reactorReward || redButtonReward || discoReward)
            {
				BonusManager.Instance.BonusUnitEscaped();
            }
        }
    }

	protected override void Start()
    {
		base.Start();
		// Counts bonus-carrying units for BonusManager when they appear.
		if (reactorReward || redButtonReward || discoReward)
        {
			BonusManager.Instance.BonusUnitSpawned();
        }
    }

	private void OnTriggerEnter(Collider collider)
    {
		if (stopFollowingWaypoint || isDead)
        {
			return;
        }

		var waypoint = collider.gameObject.GetComponent<WaypointBehavior>();

		if (waypoint == null)
        {
			return;
        }
		// The route advances only at the expected waypoint, or at any waypoint when none is set.
		// Other waypoints touched on the way still re-send the current destination below.
		if (nextWaypoint == null || waypoint == nextWaypoint) {
			if (waypoint.isEscapePoint)
            {
				ReachedFinalWayPoint();
				return;
            }

			if (waypoint.nextWayPoints.Length > 0)
            {
				// For humans on non-random waypoints, distance is measured from the waypoint just
				// reached. Monster-only and bomb points are skipped. Because of <=, ties go to the
				// later point. If every point is excluded, nextWaypoint becomes null and the
				// destination is removed.
				if (isHuman && !waypoint.random)
                {
					// Head to closest point to current waypoint
					WaypointBehavior closestNextWaypoint = null;
					float minDistnace = float.MaxValue;
					foreach (var point in waypoint.nextWayPoints)
                    {
						var distance = (point.transform.position - waypoint.transform.position).magnitude;
						if (distance <= minDistnace && !point.forMonsterOnly)
                        {
							if (point.CointainsBomb)
                            {
								continue;
                            }

							closestNextWaypoint = point;
							minDistnace = distance;
						}
                    }
					nextWaypoint = closestNextWaypoint;
				}
				else if (Array.Exists(waypoint.nextWayPoints, point => !(isHuman && point.forMonsterOnly || !isHuman && point.forHumanOnly)))
                {
					// Head to any point
					int i;
					do
					{
						i = UnityEngine.Random.Range(0, waypoint.nextWayPoints.Length);
						nextWaypoint = waypoint.nextWayPoints[i];
					} while (isHuman && nextWaypoint.forMonsterOnly || !isHuman && nextWaypoint.forHumanOnly);
				}
				else
				{
					// Every point is reserved for the other kind of unit, so the destination is
					// removed as above.
					nextWaypoint = null;
				}
			}
            else
            {
				// A waypoint with no successors ends route following for good.
				nextWaypoint = null;
				stopFollowingWaypoint = true;
            }
		}

		if (nextWaypoint != null)
        {
			movementBehaviourComponent.SetDestination(nextWaypoint.transform.position, false);
        }
		else
        {
			movementBehaviourComponent.RemoveDestination();
        }
    }

	/// <summary>
	/// Called at the end of every electric-hit coroutine; the default does nothing.
	/// </summary>
	protected virtual void ElectricHitCoroitineFinished(float duration) { }

	protected void StopFollowingWayPoints() {
		// Besides ignoring later waypoints, this also halts the current movement.
		stopFollowingWaypoint = true;
		movementBehaviourComponent.Stop();
	}

	private void PlayJumpEscapeKinematic(Action callback) {
		StartCoroutine(PlayJumpEscapeKinematicCoroutine(callback));
	}

	/// <summary>
	/// The jump lasts one second with physics off. Height is sin(progress·π)·10 and forward
	/// distance is progress·20 along z. At progress 0.5, the unit is 10 up and 10 ahead of where it
	/// started.
	/// </summary>
	private IEnumerator PlayJumpEscapeKinematicCoroutine(Action callback) {
		rigidBodyComponent.isKinematic = true;


		animator.SetFloat("JumpHeight", 1);
		int jumpHeight = 10;
		int jumpDist = 20;
		float jumpDuration = 1f;
		float startTime = Time.time;
		float endTime = startTime + jumpDuration;
		var startingPosition = transform.position;

		// Faces a point 1000 units along +z, the jump's direction.
		movementBehaviourComponent.SetLook(transform.position + new Vector3(0, 0, 1) * 1000);

		audioSource.PlayOneShot(audioClipJump);

		while (Time.time < endTime) {
			var progress = (Time.time - startTime) / jumpDuration;
			var height = Mathf.Sin(progress * Mathf.PI) * jumpHeight;
			var dist = progress * jumpDist;
			transform.position = startingPosition + new Vector3(0, height, dist);
			// A kill during the jump turns physics back on and ends without the callback, so no
			// escape is reported.
			if (isDead) {
				animator.SetFloat("JumpHeight", 0);
				rigidBodyComponent.isKinematic = false;
				yield break;
			}
			yield return null;
		}
		if (callback != null) {
			callback();
		}
	}

	#region IElectrocutable

	/// <summary>
	/// Explicit implementations pass the Component's own gameObject and transform to the interface.
	/// </summary>
	GameObject IElectrocutable.gameObject => gameObject;

    Transform IElectrocutable.transform => transform;

	#endregion

	#region IDeadable

	bool IDeadable.IsDead => IsDead;
	#endregion

	/// <summary>
	/// Counts down in scaled time; a duration of zero or less goes straight to the finally block.
	/// </summary>
	protected virtual IEnumerator ElectricHitCoroutine(float duration)
    {
		var remaining = duration;
		try
		{
			while (remaining > 0)
			{
				remaining -= Time.deltaTime;
				yield return null;
			}
		}
		finally
		{
			// A dead unit keeps its death state; only a living one has its electrocution cleared
			// and its movement restored.
			if (!isDead)
			{
				isBeingElectrocuted = false;
				animator.SetBool("Electrocuted", false);
				movementBehaviourComponent.MovementEnabled = true;
			}
			ElectricHitCoroitineFinished(duration);
		}
    }
}
