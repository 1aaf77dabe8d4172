using UnityEngine;

public class AutoDestroyer : MonoBehaviour {

    /// <summary>
    /// Defaults to zero, which destroys the object on its first Update.
    /// </summary>
    public float DestroyTimer { get; set; }

    private float dTimeAcc;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        dTimeAcc += Time.deltaTime;
        if (dTimeAcc >= DestroyTimer)
        {
            Destroy(gameObject);
        }
    }
}
