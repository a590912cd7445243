/*
 * Keeps a pool of prefab instances parked inactive at restLocation. Start pre-creates
 * maxRestInstances of them. WakeUpOrCreateInstance reuses a parked instance or creates a new one.
 * ReleaseOrDestroyInstance parks an instance again or destroys it once the queue is past its
 * limit. Subclasses can hook creation and naming.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReusablePrefabManager : MonoBehaviour
{
	protected int currentInstance = 0;
	protected Queue<GameObject> restInstances = new Queue<GameObject>();
	public int maxRestInstances = 5;
	public Object instancePrefab;
	public Transform restLocation;
	
	private int objectCounter;
	
	protected virtual GameObject WakeUpOrCreateInstance() 
	{
		GameObject instance = null;
		if (restInstances.Count > 0)
		{
			instance = restInstances.Dequeue();
			// A reused instance is still at restLocation, so the caller must place it.
			instance.SetActive(true);
			return instance;
		}
		else
		{
			instance = Instantiate(instancePrefab, restLocation.position, Quaternion.identity) as GameObject;
			OnInstantiated(instance);
			return instance;
		}
	}

	protected virtual void ReleaseOrDestroyInstance(GameObject target)
	{
	    // The check is strictly greater, so the queue can grow to one more than the limit: with
	    // max 5, a queue of 5 accepts a sixth, and a queue of 6 destroys.
	    if (restInstances.Count > this.maxRestInstances)
	    {
	        target.SetActive(false);
	        Destroy(target);
	    }
	    else
	    {
	        restInstances.Enqueue(target);
	        target.transform.position = restLocation.position;
	        target.SetActive(false);
	    }
	}
	
	protected virtual void Start()
	{
		InitDefaultRestInstances();
	}

	protected virtual void OnInstantiated(GameObject prefabInstance)
	{
		// The counter counts every instance ever created, pre-created ones included, so names stay
		// unique for this manager.
		prefabInstance.name = GetNamePrefix() + "." + (++this.objectCounter).ToString();
	}

	protected virtual string GetNamePrefix()
	{
		return string.Empty;
	}
	
	private void InitDefaultRestInstances()
	{
		for (int i = 0; i < this.maxRestInstances; i++)
		{
			GameObject inst = Instantiate(instancePrefab, restLocation.position, Quaternion.identity) as GameObject;
			inst.SetActive(false);
			restInstances.Enqueue(inst);
			this.OnInstantiated(inst);
		}
	}
}
