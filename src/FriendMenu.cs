/*
 * Builds the friend menu screen and gates its six buttons with a small state machine. Start fills
 * the follow and follower counts from GameManager and sets up the message badge and greying, and
 * it jumps to TUTORIAL when the friend tutorial is at sub-step 0. Update does work only in INIT
 * and TUTORIAL; every other state waits for a callback to set the next state. Each button handler
 * first moves to REQ or DIALOG, which through SetState disables all buttons. It then changes scene
 * or returns to MAIN when a request fails or a dialog closes.
 */
using UnityEngine;

public class FriendMenu : MonoBehaviour {

	public enum BUTTON_TYPE {
		FOLLOWING,
		FOLLOWER,
		SEARCH,
		MESSAGE,
		INVITE,
		FBINVITE,
		MAX,
	}

	public enum STATE {
		INIT,
		MAIN,
		DIALOG,
		REQ,
		TUTORIAL,
		TUTORIAL_EXEC,
	}


	//==============================
	// serialize
	//==============================
	[SerializeField] private exSpriteFont	text_following_num;
	[SerializeField] private exSpriteFont	text_follower_num;
	[SerializeField] private GameObject		obj_button_following;
	[SerializeField] private GameObject		obj_button_follower;
	[SerializeField] private GameObject		obj_button_search;
	[SerializeField] private GameObject		obj_button_message;
	[SerializeField] private GameObject		obj_button_invite;
	[SerializeField] private GameObject		obj_button_fbInvite;

	//==============================
	// プロパティ
	//==============================
	private STATE						state						= STATE.INIT;


	//==============================
	// MonoBehaviour
	//==============================
	void Start()
	{
		// フレンド数の更新
		FriendTotalNumData data = GameManager.GetInstance().GetFriendTotalNumData();
		// Counts are shown as current over maximum, e.g. 12 follows out of 50 gives "12/50".
		text_following_num.text = string.Format( "{0}/{1}", data.followNum, data.followMaxNum );
		text_following_num.Commit();
		text_follower_num.text = string.Format( "{0}/{1}", data.followerNum, data.followerMaxNum );
		text_follower_num.Commit();

		// チュートリアル
		if( PlayersStatus.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND && PlayersStatus.GetInstance().GetTutorialIdSub() == 0 ) {
			SetState( STATE.TUTORIAL );
		}

		// メッセージメニューの制限
		if( PlayersStatus.GetInstance().FriendMask ) {
			// Only the colour changes here; whether the button can be pressed is still decided by
			// SetState and the tutorial code.
			obj_button_message.GetComponent<exSprite>().color = Color.gray;
		}

		// 未読バッジ
		int messageNum = PlayersStatus.GetInstance().MessageTotalNum;
		// A badge is created only when there are unread messages, and it is parented to the
		// message button so it moves with it.
		if( messageNum > 0 ) {
			GameObject objBadge = (GameObject)Instantiate( Resources.Load( "Prefabs/System/Badge" ) );
			objBadge.transform.parent			= obj_button_message.transform;
			objBadge.transform.localPosition	= new Vector3( -85.0f, 40.0f, -1.0f );
			objBadge.GetComponent<Badge>().SetNumber( messageNum, 99 );
		}

		// アクション表示を考慮してアクションボタンの表示非表示を検出
		obj_button_fbInvite.SetActive( CheckRegisterAction.IsEnableFbInvite() );
	}

