/*
 * Writes a progress flag, either to SetTrue or, when SwitchPreviousValue is set, to the inverse of
 * its current value, then finishes immediately.
 */
using UnityEngine;

public class SetBoolAction : ScriptAction {

	public string VariableName = string.Empty;
	public bool SetTrue = true;
	public bool SwitchPreviousValue = false;

	public override void StartNode(ScriptImpulse impulse)
	{
      if (SwitchPreviousValue)
      {
         // Reads and writes the same name, so repeated runs alternate the flag between true and
         // false.
         ProgressManager.Instance.SetBool(VariableName, !ProgressManager.Instance.GetBool(VariableName));
      }
      else
      {
         ProgressManager.Instance.SetBool(VariableName, SetTrue);
      }

		Finish();
	}
}
