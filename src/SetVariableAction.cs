/*
 * Applies one arithmetic operation to an integer progress variable: it reads the current value,
 * combines it with Value and writes the result back before finishing.
 */
using UnityEngine;

public class SetVariableAction : ScriptAction {

	public enum VariableAction { Set, Add, Subtract, Multiply, Divide };

	public VariableAction Action = VariableAction.Set;
	public string VariableName = string.Empty;
	public int Value = 0;

	public override void StartNode(ScriptImpulse impulse)
	{
		// Set ignores the value read here; the other cases use it as the left operand, so a stored
		// 7 with Divide and Value 2 gives 3 because integer division truncates.
		int prevValue = ProgressManager.Instance.GetInt(VariableName);

		switch (Action)
		{
			case VariableAction.Set:
				prevValue = Value;
				break;

			case VariableAction.Add:
				prevValue += Value;
				break;

			case VariableAction.Subtract:
				prevValue -= Value;
				break;

			case VariableAction.Multiply:
				prevValue *= Value;
				break;

			case VariableAction.Divide:
				prevValue /= Value;
				break;
		}

		ProgressManager.Instance.SetInt(VariableName, prevValue);

		Finish();
	}
}
