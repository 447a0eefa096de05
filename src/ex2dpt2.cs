/*
 * Destroys itself after one second and gives only its Main child particle system a random start
 * colour.
 */
using UnityEngine;

public class ex2dpt2 : MonoBehaviour {


   void Start () {
		Destroy(this.gameObject, 1);
       Color col = Utils.GetRGBbyHSV( Random.Range(36f,82f), 1, 1 );

		Transform trforth = transform.FindChild ("Main");
		if(trforth!=null) trforth.GetComponent<ParticleSystem>().startColor = col;

		
    }
	
	void Update () {
	
	}
}
