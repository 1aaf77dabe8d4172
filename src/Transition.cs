using UnityEngine;

/// <summary>
/// Transition to another area (map).
/// </summary>
public class Transition : Interactable
{
    public bool Invisible;

    /// <summary>
    /// This transition cannot be interacted with manually.
    /// </summary>
    public override bool CanInteract()
    {
        return false;
    }

    protected override void Awake()
    {
        base.Awake();



        if (GameController.Instance != null)
        {
            GameController.Instance.Transions.Add(this);
        }


    }

    /// <summary>
    /// Player stepped on the transition.
    /// </summary>
    public override void PlayerContact()
    {
        base.PlayerContact();

        if (Disabled)
            return;

        if (!GameStateManager.Instance.IsExploring())
            return;

        // Player's current map cell on the world grid; the destination cell is this plus the cell
        // offset of the exit inside the current map.
        Vector2 playerposition = PlayerController.Instance.Minimap.CurrentEntry.Position;

        var forcedMovementDirection = 0;
        
        
        // Fade out for preparing the transition and reseting the camera.
        OverlayController.Instance.StartFadeOut(Color.black, 0.2f);

        // Calculate position of the transition in the new map based on the relative position.
        Vector2 target = transform.position;
       

        // Screens are 480x320 units (30x20 tiles of 16), so dividing the exit position gives its
        // screen index within the map. Example: x = 965 gives screen 2.
        Vector2 destinationInWorldPosition = new Vector2((int)(transform.position.x / 480f), (int)(transform.position.y / 320f)) + playerposition;
        // Target is the exit position shifted into world space by the player's cell, using the
        // same 480x320 screen size.
        target += new Vector2(playerposition.x * 30 * 16, playerposition.y * 20 * 16);

        // Offset the destination by on tile, else you would enter the exit you arrived from and transfere yourself back permanently.
        EDirection transitionDirection = GetDoorDirection();
        // Stepping one cell past the exit picks the neighbouring screen; Top and Bottom set no
        // forced horizontal movement.
        switch (transitionDirection)
        {
            case EDirection.Right:
                destinationInWorldPosition.x += 1;
                forcedMovementDirection = 1;
                break;
            case EDirection.Left:
                destinationInWorldPosition.x -= 1;
                forcedMovementDirection = -1;
                break;
            case EDirection.Top:
                destinationInWorldPosition.y += 1;
                break;
            case EDirection.Bottom:
                destinationInWorldPosition.y -= 1;
                break;
        }
        

        // Load new map, when you enter the new World Map position
        foreach (var mapData in GameController.Instance.WorldData.Maps)
        {
            // Only outdoor maps are searched; the first map containing the cell wins and the loop
            // stops after it.
            if (!mapData.IsIndoor && mapData.Contains(destinationInWorldPosition))
            {
                GameController.Instance.StartSceneChange(mapData.SceneName, target, GameController.SceneChangeType.Transition);
                UIController.Instance.ShowSavingSign();

                // Only player the left and right animation, because land and jump are buggy (player slipps on them)
                // Calculate new position of the playercontroller on the new map.
                float relativeY;
                if (transitionDirection == EDirection.Left || transitionDirection == EDirection.Right)
                {
                    // Player offset across the door, as a fraction of half the usable door height,
                    // so it can be reapplied at the matching door on the new map.
                    relativeY = (PlayerController.Instance.transform.position.y - transform.position.y) / GetRelativeSizeY();
                    
                }
                else
                {
                    var geRelativeSizeX = GetRelativeSizeX();
                    // Guarded against a zero width, which happens when the door is exactly as wide
                    // as the player sprite.
                    relativeY = geRelativeSizeX == 0 ? 0 :  (PlayerController.Instance.transform.position.x - transform.position.x) / GetRelativeSizeX();

                }
                PlayerController.Instance.TransitionDirection = transitionDirection;
                PlayerController.Instance.ForceMovementDirection = forcedMovementDirection;
                PlayerController.Instance.IsForceMovement = true;
                PlayerController.Instance.StartTransition(relativeY);

                // Hide the old title, the new one is shown when the fade out is compleated.
                UIController.Instance.AreaTitle.Hide();
                break;
            }
        }
    }

