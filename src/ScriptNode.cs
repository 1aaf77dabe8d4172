/*
 * Defines the shared shape of a script graph node: outgoing connection slots, an editor position
 * and ID, a finished flag, and virtual hooks that ScriptImpulse and ScriptOwner call. On entry an
 * impulse calls Clear and StartNode. It then calls Evaluate, Update and IsFinished, uses
 * GetImpulseConnectionIndex to pick a slot, and calls FinishNode before moving on. Owner events
 * such as Touch or MapLoaded arrive through the empty virtual methods that triggers override.
 * GetTarget resolves a GameObject chosen in the editor to the scene object to act on.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ConnectionSlot
{
    /// <summary>
    /// Holds one slot's outgoing nodes; an impulse continues in the first node and starts new
    /// impulses for the rest.
    /// </summary>
    public List<ScriptNode> Connections = new List<ScriptNode>();
}

/// <summary>
/// A node defines a specific operation and allows connections to other nodes
/// It can be a condition, an action or a trigger
/// It is most commonly part of a impulse behavior, but a node could also have a dedicated impulse (such as a trigger)
/// </summary>
[System.Serializable]
public abstract class ScriptNode : ScriptableObject
{
    [HideInInspector]
    public Vector2 EditorPos;
    [HideInInspector]
    public List<ConnectionSlot> Connections;
    [HideInInspector]
    public int ID;
    /// <summary>
    /// Set by Finish and reset by Clear, and reported by the base IsFinished.
    /// </summary>
    protected bool finished;

    public ScriptOwner ScriptOwner { get; set; }

    protected ScriptNode() { }

    public virtual int ConnectionSlots
    {
        get
        {
            return 1;
        }
    }

    public virtual Color GetConnectionColor(int connectionSlot)
    {
        return Color.white;
    }

    /// <summary>
    /// Creates the list and pads it with empty slots up to slotIndex. Asking for slot 1 on a node
    /// without connections therefore returns a new empty list, which is what ScriptCondition's
    /// false-branch check relies on.
    /// </summary>
    public List<ScriptNode> GetConnections(int slotIndex)
    {
        if (Connections == null)
        {
            Connections = new List<ConnectionSlot>();
        }

        while (slotIndex >= Connections.Count)
        {
            Connections.Add(new ConnectionSlot());
        }

        return Connections[slotIndex].Connections;
    }

    public void Clear()
    {
        finished = false;
    }

    protected void StartCinematic()
    {
        GameStateManager.Instance.StartCinematic(this);
    }

    protected void EndCinematic()
    {
        GameStateManager.Instance.EndCinematic(this);
    }

    public virtual void StartNode(ScriptImpulse impulse) { }
    public virtual void FinishNode(ScriptImpulse impulse) { }
    public virtual void Update() { }
    /// <summary>
    /// Returning false stops the impulse at this node unless a selector has registered a fail
    /// callback.
    /// </summary>
    public virtual bool Evaluate()
    {
        return true;
    }

    public virtual bool IsFinished()
    {
        return finished;
    }

    public virtual void Finish()
    {
        finished = true;
    }

    public virtual ScriptImpulse Interact()
    {
        return null;
    }

    public virtual bool CanInteract()
    {
        return false;
    }

    public virtual void Touch() { }
    public virtual void MapLoaded() { }
    public virtual void FinishCombat() { }
    public virtual void StartCombatScreen() { }
    public virtual void MonsterEndCombatTurn() { }
    public virtual int GetImpulseConnectionIndex()
    {
        return 0;
    }

    /// <summary>
    /// ScriptOwner starts a fresh impulse from this starting node on each frame where this returns
    /// true and no impulse started from it is still running.
    /// </summary>
    public virtual bool ShouldStartImpulse()
    {
        return true;
    }

    public virtual void ImpulseFailedCallback(ScriptImpulse impulse) { }

    /// <summary>
    /// A familiar target of type None resolves to the player's follower. A type equal to the
    /// player's own familiar is swapped to Wolf, and otherwise the first FamiliarNPC whose monster
    /// has that type is returned, or null if there is none. A player target resolves to the current
    /// PlayerController, any other object to itself, and null to the owner's object.
    /// </summary>
    public GameObject GetTarget(GameObject Target)
    {
        if (Target != null)
        {
            if (Target.GetComponent<MonsterFamiliar>() != null && PlayerController.Instance != null)
            {
                // monster familiar selected
                EFamiliar familiar = Target.GetComponent<MonsterFamiliar>().FamiliarType;

                if (familiar == EFamiliar.None)
                {
                    return PlayerController.Instance.Follower.gameObject;
                }
                
                if (familiar == PlayerController.Instance.Monsters.Familiar.gameObject.GetComponent<MonsterFamiliar>().FamiliarType)
                {
                    // depending players familiar, we need to make sure that the target always belongs to the same type
                    familiar = EFamiliar.Wolf;
                }

                // Scans every GameObject in the scene, so the cost grows with the scene's size.
                foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
                {
                    if (go.GetComponent<FamiliarNPC>() != null)
                    {
                        MonsterFamiliar mf = go.GetComponent<FamiliarNPC>().Monster.gameObject.GetComponent<MonsterFamiliar>();
                        if (mf != null && mf.FamiliarType == familiar)
                        {
                            return go;
                        }
                    }
                }
                return null;
            }
            else if (Target.GetComponent<PlayerController>() != null && PlayerController.Instance != null)
            {
                // player selected
                return PlayerController.Instance.gameObject;
            }
            else
            {
                return Target;
            }
        }

        return ScriptOwner.gameObject;
    }

    public static float SNAP_SIZE = 20;
}
