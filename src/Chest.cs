/*
 * A chest that grants one reward once and remembers it was opened. A state machine moves it from
 * Closed through Opening, which times out after 0.3 s into OpenChest, to Open. Interact starts a
 * cinematic, and OpenChest ends it. OpenChest records the chest's ID in the current minimap entry.
 * Update reads that record to show an already-opened chest as open without granting the reward
 * again.
 */
using UnityEngine;

class Chest : Interactable
{
    public enum States
    {
        Closed, Opening, Open
    }

    public GameObject Item;
    public int Quantity = 1;
    public int Gold;
    public AudioClip SFXOpenChest;
    public AudioClip SFXGetReward;
    public float GetRewardVolume = 0.5f;

    protected tk2dSpriteAnimator animator;
    protected StateMachine<States> state;

    public override string GetInteractTitle()
    {
        return Utils.LOCA("Open", ELoca.UI);
    }

    protected override void Start()
    {
        base.Start();

        animator = GetComponent<tk2dSpriteAnimator>();

        state = new StateMachine<States>();
        state.GetState(States.Opening).StateDefaultDuration = 0.3f;
        state.GetState(States.Opening).TimeoutFunction = OpenChest;
    }

    protected override void Update()
    {
        base.Update();

        // The GameController check comes before reading PlayerController's minimap, and the jump
        // happens only from Closed.
        if (state.CurrentState.ID == States.Closed && GameController.Instance != null && PlayerController.Instance.Minimap.CurrentEntry.IsInteractableActivated(ID))
        {
            state.SetState(States.Open);
            // Starts the opening clip on its last frame, so a restored chest appears open at once
            // with no animation.
            animator.PlayFromFrame("opening", animator.GetClipByName("opening").frames.Length - 1);
        }

        state.Update();
    }

    public override bool CanInteract()
    {
        return state.IsState(States.Closed);
    }

    public override bool ConsumesInteraction()
    {
        return true;
    }

    public override void Interact()
    {
        if (!state.IsState(States.Closed))
        {
            return;
        }

        state.SetState(States.Opening);
        animator.Play("opening");
        SFXController.Instance.PlaySFX(SFXOpenChest, 1f, 1f);
        // The cinematic stays active until OpenChest ends it when the Opening state times out.
        GameStateManager.Instance.StartCinematic(this);     
    }

    protected void OpenChest()
    {
        state.SetState(States.Open);
        GameStateManager.Instance.EndCinematic(this);

        // An Item takes precedence, and Gold is granted only when Item is null. An Item without a
        // BaseItem component grants nothing, yet the chest is still marked as opened.
        if (Item != null)
        {
            BaseItem item = Item.GetComponent<BaseItem>();

            if (item != null)
            {
                UIController.Instance.PopupController.ShowReceiveItem(item, Quantity, true);

                PlayerController.Instance.Inventory.AddItem(item, Quantity);
                UIController.Instance.Minimap.UpdateKeys();
            }
        }
        else if (Gold > 0)
        {
            UIController.Instance.PopupController.ShowMessage(Utils.LOCA("Treasure",ELoca.UI), string.Format(Utils.LOCA("Obtained {0}",ELoca.UI), GameDefines.FormatTextAsGold(Gold + " G")));
            PlayerController.Instance.Gold += Gold;
        }


        SFXController.Instance.PlaySFX(SFXGetReward, GetRewardVolume, 1f);
        // Recording the ID here is what makes Update treat the chest as opened later.
        PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);
    }
}
