/*
 * Drives the friend screens: it swaps the current screen prefab under this object, optionally
 * behind a master fade, and runs server requests for friend lists, searches, profile details,
 * message lists, greetings and follow add/remove. A request sets `state`, stores the caller's
 * delegate and, for lists, the wanted page in `page_temp`. The network callback then fills
 * `friend_info` or `message_info` and fetches leader-card images before calling that delegate. The
 * list searches start only when `state` is NONE; the other requests set `state` without that
 * check. Follow results call their delegate only after the player closes a dialog.
 */
using UnityEngine;
using System.Collections;

// フレンド管理

public class FriendManager : EL_Singleton<FriendManager>
{
	/// <summary>
	/// Result codes compared with server results below. ERROR_USER_NOT_FOUND and ERROR_FOLLOWING
	/// share -1, so the follow callback reads -1 as the follow-limit case while the search and
	/// message callbacks read it as an empty result that still updates the list.
	/// </summary>
	public const int ERROR_USER_NOT_FOUND = -1;
	public const int ERROR_FOLLOWING = -1;
	public const int ERROR_FOLLOWER = -2;
	public const int ERROR_ALREADY = -3;
	public const int ERROR_MYSELF = -4;
	/// <summary>
	/// Also produced locally: the greeting and follow requests pass this code straight to their
	/// completion handlers, with no server call, when the target is flagged as banned.
	/// </summary>
	public const int ERROR_BAN = -101;


	/////////////
	// 外部公開用構造体

	public class FriendInfo
	{
		/// <summary>
		/// Holds FriendData items from the last finished search; a null list from the server is
		/// stored as an empty ArrayList, so this is non-null once a search has completed.
		/// </summary>
		public ArrayList	data_list;		// フレンドデータ			
		/// <summary>
		/// Textures fetched for the leader-card image paths built from data_list; null when the
		/// list was empty. The previous array is destroyed before being replaced.
		/// </summary>
		public Texture2D[]	texture_array;	// テクスチャ
		/// <summary>
		/// 1-based page shown, copied from page_temp only when a search finishes.
		/// </summary>
		public int			page_now = 1;	// 表示中のページ
		/// <summary>
		/// Clamped to at least 1, so a server page count of 0 still yields one page.
		/// </summary>
		public int			page_max = 1;	// 表示中の最大ページ
	}

	/// <summary>
	/// Same layout as FriendInfo, but filled by RequestListMessage with FriendMessageData items for
	/// the friend in detail_friend_data.
	/// </summary>
	public class MessageInfo
	{
		public ArrayList	data_list;		// メッセージデータ			
		public Texture2D[]	texture_array;	// テクスチャ
		public int			page_now = 1;	// 表示中のページ
		public int			page_max = 1;	// 表示中の最大ページ
	}


	/////////////
	// 定義

	// シーン番号
	public enum SCENE
	{
		/// <summary>
		/// ChangeScene_Impl resets next_scene to this after loading; NONE and MENU both fall
		/// through to the menu prefab.
		/// </summary>
		NONE,			// 初期値（無効値） 
		MENU,			// フレンドリスト選択画面
		FOLLOWING,		// フォロー
		FOLLOWER,		// フォロワー
		SEARCH,			// フレンド検索
		MESSAGE,		// フレンドメッセージリスト
		MESSAGE_VIEW,	// フレンドメッセージ中
		/// <summary>
		/// INVITE loads the same FriendSearch prefab as SEARCH.
		/// </summary>
		INVITE,			// フレンド招待
	};

	// 進行状況
	public enum STATE
	{
		/// <summary>
		/// The list searches only start in this state, and Update only acts on CHANGE_SCENE_EXEC.
		/// </summary>
		NONE,						// 待機中
		SEARCH,						// フレンド検索中
		PROFILE,					// プロフィール情報取得中
		MESSAGE_GET,				// メッセージ情報取得中
		/// <summary>
		/// Held while the master fade-out runs; the fade's completion callback moves on to
		/// CHANGE_SCENE_EXEC.
		/// </summary>
		CHANGE_SCENE_FADE_OUT,		// シーン遷移実行前フェードアウト中
		CHANGE_SCENE_EXEC,			// シーン遷移実行
		CHEER,						// 挨拶送信中
		FOLLOW,						// フレンド追加中
		FOLLOW_DELETE,				// フレンド削除中
	};



	/////////////
	// メンバ変数

