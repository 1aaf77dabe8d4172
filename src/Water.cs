/*
 * Tracks the player touching, sinking into and rising out of a body of water sized by its tiled
 * sprite, and spawns splash particles and sounds. Update moves through three states using the
 * shared PlayerController.CurrentWater reference and the playerFullInWater flag: not in this
 * water, touching it, and fully submerged. Each particle gets a ParticleAutoDestroyer and is
 * placed at the player's x on the water's top edge.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    public float BigParticleSpeedTreshhold = 100;
    public GameObject ParticleOnEnter;
    public GameObject ParticleOnLeave;

    public AudioClip SFXOnEnter;
    public AudioClip SFXOnLeave;

    /// <summary>
    /// True once the player is more than 16 units below the surface; cleared when the player rises
    /// out, which plays the leaving splash.
    /// </summary>
    protected bool playerFullInWater;

    private void Start()
    {
    }

    private void Update()
    {
        if (GameController.Instance == null)
            return;

        //if PlayerController not in water, check if on water
        if (PlayerController.Instance.CurrentWater != this)
        {
            if (IsPlayerTouchingWater())
            {
                
                PlayerController.Instance.CurrentWater = this;
                GameObject particle;
                // Velocity.y is negative while falling, so with the default 100 only a fall faster
                // than 100 units per second uses the bigger ParticleOnEnter.
                if (PlayerController.Instance.Physics.Velocity.y < -BigParticleSpeedTreshhold)
                    particle = Instantiate(ParticleOnEnter);
                else
                    particle = Instantiate(ParticleOnLeave);

                SFXController.Instance.PlaySFX(SFXOnEnter, 0.2f, 1);

                // Ensure to remove again.
                particle.AddComponent<ParticleAutoDestroyer>();
                particle.transform.position = new Vector3(PlayerController.Instance.transform.position.x, transform.position.y, transform.position.z + 0.1f);
            }
        }
        else if (playerFullInWater == false)
        {
            // Sinking deep enough switches to the submerged state, and leaving the touch area
            // clears CurrentWater so the entry splash can play again later.
            if (IsPlayerFullInWater())
            {
                playerFullInWater = true;
            }
            if (!IsPlayerTouchingWater())            
            {
                PlayerController.Instance.CurrentWater = null;
            }
        }
        else
        {
            //if PlayerController was full in water but isn't anymore.
            if (!IsPlayerFullInWater())
            {
                // CurrentWater stays set here; on later frames the touching branch clears it once
                // the player leaves the touch area.
                SFXController.Instance.PlaySFX(SFXOnLeave, 0.2f, 1);
                playerFullInWater = false;
                GameObject particle = Instantiate(ParticleOnLeave);

                // Ensure to remove again.
                particle.AddComponent<ParticleAutoDestroyer>();
                particle.transform.position = new Vector3(PlayerController.Instance.transform.position.x, transform.position.y, transform.position.z + 0.1f);
            }
        }
        
    }







    #region Private methods

    public bool IsPlayerTouchingWater()
    {
        bool value = false;
        var playerPosition = PlayerController.Instance.transform.position;
        // Size is sprite dimensions times both transform and sprite scale. The x test uses half
        // the width around the water's position, while y spans from the position down by the full
        // height, and the player already counts as touching from up to 16 units above the surface.
        float dimX = GetComponent<tk2dTiledSprite>().dimensions.x * transform.localScale.x * GetComponent<tk2dTiledSprite>().scale.x;
        float dimY = GetComponent<tk2dTiledSprite>().dimensions.y * transform.localScale.y * GetComponent<tk2dTiledSprite>().scale.y;
        if (playerPosition.x > transform.position.x - dimX / 2.0f && playerPosition.x < transform.position.x + dimX / 2.0f && playerPosition.y - 16 < transform.position.y)
        {
            if (playerPosition.y > transform.position.y - dimY)
            {
                value = true;
            }
        }

        return value;
    }

    public bool IsPlayerFullInWater()
    {
        bool value = false;
        var playerPosition = PlayerController.Instance.transform.position;
        float dimX = GetComponent<tk2dTiledSprite>().dimensions.x * transform.localScale.x * GetComponent<tk2dTiledSprite>().scale.x;
        float dimY = GetComponent<tk2dTiledSprite>().dimensions.y * transform.localScale.y * GetComponent<tk2dTiledSprite>().scale.y;
        // Unlike the touching test, this allows a full width on each side and needs the player
        // more than 16 units below the surface.
        if (playerPosition.x > transform.position.x - dimX && playerPosition.x < transform.position.x + dimX && playerPosition.y + 16 < transform.position.y)
        {
            if (playerPosition.y > transform.position.y - dimY)
            {
                value = true;
            }
        }

        return value;
    }


    public bool IsPlayerHalfInWater()
    {
        bool value = false;
        var playerPosition = PlayerController.Instance.transform.position;
        float dimX = GetComponent<tk2dTiledSprite>().dimensions.x * transform.localScale.x * GetComponent<tk2dTiledSprite>().scale.x;
        float dimY = GetComponent<tk2dTiledSprite>().dimensions.y * transform.localScale.y * GetComponent<tk2dTiledSprite>().scale.y;
        // Same bounds as the full test, but the player need only be more than 4 units below the
        // surface.
        if (playerPosition.x > transform.position.x - dimX && playerPosition.x < transform.position.x + dimX && playerPosition.y + 4 < transform.position.y)
        {
            if (playerPosition.y > transform.position.y - dimY)
            {
                value = true;
            }
        }

        return value;
    }



    #endregion
}
