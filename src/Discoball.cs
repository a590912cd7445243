/*
 * The disco ball of the frenzy bonus. It spins while IsDancing; Kill takes it off the object
 * manager and destroys it.
 */
using UnityEngine;

public class Discoball : MonoBehaviour
{
    private const float spinDegreesPerSecond = 180f;

    public bool IsDancing { get; set; }

    public void Kill()
    {
        ObjectManager.Instance.ObjectDestroyed(this.gameObject);
        Destroy(this.gameObject);
    }

    private void Update()
    {
        if (this.IsDancing)
        {
            this.transform.Rotate(new Vector3(0, spinDegreesPerSecond * Time.deltaTime, 0));
        }
    }
}
