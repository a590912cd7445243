/*
 * On a collision while it is active, an arrow reports the contact point and its current velocity
 * to any GameCharacter it struck, or otherwise a miss to the score manager, and then goes back to
 * the arrow pool.
 */
using UnityEngine;

public class ArrowBehavior : MonoBehaviour {
	public Rigidbody rigidBodyComponent;
	
	void OnCollisionEnter(Collision collision) {
		if (!gameObject.activeSelf) return;
		
		GameObject collidedWith = collision.collider.gameObject;
		Vector3 lastArrowRealVelocity = rigidBodyComponent.velocity;
		
		GameCharacter hitBehavior = collidedWith.GetComponent<GameCharacter>();
		if (hitBehavior != null) {
			hitBehavior.ArrowHit(collision.contacts[0].point, lastArrowRealVelocity);
			
		} else {
			ScoreManager.Instance.ArrowMissed(gameObject);
		}
		
		ArrowManager.Instance.ReturnArrow(gameObject);
	}
}
