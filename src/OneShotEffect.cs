using UnityEngine;

public class OneShotEffect : MonoBehaviour
{
    public float destroy_time = 0.1f;

    // Use this for initialization
    void Start ()
    {
        // Removes the whole object destroy_time seconds after it starts (0.1 by default).
        Destroy(gameObject, destroy_time);
    }
	
	// Update is called once per frame
	void Update ()
    {
	}
}
