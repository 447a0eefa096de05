using UnityEngine;

/// <summary>
/// Floats its own object up 30 units with a bounce over half a second, then destroys itself, so
/// each instance is a one-shot effect.
/// </summary>
public class RecoverFont : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		iTween.MoveTo( gameObject, iTween.Hash( "y", transform.position.y + 30.0f,
										"time", 0.5f,
										"oncomplete", "OnComplete",
										"easeType", iTween.EaseType.easeOutBounce ) );

	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	void OnComplete()
	{
		Destroy( gameObject );
	}
}
