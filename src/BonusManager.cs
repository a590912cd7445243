/*
 * Tracks with one flag whether a bonus unit is active: a spawn sets it, and an escape, completion
 * or reset clears it, with completion also informing the NPC spawn logic.
 */
using UnityEngine;

public class BonusManager : MonoBehaviour {
	private static BonusManager _instance;

	/// <summary>
	/// Returns null, without caching, when no BonusManager object exists.
	/// </summary>
	public static BonusManager Instance {
		get {
			if (_instance == null) {
				var go = GameObject.Find ("BonusManager");
				if (go == null) return null;

				_instance = go.GetComponent<BonusManager>();
			}
			return _instance;
		}
	}
	
	private bool _isBonusExecuting;
	public bool IsBonusBeingPerformed {
		get {
			return _isBonusExecuting;
		}
	}
	
	public void BonusUnitSpawned () {
		_isBonusExecuting = true;
	}
	
	public void BonusUnitEscaped () {
		_isBonusExecuting = false;
	}
	
	public void BonusPerformed () {
		_isBonusExecuting = false;
		NpcManager.Instance.SpawnLogic.BonusPerformed ();
	}
	
	public void GameReseted () {
		_isBonusExecuting = false;
	}
}
