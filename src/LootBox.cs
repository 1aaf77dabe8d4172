/*
 * A loot box that, after the player confirms, swaps itself for one random item from Loot. Use
 * opens a confirm popup. Confirming starts a 0.1 s timer that runs GrantReward, while cancelling
 * leaves the consumable action.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootBox : Consumable
{
    public List<GameObject> Loot;
    public AudioClip SFXGetReward;

    /// <summary>
    /// No target monster is needed, so the parameterless Use is the entry point.
    /// </summary>
    public override bool NeedsTarget
    {
        get
        {
            return false;
        }
    }

    public override void Use()
    {
        PopupController.Instance.ShowRequest(GetName(), string.Format(Utils.LOCA("Open {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(GetName())), ConfirmOpen, CancelOpen);
    }

    protected void ConfirmOpen()
    {
        Timer.StartTimer(PlayerController.Instance.Inventory.gameObject, 0.1f, GrantReward);                     
    }

    protected void GrantReward()
    {
        // Picks each entry with equal chance, because the integer Random.Range excludes its upper
        // bound. Loot must hold at least one entry.
        GameObject go = Loot[Random.Range(0,Loot.Count)];
        BaseItem item = go.GetComponent<BaseItem>();

        // When the chosen object has no BaseItem, nothing is granted or removed and the consumable
        // action stays open.
        if(item != null)
        {
            SFXController.Instance.PlaySFX(SFXGetReward, 0.5f, 1f);
            // Leaving the consumable action waits until the player closes the received-item popup.
            UIController.Instance.PopupController.ShowReceiveItem(item, 1, true, ConfirmReceiveItem);
            PlayerController.Instance.Inventory.RemoveItem(this, 1);
            PlayerController.Instance.Inventory.AddItem(item, 1);
        }

        
    }

    protected void ConfirmReceiveItem()
    {
        UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
    }

    protected void CancelOpen()
    {
        UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
    }
}
