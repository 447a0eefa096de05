/*
 * Shows a day count of 0..99 with digit sprites from the dailyBonusCount animation, and pops the
 * panel in by scaling x from 0 to 1 over 0.25 seconds.
 */
using UnityEngine;

public class LoginBonusUI : MonoBehaviour {

	[SerializeField]
	private exSpriteAnimation animation_count_1;
	[SerializeField]
	private exSpriteAnimation animation_count_01;
	[SerializeField]
	private exSpriteAnimation animation_count_10;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Open ( int count ) {

		count = Mathf.Clamp( count, 0, 99 );

		// One digit uses the single sprite; otherwise the ones and tens sprites are used, e.g. 23
		// gives frame 3 and frame 2.
		bool isOneDigit = count < 10;

		animation_count_1.gameObject.SetActive( isOneDigit );
		animation_count_01.gameObject.SetActive( !isOneDigit );
		animation_count_10.gameObject.SetActive( !isOneDigit );

		if( isOneDigit ){
			animation_count_1.SetFrame( "dailyBonusCount", count );
		}else{
			animation_count_01.SetFrame( "dailyBonusCount", count % 10 );
			animation_count_10.SetFrame( "dailyBonusCount", count / 10 );
		}

		transform.localScale = new Vector3(0f, 1f, 1f);

		iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "islocal",true,"time",0.25f));
	}
}
