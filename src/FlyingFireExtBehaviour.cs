/*
 * The fire extinguisher a fire skeleton throws at the hero. It waits inactive under the skeleton;
 * once thrown it flies along its forward, and within 3 units of HeroStandingPoint across the floor
 * it explodes, leaves the object manager and is destroyed.
 */
using UnityEngine;

public class FlyingFireExtBehaviour : MonoBehaviour
{
    private const float speed = 40f;
    private const float explodeDistance = 3f;

    private Transform heroStandingPoint;

    public ScoreManager scoreManager;
    public ObjectManager objectManager;

    private void Start()
    {
        this.heroStandingPoint = GameObject.Find("HeroStandingPoint").transform;
    }

    private void Update()
    {
        this.transform.position += this.transform.forward * speed * Time.deltaTime;

        // Only x and z count, so the height of the throw does not matter.
        var toHero = this.heroStandingPoint.position - this.transform.position;
        toHero.y = 0;
        if (toHero.magnitude <= explodeDistance)
        {
            this.scoreManager.Explosed(this.gameObject, this.transform.position);
            this.objectManager.ObjectDestroyed(this.gameObject);
            Destroy(this.gameObject);
        }
    }
}
