/*
 * An interactable that is always available and consumes the interaction, and opens a dialogue
 * showing a fixed localized description under a localized title.
 */
using UnityEngine;

class BlobMonument : Interactable
{
    public override bool CanInteract()
    {
        return true;
    }

    public override bool ConsumesInteraction()
    {
        return true;
    }

    public override void Interact()
    {
        DialogueView.Instance.Open(null, Utils.LOCA("An odd-looking Blob monument. There seems to be a key hole, but none of your keys fit.", ELoca.UI), Utils.LOCA("Blob Monument", ELoca.UI), null);
    }
}
