/*
 * Declares AddItem and Next with empty bodies, so calling them has no effect.
 */
using UnityEngine;

public class Items
{
    public void AddItem(ItemType it, float x)
    {

    }

    public void Next()
    {

    }
}
