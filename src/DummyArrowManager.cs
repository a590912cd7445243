/*
 * Placeholder manager referenced by GameManager and ArrowManager; it holds no state or behaviour.
 */
using UnityEngine;

public class DummyArrowManager : MonoBehaviour
{
}
