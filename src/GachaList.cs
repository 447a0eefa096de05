/*
 * Stores one gacha entry's id and token from SetInfo and passes both to the stored handler when
 * its button is pressed.
 */
using UnityEngine;

public class GachaList : MonoBehaviour {

	private System.Action<Consts.GACHA_ID, string> onPressedDelegate;

	private Consts.GACHA_ID gacha_id = Consts.GACHA_ID.FRIEND;

	private string m_token = string.Empty;

	private void Start () {
	
	}

	private void Update () {
	
	}
  
	public void SetInfo ( GachaData data, System.Action<Consts.GACHA_ID, string> handler ){
		this.gacha_id = (Consts.GACHA_ID)data.id;
		this.m_token = data.token;
		this.onPressedDelegate = handler;
	}

	/// <summary>
	/// A press before SetInfo has run does nothing, because no handler is stored.
	/// </summary>
	private void OnPressed ( EX2D_Button button ){
		if( this.onPressedDelegate != null ){
			this.onPressedDelegate(this.gacha_id, m_token);
		}
	}

	private void OnOpenDialog () {
	}
	
	private void OnCloseDialog () {
	}
}
