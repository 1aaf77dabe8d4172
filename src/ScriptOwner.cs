/*
 * Holds a serialized graph of script nodes, finds the starting nodes that no connection points to,
 * and runs impulses through the graph. Awake binds the nodes to this owner and registers it with
 * the GameController. Each Update in an allowed game state, it starts impulses for starting nodes
 * that ask for one, then steps every live impulse and drops those that stop. Game events such as
 * Interact, Touch or FinishCombat go to starting nodes with no impulse already running from them,
 * and triggers respond by creating their own impulses through CreateImpulse.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A script owner creates and updates impulses for certain script nodes
/// Most commonly the triggers can be found here, but special impulses can also be created.
/// </summary>
public class ScriptOwner : MonoBehaviour
{
    [SerializeField, HideInInspector]
    protected List<ScriptNode> nodes = new List<ScriptNode>();
    [SerializeField, HideInInspector]
    protected int NodeCounter = 1000;

    protected List<object> currentSelection = new List<object>();
    protected List<ScriptNode> startingNodes = new List<ScriptNode>();

    public List<ScriptNode> Nodes { get { return nodes; } }
    public List<object> CurrentSelection { get { return currentSelection; } }
    public Vector2 CurrentEditorOffset { get; set; }
    public float ZoomFactor { get; set; }
    public List<ScriptImpulse> Impulses { get; protected set; }
    public ScriptImpulse InteractTriggeredImpulse { get; protected set; }

    /// <summary>
    /// Lets each impulse's current node run FinishNode before the impulse is cut off, then empties
    /// the list.
    /// </summary>
    public void ClearImpulses()
    {
        foreach (ScriptImpulse impulse in Impulses)
        {
            impulse.CurrentNode.FinishNode(impulse);
            impulse.CurrentNode = null;
        }
        Impulses.Clear();
    }

    /// <summary>
    /// The impulse is added before Start runs, because Start can already step through nodes and
    /// spawn more impulses via CreateImpulse, and HasDedicatedImpulse must be able to see it.
    /// </summary>
    public ScriptImpulse CreateImpulse(ScriptNode startNode, ScriptNode currentNode)
    {
        ScriptImpulse impulse = new ScriptImpulse();
        Impulses.Add(impulse);
        impulse.Start(startNode, currentNode, this);
        return impulse;
    }

    protected void Awake()
    {
        // Iterates backwards so that RemoveAt drops null entries without skipping the entry after
        // them.
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            if (nodes[i] != null)
            {
               nodes[i].ScriptOwner = this;
            }
            else
            {
               nodes.RemoveAt(i);
            }
        }

        DetermineStartingNodes();

        // Impulses is created only here, so ClearImpulses, CreateImpulse and the event methods
        // depend on Awake having run.
        Impulses = new List<ScriptImpulse>();

        if (GameController.Instance != null)
        {
            GameController.Instance.ScriptOwners.Add(this);
        }
    }

    /// <summary>
    /// Only the last non-null impulse returned by a starting node is kept. The field is reset
    /// first, so a call that gets no response leaves it null.
    /// </summary>
    public void Interact()
    {
        InteractTriggeredImpulse = null;
        foreach (ScriptNode node in startingNodes)
        {
            if (!HasDedicatedImpulse(node))
            {
                ScriptImpulse triggered = node.Interact();
                if (triggered != null)
                {
                    InteractTriggeredImpulse = triggered;
                }
            }
        }
    }

    /// <summary>
    /// Unlike the event methods, this ignores whether a node already has a running impulse.
    /// </summary>
    public bool CanInteract()
    {
        foreach (ScriptNode node in startingNodes)
        {
            if (node.CanInteract())
            {
                return true;
            }
        }
        return false;
    }

    public void FinishCombat()
    {
        foreach (ScriptNode node in startingNodes)
        {
            if (!HasDedicatedImpulse(node))
            {
                node.FinishCombat();
            }
        }
    }

    public void StartCombatScreen()
    {
        foreach (ScriptNode node in startingNodes)
        {
            if (!HasDedicatedImpulse(node))
            {
                node.StartCombatScreen();
            }
        }
    }

    public void MonsterEndCombatTurn()
    {
        foreach (ScriptNode node in startingNodes)
        {
            if (!HasDedicatedImpulse(node))
            {
                node.MonsterEndCombatTurn();
            }
        }
    }

    public void Touch()
    {
        foreach (ScriptNode node in startingNodes)
        {
            if (!HasDedicatedImpulse(node))
            {
                node.Touch();
            }
        }
    }

    /// <summary>
    /// MapLoaded is sent from Start, which Unity runs after Awake, and is skipped when no
    /// GameController exists.
    /// </summary>
    protected void Start()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        foreach (ScriptNode node in startingNodes)
        {
            if (!HasDedicatedImpulse(node))
            {
                node.MapLoaded();
            }
        }
    }

    protected void Update()
    {
        if (GameController.Instance == null)
        {
            return;
        }

        // Nothing runs while the in-game menu list is open, which holds every impulse in place.
        if (UIController.Instance.IngameMenu.BaseMenu.MenuList.IsOpen)
        {
            return;
        }

        if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring)
            || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat)
            || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic)
            || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.PreparingChangeScene))
        {
            // Triggers return false from ShouldStartImpulse and start impulses from events
            // instead, and HasDedicatedImpulse keeps a single running impulse per starting node.
            foreach (ScriptNode node in startingNodes)
            {
                if (node.ShouldStartImpulse())
                {
                    if (!HasDedicatedImpulse(node))
                    {
                        CreateImpulse(node, node);
                    }
                }
            }

            // Iterates backwards because UpdateImpulse can remove the current impulse. Impulses
            // appended during a step sit beyond the index and are not stepped this frame.
            for (int i = Impulses.Count - 1; i >= 0; i--)
            {
                UpdateImpulse(Impulses[i]);
            }
        }
    }

    /// <summary>
    /// An impulse that returns false has stopped, either with no current node or blocked at one,
    /// and is removed.
    /// </summary>
    public void UpdateImpulse(ScriptImpulse impulse)
    {
        if (!impulse.UpdateImpulse())
        {
            Impulses.Remove(impulse);
        }
    }

    /// <summary>
    /// Impulses spawned for extra connections keep the original StartNode, so they also count as
    /// dedicated to it.
    /// </summary>
    protected bool HasDedicatedImpulse(ScriptNode node)
    {
        foreach (ScriptImpulse impulse in Impulses)
        {
            if (impulse.StartNode == node)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every node is a starting node unless a slot of some node lists it. For example, A connected
    /// to B leaves only A, and a node linked only to itself is not a starting node.
    /// </summary>
    protected void DetermineStartingNodes()
    {
        startingNodes.AddRange(nodes);
        foreach (ScriptNode node in Nodes)
        {
            if (node == null)
                continue;

            foreach (ConnectionSlot slot in node.Connections)
            {
                foreach (ScriptNode node2 in slot.Connections)
                {
                    startingNodes.Remove(node2);
                }
            }
        }
    }
}
