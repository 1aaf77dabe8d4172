/// <summary>
/// Callback of a StateMachine state: entering it, every update, or its timeout.
/// </summary>
public delegate void StateFunction();
