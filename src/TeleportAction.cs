/*
 * Starts a scripted scene change to TargetMap. It cancels follower exploring, fades out over
 * FadeoutTime, schedules the switch with a delay 0.1 s longer than the fade, shows the saving sign
 * and finishes immediately.
 */
using UnityEngine;

public class TeleportAction : ScriptAction {

   public float FadeoutTime = 0.2f;
   public string TaggedObject;
	public string TargetMap = string.Empty;

	public override void StartNode(ScriptImpulse impulse)
	{
		if (PlayerController.Instance.Follower != null)
		{
			PlayerController.Instance.Follower.CancelExploreAction();
		}
		
      OverlayController.Instance.StartFadeOut(Color.black, FadeoutTime);
      // Passes the player's current position and the tagged object name on to the scene change.
      GameController.Instance.StartSceneChange(TargetMap, (Vector2)PlayerController.Instance.transform.position, 
         GameController.SceneChangeType.ScriptedSceneChange, FadeoutTime + 0.1f, TaggedObject);

      UIController.Instance.ShowSavingSign();

		Finish();
	}
}
