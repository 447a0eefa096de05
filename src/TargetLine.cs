/*
 * Sends the object along a two-point iTween path from start toward a point offset from end, then
 * destroys it 0.2 seconds after it arrives.
 */
using UnityEngine;
using System.Collections;

public class TargetLine : MonoBehaviour
{
	void Start()
	{
		
	}

	public void Setup( Vector3 start, Vector3 end  )
	{
		transform.position		= start;
		// The target is lowered by 1 and pushed 0.25 forward, and the path's midpoint sits 80% of
		// the way there, a further 0.5 lower.
		end += Vector3.up * -1.0f;
		end += Vector3.forward * 0.25f;
		Vector3 mid				= ( end - start ) * 0.8f	+ start;
		Vector3[] rout			= new Vector3[]{ mid + Vector3.up * -0.5f, end };
		iTween.MoveTo( gameObject, iTween.Hash( "path", rout,
												"movetopath", true,
												"oncomplete", "OnComplete"
												) );
	}

	void OnComplete()
	{
		// Starts the coroutine by name, with 0.2 as its wait time in seconds.
		StartCoroutine( "OnLineArrived", 0.2f );
	}

	IEnumerator OnLineArrived( float wait_time )
	{
		yield return new WaitForSeconds( wait_time );
		Destroy( gameObject );
	}


	// Update is called once per frame
	void Update()
	{

	}
}
