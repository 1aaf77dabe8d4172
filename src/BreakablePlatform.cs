/*
 * A platform that breaks on player contact and later reappears. Its timers run in order: with the
 * defaults the collider turns off at 0.1 s and the sprite hides at 0.5 s. Reappear runs
 * ReappearTime after that, 5.5 s after contact, and restores the collider and idle animation.
 */
using UnityEngine;

public class BreakablePlatform : Interactable
{    
    public float DisappearTime = 0.5f;
    public float ReappearTime = 5f;
    public float DisableColliderTime = 0.1f;

    public tk2dSpriteAnimator Animator;
    public tk2dSprite Sprite;
    public BoxCollider2D Collider;
    public GameObject BreakingAnim;

    /// <summary>
    /// Blocks further contacts from restarting the sequence until Reappear clears it.
    /// </summary>
    protected bool isBroken = false;

    public override void PlayerContact()
    {
        if(!isBroken )
        {
            Animator.Play("break");
            // The disappear timer schedules the reappear timer, so ReappearTime counts from when
            // the sprite hides, not from contact.
            Timer.StartTimer(gameObject, DisappearTime, Disappear);
            Timer.StartTimer(gameObject, DisableColliderTime, DisableCollider);
            isBroken = true;
            
            AnimElement.PlayAnimElement(BreakingAnim, transform.position);            
        }
    }

    public override bool CanInteract()
    {
        return false;
    }

    protected void DisableCollider()
    {
        Collider.enabled = false;
    }

    protected void Disappear()
    {
        Timer.StartTimer(gameObject, ReappearTime, Reappear, true);
        // GrayZeroA is also the colour Reappear fades in from.
        Sprite.color = GameDefines.GrayZeroA;
    }

    protected void Reappear()
    {
        // Fades the sprite back in over 0.1 s while the collider turns on at once.
        ColorTween.StartTween(Sprite.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear);
        Collider.enabled = true;
        Animator.Play("idle");
        isBroken = false;
    }
}
