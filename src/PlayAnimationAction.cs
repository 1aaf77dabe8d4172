/*
 * Plays a named clip on a target's sprite animator. Looping clips (loop, loop section, random
 * loop, ping-pong) finish the node at once, while other clips hold a cinematic until the animator
 * is no longer playing that clip.
 */
using UnityEngine;

public class PlayAnimationAction : ScriptAction {

	public GameObject Target = null;
	public string AnimName = string.Empty;

	public override void StartNode(ScriptImpulse impulse)
	{
		GetTarget(Target).GetComponent<tk2dSpriteAnimator>().Play(AnimName);
		tk2dSpriteAnimationClip.WrapMode wrapMode = GetTarget(Target).GetComponent<tk2dSpriteAnimator> ().CurrentClip.wrapMode;
      if (wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop || wrapMode == tk2dSpriteAnimationClip.WrapMode.LoopSection || wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop || wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong)
		{
			Finish ();
		}
		else
		{
			StartCinematic();
		}
	}

	public override void Update()
	{
		// Also finishes when something else replaces the clip on the animator.
		if (!GetTarget(Target).GetComponent<tk2dSpriteAnimator>().IsPlaying(AnimName))
		{
			Finish();
		}
	}

	public override void FinishNode(ScriptImpulse impulse)
	{
		EndCinematic();
	}
}