	// シーン制御
	private SCENE			next_scene;				// 次のシーン
	/// <summary>
	/// Instance of the current screen prefab, parented to this object; destroyed and replaced on
	/// every scene change.
	/// </summary>
	private GameObject		scene_obj = null;		// 現在のシーンのオブジェクト
	private STATE			state = STATE.NONE;		// 進行状況

	// 各シーン共通
	private FriendInfo		friend_info = new FriendInfo();		// フレンド情報
	private MessageInfo		message_info = new MessageInfo();		// メッセージ情報
	/// <summary>
	/// Page asked for by the request in flight; it reaches page_now only when results arrive, so a
	/// request that ends in an error dialog leaves the shown page unchanged.
	/// </summary>
	private int				page_temp;							// 要求中のページ番号

	// フレンドプロフィール情報パラメータ
	private FriendData 		detail_friend_data;
	/// <summary>
	/// Together with detail_friend_data, which also supplies the user id for RequestListMessage and
	/// the unread count subtracted when the message view opens, this is handed to
	/// ProfileManager.Open.
	/// </summary>
	private Texture2D		detail_friend_texture;

	// 操作対象のフレンド
	private FriendData		current_friend_data;
	/// <summary>
	/// Name formatted into the follow and unfollow success dialogs. current_friend_data is null for
	/// the overloads taking a bare name and id, so only requests given a FriendData can have
	/// greetingFlag set on success.
	/// </summary>
	private string			friendName;

	// 完了コールバック
	private OnSearchCompleteDelegate				onSearchCompleteDelegate;
	/// <summary>
	/// The search and message-list delegates are cleared right after they fire, so each stored
	/// handler runs once.
	/// </summary>
	private OnListMessageCompleteDelegate			onListMessageCompleteDelegate;
	/// <summary>
	/// The four profile delegates are kept so OnFriendDetailComplete can pass them to
	/// ProfileManager.Open and the greeting and follow callbacks can invoke them; they are not
	/// cleared after use.
	/// </summary>
	private ProfileManager.OnCheerDelegate			onProfileCheerDelegate;
	private ProfileManager.OnFollowOnDelegate		onProfileFollowOnDelegate;
	private ProfileManager.OnFollowOffDelegate		onProfileFollowOffDelegate;
	private ProfileManager.OnCloseCompleteDelegate	onProfileCloseCompleteDelegate;


	//////////////
	// 関数

	// アクセサ
	public FriendInfo GetFriendInfo( )									{ return friend_info; }
	public FriendData GetDetailFriendData( )							{ return detail_friend_data; }
	/// <summary>
	/// RequestListMessage and the MESSAGE_VIEW scene change both read detail_friend_data, so it has
	/// to be set here or by RequestFriendDetail first; a null value there throws
	/// NullReferenceException.
	/// </summary>
	public void SetDetailFriendData( FriendData data )					{ detail_friend_data = data; }
	public Texture2D GetDetailFriendTexture( )							{ return detail_friend_texture; }
	public void SetDetailFriendTexture( Texture2D texture )				{ detail_friend_texture = texture; }
	public MessageInfo GetMessageInfo( )								{ return message_info; }

	// 初期化
	protected override void Initialize()
	{
	}

	// フレンドシーン初期化
	public void Init()
	{
		// フレンドリストから始める
		ChangeScene( SCENE.MENU, true );		// 即時遷移

		 // メニューBGM演奏
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}

