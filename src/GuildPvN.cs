/*
 * Shows the PvN entry screen and starts a PvN match from it. Start fills in the rank name, the
 * optional rank-up comment, the action cost and three reward slots from the GameManager's PvN
 * data, then sets up the deck selector. The start button runs a chain of callbacks: a yes/no
 * confirm, local checks, a PvN step request with optional crystal spending and retries, a save of
 * the returned state, requests for deck images and opponent leader thumbnails, and finally a
 * switch to the member scene. The state field blocks a second confirm while the chain runs, and
 * SetState turns both buttons on or off to match.
 */
using UnityEngine;
using System.Collections;

public class GuildPvN : MonoBehaviour {

	public enum STATE {
		NONE, //待機
		REQ,  //リクエスト
		EXIT, //終了状態
	}

	public enum REWARD_TYPE {
		NONE,
		CRYSTAL,
		CARD,
		EXP,
		MATE,
		MONEY,
	}

	[ SerializeField ]
	private SysFontText text_rank = null;

	[ SerializeField ]
	private exSpriteFont text_next_rank = null;

	[ SerializeField ]
	private GameObject text_next_rank_icon_l = null;

	[ SerializeField ]
	private GameObject text_next_rank_icon_r = null;

	[ SerializeField ]
	private SysFontText text_present_1 = null;

	[ SerializeField ]
	private SysFontText text_present_2 = null;

	[ SerializeField ]
	private SysFontText text_present_3 = null;

	[ SerializeField ]
	private exSprite icon_present_1 = null;

	[ SerializeField ]
	private exSprite icon_present_2 = null;

	[ SerializeField ]
	private exSprite icon_present_3 = null;

	[ SerializeField ]
	private exSpriteFont text_cost = null;

	[ SerializeField ]
	private DeckSelector selector = null;

	[ SerializeField ]
	private GameObject obj_button = null;

	[ SerializeField ]
	private GameObject obj_button_back = null;


	public float 	connect_wait_time		= 3f;

	/// <summary>
	/// Tutorial pointer attached to the start button; Start destroys any earlier one before it
	/// makes a new one.
	/// </summary>
	private GameObject finger = null;
	/// <summary>
	/// QuestConfirm goes ahead only in NONE. Paths that cancel or fail without leaving this screen
	/// come back to NONE through OnQuestConfirmComplete.
	/// </summary>
	private STATE	state					= STATE.NONE;
	private float	connect_wait_time_count	= 0.0f;
	


	void Start() {
		PvnData pvn_data = EL_Singleton< GameManager >.GetInstance().GetPvnData(); 

		text_rank.Text = pvn_data.name; 

		string comment = EL_Singleton< GameManager >.GetInstance().GetPvnRankUpComment();
		// A null or empty comment hides the next-rank text together with its two side icons.
		if( comment != null && comment.Length > 0 ) {
			text_next_rank.text  = comment; 
			text_next_rank.Commit();
		}
		else {
			text_next_rank.gameObject.SetActive( false );
			text_next_rank_icon_l.SetActive( false ); 
			text_next_rank_icon_r.SetActive( false ); 
		}

		text_cost.text = string.Format( GameString.GetString( "PVN_COST" ), pvn_data.questDataForPvn.requiredAction );
		text_cost.Commit();



		// The reward list is read at the fixed indices 0 to 2, so the PvN data must carry at least
		// three entries. A null entry is shown as no reward.
		PvnRewardData data_1 = ( PvnRewardData )( pvn_data.pvnRewardList[ 0 ] );
		ApplyRewardData( CheckRewardData( data_1 ), data_1, text_present_1, icon_present_1 );

		PvnRewardData data_2 = ( PvnRewardData )( pvn_data.pvnRewardList[ 1 ] );
		ApplyRewardData( CheckRewardData( data_2 ), data_2, text_present_2, icon_present_2 );
		
		PvnRewardData data_3 = ( PvnRewardData )( pvn_data.pvnRewardList[ 2 ] );
		ApplyRewardData( CheckRewardData( data_3 ), data_3, text_present_3, icon_present_3 );



		// The InitDeck callback is empty; the chosen deck is read later from
		// selector.currentDeckNo.
		selector.InitDeck(() => {
		});



		Consts.TUTORIAL_ID mode = EL_Singleton< PlayersStatus >.GetInstance().GetTutorialId();
		// A pointer finger goes on the start button only during the TOURNAMENT_CLEAR tutorial
		// step.
		if( mode == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR ) {
			Destroy( finger );
			finger = ( GameObject )Instantiate( Resources.Load( "Prefabs/Tutorial/Finger" ) );
			finger.transform.parent 		= obj_button.transform;
			finger.transform.localPosition 	= new Vector3( 0f, 0f, -100f );
		}

		
		//	戦闘開始時からロビーに戻った場合のRecover
		if(EL_Singleton< GameManager >.GetInstance().IsResumeGame()){
			// A resumed game enters the checks directly, without the confirm dialog and without
			// SetState. Only the start button is disabled, by QuestConfirm_Impl.
			QuestConfirm_Impl();
		}
	}

