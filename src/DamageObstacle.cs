/*
 * A hazard that respawns the player on contact. Water hazards are skipped when the player owns
 * WarmUnderwear. Contact counts only while exploring, and the cinematic it starts keeps further
 * contacts from restarting it. Timed steps fade the screen out over 0.5 s, move the player to a
 * respawn point at 0.6 s, and restore control and fade back in at 1 s.
 */
using UnityEngine;

public class DamageObstacle : Interactable
{

    public bool IsWater;

    public override void PlayerContact()
    {
        if(IsWater && PlayerController.Instance.Inventory.HasUniqueItem(EUniqueItemId.WarmUnderwear))
        {
            return;
        }

        // Only the Exploring state starts the sequence, so contacts during the cinematic are
        // ignored.
        if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring))
        {
            SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterHitCritical, 1f, 1f);
            GameStateManager.Instance.StartCinematic(this);
            OverlayController.Instance.StartFadeOut(Color.black, 0.5f);
            PlayerController.Instance.HitDamageArea = true;
            PlayerController.Instance.Animator.Pause();
            PlayerController.Instance.Follower.CancelExploreAction();
            PlayerController.Instance.Follower.SetVisible(false);
            // An endless colour pulse on the player that only Appear stops with EndTween.
            ColorTween.StartTween(PlayerController.Instance.gameObject, new Color(0.8f, 0.8f, 0.8f), new Color(0.5f, 0.5f, 0.5f), 0.15f, ColorTween.Type.PulseEndless);

            // Runs at 0.6 s, after the 0.5 s fade-out has finished, so the teleport happens while
            // the screen is black.
            Timer.StartTimer(gameObject, 0.6f, UpdatePlayerPos);

            Timer.StartTimer(gameObject, 1f, Appear);
        }
    }    

    void UpdatePlayerPos()
    {
        // Falls back to the object tagged MapSettings when the player has no registered respawner.
        GameObject go = PlayerController.Instance.RegisteredPlayerRespawner;
        if(go == null)
        {
            go = GameObject.FindWithTag("MapSettings");
        }

        PlayerController.Instance.Follower.Clear(false);
        Vector3 pos = go.transform.position;
        PlayerController.Instance.Physics.SetPlayerOnGround(pos);
        CameraController.Instance.FocusPlayer();
    }

    void Appear()
    {
        // Restores the follower's visuals, which were hidden when contact began.
        PlayerController.Instance.Follower.SetVisuals(PlayerController.Instance.Follower.Monster);
        PlayerController.Instance.HitDamageArea = false;
        PlayerController.Instance.Animator.Resume();
        ColorTween.EndTween(PlayerController.Instance.gameObject);
        OverlayController.Instance.StartFadeIn(Color.black, 0.2f);
        GameStateManager.Instance.EndCinematic(this);
    }

    public override bool CanInteract()
    {
        return false;
    }
}
