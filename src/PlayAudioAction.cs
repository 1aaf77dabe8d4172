/*
 * Plays the clip either through the sound effect controller or as level background music, then
 * finishes at once without waiting for playback.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class PlayAudioAction : ScriptAction {

   public AudioClip Audio = null;

   public bool IsSoundEffect = false;

   public override void StartNode(ScriptImpulse impulse)
   {
      if (IsSoundEffect)
      {
         SFXController.Instance.PlaySFX(Audio, 1f, 1f);
      }
      else
      {
         AudioController.Instance.PlayLevelBGM(Audio, 0.5f);
      }

      Finish();
   }
}
