/*
 * Plays an explosion by taking a pooled particle system, placing it at the given point with an x
 * rotation of 270, and setting its start speed. It emits the requested count, plus 15 particles
 * from a child rock system when asked, and releases the instance to the pool after 2 seconds.
 */
using System.Collections;
using UnityEngine;

public class ExplosionParticleSystemManager : ReusablePrefabManager {
	
	private static ExplosionParticleSystemManager _instance;

	public static ExplosionParticleSystemManager Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.Find("ExplosionParticleSystemManager").GetComponent<ExplosionParticleSystemManager>();
			}
			return _instance;
		}
	}

	public void PlayExplosion(Vector3 location, int amount = 20, float startSpeed = 70.0f, bool withRocks = false)
    {
		var inst = WakeUpOrCreateInstance();
		inst.transform.position = location;
        var rot = new Quaternion();
        rot.eulerAngles = new Vector3() {
			x = 270
		};
        inst.transform.rotation = rot;
        var particleSystem = inst.GetComponent<ParticleSystem>();
        // Set on every call because a reused instance keeps the speed from its previous use.
        particleSystem.startSpeed = startSpeed;
		particleSystem.Emit(amount);

		if (withRocks)
        {
            // The prefab needs a child with this name whenever withRocks is true.
            Transform child = particleSystem.transform.Find("ExplosionRockParticleSystem");
            child.GetComponent<ParticleSystem>().Emit(15);
        }

		StartCoroutine(this.ReleaseInstanceAfter2Seconds(inst));
	}

	private IEnumerator ReleaseInstanceAfter2Seconds(GameObject inst)
    {
		yield return new WaitForSeconds(2);
		ReleaseOrDestroyInstance(inst);
    }

	protected override string GetNamePrefix()
    {
		return "Explosion";
    }
}
