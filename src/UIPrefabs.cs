using UnityEngine;

/// <summary>
/// Holds prefab references assigned in the editor.
/// </summary>
public class UIPrefabs : MonoBehaviour {

    public GameObject SelectionArrow;

    public GameObject DamageNormal;
    public GameObject DamageHeal;
    public GameObject DamageMana;
    public GameObject DamageCritical;
    

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
