/*
 * Names the inventory field whose value just changed.
 */
using System;

public class InventoryChangedEventArgs : EventArgs
{
    private readonly int field;

    public InventoryChangedEventArgs(int field)
    {
        this.field = field;
    }

    public int Field
    {
        get
        {
            return this.field;
        }
    }
}
