/*
 * Keeps the player's items in eight lists, one per category, and GetListByItemType chooses the
 * list for every add, remove, quantity lookup and load. Adding merges entries that share item and
 * variation; otherwise the new entry is placed by equipment upgrade level or food level. Saving
 * flattens all lists into one save list, and loading sends each saved entry back to its list by
 * type. The lists exist only once Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public List<InventoryItem> CombatConsumables { get; protected set; }
    public List<InventoryItem> Consumables { get; protected set; }
    public List<InventoryItem> Equipment { get; protected set; }
    public List<InventoryItem> Keys { get; protected set; }
    public List<InventoryItem> Uniques { get; protected set; }
    public List<InventoryItem> Eggs { get; protected set; }
    public List<InventoryItem> CraftMaterials { get; protected set; }
    public List<InventoryItem> Catalysts { get; protected set; }

    public List<GameObject> StartingItems;

    void Awake()
    {
        Equipment = new List<InventoryItem>();
        Keys = new List<InventoryItem>();
        Uniques = new List<InventoryItem>();
        CombatConsumables = new List<InventoryItem>();
        Eggs = new List<InventoryItem>();
        CraftMaterials = new List<InventoryItem>();
        Consumables = new List<InventoryItem>();
        Catalysts = new List<InventoryItem>();
    }

    public int GetItemQuantity(BaseItem item)
    {
        var list = GetListByItemType(item);
        foreach(InventoryItem inventoryitem in list)
        {
            // Returns the first entry for the item whatever its variation, so quantities of other
            // variations are not added; 0 when absent.
            if (inventoryitem.Item == item)
                return inventoryitem.Quantity;
        }
        return 0;
    }

    public void InitStartSetup()
    {
        foreach(var prefab in StartingItems)
        {
            // Each prefab adds one unit, so repeats of the same prefab stack into one entry.
            AddItem(prefab.GetComponent<BaseItem>());
        }
    }

    public void Clear()
    {
        CombatConsumables.Clear();
        Consumables.Clear();
        Equipment.Clear();
        Keys.Clear();
        Uniques.Clear();
        Eggs.Clear();
        CraftMaterials.Clear();
        Catalysts.Clear();
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void AddItem(BaseItem item, int quantity = 1, int variation = 0)
    {
        AddItemToList(GetListByItemType(item), item, quantity, variation);
    }

    void AddItemToList(List<InventoryItem> list, BaseItem item, int quantity = 1, int variation = 0)
    {
        // insert ends as the last index whose entry should come before the new item; the new entry
        // goes right after it, or at the front if none qualifies.
        int insert = -1;

        for (int i =0; i < list.Count; i++)
        {
            if(list[i].Item is Equipment)
            {
                // Higher upgrade levels stay ahead. With levels 3, 2, 1 and a new level 2, only
                // index 0 qualifies, so the new item lands at index 1, ahead of the existing level
                // 2.
                if(((Equipment)list[i].Item).GetUpgradeLevel() > ((Equipment)item).GetUpgradeLevel())
                    insert = i;
            }
            else if (list[i].Item is Food)
            {
                // Food with a higher level stays ahead of new food, and a non-food item goes after
                // every food entry.
                if (item is Food)
                {
                    if (((Food)list[i].Item).Level > ((Food)item).Level)
                        insert = i;
                }
                else
                {
                    insert = i;
                }
            }

            // A match on item and variation only raises the quantity and leaves the order alone.
            if (list[i].Item == item && list[i].Variation == variation)
            {
                list[i].Quantity += quantity;
                return;
            }
        }

        InventoryItem newIventoryItem = new InventoryItem();
        newIventoryItem.Item = item;
        newIventoryItem.Quantity = quantity;
        newIventoryItem.Variation = variation;

        if (insert != -1)
        {
            list.Insert(insert + 1, newIventoryItem);
        }
        else
        {
            list.Insert(0, newIventoryItem);
        }
    }

    public InventoryItem GetSmokeBombs()
    {
        foreach(InventoryItem item in CombatConsumables)
        {
            if(item.CombatConsumable.RetreatItem)
            {
                return item;
            }
        }
        return null;
    }

    List<InventoryItem> GetListByItemType(BaseItem item)
    {
        // Type tests run in this order and the first match wins; an item matching none gives null.
        if (item is Equipment)
        {
            return Equipment;
        }
        else if (item is KeyItem)
        {
            return Keys;
        }
        else if (item is UniqueItem)
        {
            return Uniques;
        }
        else if (item is CombatConsumable)
        {
            return CombatConsumables;
        }
        else if (item is Egg)
        {
            return Eggs;
        }
        else if(item is CraftMaterial)
        {
            return CraftMaterials;
        }
        else if (item is Consumable)
        {
            return Consumables;
        }
        else if (item is Catalyst)
        {
            return Catalysts;
        }
        return null;
    }

    public void RemoveItem(BaseItem item, int quantity = 1, int variation = 0)
    {
        var list = GetListByItemType(item);

        foreach (InventoryItem inventoryitem in list)
        {
            if (inventoryitem.Item == item && inventoryitem.Variation == variation)
            {
                // Removing more than is held drops the entry instead of leaving a negative count;
                // the break leaves the loop before the changed list is enumerated again.
                inventoryitem.Quantity -= quantity;
                if (inventoryitem.Quantity <= 0)
                    list.Remove(inventoryitem);
                break;
            }
        }
    }

    public bool HasUniqueItem(EUniqueItemId uniqueID)
    {
        foreach(InventoryItem inventoryitem in Uniques)
        {
            if (inventoryitem.Unique.ItemID == uniqueID)
                return true;
        }
        return false;
    }

    public InventoryItem GetKey(GameObject area)
    {
        foreach(InventoryItem key in Keys)
        {
            if (((KeyItem)key.Item).Area == area)
                return key;
        }
        return null;
    }

    #region SaveLoad
    public void SaveGame(SaveGameData saveGameData)
    {
        // The category order here fixes the order of the flat save list.
        saveGameData.Inventory.AddRange(CombatConsumables);
        saveGameData.Inventory.AddRange(Consumables);
        saveGameData.Inventory.AddRange(Equipment);
        saveGameData.Inventory.AddRange(Keys);
        saveGameData.Inventory.AddRange(Uniques);
        saveGameData.Inventory.AddRange(Eggs);
        saveGameData.Inventory.AddRange(CraftMaterials);
        saveGameData.Inventory.AddRange(Catalysts);
    }

    public void LoadGame(SaveGameData saveGameData)
    {
        foreach(InventoryItem item in saveGameData.Inventory)
        {
            // Entries whose item reference is gone are dropped; the rest are appended to their
            // lists without merging or ordering.
            if (item.Item == null) continue;
            var list = GetListByItemType(item.Item);
            list.Add(item);
        }
    }
    #endregion 
}
