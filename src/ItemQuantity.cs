using UnityEngine;
using System;

/// <summary>
/// An item prefab with a count, e.g. a material needed for an upgrade.
/// </summary>
[Serializable]
public class ItemQuantity
{
    public GameObject Item;
    public int Quantity = 1;
}
