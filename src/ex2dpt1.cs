/*
 * Destroys itself after one second and gives its Main and Sub child particle systems the same
 * random start colour.
 */
using UnityEngine;

public class ex2dpt1 : MonoBehaviour {


   void Start () {
		Destroy(this.gameObject, 1);
       Color col = Utils.GetRGBbyHSV( Random.Range(36f,82f), 1, 1 );

		Transform trforth = transform.FindChild ("Main");
		if(trforth!=null) trforth.GetComponent<ParticleSystem>().startColor = col;

		Transform trforsub = transform.FindChild ("Sub");
		if(trforsub!=null) trforsub.GetComponent<ParticleSystem>().startColor = col;
    }
	
	void Update () {
	
	}
}
