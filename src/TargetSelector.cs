/*
 * Handles choosing a combat target. StartSelection picks the list to cycle through and the first
 * target from the action's TargetType; StartEnemyInfo does the same for browsing enemies with no
 * action. Update then turns confirm, cancel and horizontal input into calls on the combat
 * controller or moves between targets. SelectTarget moves the SelectionView, shows the info panel
 * for enemies and previews the action on health bars; EndSelection hides all of it and clears
 * every preview.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetSelector : MonoBehaviour
{
    protected const int SELECTION_ARROW_COUNT = 2;

    // Target
    private SelectionView selectionView;
    private ETargetType targetType;
    private Monster currentTarget;
    private CombatController combatController;
    /// <summary>
    /// Last frame's horizontal input; a move happens only when it changes to a non-zero value, so
    /// holding the stick steps once.
    /// </summary>
    private int previousHorizontalDir;

    /// <summary>
    /// Cycled by horizontal input; the AllEnemies and AllAllies cases do not set it.
    /// </summary>
    private List<Monster> targets;   

    public BaseAction Action { get; protected set; }
    public bool IsSelecting { get; private set; }
    public bool IsEnemyInfo { get; private set; }

    /// <summary>
    /// While set, Update ignores all input.
    /// </summary>
    public bool IsLocked { get; set; }

    void Awake()
    {
        combatController = GetComponent<CombatController>();

        // Added here and initialised in Start.
        selectionView = gameObject.AddComponent<SelectionView>();
        selectionView.UseRecursiveColorTween = false;
    }

    void Start()
    {
        selectionView.Init();
    }

    public void StartEnemyInfo()
    {
        targets = combatController.Enemies;
        targetType = ETargetType.SingleEnemy;

        IsSelecting = true;
        IsEnemyInfo = true;

        // Starting from -1 with step 1 begins at index 0 and yields the first living enemy.
        SelectTarget(targets[GetNextViableTarget(-1, 1)], false);
    }

    public void StartSelection(BaseAction action)
    {
        this.Action = action;
        targetType = action.TargetType;

        IsSelecting = true;
        IsEnemyInfo = false;

        // Select target array and set initial target
        if (targetType == ETargetType.SingleEnemy)
        {
            targets = combatController.Enemies;
            SelectTarget(targets[GetNextViableTarget(-1, 1)], false);
        }
        else if (targetType == ETargetType.SingleAlly)
        {
            targets = combatController.PlayerMonsters;
            SelectTarget(targets[GetNextViableTarget(-1, 1)], false);
        }
        else if (targetType == ETargetType.DeadAlly)
        {
            targets = combatController.PlayerMonsters;

            // Picks the first dead ally; without one, the fallback returns index 0, since
            // dead-ally selection never skips.
            bool foundTarget = false;
            foreach (Monster m in targets)
            {
                if (m.IsDead())
                {
                    SelectTarget(m, false);
                    foundTarget = true;
                    break;
                }
            }

            if(!foundTarget)
            {
                SelectTarget(targets[GetNextViableTarget(-1, 1)], false);
            }
        }
        else if (targetType == ETargetType.AllEnemies)
        {
            // Whole-side actions mark every monster through a proxy; targets and currentTarget are
            // not changed.
            CombatUIController.Instance.AllSelectionProxy.SetupProxy(combatController.Enemies);
            selectionView.SetTarget(CombatUIController.Instance.AllSelectionProxy, false);
        }
        else if (targetType == ETargetType.AllAllies)
        {
            CombatUIController.Instance.AllSelectionProxy.SetupProxy(combatController.PlayerMonsters);
            selectionView.SetTarget(CombatUIController.Instance.AllSelectionProxy, false);
        }
    }

    public void EndSelection()
    {
        IsSelecting = false;
        selectionView.SetEnabled(false);
        
        UIController.Instance.CombatUI.MonsterInfo.Hide();

        // Clear all HP bar previews
        currentTarget = null;

        foreach (Monster m in CombatController.Instance.Enemies)
        {
            m.HealthBar.ClearPreview();
        }

        foreach (Monster m in CombatController.Instance.PlayerMonsters)
        {
            m.HealthBar.ClearPreview();
        }
    }

    protected void SelectTarget(Monster newTarget, bool animate = true)
    {
        selectionView.SetTarget(newTarget, animate);

        // Clear previous healthbar preview
        if(!IsEnemyInfo && currentTarget != null)
        {
            // Enemy-info browsing never sets previews, so there is nothing to clear then.
            currentTarget.HealthBar.ClearPreview();
        }

        currentTarget = newTarget;

        // Display info thingie
        if (!newTarget.BelongsToPlayer)
        {
            // The info panel is shown only for monsters the player does not own.
            UIController.Instance.CombatUI.MonsterInfo.ShowMonsterInfo(newTarget);
        }

        // Trigger Healthbar preview indicating hit / heal
        if (!IsEnemyInfo)
        {
            newTarget.PreviewAction(Action);
        }
    }

    void Update()
    {
        if(!IsSelecting || IsLocked)
            return;

        // Input
        if (InputController.Instance.GetKeyDown(EInputType.Confirm))
        {
            if (IsEnemyInfo)
            {
                // Ignored
            }
            else
            {
                GameController.Instance.Combat.SelectTarget(currentTarget);
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuConfirm);
            }
        }
        else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
        {
            if (IsEnemyInfo)
            {
                CombatController.Instance.EndEnemyInfo();
            }
            else
            {
                GameController.Instance.Combat.CancelTargetSelection();
            }

            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
        }
        else if (IsEnemyInfo || (Action.TargetType != ETargetType.AllAllies && Action.TargetType != ETargetType.AllEnemies))
        {
            // Reached in enemy-info mode or for single-target actions; whole-side selections have
            // nothing to step through.
            int horizontalDir = 0;
            if (InputController.Instance.GetHorizontalAxis() != 0)
            {
                horizontalDir = InputController.Instance.GetHorizontalAxis();
            }

            if (horizontalDir != previousHorizontalDir && horizontalDir != 0)
            {
                int index = targets.IndexOf(currentTarget);

                // Invert when switching allies
                int inversion = targetType == ETargetType.SingleEnemy ? combatController.Direction : -combatController.Direction;
                // The step is flipped by the controller's Direction for enemies and by its
                // negation otherwise, so a press follows screen order; e.g. with Direction 1,
                // pressing right on allies steps -1.
                index = GetNextViableTarget(index, horizontalDir * inversion);

                SelectTarget(targets[index]);

                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);
            }

            previousHorizontalDir = horizontalDir;
        }
    }

    /// <summary>
    /// Steps once in dir, wrapping from either end, and recurses past dead monsters unless dead
    /// allies are wanted. Example: with three targets, index 2 and dir 1 go to 0, and if 0 is dead,
    /// on to 1. Skipping needs at least one living target, since the recursion stops only on one.
    /// </summary>
    private int GetNextViableTarget(int currentIndex, int dir)
    {
        currentIndex += dir;
        if (currentIndex < 0)
        {
            currentIndex = targets.Count - 1;
        }
        if (currentIndex >= targets.Count)
        {
            currentIndex = 0;
        }

        if (targets[currentIndex].IsDead() && targetType != ETargetType.DeadAlly)
        {
            return GetNextViableTarget(currentIndex, dir);
        }

        return currentIndex;
    }
}
