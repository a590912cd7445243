/*
 * Marks the zapper unit and holds the electric line manager that NpcManager hands it.
 */
using UnityEngine;

public class Zapper : MonoBehaviour
{
    public ElectricLineManager electricLineManager;
}
