/*
 * Carries an NPC's world position, fixed at construction, as the payload of NpcManager's
 * NpcReachedFinalWaypoint event.
 */
using System;
using UnityEngine;

public class NpcPositionEventArgs : EventArgs
{
    private readonly Vector3 location;

    public NpcPositionEventArgs(Vector3 location)
    {
        this.location = location;
    }

    public Vector3 Location
    {
        get
        {
            return this.location;
        }
    }
}
