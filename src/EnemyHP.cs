using UnityEngine;

/// <summary>
/// Holds a reference to a Transform, set from outside.
/// </summary>
public class EnemyHP : MonoBehaviour {

	public Transform parent;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
