/*
 * Keeps a registry of GameObjects announced through ObjectCreated and ObjectDestroyed. GameReseted
 * destroys every registered object and empties the registry. The dictionary serves as a set, and
 * its values are always true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
    private static ObjectManager _instance;
    private readonly Dictionary<GameObject, bool> livingObjects = new Dictionary<GameObject, bool>();

    public static ObjectManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance =
                    GameObject.Find("ObjectManager").GetComponent<ObjectManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Lazy iterator over the registry. Registering or removing objects while it is being
    /// enumerated throws.
    /// </summary>
    public IEnumerable<GameObject> GetLivingObjects()
    {
        foreach (KeyValuePair<GameObject, bool> kv in this.livingObjects)
        {
            yield return kv.Key;
        }
    }

    /// <summary>
    /// Throws on null or on an object that is already registered, so each object must be announced
    /// exactly once.
    /// </summary>
    public void ObjectCreated(GameObject instance)
    {
        if (instance == null)
        {
            throw new ArgumentNullException("instance");
        }

        if (this.livingObjects.ContainsKey(instance))
        {
            throw new ArgumentException("Already added: " + instance);
        }

        this.livingObjects.Add(instance, true);
    }

    /// <summary>
    /// Throws on null or on an object that was never registered or has already been removed.
    /// </summary>
    public void ObjectDestroyed(GameObject instance)
    {
        if (instance == null)
        {
            throw new ArgumentNullException("instance");
        }

        if (!this.livingObjects.ContainsKey(instance))
        {
            throw new ArgumentException("Not managed by this instance: " + instance);
        }

        this.livingObjects.Remove(instance);
    }

    public void GameReseted()
    {
        // Destroy takes effect later in the frame, so the loop walks an unchanged dictionary
        // before it is cleared.
        foreach (KeyValuePair<GameObject, bool> kv in this.livingObjects)
        {
            GameObject.Destroy(kv.Key);
        }

        this.livingObjects.Clear();
    }
}
