/*
 * Inspector data for a familiar: its predefined name, type name and type.
 */
using UnityEngine;

public class MonsterFamiliar : MonoBehaviour
{
    public string PredefinedName;
    public string FamiliarTypeName;
    public EFamiliar FamiliarType;
}
