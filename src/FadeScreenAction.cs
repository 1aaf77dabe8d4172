/*
 * Fades the screen to or from black and holds the cinematic while it runs. The counter is reset on
 * each start, and Update finishes the node once it reaches 1 s.
 */
using UnityEngine;

[System.Serializable]
public class FadeScreenAction : ScriptAction
{
   public enum FadeType { FadeIn = 0, FadeOut = 1 };

   public FadeType Type;

   private float duration = 0f;

   public override void StartNode(ScriptImpulse impulse)
   {
      duration = 0f;

      StartCinematic();

      if(Type == FadeType.FadeIn)
      {
         OverlayController.Instance.StartFadeIn(GameDefines.Black, 1.0f);
      }
      else
      {
         OverlayController.Instance.StartFadeOut(GameDefines.Black, 1.0f);
      }
   }

   public override void Update()
   {
      duration += Time.deltaTime;

      // Matches the 1.0 s fade length passed in StartNode, so changing one means changing the
      // other.
      if (duration >= 1.0f)
      {
         Finish();
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
