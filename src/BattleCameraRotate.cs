using UnityEngine;

public class BattleCameraRotate : MonoBehaviour {
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Copies the battle camera's rotation every frame so this object always faces the same way
		// as the camera.
		transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;
	}
}
