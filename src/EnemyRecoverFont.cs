using UnityEngine;

public class EnemyRecoverFont : MonoBehaviour {
  // Use this for initialization
  void Start () {
    // Rises one world unit over half a second, then OnComplete destroys the object, so each
    // instance lives about 0.5 s.
    iTween.MoveTo(this.gameObject, iTween.Hash("y", transform.position.y + 1.0f, "time", 0.5f, "oncomplete", "OnComplete", "easeType", iTween.EaseType.easeOutBounce));
  }
	
  // Update is called once per frame
  void Update () {
	
  }

  void OnComplete() {
    Destroy(this.gameObject);
  }
}
