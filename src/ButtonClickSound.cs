/*
 * A component type with no members, so attaching it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour {
}
