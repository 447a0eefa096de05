/*
 * On its first Update, spawns a LoginPT child and starts a looping y rotation, in which each
 * RotateTo's oncomplete calls ItemRotation again. On any collision it leaves an unparented
 * LoginPT2 at its position, which outlives the item, then destroys itself.
 */
using UnityEngine;

public class LoginItem : MonoBehaviour {

	private bool IsRotationStart = false;
	GameObject InitPT;
    GameObject InitPT2;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update function
	private void Update ()
	{
		if(IsRotationStart == false)
		{
			IsRotationStart = true;
			InitPT = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginPT"));
			InitPT.transform.parent = gameObject.transform;
			InitPT.transform.position = gameObject.transform.position;
			ItemRotation();
		}
	}
	
	void ItemRotation()
	{
		Debug.Log("ItemRotation");
		iTween.RotateTo (gameObject, iTween.Hash ("y", -900f, "time", 3.0f, "easeType", iTween.EaseType.linear, "oncomplete", "ItemRotation", "oncompletetarget", gameObject));
	}

	void OnCollisionEnter(Collision collision){
		InitPT2 = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginPT2"));
		InitPT2.transform.position = gameObject.transform.position;
		Destroy(gameObject);
	}

}
