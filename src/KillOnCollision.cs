/*
 * Kills any character that its object collides with, naming its own object as the killer. The
 * lift car carries it, and ScoreManager charges nothing for humans killed this way.
 */
using UnityEngine;

public class KillOnCollision : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        var character = collision.collider.GetComponent<GameCharacter>();
        if (character == null)
        {
            return;
        }

        // The victim is pushed away from this object.
        var direction = (character.transform.position - this.transform.position).normalized;
        character.Kill(direction, collision.contacts[0].point, KillType.ByPlayer, null, this.gameObject);
    }
}
