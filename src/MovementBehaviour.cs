/*
 * Steers a rigidbody character in FixedUpdate, either toward a destination or braking to a stop,
 * with the horizontal acceleration capped each physics step, and turns it to face a look point.
 * SetDestination and RemoveDestination switch between the two modes. When a destination was set
 * with stopWhenReach, coming within destinationRadius clears it and raises DestinationReached.
 * Update feeds the speed to the animator, and for one second after Start both movement and
 * animation ignore slowness.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody))]
public class MovementBehaviour : MonoBehaviour
{
	public event EventHandler DestinationReached;
	
	private bool isMovingTowardDestination = false;
	private bool isLookingTowardLookPoint = false;
	private bool isStoppingWhenDestinationReached = false;

	/// <summary>
	/// When false, steering, braking and turning stop, but FixedUpdate still checks for arrival and
	/// raises DestinationReached.
	/// </summary>
	private bool isEnabled = true;

	private float spawnTime;
	
	public float slowness = 1;
	public float maxVelocity = 20;
	public float maxAcceleration = 200;
	public float destinationRadius = 3;

	private Vector3 destinationPoint;
	private Vector3 lookPoint;

	public Rigidbody rigidBodyComponent;
	public Animator animatorComponent;

	public bool MovementEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	private bool HasReachedDestination
	{
		get
		{
			return (destinationPoint - transform.position).magnitude <= destinationRadius;
		}
	}

	public void SetLookImmediate (Vector3 target, bool withYComponent = false)
	{
		// By default the target is lowered or raised to the character's height, so the character
		// turns only around the vertical axis.
		if (!withYComponent)
			target.y = transform.position.y;
		
		var direction = target - transform.position;
		var rot = Quaternion.LookRotation (direction);
		transform.rotation = rot;
	}
	
	public void SetLook (Vector3 toPoint)
	{
		isLookingTowardLookPoint = true;
		lookPoint = toPoint;
	}

	public void SetDestination (Vector3 destinationPoint, bool stopWhenReach = false)
	{
		isLookingTowardLookPoint = true;
		isMovingTowardDestination = true;
		// DestinationReached fires only when stopWhenReach is true; otherwise the character keeps
		// steering around the point.
		isStoppingWhenDestinationReached = stopWhenReach;
		lookPoint = destinationPoint;
		this.destinationPoint = destinationPoint;
	}

	public void RemoveDestination ()
	{
		isLookingTowardLookPoint = false;
		isMovingTowardDestination = false;
	}

	public void Stop ()
	{
		rigidBodyComponent.velocity = Vector3.zero;
		rigidBodyComponent.angularVelocity = Vector3.zero;
	}

	public void Jump (Vector3 direction)
	{
		// The random sideways offset of -1 or 1 only tilts the facing; the impulse itself goes
		// along direction plus up, scaled by 900.
		int x = UnityEngine.Random.Range (0, 2) != 0 ? -1 : 1;
		var target = transform.position + (direction.normalized + new Vector3(x, 1, 0)) * 10;
		SetLookImmediate (target, withYComponent: true);
		rigidBodyComponent.AddForce((direction.normalized + new Vector3(0, 1, 0)) * 900, ForceMode.Impulse);
		animatorComponent.SetFloat ("JumpHeight", 1);
		StartCoroutine (SetJumpHeightToZero ());
	}

	private IEnumerator SetJumpHeightToZero ()
	{
		yield return new WaitForSeconds (0.3f);
		animatorComponent.SetFloat ("JumpHeight", 0);
	}
	
	void FixedUpdate ()
	{
		if (isMovingTowardDestination && isStoppingWhenDestinationReached && HasReachedDestination)
		{
			// The destination is cleared before the event fires, so a handler can set a new one
			// that is kept.
			RemoveDestination ();
			OnDestinationReached(EventArgs.Empty);
		}
		
		if (isMovingTowardDestination)
			ContinueMovingToward (destinationPoint);
		else
			ContinueBreak ();

		if (isEnabled && isLookingTowardLookPoint)
			SetLookImmediate (lookPoint);
	}
	
	void Update ()
	{
		if (animatorComponent != null)
			animatorComponent.SetFloat ("Velocity", rigidBodyComponent.velocity.magnitude);
		float target_slowness = Time.time - spawnTime < 1 ? 1 : slowness;
		if (animatorComponent.speed != target_slowness)
			animatorComponent.speed = target_slowness;
	}

	private void Start ()
	{
		// Runs once: while the frenzy bonus is active the top speed is fixed at 25; otherwise it
		// is the inspector value times NpcManager's multiplier.
		maxVelocity = !FenzyBonus.Instance.IsActivated ? NpcManager.Instance.SpeedMultiplier * maxVelocity : 25;
		spawnTime = Time.time;
	}
	
	private void ContinueMovingToward (Vector3 point)
	{
		if (!isEnabled)
			return;
		
		// Ignores the height difference so steering stays horizontal.
		point = new Vector3(point.x, transform.position.y, point.z);
		
		// Add force
		var currentVelocity = rigidBodyComponent.velocity;
		var targetVelocity = (point - transform.position).normalized * maxVelocity * (Time.time - spawnTime <= 1 ? 1 : slowness);
		var forceForTargetVelocity = targetVelocity - currentVelocity;
		forceForTargetVelocity.y = 0;
		// With the default 200 and a 0.02 s fixed step, the cap is 4; a larger correction is
		// scaled down to that length and keeps its direction.
		var actualMaxAcceleration = maxAcceleration * Time.fixedDeltaTime;
		if (forceForTargetVelocity.magnitude > actualMaxAcceleration)
			forceForTargetVelocity *= actualMaxAcceleration / forceForTargetVelocity.magnitude;
		
		rigidBodyComponent.AddForce(forceForTargetVelocity, ForceMode.Acceleration);
	}

	private void ContinueBreak ()
	{
		if (!isEnabled)
			return;
		
		// Add force
		var currentVelocity = rigidBodyComponent.velocity;
		var targetVelocity = Vector3.zero;
		var forceForTargetVelocity = targetVelocity - currentVelocity;
		var actualMaxAcceleration = maxAcceleration * Time.fixedDeltaTime;
		// Here the cap includes the y velocity and y is zeroed afterwards, so the horizontal
		// braking can fall below the cap while the body is falling.
		if (forceForTargetVelocity.magnitude > actualMaxAcceleration)
			forceForTargetVelocity *= actualMaxAcceleration / forceForTargetVelocity.magnitude;
		
		forceForTargetVelocity.y = 0;
		
		rigidBodyComponent.AddForce(forceForTargetVelocity, ForceMode.Acceleration);
	}
	
	protected virtual void OnDestinationReached(EventArgs e)
	{
		var handler = DestinationReached;
		if (handler != null)
			handler(this, e);
	}
}
