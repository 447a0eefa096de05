using UnityEngine;

public class BallSSParticle : MonoBehaviour
{
    public GameObject parent;

    bool isEnd = false;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (isEnd)
            return;

        // Once the followed object is gone, emission stops and the object lives 2 more seconds so
        // live particles can fade out.
        if (parent == null)
        {
            particleSystem.emissionRate = 0.0f;
			Destroy (gameObject, 2.0f);
            isEnd = true;
        }
        else
        {
            transform.position = parent.transform.position;
        }
	}
}
