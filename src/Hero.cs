/*
 * The player's archer. Start spends one fast-arrows-for-one-game item when there is one. While the
 * hero is alive and time runs, each tap fires an arrow from the standing point to where the tap's
 * ray meets the hit plane; the frenzy bonus adds two arrows 10 degrees to either side. Fast arrows
 * fly twice as fast. Kill runs once and ends the game after a one-second delay.
 */
using UnityEngine;

public class Hero : MonoBehaviour
{
    private const float arrowSpeed = 150f;
    private const float fastArrowSpeed = 300f;
    private const float trippleShotAngle = 10f;

    private bool isDead;
    private bool isFastArrowBeingUsed;

    public Transform hitPlane;
    public Transform heroStandingPoint;
    public ArrowManager arrowManager;

    public bool IsDead
    {
        get { return this.isDead; }
    }

    /// <summary>
    /// True when this game spent an item of field 0 (fast arrows for one game); field 7, the
    /// permanent fast arrows, does not set it.
    /// </summary>
    public bool IsFastArrowBeingUsed
    {
        get { return this.isFastArrowBeingUsed; }
    }

    public void Kill()
    {
        if (this.isDead)
        {
            return;
        }

        this.isDead = true;
        GameManager.Instance.EndGame(1);
    }

    private void Start()
    {
        if (InventorySystem.Instance.ReadValue(0) > 0)
        {
            InventorySystem.Instance.Deduct(0, 1);
            InventorySystem.Instance.Save();
            this.isFastArrowBeingUsed = true;
        }
    }

    private void Update()
    {
        if (this.isDead || Time.timeScale == 0 || !Input.GetMouseButtonDown(0))
        {
            return;
        }

        // The tap's ray meets the plane through hitPlane, facing along hitPlane's up.
        var ray = GameManager.Instance.mainCamera.ScreenPointToRay(Input.mousePosition);
        var plane = new Plane(this.hitPlane.up, this.hitPlane.position);
        float distance;
        if (!plane.Raycast(ray, out distance))
        {
            return;
        }

        var direction = (ray.GetPoint(distance) - this.heroStandingPoint.position).normalized;
        var speed = this.isFastArrowBeingUsed || InventorySystem.Instance.ReadValue(7) > 0 ? fastArrowSpeed : arrowSpeed;

        this.FireArrow(direction, speed);
        if (FenzyBonus.Instance.IsTrippleShotActivated)
        {
            this.FireArrow(Quaternion.Euler(0, -trippleShotAngle, 0) * direction, speed);
            this.FireArrow(Quaternion.Euler(0, trippleShotAngle, 0) * direction, speed);
        }
    }

    private void FireArrow(Vector3 direction, float speed)
    {
        var arrow = this.arrowManager.GetArrow();
        arrow.transform.position = this.heroStandingPoint.position;
        arrow.transform.rotation = Quaternion.LookRotation(direction);
        arrow.GetComponent<Rigidbody>().velocity = direction * speed;
    }
}