	// フレンド
	void Update()
	{
		// Scene swaps happen here, on a later Update, rather than inside ChangeScene or the fade
		// callback that request them.
		switch( state ) {
		case STATE.CHANGE_SCENE_EXEC:
			// Reset to NONE before the swap, so searches started while the new screen is created
			// are not turned away by their NONE check.
			state = STATE.NONE;

			// シーン遷移実行
			ChangeScene_Impl();

			// フェードで暗くなっている場合にはフェードを戻す
			if( EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER) ) {
				// Fades back in only when the master fader reports a fade; an immediate change
				// with no prior fade-out skips this.
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
			}
			break;
		}
	}

	// シーン遷移
	void ChangeScene_Impl()
	{
		// 前シーンオブジェクトの破棄
		UnityEngine.Object.Destroy( scene_obj );

		// 新しいシーンのロード
		scene_obj = (GameObject)Instantiate(Resources.Load( "Prefabs/Friend/" + ( 
			next_scene == SCENE.FOLLOWING	? "FriendFollowing" :	// フォロー中
			next_scene == SCENE.FOLLOWER	? "FriendFollower" :	// フォロワー
			next_scene == SCENE.SEARCH		? "FriendSearch" :		// フレンド検索
			next_scene == SCENE.MESSAGE		? "FriendMessage" :		// メッセージ
			next_scene == SCENE.MESSAGE_VIEW ? "FriendMessageView" :	// メッセージ詳細
			next_scene == SCENE.INVITE ? "FriendSearch" :				// フレンド招待
												"FriendMenu" ) ) );		// ここまで来たらフレンドリストメニュー
		// Any scene not matched in the chain above, including MENU and NONE, loads FriendMenu. The
		// instance is parented to this manager, moved to local z = -1 by Vector3.back and given
		// unit scale.
		scene_obj.transform.parent = gameObject.transform;
		scene_obj.transform.localPosition = Vector3.back;
		scene_obj.transform.localScale = Vector3.one;


		// 次画面毎に何か引継ぎあれば上のシーンロード前後で記述していく。
		switch( next_scene ) {
		// Opening a message view subtracts the friend's unread count from the player's total and
		// refreshes the menu; for example a total of 7 with noReadNum 3 leaves 4.
		// detail_friend_data must be set before this scene is requested.
		case SCENE.MESSAGE_VIEW:
			// 未読分の数値を減らす
			EL_Singleton<PlayersStatus>.GetInstance().MessageTotalNum -= detail_friend_data.noReadNum;
			EL_Singleton<PlayersStatus>.GetInstance().RefreshMenu();
			break;
			
		}


		// 情報破棄
		next_scene = SCENE.NONE;

		// リソースのアンロード
		Resources.UnloadUnusedAssets();
	}

	// シーン遷移関数（画面遷移　飛ぶ前）
	public void ChangeScene( SCENE scene, bool is_immediate = false )
	{
		// Immediate: only records the scene for the next Update. Otherwise the master fade-out
		// starts and the scene is recorded in its completion callback, so state stays
		// CHANGE_SCENE_FADE_OUT until the fade finishes.
		if( is_immediate ) {
			state = STATE.CHANGE_SCENE_EXEC;
			next_scene = scene;
		} else {
			state = STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master( delegate(){
				state = STATE.CHANGE_SCENE_EXEC;
				next_scene = scene;
			} );
		}
	}

	// 状況取得
	public STATE GetState()
	{
		return state;
	}

	// 検索要求-フォロー
	// page ページ番号（1～)
	// handle 完了した時のコールバック
	public void SearchFollowing( int page, OnSearchCompleteDelegate handle )
	{
		// Returns without calling handle unless idle, so a second search, or one started during a
		// scene change or another request, is dropped.
		if( state != STATE.NONE ) return;

		state = STATE.SEARCH;

		onSearchCompleteDelegate = handle;
		page_temp = page;
		// Following and follower lists go straight to OnSearchComplete_Impl with no result-code
		// check; failures arrive through OnSearchError instead. Only these two calls supply friend
		// totals.
		NetworkRequestManager.GetInstance().requestListFollowing(
			page, 
			new NetworkRequestManager.ListFriendDelegate			( OnSearchComplete_Impl ),
			new NetworkRequestManager.ListFriendErrorDelegate	( OnSearchError ) );
		Debug.Log("requestListFollowing");
	}

	// 検索要求-フォロワー
	// page ページ番号（1～)
	// handle 完了した時のコールバック
	public void SearchFollower( int page, OnSearchCompleteDelegate handle )
	{
		if( state != STATE.NONE ) return;

		state = STATE.SEARCH;

		onSearchCompleteDelegate = handle;
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListFollower(
			page, 
			new NetworkRequestManager.ListFriendDelegate			( OnSearchComplete_Impl ),
			new NetworkRequestManager.ListFriendErrorDelegate	( OnSearchError ) );
		Debug.Log("requestListFollower");
	}

	// 検索要求-レベル
	// page ページ番号（1～)
	// level_type　自分のランクを基準にした範囲
	// handle 完了した時のコールバック
	public void SearchByLevel( int page, int level_type, OnSearchCompleteDelegate handle )
	{
		if( state != STATE.NONE ) return;

		state = STATE.SEARCH;

		onSearchCompleteDelegate = handle;
		page_temp = page;
		// Level and name searches get a result code and go through OnSearchComplete, which handles
		// errors; they return no friend totals, so null is passed for those.
		NetworkRequestManager.GetInstance().requestFriendCandidatesByLevel(
			page,
			level_type,
			delegate(
				int result,
				int pageMax,
				ArrayList friendCandidateList )
			{
				OnSearchComplete( result, pageMax, friendCandidateList, null );
			} );
		Debug.Log("requestFriendCandidatesByLevel");
	}
	
	// 検索要求-名前
	// page ページ番号（1～)
	// handle 完了した時のコールバック
	public void SearchByName( int page, string name, OnSearchCompleteDelegate handle )
	{
		if( state != STATE.NONE ) return;

		state = STATE.SEARCH;

		onSearchCompleteDelegate = handle;
		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByName(
			page,
			name,
			delegate(
				int result,
				int pageMax,
				ArrayList friendCandidateList )
			{
				OnSearchComplete( result, pageMax, friendCandidateList, null );
			} );
		Debug.Log("requestFriendCandidatesByName");
	}

	// 検索要求-メッセージ送信済み
	// page ページ番号（1～)
	// handle 完了した時のコールバック
	public void SearchMessageSendFriend( int page, OnSearchCompleteDelegate handle )
	{
		if( state != STATE.NONE ) return;

		state = STATE.SEARCH;

		onSearchCompleteDelegate = handle;
		page_temp = page;
		// This callback receives the list before pageMax; the values are reordered for
		// OnSearchComplete.
		NetworkRequestManager.GetInstance().requestListMessageSendFriend(
			page,
			delegate(
				int result,
				ArrayList friendDataList,
				int pageMax )
			{
				OnSearchComplete( result, pageMax, friendDataList, null );
			} );
		Debug.Log("requestListMessageSendFriend");
	}


	// 各画面での検索完了待ちデリゲート
	public delegate void OnSearchCompleteDelegate( int result );


	// アクセスエラー
	void OnSearchError( int status )
	{
		// Only -50000 is handled here, with the network error dialog reporting
		// ERROR_USER_NOT_FOUND on close. Any other status goes to OnSearchComplete with no list,
		// where -1 becomes an empty list and other negatives get the same dialog.
		if (status == -50000) {
			Debug.LogError("Fatal error:" + status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, delegate(int _result){
				SearchComplete(ERROR_USER_NOT_FOUND);
			});
		}
		else {
			OnSearchComplete( status, 0, null, null );
		}
	}


	// 検索完了
	void OnSearchComplete( int result, int pageMax, ArrayList friendDataList, FriendTotalNumData friendTotalNumData )
	{
		Debug.Log("OnSearchComplete:" + result);
		// -1 falls through as an empty result: the list is replaced and page_now updated. Other
		// negatives show a dialog, keep state at SEARCH until it is closed, and leave friend_info
		// as it was.
		if( result == ERROR_USER_NOT_FOUND ) {
			// ユーザが見つからなかった
		} else if( result < 0 ) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result){
				SearchComplete(ERROR_USER_NOT_FOUND);
			});
			return;
		}

		
		OnSearchComplete_Impl( pageMax, friendDataList, friendTotalNumData );
	}
	void OnSearchComplete_Impl( int pageMax, ArrayList friendDataList, FriendTotalNumData friendTotalNumData )
	{
		// Searches that pass null here leave the stored friend totals as they were.
		if( friendTotalNumData != null ) GameManager.GetInstance().SetFriendTotalNumData( friendTotalNumData );
		// Example: pageMax 0 with a null list gives page_max 1 and an empty data_list, and
		// page_now takes the requested page.
		friend_info.page_max = Mathf.Max( 1, pageMax );
		friend_info.data_list = ( friendDataList != null ) ? friendDataList:( new ArrayList() );
		friend_info.page_now = page_temp;

		// 画像ファイルの取得を行う
		RequestImagesByPath();
	}


	// 画像ファイルの取得
	void RequestImagesByPath( )
	{
		// An empty list skips the image request and completes at once with a null texture array.
		if( friend_info.data_list.Count > 0 ) {
			// 必要な画像パス名を作成する
			string[] pathArray = new string[friend_info.data_list.Count];
			// Each entry is cast to FriendData, so every search feeding this path has to return
			// FriendData items; any other type throws InvalidCastException.
			for( int i = 0; i < pathArray.Length; i++ ) pathArray[i] = Cards.GetImagePath( ((FriendData)friend_info.data_list[i]).leaderCardImg );

			// 画像ファイルの取得を行う
			NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, OnImagesByPathComplete, 0);
		} else {
			// 画像ファイルが必要ない場合は終了
			OnImagesByPathComplete( 1, null );
		}
	}

	// 画像ファイル完了
	void OnImagesByPathComplete( int result, Texture2D[] textureArray )
	{
		// 画像ファイルの差し替え
		Utils.DestroyTexture( ref friend_info.texture_array );
		// Old textures are destroyed and unused assets unloaded before the new array is stored.
		// The result argument is not read, so the search completes with 1 whatever the fetch
		// returned.
		Resources.UnloadUnusedAssets();
		friend_info.texture_array = textureArray;

		// 検索完了
		SearchComplete( 1 );
	}

	/// <summary>
	/// Single exit for searches: state returns to NONE before the stored delegate is called, and
	/// the delegate is cleared afterwards.
	/// </summary>
	void SearchComplete( int result )
	{
		// 検索終了
		state = STATE.NONE;

		// 完了コールバック
		if( onSearchCompleteDelegate != null ) {
			onSearchCompleteDelegate( result );
			onSearchCompleteDelegate = null;
		}
	}




		
	////// プロフィール詳細周り

	// プロフィール情報の取得要求
	public void RequestFriendDetail( FriendData _detail_friend_data, Texture2D _detail_friend_texture, ProfileManager.OnCheerDelegate handle_cheer, ProfileManager.OnFollowOnDelegate handle_follow_on, ProfileManager.OnFollowOffDelegate handle_follow_off, ProfileManager.OnCloseCompleteDelegate handle_close )
	{
		// Unlike the searches, this does not wait for NONE. The delegates are stored now and
		// handed to ProfileManager only after the detail request succeeds.
		state = STATE.PROFILE;

		detail_friend_data = _detail_friend_data;
		detail_friend_texture = _detail_friend_texture;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileCheerDelegate = handle_cheer;
		onProfileFollowOnDelegate = handle_follow_on;
		onProfileFollowOffDelegate = handle_follow_off;
		onProfileCloseCompleteDelegate = handle_close;

		NetworkRequestManager.GetInstance().requestFriendDetail(
			detail_friend_data.userId, 
			new NetworkRequestManager.FriendDetailDelegate( OnFriendDetailComplete ) );
		Debug.Log("requestFriendDetail");
	}

	// プロフィール情報取得完了
	private void OnFriendDetailComplete(
			int						result,
			UserData				userData, 
			UserStatusData			userStatusData, 
			ArrayList				userQuizRecordDataList, 
			UserBattleRecordData	userBattleRecordData,
			int						friendFollowingNum,
			bool					isFollowing,
			bool					isFollower,
			ArrayList				pvnRecordDataList,
			bool              		messagePossibility,
			bool            		greetingFlag,
			int						bestGenreId )
	{
		Debug.Log("OnFriendDetailComplete:" + result);

		// プロフィール取得処理完了
		state = STATE.NONE;

		// On failure no profile window is built; the close delegate runs when the error dialog is
		// dismissed, so the caller still gets its close notification.
		if( result < 0 ) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result){
				if( onProfileCloseCompleteDelegate != null ) onProfileCloseCompleteDelegate();
			});
			return;
		}

		// プロフィールウィンドウ生成
		Instantiate( Resources.Load( "Prefabs/System/Profile" ) );
		// The profile prefab is created first, then opened through the ProfileManager singleton.
		// Messaging is offered only when the server allows it and the player's FriendMask flag is
		// false.
		EL_Singleton<ProfileManager>.GetInstance().Open( 
			detail_friend_data, 
			detail_friend_texture, 
			userData,
			userStatusData,
			userQuizRecordDataList,
			userBattleRecordData,
			friendFollowingNum, 
			isFollowing, 
			isFollower,
			pvnRecordDataList,
			( ( messagePossibility == true ) && ( EL_Singleton<PlayersStatus>.GetInstance().FriendMask == false ) ),
			bestGenreId,
			onProfileCheerDelegate,
			onProfileFollowOnDelegate,
			onProfileFollowOffDelegate,
			onProfileCloseCompleteDelegate );
	}




	////// メッセージ周り

	public delegate void OnListMessageCompleteDelegate( int result );

	// メッセージ一覧の取得要求
	public void RequestListMessage( int page, OnListMessageCompleteDelegate handle )
	{
		// No idle check here; detail_friend_data must already name the friend whose messages are
		// listed, since its userId is read below.
		state = STATE.MESSAGE_GET;

		onListMessageCompleteDelegate = handle;
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListMessage( detail_friend_data.userId, page, new NetworkRequestManager.ListMessageDelegate( OnListMessageComplete ) );
		Debug.Log("requestListMessage");
	}

	// メッセージ一覧取得完了
	private void OnListMessageComplete( int result, ArrayList friendMessageDataList,int pageMax)
	{
		Debug.Log("OnListMessageComplete:" + result);

		// メッセージ取得処理完了
		state = STATE.NONE;

		// -1 is an empty result here. The page is still stored, and a null list becomes an empty
		// ArrayList.
		if( result == ERROR_USER_NOT_FOUND ) {
			// ユーザが見つからなかった
		} else if( result < 0 ) {
			// Other negatives report ERROR_USER_NOT_FOUND to the caller right away, with no
			// dialog, and keep the previous message_info.
			Debug.LogError("Fatal error:" + result);
			if( onListMessageCompleteDelegate != null ) {
				onListMessageCompleteDelegate( ERROR_USER_NOT_FOUND );
				onListMessageCompleteDelegate = null;
			}
			return;
		} 

		message_info.page_max = Mathf.Max( 1, pageMax );
		message_info.data_list = ( friendMessageDataList != null ) ? friendMessageDataList:( new ArrayList() );
		message_info.page_now = page_temp;
		
		// 画像パスの取得
		if( message_info.data_list.Count > 0 ) {
			string[] pathArray = new string[message_info.data_list.Count];
			for( int i = 0; i < pathArray.Length; i++ ) {
				// Each entry is cast to FriendMessageData and contributes its leaderCardImg path,
				// so the texture array follows the message list.
				pathArray[i] = Cards.GetImagePath( ((FriendMessageData)message_info.data_list[i]).leaderCardImg );
			}

			// 画像ファイルの取得を行う
			NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, OnMessageImagesByPathComplete, 0);
		} else {
			// 画像ファイルが必要ない場合は終了
			OnMessageImagesByPathComplete( 1, null );
		}
	}

	// 画像ファイル完了
	void OnMessageImagesByPathComplete( int result, Texture2D[] textureArray )
	{
		// 画像ファイルの差し替え
		Utils.DestroyTexture( ref message_info.texture_array );
		// Same steps as OnImagesByPathComplete but for message_info: textures replaced, the result
		// argument unread, the caller told 1.
		Resources.UnloadUnusedAssets();
		message_info.texture_array = textureArray;

		// 完了コールバック
		if( onListMessageCompleteDelegate != null ) {
			onListMessageCompleteDelegate( 1 );
			onListMessageCompleteDelegate = null;
		}
	}




	////// 挨拶送信

	// 挨拶送信
	public void RequestSendGreeting( FriendData _friend_data, ProfileManager.OnCheerDelegate handle )
	{
		// 処理中
		state = STATE.CHEER;

		// _friend_data is dereferenced at once, so a null argument throws. The object is kept so
		// the success path can set greetingFlag on it.
		current_friend_data = _friend_data;
		friendName = current_friend_data.name;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileCheerDelegate = handle;

		// A banned target skips the server and goes through the same completion path with
		// ERROR_BAN and a pointTotal of 0.
		if( current_friend_data.isBAN() ) {
			OnSendGreetingComplete( ERROR_BAN, 0 );
		} else {
			int[] userIdList = new int[1];
			userIdList[0] = current_friend_data.userId;
			NetworkRequestManager.GetInstance().requestSendGreeting(
				userIdList,
				new NetworkRequestManager.SendGreetingDelegate( OnSendGreetingComplete ) );
			Debug.Log("requestSendGreeting");
		}
	}

	// 挨拶送信
	public void RequestSendGreeting( string name, int userId, bool isBan, ProfileManager.OnCheerDelegate handle )
	{
		// 処理中
		state = STATE.CHEER;

		// No FriendData is kept on this path, so success leaves no greetingFlag to set.
		current_friend_data = null;
		friendName = name;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileCheerDelegate = handle;

		if( isBan ) {
			OnSendGreetingComplete( ERROR_BAN, 0 );
		} else {
			int[] userIdList = new int[1];
			userIdList[0] = userId;
			NetworkRequestManager.GetInstance().requestSendGreeting(
				userIdList,
				new NetworkRequestManager.SendGreetingDelegate( OnSendGreetingComplete ) );
			Debug.Log("requestSendGreeting");
		}
	}

	// 挨拶送信完了
	private void OnSendGreetingComplete(
			int		result,
			int		pointTotal )
	{
		Debug.Log("OnSendGreetingComplete:" + result);
		 // 挨拶送信処理完了
		state = STATE.NONE;

		// Both failure branches show an auto-destroying OK dialog and play the cancel sound. The
		// cheer delegate is then called at once in every case, not when the dialog closes.
		if( result == ERROR_BAN ) {
			// BAN
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_BAN"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
		} else if( result < 0 ) {
			Debug.LogError("Fatal error:" + result);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_CHEER_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
		} else {
			// 挨拶送信済みマーク点灯
			if( current_friend_data != null ) {
				// Set on the caller's FriendData object itself, so any list holding that reference
				// sees the change.
				current_friend_data.greetingFlag = true;
			}
		}

		// 挨拶送信完了
		if( onProfileCheerDelegate != null ) onProfileCheerDelegate( result, pointTotal );
	}



	////// フレンド登録

	// フレンド登録
	public void RequestAddFollowUser( FriendData _friend_data, ProfileManager.OnFollowOnDelegate handle )
	{
		// 処理中
		state = STATE.FOLLOW;

		current_friend_data = _friend_data;
		friendName = current_friend_data.name;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileFollowOnDelegate = handle;

		// Banned targets go through OnAddFollowUserError, so they get the BAN dialog without any
		// request being sent.
		if( current_friend_data.isBAN() ) {
			OnAddFollowUserError( ERROR_BAN );
		} else {
			// The server call takes an ArrayList of ids; a single id is sent here.
			ArrayList userIdList = new ArrayList( 1 );
			userIdList.Add( current_friend_data.userId );
			NetworkRequestManager.GetInstance().requestAddFollowUser(
				userIdList,
				new NetworkRequestManager.AddFollowUserDelegate( OnAddFollowUserComplete ),
				new NetworkRequestManager.AddFollowUserErrorDelegate( OnAddFollowUserError ) );
			Debug.Log("requestAddFollowUser");
		}
	}

	// フレンド登録
	public void RequestAddFollowUser( string name, int userId, bool isBan, ProfileManager.OnFollowOnDelegate handle )
	{
		// 処理中
		state = STATE.FOLLOW;

		current_friend_data = null;
		friendName = name;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileFollowOnDelegate = handle;

		if( isBan ) {
			OnAddFollowUserError( ERROR_BAN );
		} else {
			ArrayList userIdList = new ArrayList( 1 );
			userIdList.Add( userId );
			NetworkRequestManager.GetInstance().requestAddFollowUser(
				userIdList,
				new NetworkRequestManager.AddFollowUserDelegate( OnAddFollowUserComplete ),
				new NetworkRequestManager.AddFollowUserErrorDelegate( OnAddFollowUserError ) );
			Debug.Log("requestAddFollowUser");
		}
	}

	// フレンド登録完了エラー
	private void OnAddFollowUserError( int result )
	{
		// Errors reuse the completion handler with null data, so its null checks skip the status
		// and total updates.
		OnAddFollowUserComplete( result, null, null, null );
	}
		
	// フレンド登録完了
	private void OnAddFollowUserComplete(
			int						result,
			UserStatusData			userStatusData, 
			FriendTotalNumData		friendTotalNumData, 
			ArrayList				friendFollowStatusDataList )
	{
		Debug.Log("OnAddFollowUserComplete:" + result);
		// Player status and friend totals are applied first, for any result, whenever the server
		// sent them.
		if( userStatusData != null ) EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData( userStatusData, true );
		if( friendTotalNumData != null ) EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData( friendTotalNumData );
		
		// Each branch builds a dialog, and state returns to NONE and the follow delegate runs only
		// in the dialog's close callback, so the caller waits until the player dismisses it. -1
		// lands here as the follow-limit case because ERROR_FOLLOWING equals ERROR_USER_NOT_FOUND.
		if( result == ERROR_FOLLOWING ) {
			// フォロー上限エラー
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_FOLLOW_ERROR_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド登録完了
				state = STATE.NONE;
				if( onProfileFollowOnDelegate != null ) onProfileFollowOnDelegate( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
			});
		} else if( result == ERROR_FOLLOWER ) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_FOLLOW_ERROR_OVER"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド登録完了
				state = STATE.NONE;
				if( onProfileFollowOnDelegate != null ) onProfileFollowOnDelegate( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
			});
		} else if( result == ERROR_BAN ) {
			// BAN
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_BAN"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド登録完了
				state = STATE.NONE;
				if( onProfileFollowOnDelegate != null ) onProfileFollowOnDelegate( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
			});
		} else if( result == ERROR_ALREADY || result == ERROR_MYSELF ) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_FOLLOW_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド登録完了
				state = STATE.NONE;
				if( onProfileFollowOnDelegate != null ) onProfileFollowOnDelegate( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
			});
		} else if( result < 0 ) {
			// Negative codes not matched above fall back to the network error dialog, which takes
			// its own close callback.
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result){
				// フレンド登録完了
				state = STATE.NONE;
				if( onProfileFollowOnDelegate != null ) onProfileFollowOnDelegate( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
			});
		} else {
			// フォロー成功
			string message = string.Format( GameString.GetString("FRIEND_FOLLOW_SUCCESS"), friendName );
			// Success formats friendName into the message and plays the Good sound while the
			// dialog is shown.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド登録完了
				state = STATE.NONE;
				if( onProfileFollowOnDelegate != null ) onProfileFollowOnDelegate( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
			});
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good, -1);
		}
	}


	////// フレンド削除

	// フレンド削除
	public void RequestDeleteFollowUser( FriendData _friend_data, ProfileManager.OnFollowOffDelegate handle )
	{
		// 処理中
		state = STATE.FOLLOW;

		// Removal also sets FOLLOW, so GetState reports the same value for adding and removing.
		// This path has no ban check.
		current_friend_data = _friend_data;
		friendName = current_friend_data.name;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileFollowOffDelegate = handle;

		ArrayList userIdList = new ArrayList( 1 );
		userIdList.Add( current_friend_data.userId );
		NetworkRequestManager.GetInstance().requestDeleteFollowUser(
			userIdList,
			new NetworkRequestManager.DeleteFollowUserDelegate( OnDeleteFollowUserComplete ),
			new NetworkRequestManager.DeleteFollowUserErrorDelegate( OnDeleteFollowUserError ) );
		Debug.Log("requestDeleteFollowUser");
	}

	// フレンド削除
	public void RequestDeleteFollowUser( string name, int userId, ProfileManager.OnFollowOffDelegate handle )
	{
		// 処理中
		state = STATE.FOLLOW;

		current_friend_data = null;
		friendName = name;

		// プロフィールマネージャに渡すデリゲートの記録
		onProfileFollowOffDelegate = handle;

		ArrayList userIdList = new ArrayList( 1 );
		userIdList.Add( userId );
		NetworkRequestManager.GetInstance().requestDeleteFollowUser(
			userIdList,
			new NetworkRequestManager.DeleteFollowUserDelegate( OnDeleteFollowUserComplete ),
			new NetworkRequestManager.DeleteFollowUserErrorDelegate( OnDeleteFollowUserError ) );
		Debug.Log("requestDeleteFollowUser");
	}

	// フレンド削除完了エラー
	private void OnDeleteFollowUserError( int result )
	{
		// Same pattern as adding: errors reuse the completion handler with null data.
		OnDeleteFollowUserComplete( result, null, null );
	}
		
	// フレンド削除完了
	private void OnDeleteFollowUserComplete(
			int						result,
			UserStatusData			userStatusData, 
			FriendTotalNumData		friendTotalNumData )
	{
		Debug.Log("OnDeleteFollowUserComplete:" + result);

		if( userStatusData != null ) EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData( userStatusData, true );
		if( friendTotalNumData != null ) EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData( friendTotalNumData );
		
		// Any negative result gets one generic removal error message; as with adding, state and
		// the delegate wait for the dialog to close.
		if( result < 0 ) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_FOLLOW_REMOVE_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド削除完了
				state = STATE.NONE;
				if( onProfileFollowOffDelegate != null ) onProfileFollowOffDelegate( result, userStatusData, friendTotalNumData );
			});
		} else {
			// フォロー削除成功
			string message = string.Format( GameString.GetString("FRIEND_FOLLOW_DELETE_SUCCESS"), friendName );
			// friendName is the name recorded by whichever overload started the request.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				// フレンド削除完了
				state = STATE.NONE;
				if( onProfileFollowOffDelegate != null ) onProfileFollowOffDelegate( result, userStatusData, friendTotalNumData );
			});
		}
	}
}
