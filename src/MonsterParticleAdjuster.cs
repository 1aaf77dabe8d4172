/*
 * Turns on one of two particle objects the first time the Monster on this object is idle, choosing
 * by its facing, and turns both off once it is dead.
 */
using UnityEngine;

public class MonsterParticleAdjuster : MonoBehaviour
{
    public GameObject particleFacingRight;
    public GameObject particleFacingLeft;

    private Monster monster;

    private bool isEnabled;

    // Use this for initialization
    void Awake ()
    {
        monster = this.GetComponent<Monster>();

        particleFacingRight.SetActive(false);
        particleFacingLeft.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {

        // isEnabled is never cleared, so particles are activated only once, even after death
        // switches them off.
        if(!isEnabled && monster.StateManager.State.IsState(MonsterStateManager.States.Idle))
        {
            if (monster.Direction == 1)
            {
                particleFacingRight.SetActive(true);
            }
            else
            {
                particleFacingLeft.SetActive(true);
            }

            isEnabled = true;
        }
        else if (isEnabled && monster.IsDead())
        {
            particleFacingRight.SetActive(false);
            particleFacingLeft.SetActive(false);
        }
    }
}