	// Update is called once per frame
	void Update()
	{
		// MAIN, DIALOG, REQ and TUTORIAL_EXEC have no per-frame work; they are left only through
		// the callbacks below.
		switch( state ) {
		case STATE.INIT:
			{
				// SetState(MAIN) enables every button first, so the per-button calls below must
				// come after it to narrow input to the guided button.
				SetState( STATE.MAIN );

				// チュートリアルなら案内用オブジェクトを生成
				Consts.TUTORIAL_ID id			= PlayersStatus.GetInstance().GetTutorialId();
				int id_sub						= PlayersStatus.GetInstance().GetTutorialIdSub();
				if( id == Consts.TUTORIAL_ID.FRIEND ) {
					// 案内用オブジェクト
					GameObject obj_instance	= (GameObject)Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
					// Sub-step 1 points at search, 2 at following, 3 at follower, and any other
					// value at message; the grey-out and enabling below use the same mapping.
					obj_instance.transform.parent			= id_sub == 1 ? obj_button_search.transform : id_sub == 2 ? obj_button_following.transform : id_sub == 3 ? obj_button_follower.transform : obj_button_message.transform;
					obj_instance.transform.localPosition	= new Vector3( 0.0f, 0.0f, -100.0f );

					// ボタンのグレーアウト
					obj_button_search	.GetComponent<exSprite>().color			= id_sub == 1 ? Color.white : Color.gray;
					obj_button_following.GetComponent<exSprite>().color			= id_sub == 2 ? Color.white : Color.gray;
					obj_button_follower	.GetComponent<exSprite>().color			= id_sub == 3 ? Color.white : Color.gray;
					obj_button_message	.GetComponent<exSprite>().color			= id_sub == 4 ? Color.white : Color.gray;
					obj_button_invite	.GetComponent<exSprite>().color			= Color.gray;
					obj_button_fbInvite	.GetComponent<exSprite>().color			= Color.gray;
					obj_button_search	.GetComponent<exSprite>().Commit();
					obj_button_following.GetComponent<exSprite>().Commit();
					obj_button_follower	.GetComponent<exSprite>().Commit();
					obj_button_message	.GetComponent<exSprite>().Commit();
					obj_button_invite	.GetComponent<exSprite>().Commit();
					obj_button_fbInvite	.GetComponent<exSprite>().Commit();

					// ボタンの有効化
					SetButtonEnable( BUTTON_TYPE.SEARCH		, id_sub == 1 );
					SetButtonEnable( BUTTON_TYPE.FOLLOWING	, id_sub == 2 );
					SetButtonEnable( BUTTON_TYPE.FOLLOWER	, id_sub == 3 );
					SetButtonEnable( BUTTON_TYPE.MESSAGE	, id_sub == 4 );
					SetButtonEnable( BUTTON_TYPE.INVITE		, false );
					SetButtonEnable( BUTTON_TYPE.FBINVITE	, false );
				}
			}
			break;
		case STATE.TUTORIAL:
			{
				// Leaving with the state still TUTORIAL repeats this check every frame until the
				// master fade ends.
				if( FaderManager.GetInstance().isFading( FaderManager.TYPE.MASTER ) ) {
					// フェードが完了していない
					break;
				}

				// 状態変更
				SetState( STATE.TUTORIAL_EXEC );

				// トークスクリプト
				GameObject obj_talk			= (GameObject)Instantiate( Resources.Load("Prefabs/Talk/Talk") );
				obj_talk.transform.parent	= transform;
				obj_talk.transform.localPosition	= new Vector3( 0.0f, 0.0f, -410.0f );
				// When the talk ends, the friend tutorial progress is set to the current sub-step
				// plus one, and its completion callback returns to INIT. The next Update then
				// rebuilds the guide, e.g. sub-step 0 leads to the finger on the search button.
				TalkManager.GetInstance().Open( "friend", gameObject, delegate
				{
					// チュートリアル終了
					PlayersStatus.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.FRIEND, ( PlayersStatus.GetInstance().GetTutorialIdSub() + 1 ), delegate
					{
						SetState( STATE.INIT );
					}, true );
				}, true, null );
			}
			break;
		}
	}


	//==============================
	// コールバック
	//==============================
	void OnPressedFollowing( EX2D_Button button ) {
		// REQ disables every button so a second press cannot start another request; a negative
		// result re-enables them through MAIN, and any other result leaves the scene.
		SetState( STATE.REQ );
		FriendManager.GetInstance().SearchFollowing( 1, delegate( int result ) {
			if( result < 0 ) {
				SetState( STATE.MAIN );
				return;
			}
			FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.FOLLOWING, false );
		});
	}

	void OnPressedFollower( EX2D_Button button ) {
		SetState( STATE.REQ );
		FriendManager.GetInstance().SearchFollower( 1, delegate( int result ) {
			if( result < 0 ) {
				SetState( STATE.MAIN );
				return;
			}
			FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.FOLLOWER, false );
		});
	}

	void OnPressedSearch( EX2D_Button button ) {
		// No request is made here; the state stays REQ while the scene changes.
		SetState( STATE.REQ );
		FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.SEARCH, false );
	}

	void OnPressedMessage( EX2D_Button button ) {
		// An age check runs first, and only when it succeeds is page 1 of message-sendable friends
		// requested; a negative result at either step returns to MAIN.
		SetState( STATE.REQ );

		// 年齢認証
		Game.User.Info.CheckAge(( int _result ) => {
			if( _result < 0 ) {
				SetState( STATE.MAIN );
				return;
			}

			FriendManager.GetInstance().SearchMessageSendFriend( 1, delegate( int result ) {
				if( result < 0 ) {
					SetState( STATE.MAIN );
					return;
				}
				FriendManager.GetInstance().ChangeScene( FriendManager.SCENE.MESSAGE, false );
			});
		}, true );
	}

	void OnPressedInvite( EX2D_Button button ) {
		// DIALOG keeps all buttons disabled while the invite dialog is open; its close delegate is
		// the only way back to MAIN.
		SetState( STATE.DIALOG );
		GameObject instance				= (GameObject)Instantiate( Resources.Load("Prefabs/Friend/FriendInvoke") );
		instance.transform.parent		= transform;
		instance.transform.localPosition = new Vector3( 0.0f, 0.0f, -410.0f );
		int lendFpDay					= PlayersStatus.GetInstance().EnableInviteReward;
		instance.GetComponent<FriendInvoke>().Open( lendFpDay, delegate {
			SetState( STATE.MAIN );
		});
	}

	void OnPressedFbInvite( EX2D_Button button ) {
		SetState( STATE.DIALOG );
		GameObject instance				= (GameObject)Instantiate( Resources.Load("Prefabs/Friend/FriendFbInvite") );
		instance.transform.parent		= transform;
		instance.transform.localPosition = new Vector3( 0.0f, 0.0f, -410.0f );
		// The Facebook dialog takes a separate reward value from the regular invite, passed in the
		// same way.
		int lendFpDay					= PlayersStatus.GetInstance().enableFacebookInviteReward;
		instance.GetComponent<FriendFbInvite>().Open( lendFpDay, delegate {
			SetState( STATE.MAIN );
		});
	}


	//==============================
	// 自作関数
	//==============================
	/**
	 * ステートチェンジ
	 */
	private void SetState( STATE _state ) {
		// Only MAIN enables buttons; every other state disables all six.
		state		= _state;

		bool enable		= true;
		switch( _state ) {
		case STATE.MAIN:
			break;
		default:
			enable		= false;
			break;
		}
		SetButtonEnable( enable );
	}


	/** ボタンの有効無効化 */
	private void SetButtonEnable( BUTTON_TYPE _button_type, bool _isButtonEnable ) {
		switch( _button_type ) {
		case BUTTON_TYPE.FOLLOWING:
			obj_button_following.GetComponent<EX2D_Button>().ButtonEnable	= _isButtonEnable;
			break;

		case BUTTON_TYPE.FOLLOWER:
			obj_button_follower.GetComponent<EX2D_Button>().ButtonEnable		= _isButtonEnable;
			break;

		case BUTTON_TYPE.SEARCH:
			obj_button_search.GetComponent<EX2D_Button>().ButtonEnable			= _isButtonEnable;
			break;

		case BUTTON_TYPE.MESSAGE:
			obj_button_message.GetComponent<EX2D_Button>().ButtonEnable		= _isButtonEnable;
			break;

		case BUTTON_TYPE.INVITE:
			obj_button_invite.GetComponent<EX2D_Button>().ButtonEnable			= _isButtonEnable;
			break;

		case BUTTON_TYPE.FBINVITE:
			obj_button_fbInvite.GetComponent<EX2D_Button>().ButtonEnable		= _isButtonEnable;
			break;
		}
	}


	/** 全てのボタンを有効無効化 */
	private void SetButtonEnable( bool _isButtonEnable ) {
		// The loop steps through the enum values from FOLLOWING up to MAX, so a new button must be
		// declared before MAX to be included.
		for( BUTTON_TYPE button_type=BUTTON_TYPE.FOLLOWING; button_type<BUTTON_TYPE.MAX; ++button_type ) {
			SetButtonEnable( button_type, _isButtonEnable );
		}
	}
}
