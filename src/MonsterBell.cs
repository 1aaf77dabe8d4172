/*
 * A bell that, after the player confirms, respawns the enemies of every completed encounter found
 * in the scene. It resets recently solved encounters, closes the inventory and base menu, and uses
 * up one bell. Cancelling only leaves the consumable action.
 */
using UnityEngine;

public class MonsterBell : Consumable
{
    public AudioClip SFXBell;

    public override bool NeedsTarget
    {
        get
        {
            return false;
        }
    }

    public override void Use()
    {
        PopupController.Instance.ShowRequest(GetName(), Utils.LOCA("Respawn all Monsters?", ELoca.UI), ConfirmOpen, CancelOpen);
    }

    protected void ConfirmOpen()
    {
        ProgressManager.Instance.ResetRecentlySolvedEncounters();

        // FindObjectsOfType returns active objects only, so encounters on inactive objects are not
        // respawned.
        Object[] objects = FindObjectsOfType(typeof(GameObject)); // every object's a game object
        foreach (GameObject go in objects)
        {
            MonsterEncounter encounter = go.GetComponent<MonsterEncounter>();
            // Only completed encounters respawn; ones still active keep their current enemies.
            if (encounter != null && encounter.IsCompleted)
            {
                encounter.SpawnEnemies();
            }
        }

        SFXController.Instance.PlaySFX(SFXBell, 1f, 1f);
        UIController.Instance.IngameMenu.Inventory.Close();
        UIController.Instance.IngameMenu.BaseMenu.Close();

        PlayerController.Instance.Inventory.RemoveItem(this, 1);
    }

    protected void CancelOpen()
    {
        UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
    }
}
