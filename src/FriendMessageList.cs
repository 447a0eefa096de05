/*
 * Fills one message row and sizes it. Setup writes the sender's name, level, message and relative
 * send time, and the leader card icon, frame and new mark. UpdateHeight grows the window to fit
 * the message text on top of the height captured in Start. GetHeight reports the current height
 * for list layout.
 */
using UnityEngine;
using System;

public class FriendMessageList : MonoBehaviour {

	//==============================
	// serialize
	//==============================
	[SerializeField] private SysFontText	text_name;
	[SerializeField] private SysFontText	text_level;
	[SerializeField] private SysFontText	text_message;
	[SerializeField] private SysFontText	text_time;
	[SerializeField] private exSpriteBorder	obj_window;
	[SerializeField] private GameObject		obj_mutual;
	[SerializeField] private GameObject		icon_chara;
	[SerializeField] private exSprite		icon_frame;
	[SerializeField] private GameObject		icon_new;

	//==============================
	// Member Field
	//==============================
	[SerializeField]private GameObject		icon_ss_card_effect;
	/// <summary>
	/// Window height captured in Start, used by UpdateHeight as the base; UpdateHeight called
	/// before Start would use 0.
	/// </summary>
	private float				default_height;

	//==============================
	// MonoBehaviour
	//==============================
	// Use this for initialization
	void Start () {
		default_height					= obj_window.height;
	}
	
	// Update is called once per frame
	void Update () {
	}


	//==============================
	// 外部公開関数
	//==============================
	public void Setup( FriendMessageData message_data, Texture2D texture_chara, bool isMutual, bool isDispNew ) {
		// データによるテキスト設定
		text_name.Text													= message_data.fromName;
		text_level.Text													= "Lv." + message_data.fromLevel.ToString();
		text_message.Text												= message_data.fromMessage;

		obj_mutual.SetActive( false );

		// タイムテキストの処理含め
		TimeSpan diff													= DateTime.Now - message_data.fromTime;
		int frame_max													= 99;
		if( diff.Days > frame_max ) {
			text_time.Text												= string.Format( GameString.GetString("FRIEND_DATE_DAY"), frame_max.ToString()+"+" );
		}
		else if( diff.Days > 0 ) {
			text_time.Text												= string.Format( GameString.GetString("FRIEND_DATE_DAY"), diff.Days );
		}
		else if( diff.Hours > 0 ) {
			text_time.Text												= string.Format( GameString.GetString("FRIEND_DATE_HOUR"), diff.Hours );
		}
		else if( diff.Minutes > 0 ) {
			text_time.Text												= string.Format( GameString.GetString("FRIEND_DATE_MINUTE"), diff.Minutes );
		}
		else {
			text_time.Text												= GameString.GetString("FRIEND_DATE_NEAR");
		}
		
		// キャラの表示
		icon_chara.renderer.material.mainTexture						= texture_chara;
		Cards.ReplaceFrame( icon_frame, message_data.leaderCardAttr, message_data.leaderCardRarity );
		// The special card effect is shown for leader rarity 9 or above.
		icon_ss_card_effect.SetActive( message_data.leaderCardRarity >= 9 );
		
		// ニューマーク
		if( icon_new != null ) {
			icon_new.SetActive( isDispNew );
		}
	}
	public void UpdateHeight() {
		// The window height is the rendered message height plus the base height, e.g. text 60
		// pixels high on a base of 80 gives 140.
		obj_window.height												= text_message.TextHeightPixels + default_height;
		obj_window.Commit();
	}
	public float GetHeight() {
		return obj_window.height;
	}
}