	/// <summary>
	/// Picks one reward kind by a fixed priority: crystal, then a non-empty card list, then exp,
	/// friend points and money, and the first positive one wins. For example, crystal 0, no cards,
	/// exp 50 and money 100 gives EXP, so the money is not shown. Null data or all zeros gives
	/// NONE.
	/// </summary>
	public static REWARD_TYPE CheckRewardData( PvnRewardData pvn_reward_data ) {
		if( pvn_reward_data == null ) {
			return REWARD_TYPE.NONE;
		}

		if( pvn_reward_data.crystal > 0 ) {
			return REWARD_TYPE.CRYSTAL;
		}

		if( pvn_reward_data.cardDataList != null && pvn_reward_data.cardDataList.Count > 0 ) {
			return REWARD_TYPE.CARD;
		}

		if( pvn_reward_data.exp > 0 ) {
			return REWARD_TYPE.EXP;
		}

		if( pvn_reward_data.friendPoint > 0 ) {
			return REWARD_TYPE.MATE;
		}

		if( pvn_reward_data.money > 0 ) {
			return REWARD_TYPE.MONEY;
		}

		return REWARD_TYPE.NONE;
	}

	/// <summary>
	/// Writes one reward slot. The type should come from CheckRewardData on the same data, because
	/// CARD reads cardDataList[0] and the other cases format the field that matches their type. EXP
	/// and NONE hide the icon by disabling its renderer, and no case turns it back on.
	/// </summary>
	public static void ApplyRewardData( REWARD_TYPE type, PvnRewardData pvn_reward_data, SysFontText text, exSprite icon ) {
		switch( type ) {
		case REWARD_TYPE.CRYSTAL:
			text.Text = string.Format( GameString.GetString( "SYS_CRYSTAL_UNION" ), pvn_reward_data.crystal );
			icon.SetSprite( icon.atlas, icon.atlas.GetIndexByName( "present_crystal" ) );
			icon.Commit(); 
			break;
		case REWARD_TYPE.CARD:
			text.Text = ( ( CardData )( pvn_reward_data.cardDataList[ 0 ] ) ).name;
			icon.SetSprite( icon.atlas, icon.atlas.GetIndexByName( "cardurasmall" ) );
			icon.Commit();
			break; 
		case REWARD_TYPE.EXP:
			text.Text = pvn_reward_data.exp.ToString();
			icon.gameObject.renderer.enabled = false; 
			break; 
		case REWARD_TYPE.MATE:
			text.Text = string.Format( GameString.GetString( "SYS_FP_UNION_LONG" ), pvn_reward_data.friendPoint );
			icon.SetSprite( icon.atlas, icon.atlas.GetIndexByName( "present_mate" ) );
			icon.Commit();
			break;
		case REWARD_TYPE.MONEY:
			text.Text = string.Format( GameString.GetString( "SYS_MONEY_UNION" ), pvn_reward_data.money );
			icon.SetSprite( icon.atlas, icon.atlas.GetIndexByName( "present_money" ) );
			icon.Commit();
			break; 
		default:
			text.Text = GameString.GetString( "PVN_REWARD_NONE" ); 
			icon.gameObject.renderer.enabled = false; 
			break; 
		}
	}



