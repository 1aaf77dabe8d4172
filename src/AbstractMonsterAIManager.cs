using UnityEngine;

/// <summary>
/// Abstract Monster AI Manager.
/// </summary>
public abstract class AbstractMonsterAIManager : MonoBehaviour
{
    /// <summary>
    /// Implemented by each battle AI.
    /// </summary>
    public abstract bool StartMonsterAction();

    public abstract void StartTurn();
}
