using UnityEngine;

public class BattleCameraRotateXY : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		var rotation = GameManager.GetInstance().BattleCamera.transform.rotation.eulerAngles;
		// Follows the camera's pitch and yaw but drops roll.
		transform.rotation = Quaternion.Euler(rotation.x,rotation.y,0);
	}
}