	void Update() {
	}



	private void OnPressedTournament() {
		QuestConfirm(); 
	}

	private void OnBackButton( EX2D_Button button ) {
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GUILD_MAIN );
	}
	
	/// <summary>
	/// Returns at once unless idle. Moving to REQ disables both buttons until the chain ends.
	/// </summary>
	private void QuestConfirm() {
		if( state != STATE.NONE ) {
			return;
		}
		
		SetState( STATE.REQ );

		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_START_CONF3" ) );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		// Yes runs the checks; any other result ends the attempt and re-enables the buttons.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
			if( result == (int)DialogManager.RESULT_YES ) {
				QuestConfirm_Impl();
			}
			else {
				//	何もせず閉じる
				OnQuestConfirmComplete();
			}
		});
	}
	
	/// <summary>
	/// Runs the local checks in order: card count over the limit, required action above max
	/// stamina, then the device check result. The first failure shows its dialog and returns
	/// without a request. Only when all of them pass is the PvN step requested with the selected
	/// deck.
	/// </summary>
	private void QuestConfirm_Impl() {
		obj_button.GetComponent< EX2D_Button >().ButtonEnable = false;
		
		PlayersStatus player       = EL_Singleton<PlayersStatus>.GetInstance();
		PvnData       pvn_data     = EL_Singleton< GameManager >.GetInstance().GetPvnData(); 

		//	イージーチートチェック
		Game.Error.Code   ret = Game.Device.Injustice.Check();

		//	カード数オーバーでストーリー開始不可に.
		if (player.UserNowCard > player.UserMaxCard) {
			//	キャンセルSE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			
			//	ダイアログ生成
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_ERROR_CARD_NUM" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			//	コールバック登録
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
				// Yes goes to the card scene; any other answer ends the attempt.
				if (result == (int)DialogManager.RESULT_YES) {
					//	カードADへ飛ばす
					EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
				}
				else {
					OnQuestConfirmComplete();
				}
			} );
		
			return ;
		}
		
		//	必要行動力をチェック
		if (pvn_data.questDataForPvn.requiredAction > player.MaxStamina) {
			//	キャンセルSE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "STAGE_ERROR_MP_MAX" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
				OnQuestConfirmComplete();
			} );
			return ;
		}
		
		// The device check result was taken before the other checks but is acted on only after
		// them, so the card and stamina dialogs come first. A failure here always ends in the
		// FATAL scene.
		if (ret != Game.Error.Code.NONE) {
			EL_Singleton< DialogManager >.GetInstance().InvokeCommonErrorDialog( DialogManager.TYPE_OK, (int)ret, ( int ret_state ) => {
				EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
			});
			return ;
		}

		// The first try passes false as the third argument; the network error retry in
		// OnPvnStepComplete passes true.
		NetworkRequestManager.GetInstance().requestPvnStep( selector.currentDeckNo, OnPvnStepComplete, false );
	}
	
	
	/// <summary>
	/// Two known error codes get their own dialogs, any other negative code gets a retry/cancel
	/// network dialog, and every other value is taken as success.
	/// </summary>
	private void OnPvnStepComplete( int resultu, QuestStepData data, ArrayList _userDeckDataList, ArrayList _quiz, UserStatusData userStatusData ) {
		// Offers to spend crystals and shows the player's current crystal count; the answer goes
		// to OnStaminaDialogComplete.
		if( resultu == (int)NetworkRequestManager.NETWORK_REQ_RESPONSE.ERROR_NO_CRYSTAL ) {
			//	キャンセルSE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			
			//	StepResponse実行
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, string.Format( GameString.GetString( "STAGE_ERROR_MP" ), EL_Singleton<PlayersStatus>.GetInstance().Crystal ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( OnStaminaDialogComplete );
		}
		else if( resultu == (int)NetworkRequestManager.NETWORK_REQ_RESPONSE.ERROR_DECK_COST ) {
			//	キャンセルSE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			
			//	StepResponse実行
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_ERROR_DECK_COST" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
				if( result == (int)DialogManager.RESULT_YES ) {
					//	カードADへ飛ばす
					EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
				}
				else {
					OnQuestConfirmComplete();
				}
			} );
		}
		else if( resultu < 0 ) {
			Debug.LogError("Fatal error:" + resultu);
			// Yes resends the step request with the current deck and this method as its callback,
			// so retries can repeat until success or No.
			EL_Singleton< DialogManager >.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, resultu, ( int _result ) => {
				if (_result == (int)DialogManager.RESULT_NO) {
					OnQuestConfirmComplete();
				}
				else {
					NetworkRequestManager.GetInstance().requestPvnStep( selector.currentDeckNo, OnPvnStepComplete, true );
				}
			} );
		}
		else {
			// On success, stores the returned user status, resets per-run player data, and records
			// the step, decks and quiz list in GameManager. It then switches GameManager to PvN
			// mode before saving.
			PlayersStatus player = EL_Singleton< PlayersStatus >.GetInstance();
			player.SetUserStatusData( userStatusData, true );
			player.SetupLastExpData();
			player.saversIndex = -1; 
			player.quizLog.Clear();                         // クイズログ削除
			player.ResetPvnMySaveData();


			GameManager manager = EL_Singleton< GameManager >.GetInstance();
			manager.SetMainDeckNo				( selector.currentDeckNo );
			manager.SetCurrentQuestStepData		( data );				// ステップ情報記録
			manager.SetUserDeckDataList			( _userDeckDataList );	// ユーザーデッキ記録
			manager.SetCurrentQuizDataList		( _quiz );				// 出題クイズリスト記録
			manager.currentHelper       		= null;                 // ヘルパーの情報初期化
			manager.SetQuestMode				( GameManager.QUEST_MODE.PVN );
			manager.cheatPattern	     		= GameManager.CheatPattern.None; // 不正パターン初期化
			if (EL_Singleton< CheatManager >.GetInstance() != null) {
				EL_Singleton<CheatManager>.GetInstance().SendLogListClear();   
			}


			player.ClearBuffData(); 
			
			//	StepResponse後の状態をセーブ
			player.SaveMultiDeckData();
			// Deck and player status are saved right after the step response is applied, before
			// any image is fetched.
			player.SaveAllPlayerStatus(false);
			// Continues in OnUserDeckImageSmallComplete, which then fetches the opponent
			// thumbnails.
			NetworkRequestManager.GetInstance().requestUserDeckImageSmall( _userDeckDataList, OnUserDeckImageSmallComplete );
		}
	}

	private void OnStaminaDialogComplete( int result ) {
		if( result == (int)DialogManager.RESULT_YES ) {
			NetworkRequestManager.GetInstance().requestUsingCrystal( 3, OnUsingCrystalComplete );
		}
		else {
			OnQuestConfirmComplete();
		}
	}

	private void OnUsingCrystalComplete( int result, UserStatusData userStatusData ) {
		// Not enough crystals: offers the shop, and OnShopDialogComplete ends the attempt either
		// way.
		if( result == (int)NetworkRequestManager.NETWORK_REQ_RESPONSE.ERROR_NO_CRYSTAL ) {
			//	クリスタル不足
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_NO_CRYSTAL" ) ); 
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( OnShopDialogComplete );
		}
		else if( result < 0 ) {
			//	エラー終了
			Debug.LogError("Fatal error:" + result);
			EL_Singleton< DialogManager >.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, ( int _result ) => {
				if (_result == (int)DialogManager.RESULT_NO) {
					OnQuestConfirmComplete();
				}
				else {
					NetworkRequestManager.GetInstance().requestUsingCrystal( 3, OnUsingCrystalComplete );
				}
			} );
		}
		else {
			//	正常終了
			EL_Singleton< PlayersStatus >.GetInstance().SetUserStatusData( userStatusData, true );

			//  回復した旨のダイアログを表示し, 回復 SE を再生
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "STAGE_HEAL_MP" ) ); 
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			// After recovery, the step request is sent again from scratch. The recovery sound
			// plays as this dialog opens, not when it closes.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( int _result ) => {
				//	最初からやり直し
				NetworkRequestManager.GetInstance().requestPvnStep( selector.currentDeckNo, OnPvnStepComplete, false );
			} ); 
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery, -1);
		}
	}

	private void OnShopDialogComplete( int result ) {
		if( result == (int)DialogManager.RESULT_YES ) {
			//	ショップ読み込み
			GameObject obj = ( GameObject )Instantiate( Resources.Load( "Prefabs/Shop/ShopContainer" ) );
			obj.transform.parent = EL_Singleton< GameManager >.GetInstance().GuiManager.transform;
			obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -450.0f );
			EL_Singleton< ShopManager >.GetInstance().Init(null);
		}
		
		OnQuestConfirmComplete();
	}
	
	private void OnQuestConfirmComplete() {
		SetState( STATE.NONE );
	}
	
	
	/// <summary>
	/// A failed deck image request is only logged; the chain carries on to the opponent thumbnails.
	/// </summary>
	private void OnUserDeckImageSmallComplete( int result ) {
		if( result < 0 ) {
			Debug.LogError("OnUserDeckImageSmallComplete:" + result );
		}

		//	カードのサムネイル取得
		ArrayList list = EL_Singleton< GameManager >.GetInstance().GetPvnMatchUserDataList();
		// Paths are built in list order, so texture i belongs to match user i. GuildPvNMember
		// relies on this when it reads texture_array[i - 1].
		string[] pathArray = new string[ list.Count ]; 
		for( int i = 0; i < list.Count; i++ ) {
			PvnMatchUserData data = ( PvnMatchUserData )( list[ i ] ); 
			pathArray[ i ] = Cards.GetImagePath( data.leaderCard.smallImg ); 
		}
		NetworkRequestManager.GetInstance().requestImagesByPath( pathArray, OnPvnMatchUserImageComplete, 0 ); 
	}

	private void OnPvnMatchUserImageComplete( int result, Texture2D[] textureArray ) {
		// Errors and empty results are logged but do not stop the chain; the array is stored as
		// received and the scene still changes.
		if( result < 0 || textureArray == null || textureArray.Length <= 0 ) {
			Debug.LogError("OnPvnMatchUserImageComplete:" + result );
		}

		EL_Singleton< GameManager >.GetInstance().SetPvnMatchUserTexture( textureArray ); 

		//	終了状態にし, 画面遷移
		SetState( STATE.EXIT );
		// EXIT has already disabled both buttons before the guild scene switches to the member
		// list.
		EL_Singleton<GuildManager>.GetInstance().ChangeScene( GuildManager.SCENE.PVN_MEMBER, false );
	}


	/// <summary>
	/// NONE enables both the start button and the back button; REQ and EXIT disable both.
	/// </summary>
	private void SetState( STATE _state ) {
		state = _state;
		switch( state ) {
		case STATE.NONE:
			obj_button		.GetComponent< EX2D_Button >().ButtonEnable = true;
			obj_button_back	.GetComponent< EX2D_Button >().ButtonEnable = true;
			break;
		case STATE.EXIT:
			obj_button		.GetComponent< EX2D_Button >().ButtonEnable = false;
			obj_button_back	.GetComponent< EX2D_Button >().ButtonEnable = false;
			break;
		default:
			obj_button		.GetComponent< EX2D_Button >().ButtonEnable = false;
			obj_button_back	.GetComponent< EX2D_Button >().ButtonEnable = false;
			break;
		}
	}
}
