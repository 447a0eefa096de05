using UnityEngine;

/// <summary>
/// Passes a press position on as a screen point from the UI camera.
/// </summary>
public class GachaResultTestHit : MonoBehaviour {
	private System.Action<Vector3> m_hitDelegate;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void setHitDelegate( System.Action<Vector3> _delegate ){
		m_hitDelegate = _delegate;
	}
	
	private void OnPressed(Vector3 pos){
		// Throws NullReferenceException if setHitDelegate has not been called.
		m_hitDelegate( EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(pos) );
	}
}
