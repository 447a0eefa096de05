using UnityEngine;

public class Badge : MonoBehaviour
{
	[SerializeField]
	exSpriteFont text_number;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void SetNumber(int num, int num_max = int.MaxValue)
	{
		// Above num_max the badge shows the cap with a plus, e.g. num 120 with num_max 99 gives
		// "99+".
		text_number.text = (num > num_max) ? num_max + "+" : num.ToString();
		text_number.Commit();
	}
}
