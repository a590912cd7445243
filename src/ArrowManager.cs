/*
 * Pools arrow GameObjects through its ReusablePrefabManager base and is found by name as a lazily
 * cached singleton.
 */
using UnityEngine;

public class ArrowManager : ReusablePrefabManager {
	public DummyArrowManager dummyArrowManager;
	public ScoreManager scoreManager;
	
	private static ArrowManager _instance;

	public static ArrowManager Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.Find("ArrowManager").GetComponent<ArrowManager>();
			}
			return _instance;
		}
	}
	
	public virtual GameObject GetArrow() {
		GameObject arrow = WakeUpOrCreateInstance ();
		var rb = arrow.GetComponent<Rigidbody> ();
		if (rb != null) {
			// Raises the spin limit to 2000π rad/s, which is 1000 turns per second, so physics
			// does not clamp a fast-spinning arrow.
			arrow.GetComponent<Rigidbody> ().maxAngularVelocity = 2000 * Mathf.PI;
		}
		
		// Every arrow handed out is counted as fired with the score manager.
		scoreManager.ArrowFired (arrow);
		return arrow;
	}

	public void ReturnArrow (GameObject arrow) {
		ReleaseOrDestroyInstance (arrow);
	}

	public void GameReseted() {

	}

	protected override string GetNamePrefix() {
		return "Arrow";
	}
}
