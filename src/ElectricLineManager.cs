/*
 * Hands out line objects from the reusable-prefab pool and sets itself on each one, so the line's
 * Release can return it. Finds its scene instance by object name on first access.
 */
using UnityEngine;

public class ElectricLineManager : ReusablePrefabManager
{
	private static ElectricLineManager __instance;

	public static ElectricLineManager Instance
	{
		get
		{
			if (__instance == null)
			{
				__instance = GameObject.Find("ElectricLineManager").GetComponent<ElectricLineManager>();
			}
			return __instance;
		}
	}

	public GameObject GetElectricLine()
    {
		var instance = WakeUpOrCreateInstance();
		instance.GetComponent<ElectricLineAnimator>().manager = this;
		return instance;
    }

	public void ReleaseElectricLine(GameObject inst)
    {
		// Null is rejected with an exception rather than passed to the pool.
		if (inst == null)
        {
			throw new System.ArgumentNullException("inst");
		}
		ReleaseOrDestroyInstance(inst);
    }

	protected override string GetNamePrefix()
    {
		return "ElectricLine";
	}
}
