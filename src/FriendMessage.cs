/*
 * Shows one page of friends as a swipeable list and offers a collective message to all of them.
 * BuildPage reads the current FriendInfo from FriendManager and replaces the rows, with a
 * staggered slide-in. It also sets the swipe limit. Page arrows and the page dialog request
 * another page with SearchMessageSendFriend and rebuild on success. Tapping a row stores that
 * friend in FriendManager, requests its messages and moves to MESSAGE_VIEW. The collective flow
 * goes text field, keyboard, yes/no confirm, send, then a result dialog that resets to MAIN.
 * ChangeState toggles the five buttons so that only MAIN or TEXT_FIELD accept input.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendMessage : MonoBehaviour {

	enum STATE {
		MAIN,
		TEXT_FIELD,
		TEXT_FIELD_INPUT,
		SEND,
		REQ,
	};

	//==============================
	// serialize
	//==============================
	[SerializeField] private SysFontText		text_field;
	[SerializeField] private GameObject			obj_page;
	[SerializeField] private SysFontText		text_page;
	[SerializeField] private GameObject			obj_arrow_l;
	[SerializeField] private GameObject			obj_arrow_r;
	[SerializeField] private GameObject			swipe_target;
	[SerializeField] private GameObject			obj_text_field;
	[SerializeField] private GameObject			obj_collective_message;
	[SerializeField] private exSpriteFont		text_not_found;
	[SerializeField] private GameObject			obj_back_button;
	private GameObject							obj_keyboard;
	[SerializeField] private EX2D_Button		button_back;
	[SerializeField] private EX2D_Button		button_collective_message;
	[SerializeField] private EX2D_Button		button_text_field;
	[SerializeField] private EX2D_Button		button_text_field_send;
	[SerializeField] private EX2D_Button		button_text_field_close;

	//==============================
	// プロパティ
	//==============================
	private STATE								state					= STATE.MAIN;
	/// <summary>
	/// Holds the collective message text between keyboard sessions; closing the text field keeps
	/// it, and it is cleared only after the send result dialog closes.
	/// </summary>
	private string								text_message			= string.Empty;
	private GameObject[]						obj_list;

	/// <summary>
	/// Layout: the first row sits at y 120, and each later row sits lower by the previous row's
	/// height plus list_line_height.
	/// </summary>
	public 	float		list_default_y			= 120.0f;
	public 	float		list_line_height		= 5.0f;
	public 	float		swipe_max_y_offset		= -400.0f;
	/// <summary>
	/// Slide-in: rows start at local x 600 and move to 0 over 0.5 seconds, row i delayed by
	/// 0.075*i+0.25, e.g. row 2 starts moving at 0.4 seconds.
	/// </summary>
	public  float		dbg_list_time		= 0.5f;
	public  float		dbg_list_delay		= 0.075f;
	public  float		dbg_list_delay_offset = 0.25f;
	public  float		dbg_list_default_pos = 600.0f;

	//==============================
	// MonoBehaviour
	//==============================
	void Start()
	{
		// 画面の構築
		BuildPage();
		// テキストフィールド関連は隠しておく
		obj_text_field.SetActive( false );
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void BuildPage() {

		// 既存のリストは破棄
		for( int i=0; obj_list != null && i<obj_list.Length; i++ ) {
			Destroy( obj_list[i] ); obj_list[i]	= null;
		}

		// フレンド情報の取得
		FriendManager.FriendInfo friend_info	= FriendManager.GetInstance().GetFriendInfo();

		// An empty page shows the not-found text and hides the collective message button and the
		// page controls.
		text_not_found.gameObject.SetActive( friend_info.data_list.Count <= 0 );
		obj_collective_message.SetActive( friend_info.data_list.Count > 0 );
		obj_page.SetActive( friend_info.data_list.Count > 0 );

		// ページ情報
		text_page.Text							= friend_info.page_now.ToString() +"/"+ friend_info.page_max.ToString();
		obj_arrow_l.SetActive( friend_info.page_now > 1 );
		obj_arrow_r.SetActive( friend_info.page_now < friend_info.page_max );

		// リストを構築
		obj_list					= new GameObject[ friend_info.data_list.Count ];
		float height				= 0.0f;
		for( int i=0; i<friend_info.data_list.Count; ++i ) {
			obj_list[i]				= (GameObject)Instantiate( Resources.Load("Prefabs/Friend/FriendList") );
			obj_list[i].transform.parent			= swipe_target.transform;
			// Row i is placed at y list_default_y minus the accumulated height, e.g. rows 100 high
			// with a gap of 5 land at 120, 15 and -90.
			obj_list[i].transform.localPosition	= new Vector3( dbg_list_default_pos, list_default_y-height, -1.0f );
			iTween.MoveTo( obj_list[i], iTween.Hash(
					"x", 0, "islocal", true,
					"time" , dbg_list_time,
					"delay", ( dbg_list_delay * i ) + dbg_list_delay_offset,
					"easetype", iTween.EaseType.easeOutQuart
				) );
			FriendList list			= obj_list[i].GetComponent<FriendList>();
			height					+= list.GetHeight();
			height					+= list_line_height;

			// 情報セットアップ
			FriendData data			= (FriendData)friend_info.data_list[i];
			list.Setup( data, friend_info.texture_array[i], true, true, false );
			list.SetButtonType( FriendList.BUTTON_TYPE.NONE, FriendList.BUTTON_STATE.NONE );
			list.SetOnPressedBGDelegate( this.OnPressedList );
		}

		// スワイプ初期位置を調整
		Vector3 swipe_position		= swipe_target.transform.localPosition;
		// Resetting y to 0 scrolls back to the top whenever a page is rebuilt.
		swipe_position.y			= 0.0f;
		swipe_target.transform.localPosition	= swipe_position;

		// スワイプの最大値を設定
		EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo {
			target	= swipe_target,
			pos_max	= new Vector2( 0.0f, System.Math.Max( 0.0f, ( height + swipe_max_y_offset )))
		} );
	}


	// 戻る
	private void OnBackButton( EX2D_Button button )
	{
		// Back is ignored while ProfileManager reports enabled; it has no state check of its own
		// and relies on ChangeState disabling button_back.
		if( ProfileManager.isEnable() ) {
			return;
		}
		FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.MENU, false );
	}

	// メッセージ一括送信をクリック
	private void OnPressedCollectiveMessage()
	{
		if( state != STATE.MAIN ) {
			return;
		}

		ChangeState( STATE.TEXT_FIELD );
		obj_text_field.SetActive( true );

		// Swiping is turned off while the text field is open; it is turned back on when the field
		// is closed or the send result dialog closes.
		EX2D_SwipeController.SetEnable( false, gameObject );
	}

	// メッセージ一括送信の「送信する」をクリック
	private void OnPressedCollectiveMessageSend( EX2D_Button button )
	{
		// An empty message plays the cancel sound and leaves the state as TEXT_FIELD, so the user
		// can keep typing.
		if( text_message.Length <= 0 ) {
			SoundManager.GetInstance().Play( SoundManager.SE.Cancel, -1 );
			return;
		}

		// フレンドがいないので送信できません
		FriendManager.FriendInfo friend_info		= FriendManager.GetInstance().GetFriendInfo();
		if( friend_info.data_list.Count <= 0 ) {
			SoundManager.GetInstance().Play( SoundManager.SE.Cancel, -1 );
			return;
		}

		SoundManager.GetInstance().Play( SoundManager.SE.Decide, -1 );

		// 送信確認ダイアログ
		ChangeState( STATE.SEND );

		// ダイアログの作成
		Instantiate( Resources.Load("Prefabs/System/Dialog") );
		DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO , null, GameString.GetString("FRIEND_MESSAGE_CONF") );
		DialogManager.GetInstance().SetAutoDestroy( true );
		DialogManager.GetInstance().SetOnCloseCompleteDelegate( this.OnCollectiveMessageConfirmComplete );

	}
	// メッセージ一括送信の「送信確認ダイアログ」のイベント
	private void OnCollectiveMessageConfirmComplete( int result )
	{
		// Any result other than 1 goes back to the text field with the typed text kept.
		if( result != 1 ) {
			ChangeState( STATE.TEXT_FIELD );
			return;
		}

		FriendManager.FriendInfo friend_info		= FriendManager.GetInstance().GetFriendInfo();
		List<int> list_friend						= new List<int>();
		for( int i=0; i<friend_info.data_list.Count; i++ ) {
			FriendData data			= (FriendData)friend_info.data_list[i];
			// Rows with a non-positive userId are skipped, so the receiver list can be shorter
			// than the page.
			if( data.userId <= 0 ) {
				continue;
			}

			list_friend.Add( data.userId );
		}

		if( list_friend.Count <= 0 )
		{
			// 送れないみたい
			OnSendMessageComplete( -1000 );
			return;
		}

		int[] receiver					= list_friend.ToArray();
		// The state stays SEND until the request finishes, which keeps every button disabled.
		NetworkRequestManager.GetInstance().requestSendMessage( receiver, text_message, this.OnSendMessageComplete );
		Debug.Log( "requestSendMessage" );
		for ( int i=0; i<receiver.Length; i++ ) {
			Debug.Log( receiver[i] );
		}
	}

	// メッセージ一括送信の完了
	private void OnSendMessageComplete( int result )
	{
		Debug.Log( "OnSendMessageComplete:"+ result );
		// -21000 shows the NG-word dialog, other negative results show the error dialog, and zero
		// or more shows success with a sound. All three close into OnCollectiveMessageEndComplete,
		// so the text is cleared even after a failure.
		if( result == -21000 ) {
			// 禁止単語
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , null, GameString.GetString("SYS_NG_WORD") );
			DialogManager.GetInstance().SetAutoDestroy( true );
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( this.OnCollectiveMessageEndComplete );
		} else if( result < 0 ) {
			// ダイアログの作成
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , null, GameString.GetString("FRIEND_MESSAGE_ERROR"  ) );
			DialogManager.GetInstance().SetAutoDestroy( true );
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( this.OnCollectiveMessageEndComplete );
		} else {
			// ダイアログの作成
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , null, GameString.GetString("FRIEND_MESSAGE_SUCCESS") );
			DialogManager.GetInstance().SetAutoDestroy( true );
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( this.OnCollectiveMessageEndComplete );
			
			// サウンド再生
			SoundManager.GetInstance().Play( SoundManager.SE.SendMessage, -1 );
			
		}
	}

	// メッセージ送信ダイアログが閉じました
	private void OnCollectiveMessageEndComplete( int result )
	{
		ChangeState( STATE.MAIN );
		text_message			= string.Empty;
		text_field.Text			= string.Empty;
		obj_text_field.SetActive( false );
		EX2D_SwipeController.SetEnable( true, gameObject );
	}

	// 一括送信画面を閉じる
	private void OnPressedCollectiveMessageClose( EX2D_Button button )
	{
		// Unlike the end-of-send reset, this keeps text_message and the field text, so reopening
		// shows the earlier draft.
		ChangeState( STATE.MAIN );
		obj_text_field.SetActive( false );
		EX2D_SwipeController.SetEnable( true, gameObject );
	}


	//==============================
	// コールバック
	//==============================
	// リストをクリック
	private void OnPressedList( FriendData friend_data, Texture2D leader_chara_texture ) {
		// The state check blocks taps on rows while a request or the text field is active;
		// ChangeState does not cover the rows.
		if( state != STATE.MAIN ) {
			return;
		}
		ChangeState( STATE.REQ );

		FriendManager.GetInstance().SetDetailFriendData( friend_data );
		FriendManager.GetInstance().SetDetailFriendTexture( leader_chara_texture );
		// Page 1 of the conversation is requested; on failure the screen returns to MAIN and shows
		// the network error dialog, and on success it leaves for MESSAGE_VIEW.
		FriendManager.GetInstance().RequestListMessage( 1, delegate( int result ) {
			if( result < 0 ) {
				ChangeState( STATE.MAIN );
				DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK , result, null );
			} else {
				FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.MESSAGE_VIEW, false );
			}
		});
	}

	// ページ一つ前
	private void OnPressedArrowL( EX2D_Button button ) {
		if( state != STATE.MAIN ) {
			return;
		}
		ChangeState( STATE.REQ );
		FriendManager.GetInstance().SearchMessageSendFriend( FriendManager.GetInstance().GetFriendInfo().page_now -1, delegate ( int result ) {
			// The state returns to MAIN before the result is checked, so the screen is usable
			// again whether the request failed or the page was rebuilt.
			ChangeState( STATE.MAIN );
			if( result < 0 ) {
				DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK , result, null );
			} else {
				BuildPage();
			}
		});
	}
	// ページ一つ後
	private void OnPressedArrowR( EX2D_Button button ) {
		if( state != STATE.MAIN ) {
			return;
		}
		ChangeState( STATE.REQ );
		FriendManager.GetInstance().SearchMessageSendFriend( FriendManager.GetInstance().GetFriendInfo().page_now +1, delegate ( int result ) {
			ChangeState( STATE.MAIN );
			if( result < 0 ) {
				DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK , result, null );
			} else {
				BuildPage();
			}
		});
	}
	// ページ切り替え
	private void OnPressedChange() {
		if( state != STATE.MAIN ) {
			return;
		}

		// 切り替え要求
		this.BootChangePage(
			FriendManager.GetInstance().GetFriendInfo().page_now,
			1,
			FriendManager.GetInstance().GetFriendInfo().page_max,
			( int _no ) =>
			{
				// Here the state field is assigned directly rather than through ChangeState, so
				// only the state checks in the handlers block input during the request.
				state = STATE.REQ;
				FriendManager.GetInstance().SearchMessageSendFriend( _no, ( int result ) => {
					state = STATE.MAIN;
					if( result < 0 ) {
						DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, result, null );
					} else {
						BuildPage();
					}
				});
			});
	}
	// ページ切り替えダイアログ
	private void BootChangePage( int now, int min, int max, System.Action<int> _onOK )
	{
		PageChangeDialog dialog							= ((GameObject)Instantiate( Resources.Load("Prefabs/System/PageChangeDialog") )).GetComponent<PageChangeDialog>();

		dialog.transform.parent							= transform;
		dialog.transform.localPosition					= new Vector3( 0.0f, 0.0f, -430.0f );
		dialog.transform.localScale						= Vector3.one;

		PageChangeDialog.InitData data					= new PageChangeDialog.InitData();
		data.curPage									= now;
		// figureMax is the digit count of the last page, e.g. 12 pages gives 2.
		data.figureMax									= max.ToString().Length;
		data.pageMax									= max;
		data.pageMin									= min;
		data.isAutoClose								= true;

		// Swiping is disabled while the dialog is open and re-enabled on any close, before the
		// result is checked.
		EX2D_SwipeController.SetEnable( false, gameObject );
		dialog.Initialize( data, ( PageChangeDialog.Result _result, int _num ) =>
						{
			EX2D_SwipeController.SetEnable( true, gameObject );
			// OKか
			if( _result == PageChangeDialog.Result.Ok && _num != now ) {
				if( _onOK != null ) {
					_onOK( _num );
					_onOK	= null;
				}
			}
		});
	}

	// メッセージ入力エリアをクリック
	private void OnPressedTextField( EX2D_Button button ) {
		ChangeState( STATE.TEXT_FIELD_INPUT );

		// キーボードの開始
		obj_keyboard										= (GameObject)Instantiate( Resources.Load("Prefabs/System/Keyboard") );
		obj_keyboard.transform.parent						= obj_text_field.transform;
		obj_keyboard.transform.localPosition				= Vector3.zero;

		Keyboard.OpenInfo info								= new Keyboard.OpenInfo();
		// The keyboard opens with the current draft, allows up to 512 characters and multiple
		// lines.
		info.default_text									= text_message;
		info.text_length_max								= 512;
		info.multiline										= true;
		obj_keyboard.GetComponent<Keyboard>().Open( info, delegate( Keyboard.RESULT result, string _text ) {
			// Whatever the keyboard result, the returned text replaces the draft, the state
			// returns to TEXT_FIELD and the keyboard object is destroyed.
			ChangeState( STATE.TEXT_FIELD );
			text_message									= _text;
			text_field.Text									= _text;
			Destroy( obj_keyboard );
			obj_keyboard									= null;
		});
	}


	//==============================
	// 自作関数
	//==============================
	/** ステートチェンジ */
	private void ChangeState( STATE _state ) {
		state		= _state;
		// MAIN allows only back and the collective message button, TEXT_FIELD allows only the
		// three text-field buttons, and every other state disables all five.
		switch( state ) {
		case STATE.MAIN:		// 全員操作可能
			button_back.ButtonEnable					= true;
			button_collective_message.ButtonEnable		= true;
			button_text_field.ButtonEnable				= false;
			button_text_field_send.ButtonEnable			= false;
			button_text_field_close.ButtonEnable		= false;
			break;

		case STATE.TEXT_FIELD:	// テキストフィールド入力可能
			button_back.ButtonEnable					= false;
			button_collective_message.ButtonEnable		= false;
			button_text_field.ButtonEnable				= true;
			button_text_field_send.ButtonEnable			= true;
			button_text_field_close.ButtonEnable		= true;
			break;

		default:				// 無効化
			button_back.ButtonEnable					= false;
			button_collective_message.ButtonEnable		= false;
			button_text_field.ButtonEnable				= false;
			button_text_field_send.ButtonEnable			= false;
			button_text_field_close.ButtonEnable		= false;
			break;
		}
	}
}
