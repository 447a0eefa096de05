using UnityEngine;

public class Line : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	}
    
    public void Setup(Vector3 start_pos, Vector3 end_pos)
    {
        iTween.MoveTo(
            gameObject,
            iTween.Hash(
                "position", end_pos,
                "time", 0.5f));

        // Set after MoveTo is started; the move toward end_pos runs over 0.5 seconds.
        transform.position = start_pos;
    }

	// Update is called once per frame
	void Update ()
	{
	}
}
