/*
 * Emits a burst from a pooled particle effect 5 units above the given point, aimed with an x
 * rotation of 270. Each call starts its own 2.5-second timer on this manager, which returns that
 * instance to the pool, so overlapping blasts each release their own object.
 */
using System.Collections;
using UnityEngine;

public class ElectricParticleSystemManager : ReusablePrefabManager {

	private static ElectricParticleSystemManager _instance;

	public static ElectricParticleSystemManager Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.Find("ElectricParticleSystemManager").GetComponent<ElectricParticleSystemManager>();
			}
			return _instance;
		}
	}

	public void Blast(Vector3 location, int amount = 15)
    {
		location += new Vector3(0, 5.0f, 0);
		var instance = WakeUpOrCreateInstance();
		instance.transform.position = location;
		var particleSystem = instance.GetComponent<ParticleSystem>();
		particleSystem.Emit(amount);
        var particleSystemTransform = instance.transform;
        var rot = particleSystemTransform.rotation;
        // Only x is set, so y and z become zero, replacing whatever rotation the reused object
        // had.
        rot.eulerAngles = new Vector3() {
			x = 270
		};
        particleSystemTransform.rotation = rot;
		StartCoroutine(AutoReleaseCoroutine(instance));
    }

	private IEnumerator AutoReleaseCoroutine(GameObject instance)
    {
		yield return new WaitForSeconds(2.5f);
		ReleaseOrDestroyInstance(instance);
    }

	protected override string GetNamePrefix()
    {
		return "ElectricParticles";
    }
}
