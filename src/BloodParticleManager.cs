/*
 * Pools blood effect instances and frees old ones lazily: each request first returns every
 * instance older than 0.3 s of scaled time to the pool, then hands out another one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodParticleManager : ReusablePrefabManager {
	private static BloodParticleManager _instance;
	
	private Queue <OnSceneParticleSystem> particleSystemOnScene = new Queue<OnSceneParticleSystem> ();
	
	public static BloodParticleManager Instance {
		get {
			if ( _instance == null ) {
				_instance = GameObject.Find("BloodParticleManager").GetComponent <BloodParticleManager> ();
			}
			return _instance;
		}
	}
	
	public GameObject GetBloodParticleSystem() {
		// The queue is in creation order, so the scan stops at the first young entry; entries
		// created at 1.0 and 1.2 and checked at 1.4 free only the first.
		while ( particleSystemOnScene.Count > 0 ) {
			if ( Time.time - particleSystemOnScene.Peek().timeCreated > 0.3f ) {
				ReleaseOrDestroyInstance ( particleSystemOnScene.Dequeue().instance );
			} else {
				break;
			}
		}
		
		var instance = WakeUpOrCreateInstance ();
		particleSystemOnScene.Enqueue (new OnSceneParticleSystem(Time.time, instance));
		
		return instance;
	}
	
	protected override string GetNamePrefix() {
		return "BloodParticleSystem";
	}

	private struct OnSceneParticleSystem {
		public float timeCreated;
		public GameObject instance;
		
		public OnSceneParticleSystem(float timeCreated, GameObject instance) {
			this.timeCreated = timeCreated;
			this.instance = instance;
		}
	}
}
