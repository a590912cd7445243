/*
 * A component with an empty Start, so attaching it has no runtime effect.
 */
using UnityEngine;

public class BatchingSystem : MonoBehaviour {
	private void Start () {
	}
}
