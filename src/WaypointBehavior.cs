/*
 * A point of the units' route graph. Spawn points remember when they last spawned, each point
 * lists the points that may follow it, and flags mark exits, random choice and points reserved to
 * monsters or humans. A point near a landmine counts as holding a bomb while that mine exists, so
 * humans steer around it.
 */
using UnityEngine;

public class WaypointBehavior : MonoBehaviour
{
    public float lastSpawnTime;
    public WaypointBehavior[] nextWayPoints;
    public bool isEscapePoint;
    public bool random;
    public bool forMonsterOnly;
    public bool forHumanOnly;
    public bool nearLeftLandmine;
    public bool nearRightLandmine;

    public bool CointainsBomb
    {
        get
        {
            return (this.nearLeftLandmine && LandmineSystem.Instance.LeftLandmineExists)
                || (this.nearRightLandmine && LandmineSystem.Instance.RightLandmineExists);
        }
    }
}
