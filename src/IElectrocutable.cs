/*
 * Something an electric blast can reach: its object and its place in the scene.
 */
using UnityEngine;

public interface IElectrocutable
{
    GameObject gameObject { get; }
    Transform transform { get; }
}
