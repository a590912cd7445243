/*
 * Base of every unit that walks the level and can be hit: monsters, humans and the lift car. It
 * holds the flags and components its subclasses and the managers read, remembers when it started
 * so that a unit can be spared for its first second, passes slowness on to its movement, and
 * offers the blink and fade coroutines used when a unit is hit or dies.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class GameCharacter : BaseBehaviour
{
	public bool isHuman;
	public bool redButtonReward;
	public bool reactorReward;
	public bool discoReward;
	public bool cannotBeShotIfJustSpawned;
	public Rigidbody rigidBodyComponent;
	public Color dieTintColor;
	public Shader alphaShader;

	protected bool isDead;
	protected float spawnedAt;

	public bool IsDead => isDead;

	public bool IsJustSpawned => Time.time - spawnedAt < 1f;

	/// <summary>
	/// Passed on to the MovementBehaviour when the unit has one; the lift car has none.
	/// </summary>
	public float Slowness
	{
		set
		{
			var movement = GetComponent<MovementBehaviour>();
			if (movement != null)
			{
				movement.slowness = value;
			}
		}
	}

	public abstract void Kill(Vector3 blastDirection, Vector3 blastContactPoint, KillType killType, AudioClip hitAudioClip = null, GameObject killer = null);

	/// <summary>
	/// Returns whether the hit was taken.
	/// </summary>
	public abstract bool ArrowHit(Vector3 contactPoint, Vector3 arrowVelocityOnCollision);

	protected virtual void Start()
	{
		spawnedAt = Time.time;
	}

	/// <summary>
	/// Hides the renderer for one interval and shows it for the next, the given number of times,
	/// so it ends visible.
	/// </summary>
	protected IEnumerator FlashingCoroutine(float interval, int times, Renderer renderer)
	{
		for (int i = 0; i < times; i++)
		{
			renderer.enabled = false;
			yield return new WaitForSeconds(interval);
			renderer.enabled = true;
			yield return new WaitForSeconds(interval);
		}
	}

	/// <summary>
	/// Blinks every renderer of the unit three times, then gives each a material of alphaShader in
	/// its own colour and fades it out over one second before running completion.
	/// </summary>
	protected IEnumerator FlashingThenFadeOutCoroutine(Action completion)
	{
		var renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < 3; i++)
		{
			foreach (var renderer in renderers)
				renderer.enabled = false;
			yield return new WaitForSeconds(0.1f);
			foreach (var renderer in renderers)
				renderer.enabled = true;
			yield return new WaitForSeconds(0.1f);
		}

		var materials = new Material[renderers.Length];
		for (int i = 0; i < renderers.Length; i++)
		{
			materials[i] = new Material(alphaShader);
			materials[i].color = renderers[i].material.color;
			renderers[i].material = materials[i];
		}

		var duration = 1f;
		var startTime = Time.time;
		while (Time.time - startTime < duration)
		{
			var alpha = 1f - (Time.time - startTime) / duration;
			foreach (var material in materials)
			{
				var color = material.color;
				color.a = alpha;
				material.color = color;
			}
			yield return null;
		}

		if (completion != null)
			completion();
	}
}
