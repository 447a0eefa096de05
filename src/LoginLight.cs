using UnityEngine;
using System.Collections;

public class LoginLight : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		SoundManager.GetInstance().PlayPitch(SoundManager.SE.CatVoice1,1.2f,-1);
		StartCoroutine("AutoDestroy");	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private IEnumerator AutoDestroy()
	{
		yield return new WaitForSeconds(0.5f);
		// Destroy(this) removes only this component; the GameObject stays.
		Destroy(this);
	}
}
