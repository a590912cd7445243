/*
 * The player's inventory: numbered int fields kept in PlayerPrefs (see ItemId). Every change
 * raises InventoryChanged with the field's number; Save writes PlayerPrefs out. Instance is null
 * when the scene has no object named InventorySystem.
 */
using System;
using UnityEngine;

public class InventorySystem : MonoBehaviour
{
    private static InventorySystem _instance;

    public event EventHandler<InventoryChangedEventArgs> InventoryChanged;

    public static InventorySystem Instance
    {
        get
        {
            if (_instance == null)
            {
                var inventoryObject = GameObject.Find("InventorySystem");
                if (inventoryObject == null)
                {
                    return null;
                }

                _instance = inventoryObject.GetComponent<InventorySystem>();
            }

            return _instance;
        }
    }

    public int ReadValue(int field)
    {
        return PlayerPrefs.GetInt(GetKey(field), 0);
    }

    public void SetValue(int field, int value)
    {
        PlayerPrefs.SetInt(GetKey(field), value);
        this.OnInventoryChanged(new InventoryChangedEventArgs(field));
    }

    public void Add(int field, int amount)
    {
        this.SetValue(field, this.ReadValue(field) + amount);
    }

    public void Deduct(int field, int amount)
    {
        this.SetValue(field, this.ReadValue(field) - amount);
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    protected virtual void OnInventoryChanged(InventoryChangedEventArgs e)
    {
        var handler = this.InventoryChanged;
        handler?.Invoke(this, e);
    }

    private static string GetKey(int field)
    {
        return "Inventory" + field.ToString();
    }
}