    /// <summary>
    /// Half the collider height minus half the player height: how far the player's centre can move
    /// from the door's centre and stay inside it.
    /// </summary>
    protected float GetRelativeSizeY()
    {
        return GetComponent<BoxCollider2D>().size.y / 2 - PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2;
    }

        protected float GetRelativeSizeX()
    {
        return GetComponent<BoxCollider2D>().size.x / 2 - PlayerController.Instance.Sprite.GetUntrimmedBounds().size.x / 2;
    }

    /// <summary>
    /// Appear after a scene went so that the player is at the other door.
    /// </summary>
    public void AppearAfterSceneChange()
    {
        // Hide all loading stuff
        OverlayController.Instance.StartFadeIn(Color.black, 0.2f);

        // Set the new position of the player
        Vector3 position = transform.position;
        position.z = 0;

        if (PlayerController.Instance.TransitionDirection == EDirection.Left || PlayerController.Instance.TransitionDirection == EDirection.Right)
        {
            position.y += GetRelativeSizeY() * PlayerController.Instance.RelativeTransitionPosition;
            // Pushing the player 16 units, one tile, in the facing direction keeps them off this
            // door's trigger.
            position.x += PlayerController.Instance.Direction * 16; // Offset a little bit so the player is not transitioned back again
        }
        else if(PlayerController.Instance.TransitionDirection == EDirection.Top)
        {
            position.x += GetRelativeSizeX() * PlayerController.Instance.RelativeTransitionPosition;
			// Upward velocity of 350 carries the player up through a bottom-to-top transition.
			PlayerController.Instance.Physics.Velocity = new Vector2(PlayerController.Instance.Physics.Velocity.x, 350);
        }
        else
        {
            position.x += GetRelativeSizeX() * PlayerController.Instance.RelativeTransitionPosition;
        }

        PlayerController.Instance.Physics.SetPlayerPosition(position, PlayerController.Instance.TransitionDirection != EDirection.Top);

        // Additionally reset the jump
        if (GetDoorDirection() == EDirection.Top)
        {
            PlayerController.Instance.Physics.DidDoubleJump = true;


        }

        // Focus the player again (for some reason need to reset the focus manully or the player will never be shown).
        CameraController.Instance.AssignMap();
        CameraController.Instance.FocusPlayer();



        // Disabled so the arrival contact does not immediately send the player back through this
        // door.
        Disabled = true;


        // if collision with invisible block or special Area
        var cG = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
        // Moves the player up one unit at a time until no blocking ground is hit; obstacles that
        // fail validation are ignored. The loop only ends when a check returns no hit.
        while (cG)
        {
            if (cG.collider.GetComponent<Obstacle>() != null && (!cG.collider.GetComponent<Obstacle>().ValidateObstacle()))
            {
                cG = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
            }
            else if (cG.collider.transform.parent != null && cG.collider.transform.parent.GetComponent<Obstacle>() != null && (!cG.collider.transform.parent.GetComponent<Obstacle>().ValidateObstacle()))
            {
                cG = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
            }
            else
            {
                position.y += 1;
                PlayerController.Instance.Physics.PhysObject.SetPosition(position);
                cG = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
            }
        }

    }

    /// <summary>
    /// Gets the door direction.
    /// </summary>
    public EDirection GetDoorDirection()
    {
        // Door position in 16-unit tiles; which edge it sits on gives the direction.
        Vector2 position;
        position.x = Mathf.RoundToInt(transform.position.x / 16f);
        position.y = Mathf.RoundToInt(transform.position.y / 16f);

        // Figure out in which direction this door is pointing, magic method ;)
        if (position.x == 0)
            return EDirection.Left;
        if (position.y == 0)
            return EDirection.Bottom;
        // Last tile column of a 30-tile-wide screen, e.g. x = 29 or 59, means the right edge;
        // anything not left, bottom or right counts as top.
        if (position.x == ((int)(position.x / 30f) + 1) * 30 - 1)
            return EDirection.Right;
        else
            return EDirection.Top;
    }
}
