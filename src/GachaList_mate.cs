/*
 * Shows the player's friend points in the GACHA_MY_FP text, switches between the obj_mate_200 and
 * obj_mate_free labels, and enlarges the panel for the ten-draw layout.
 */
using UnityEngine;

public class GachaList_mate : MonoBehaviour {

	[SerializeField]
	private exSpriteFont text_mate;
	
	[SerializeField]
	private GameObject obj_mate_200;
	[SerializeField]
	private GameObject obj_mate_free;

	[SerializeField]
	private exSpriteBorder bg;
	[SerializeField]
	private GameObject mateInfo;
	[SerializeField]
	private GameObject cardIcon;

	private void Start () {
		// The "#,0" format adds thousands separators, for example 12345 becomes "12,345".
		text_mate.text = string.Format( GameString.GetString("GACHA_MY_FP") ,EL_Singleton<PlayersStatus>.GetInstance().FriendPoint.ToString("#,0") );
		
		text_mate.Commit ();
	}

	/// <summary>
	/// 必要player_mate(フレンドポイントに)が無料かどうかを表示する
	/// </summary>
	public void SetInfo(bool isFree ) {
		// Exactly one of the two labels is active after this call.
		obj_mate_200.SetActive (false == isFree);
		obj_mate_free.SetActive (true == isFree);
	}

	/// <summary>
	/// 10連のときの枠の調整とか
	/// </summary>
	public void Set10LenSize() {
		// Moves mateInfo down 80 and cardIcon down 30, and grows bg by 80 to match. Each call
		// shifts them again, so it is meant to run once.
		Vector3 pos = mateInfo.transform.localPosition;
		pos.y -= 80;
		mateInfo.transform.localPosition = pos;

		pos = cardIcon.transform.localPosition;
		pos.y -= 30;
		cardIcon.transform.localPosition = pos;

		bg.height += 80;
		bg.Commit();

	}
}
