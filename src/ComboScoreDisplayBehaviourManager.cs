/*
 * Pools the combo score popups shown on the canvas. Get hands out a popup, and a popup gives
 * itself back through Release when its animation ends.
 */
using UnityEngine;

public class ComboScoreDisplayBehaviourManager : ReusablePrefabManager {
	private static ComboScoreDisplayBehaviourManager _instance;

	public static ComboScoreDisplayBehaviourManager Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.Find("ComboScoreDisplayBehaviourManager").GetComponent<ComboScoreDisplayBehaviourManager>();
			}
			return _instance;
		}
	}

	public ComboScoreDisplayBehaviour Get() {
		return WakeUpOrCreateInstance().GetComponent<ComboScoreDisplayBehaviour>();
	}

	public void Release(GameObject instance) {
		ReleaseOrDestroyInstance(instance);
	}

	protected override string GetNamePrefix() {
		return "ComboScoreDisplay";
	}
}
