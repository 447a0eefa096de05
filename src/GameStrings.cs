using UnityEngine;

/// <summary>
/// A plain array holder with no behaviour of its own.
/// </summary>
public class GameStrings : MonoBehaviour
{
	public string[] text;

	// Update is called once per frame
	void Update()
	{
	}
}
