/*
 * Places ten copies of m_cardObject in a ring around this object, each one stored in m_cardList.
 * checkHit casts a ray from m_camera3D through a screen point against all layers, out to a
 * distance of 1000.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultTest : MonoBehaviour {
	
	[SerializeField]
	private Camera				m_camera3D = null;			// 3D用のカメラ 3D空間描画用
	
	[SerializeField]
	private GameObject 			m_cardObject = null;		// Card用Object
	
	private List<GameObject>	m_cardList = new List<GameObject>();	// 表示するカードを保持
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/**
	 * 初期化
	 */
	public void initialize(){
		for( int i = 0; i < 10; i++ ) {
			// The factor converts degrees to radians. For example, card 3 sits at 108 degrees on a
			// circle of radius 2 at height 1.
			float angle = 0.0174532924f * (i * 36);
			GameObject cardObj = (GameObject)Instantiate(m_cardObject);
			cardObj.transform.parent = gameObject.transform;
			cardObj.transform.localPosition = new Vector3( Mathf.Sin (angle) * 2, 1.0f, Mathf.Cos (angle) * 2 );
			cardObj.transform.localScale = Vector3.one;
			// Rotating each card by its angle minus 180 about Y points its forward axis toward the
			// centre of the ring.
			cardObj.transform.localRotation = Quaternion.AngleAxis(i * 36 - 180 , new Vector3(0,1,0) );
			cardObj.name = "board" + i;
			
			m_cardList.Add( cardObj);
		}
	}
	
	public void checkHit( Vector2 pos ){
		LayerMask layerMask;
		layerMask = new LayerMask();
		// A mask of -1 includes every layer.
		layerMask = -1;

		RaycastHit hit;
		Ray ray = (m_camera3D).ScreenPointToRay( new Vector3( pos.x, pos.y, 0.0f ) );
		if( Physics.Raycast( ray, out hit, 1000.0f, layerMask.value ) ){
		}
	}
}
