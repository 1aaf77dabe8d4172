/*
 * Pans the camera by Translate over Duration seconds with the chosen movement curve, and holds the
 * cinematic until the pan completes.
 */
using UnityEngine;

public class MoveCameraAction : ScriptAction {

   public float Duration = 1f;
   public Vector3 Translate = Vector3.zero;
   public EMovementType MovementType = EMovementType.None;

   protected float startTime = 0f;

   protected Vector3 startCameraPos = Vector3.zero;

   public override void StartNode(ScriptImpulse impulse)
   {
      startTime = Time.time;
      StartCinematic();
      startCameraPos = CameraController.Instance.transform.position;

   }

   public override void Update()
   {
      // Progress from 0 to 1 since the start; with Duration 2, one second in gives 0.5.
      float value = Mathf.Clamp01((Time.time - startTime) / Duration );

      Vector3 cameraPos = startCameraPos + Utils.InterpolateMovement(value, MovementType) * Translate;
      // Rounded to whole units each frame, so the camera stays on integer positions throughout the
      // pan.
      cameraPos.x = Mathf.Round(cameraPos.x);
      cameraPos.y = Mathf.Round(cameraPos.y);
      CameraController.Instance.SetPosition(cameraPos);


      // The last frame uses value 1 before finishing.
      if (value >= 1f)
      {
         Finish();
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
