/*
 * Destroys its own GameObject on the first frame its sibling tk2d sprite animator reports that
 * nothing is playing.
 */
using UnityEngine;

class AnimationAutoDestroyer : MonoBehaviour
{
    tk2dSpriteAnimator animator;

    public void Awake()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
    }

    public void Update()
    {
        if (!animator.Playing)
        {
            Destroy(gameObject);
        }
    }
}
