/*
 * Sends the game's status, quiz, battle-log, tutorial, purchase and account requests to the server
 * and returns each answer to a callback supplied by the caller. Each request method follows the
 * same steps. It resets its status field to 0 and stores the callback in a single field. It then
 * has an action send the post data and wraps the action's wait in an IteratorTasks task whose
 * completion handler reports errors. Finally it sets the status to 1 and starts the task on
 * gameObject. The matching recieve method invokes the stored callback at most once, clears it and
 * sets the status to 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class NetworkRequestManager {
    /// <summary>
    /// Sends an event-dungeon battle log through EventDungeonLogSendAction, but writes the same
    /// requestBattleLogSendStatus and battleLogSendDelegate fields as requestBattleLogSendResult.
    /// Whichever of the two starts later replaces the other's callback. The only recieve method
    /// here that invokes battleLogSendDelegate is recieveBattleLogResult.
    /// </summary>
    public void requestEventDungeonLogSendResult (
		bool			questFinished,
		ArrayList		quizLogDataList,
		string			quizResultListStr,
		string			quizTimeListStr,
		int				helperUserId,
		ArrayList		treasureResultDataList,
		BattleLogSendDelegate	_battleLogSendDelegate
	)	{

		// Reset before anything is sent, so a caller polling the status does not see the 2 left
		// from an earlier exchange while this one is being built.
		requestBattleLogSendStatus = 0;
		battleLogSendDelegate	= _battleLogSendDelegate;

		EventDungeonLogSendAction	action	= new EventDungeonLogSendAction();

		action.preparePostData(
			questFinished, quizLogDataList, quizResultListStr, quizTimeListStr,
			helperUserId, treasureResultDataList
			);
		action.request2Server();

		// The task steps through action.WaitForNetworkConnection as an iterator. The OnComplete
		// handler acts only when t.Error is set: it turns the exception into a status code with
		// ExceptionHandler and answers the callback, so the caller is not left waiting. A
		// successful reply is not handled here and is left to the recieve method.
		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestBattleLogSendStatus = ExceptionHandler( t.Error );
				if( battleLogSendDelegate != null ) {
					// On failure every reward and status argument is null and the level list is a
					// new empty ArrayList, so callers must check the code before reading the
					// rewards.
					battleLogSendDelegate( requestBattleLogSendStatus, null, null, null, null, null, new ArrayList() );
					// Cleared after the call so that a later recieveBattleLogResult for the same
					// exchange cannot invoke the callback a second time.
					battleLogSendDelegate	= null;
				}				
			}
		});
	
		// Set before StartCoroutine so that, even if the completion handler fires during the
		// coroutine's first step, its error code replaces 1 rather than the other way round.
		requestBattleLogSendStatus	= 1;	// connecting.
		
		// Nothing after this waits for the reply; the method returns while the request is still in
		// flight.
		gameObject.StartCoroutine( task );		
	}

    /* UserStatus request */

    public void requestUserStatus (
        int                 userId,
        UserStatusDelegate  _userStatusDelegate
    ) {
        // An id of -1 is only logged; the request is still built and sent with -1 as the "i"
        // value.
        if( userId == -1 ) {
            Debug.LogError( "Invalid User ID!!!" );
        }

        requestUserStatusStatus = 0;
        userStatusDelegate = _userStatusDelegate;
       
        DataRequestAction       action  = new DataRequestAction();
        ArrayList               postData    = new ArrayList();

        // The "UserStatus" entry is always 1. Besides the user id, the two notification settings
        // read from PlayersStatus are sent, so each status fetch also carries the player's current
        // notification configuration.
        postData.Add( new PostData( "UserStatus", 1 ) );
        postData.Add( new PostData( "i", userId ) );
        postData.Add( new PostData( "notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE() ) );
        postData.Add( new PostData( "notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL() ) );

        action.preparePostData( postData );
        action.request2Server();

        var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
            if( t.Error != null ) {
                requestUserStatusStatus = ExceptionHandler( t.Error );
                if( userStatusDelegate != null ) {
                    // On failure the callback gets the error code and null data, so callbacks must
                    // check the code before using the status data.
                    userStatusDelegate( requestUserStatusStatus, null );
                    userStatusDelegate = null;
                }
            }
        });

        requestUserStatusStatus = 1;    // connecting...

        gameObject.StartCoroutine( task );        
    }

    /// <summary>
    /// Passes result and data to the callback stored by requestUserStatus, at most once. When the
    /// error path has already cleared the callback, only the status changes.
    /// </summary>
    public void recieveUserStatus( int result, UserStatusData userStatusData ) {
        if( userStatusDelegate != null ) {
            userStatusDelegate( result, userStatusData);
            userStatusDelegate = null;
        }

        // Writing 2 here replaces any error code that ExceptionHandler stored earlier for this
        // request kind.
        requestUserStatusStatus = 2;    // connected...
    }

	// ユーザーのコメント内容を更新する
	public void requestUserCommentUpdate (
		string					comment,
		UserCommentUpdateDelegate	_userCommentUpdateDelegate
	) {
		requestUserCommentUpdateStatus	= 0;
		userCommentUpdateDelegate		= _userCommentUpdateDelegate;

		UpdateUserCommentAction		action		= new UpdateUserCommentAction();
		ArrayList					postData	= new ArrayList();

		// The comment is passed through AbstractNetworkAction.urlEncode before it is stored. The
		// other string fields in this file are added as given.
		postData.Add( new PostData( "comment", AbstractNetworkAction.urlEncode( comment ) ) );
		
		action.preparePostData( postData );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestUserCommentUpdateStatus = ExceptionHandler( t.Error );
				if( userCommentUpdateDelegate != null )	{
					// This callback takes only the status code, so on failure the error code is
					// all the caller receives.
					userCommentUpdateDelegate( requestUserCommentUpdateStatus );
					userCommentUpdateDelegate = null;
				}
			}
		});

		requestUserCommentUpdateStatus	= 1;	// connecting...

		gameObject.StartCoroutine( task );
	}

    /// <summary>
    /// Passes the server's result to the stored comment-update callback once, then marks the
    /// request as finished.
    /// </summary>
    public void recieveUserCommentUpdate( int result ) {
		if( userCommentUpdateDelegate != null ) {
            userCommentUpdateDelegate( result );
            userCommentUpdateDelegate = null;
        }

		requestUserCommentUpdateStatus	= 2;	// connected...
    }

	//======================================== ========================================

	/* BattleLogSend request */

	public void requestBattleLogSendResult (
		bool					questFinished,
		ArrayList				quizLogDataList,
		string					quizResultListStr,
		string					quizTimeListStr,
		int helperUserId,
		ArrayList				treasureResultDataList,	// 通常クエストではnull、TreasureQuestSceneから呼ぶ場合は値あり
		BattleLogSendDelegate	_battleLogSendDelegate
	)	{

		requestBattleLogSendStatus = 0;
		battleLogSendDelegate	= _battleLogSendDelegate;

		// Same flow as requestEventDungeonLogSendResult apart from the action class; both methods
		// share the same status and callback fields.
		BattleLogSendAction	action	= new BattleLogSendAction();

		action.preparePostData(
			questFinished, quizLogDataList, quizResultListStr, quizTimeListStr,
			helperUserId, treasureResultDataList
			);
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestBattleLogSendStatus = ExceptionHandler( t.Error );
				if( battleLogSendDelegate != null ) {
					// The level list is an empty ArrayList rather than null, so a caller can
					// iterate it on failure while the five other data arguments are null.
					battleLogSendDelegate( requestBattleLogSendStatus, null, null, null, null, null, new ArrayList() );
					battleLogSendDelegate	= null;
				}				
			}
		});
	
		requestBattleLogSendStatus	= 1;	// connecting.
		
		gameObject.StartCoroutine( task );		
	}

	/// <summary>
	/// Hands all seven values to whichever battle-log callback is stored, whether it came from
	/// requestBattleLogSendResult or requestEventDungeonLogSendResult.
	/// </summary>
	public void recieveBattleLogResult(
		int			result,
		RewardData	questRewardData,
		RewardData	stageRewardData,
		RewardData	worldRewardData,
		RewardData	treasureRewardData,		// TreasureQuestSceneから呼んだ場合は宝箱報酬情報が入る
		UserStatusData	userStatuasData,

		ArrayList	levelDataList	// Additional.
	)	{

		if( battleLogSendDelegate != null ){
			battleLogSendDelegate(	result,
						questRewardData,
						stageRewardData,
						worldRewardData,
						treasureRewardData,
						userStatuasData,
						levelDataList
						);
			battleLogSendDelegate	= null;
		}

		// Marks the shared battle-log status complete for both request methods that use it.
		requestBattleLogSendStatus	= 2; // connected.
	}

	//======================================== ========================================

	/* AdditionalQuiz request */

	public void requestAdditionalQuiz (
		int						questId,
		ArrayList				quizLogDataList,
		AdditionalQuizDelegate	_additionalQuizDelegate
	)	{
		requestAdditionalQuizStatus	= 0;
		additionalQuizDelegate	= _additionalQuizDelegate;

		AdditionalQuizAction	action	= new AdditionalQuizAction();

		// Only questId and quizLogDataList are passed; the action builds the post fields itself,
		// so no PostData list appears here.
		action.preparePostData( questId, quizLogDataList );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestAdditionalQuizStatus = ExceptionHandler( t.Error );
				if( additionalQuizDelegate != null )	{
					// An empty list rather than null is passed on failure, so the callback can
					// treat the quiz list uniformly and must rely on the status code to detect the
					// error.
					additionalQuizDelegate( requestAdditionalQuizStatus, new ArrayList() );
					additionalQuizDelegate	= null;
				}
			}
		});
	
		requestAdditionalQuizStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );

		
	}

	/// <summary>
	/// Passes the additional quiz list to the stored callback once and marks the request complete.
	/// </summary>
	public void recieveAdditionalQuiz(
		int				result,
		ArrayList		quizDataList
	)	{
	
		if( additionalQuizDelegate != null ){
			additionalQuizDelegate(
						result,
						quizDataList
						);
			additionalQuizDelegate	= null;
		}

		requestAdditionalQuizStatus	= 2;	// connected.
	}

	//======================================== ========================================

	/* GoodGenreQuizQuiz request */

	public void requestGoodGenreQuiz (
		int						questId,
		ArrayList				quizLogDataList,
		GoodGenreQuizDelegate	_goodGenreQuizDelegate
	)	{
		requestGoodGenreQuizStatus	= 0;
		goodGenreQuizDelegate	= _goodGenreQuizDelegate;

		// Uses its own status and callback fields, so it can be in flight alongside
		// requestAdditionalQuiz even though both take the same arguments.
		GoodGenreQuizQuizAction	action	= new GoodGenreQuizQuizAction();

		action.preparePostData( questId, quizLogDataList );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestGoodGenreQuizStatus = ExceptionHandler( t.Error );
				if( goodGenreQuizDelegate != null )	{
					// On failure, as with the additional quiz, the callback gets an empty list.
					goodGenreQuizDelegate( requestGoodGenreQuizStatus, new ArrayList() );
					goodGenreQuizDelegate	= null;
				}
			}
		});
	
		requestGoodGenreQuizStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );

		
	}

	/// <summary>
	/// Delivers the genre quiz list to the callback stored by requestGoodGenreQuiz, at most once.
	/// </summary>
	public void recieveGoodGenreQuiz(
		int				result,
		ArrayList		quizDataList
	)	{
	
		if( goodGenreQuizDelegate != null ){
			goodGenreQuizDelegate(
						result,
						quizDataList
						);
			goodGenreQuizDelegate	= null;
		}

		requestGoodGenreQuizStatus	= 2;	// connected.
	}

	//======================================== ========================================

	/* StampGet request */

	public void requestStampGet (
		StampGetDelegate	_stampGetDelegate
	)	{
		requestStampGetStatus	= 0;
		stampGetDelegate	= _stampGetDelegate;

		StampGetAction	action	= new StampGetAction();

		// No post data is prepared; request2Server is called directly on a new action.
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestStampGetStatus = ExceptionHandler( t.Error );
				if( stampGetDelegate != null )	{
					// On failure, order, day and go-around are all 0 and both lists are empty, so
					// callers must read the status code to tell these placeholder values from real
					// ones.
					stampGetDelegate( requestStampGetStatus, 0, 0, new ArrayList(), new ArrayList(), 0);
					stampGetDelegate	= null;
				}
			}
		});
	
		requestStampGetStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Forwards the six stamp values unchanged to the stored callback, then clears it and sets the
	/// status to 2.
	/// </summary>
	public void recieveStampGet(
		int				result,
		int				stampOrder,
		int				stampDay,
		ArrayList		stampPresentDataList,
		ArrayList		stampItemListDataList,
		int				stampGoAround
	)	{
	
		if( stampGetDelegate != null ){
			stampGetDelegate(
						result,
						stampOrder,
						stampDay,
						stampPresentDataList,
						stampItemListDataList,
						stampGoAround
						);
			stampGetDelegate	= null;
		}

		requestStampGetStatus	= 2;	// connected.
	}

	//======================================== ========================================

	public void requestLoginQuizData( Action<int, LoginQuizData> act )
	{
		requestLoginQuizDataStatus	= 0;
		// The callback here is a plain Action<int, LoginQuizData> held in onRecieveLoginQuizData,
		// not a named delegate type.
		onRecieveLoginQuizData      = act;
		
		LoginQuizDataAction		action		= new LoginQuizDataAction();

		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestLoginQuizDataStatus	= ExceptionHandler( t.Error );
				if( onRecieveLoginQuizData != null )	{
					// A new LoginQuizData rather than null is passed on failure, so the callback
					// can read its members without a null check but must check the code.
					onRecieveLoginQuizData( requestLoginQuizDataStatus, new LoginQuizData() );
					onRecieveLoginQuizData = null;
				}
			}
		});
	
		requestLoginQuizDataStatus	= 1;	// connecting.
		
		gameObject.StartCoroutine( task );
	}
	
	/// <summary>
	/// Hands the login quiz data to the stored Action once, then marks the request complete.
	/// </summary>
	public void recieveLoginQuizData(
		int			result,
		LoginQuizData	login_quiz_data
	)	{
		if( onRecieveLoginQuizData != null ){
			onRecieveLoginQuizData(
						result,
						login_quiz_data
						);
			onRecieveLoginQuizData	= null;
		}

		requestLoginQuizDataStatus	= 2;	// connected.
	}

    /* LoginQuiz Texture request */

    public void requestLoginQuizTexture( LoginQuizData currentLoginQuizData_, ImageRequestDelegate imageRequestDelegate_ )
	{
		// Reset before the cache check. On the request path the status stays at 1 until
		// setLoginQuizImage raises it to 2.
		requestLoginQuizImageStatus	= 0;
		
		// LoginQuiz Textureはキャッシュによる処理を利用して取得する
		if( requestImageData(
				currentLoginQuizData_,
				createLoginQuizImageRequest,			// create request method.
				setLoginQuizImage
				, imageRequestDelegate_
				) ){
			// requestImageData returned true, so the image is treated as a request in flight,
			// built by createLoginQuizImageRequest and stored by setLoginQuizImage.
			requestLoginQuizImageStatus	= 1;	// Connecting...
		}
		else	{
			// キャッシュにあった
			requestLoginQuizImageStatus = 2;        // getComplete...
			// On a cache hit the caller's delegate is called immediately with 1, before this
			// method returns, rather than later from a coroutine.
			imageRequestDelegate_(1);
		}
	}
	/// <summary>
	/// Builds the image request used by requestImageData. Null data yields null; otherwise the path
	/// is the folder "loginquiz" and imgName plus ".png", so imgName "q12" becomes "q12.png". The
	/// object must be a LoginQuizData, because any other type makes the as-cast null and the
	/// imgName access throw.
	/// </summary>
	public RequestImageAction createLoginQuizImageRequest( object imgContainingData ) {
    	if( imgContainingData == null )	return null;

        RequestImageAction imageAction          = new RequestImageAction();
        imageAction.setImagePath( "loginquiz", (imgContainingData as LoginQuizData).imgName+".png" );
        // The request is already sent by the time the action is returned to requestImageData.
        imageAction.request2Server();
       
        return imageAction;
    }
	/// <summary>
	/// Stores the texture on the same LoginQuizData object that was passed in, then marks the image
	/// status complete. As in the create method, the object must be a LoginQuizData.
	/// </summary>
	public void setLoginQuizImage( object imgContainingData, Texture2D texture ) {
		(imgContainingData as LoginQuizData).image	= texture;
        requestLoginQuizImageStatus = 2;        // getComplete...
    }

    //======================================== ========================================

    public void requestLoginQuizResultData( Action<int, LoginQuizResultData> act, LoginQuizData.ResultRequestParam requestParam = null )
	{
		requestLoginQuizResultDataStatus	= 0;
		onRecieveLoginQuizResultData      = act;
		
		LoginQuizResultDataAction		action		= new LoginQuizResultDataAction();

		// requestParam defaults to null and is handed directly to request2Server instead of going
		// through preparePostData.
		action.request2Server(requestParam);

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestLoginQuizResultDataStatus	= ExceptionHandler( t.Error );
				if( onRecieveLoginQuizResultData != null )	{
					// A new empty LoginQuizResultData rather than null is passed on failure.
					onRecieveLoginQuizResultData( requestLoginQuizResultDataStatus, new LoginQuizResultData() );
					onRecieveLoginQuizResultData = null;
				}
			}
		});
	
		requestLoginQuizResultDataStatus	= 1;	// connecting.
		
		gameObject.StartCoroutine( task );
	}
	
	/// <summary>
	/// Hands the result data to the stored Action once, then marks the result request complete.
	/// </summary>
	public void recieveLoginQuizResultData(
		int			result,
		LoginQuizResultData	login_quiz_data
	)	{
		if( onRecieveLoginQuizResultData != null ){
			onRecieveLoginQuizResultData(
						result,
						login_quiz_data
						);
			onRecieveLoginQuizResultData	= null;
		}

		requestLoginQuizResultDataStatus	= 2;	// connected.
	}

	/// <summary>
	/// The callback receives the status code, a correct-answer count and a reward list, in that
	/// order.
	/// </summary>
	public void requestLoginQuizReward( Action<int, int, List<LoginQuizRewardData>> _delegate )
	{
		requestLoginQuizRewardStatus	= 0;
		loginQuizRewardDelegate 		= _delegate;
		
		LoginQuizRewardAction action = new LoginQuizRewardAction();

		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestLoginQuizRewardStatus = ExceptionHandler( t.Error );
				if( loginQuizRewardDelegate != null )	{
					// On failure the count is 0 and the reward list is a new empty List, so
					// callers should check the status before treating 0 as a real count.
					loginQuizRewardDelegate( requestLoginQuizRewardStatus, 0, new List<LoginQuizRewardData>() );
					loginQuizRewardDelegate = null;
				}
			}
		});
	
		requestLoginQuizRewardStatus	= 1;	// connecting.
		
		gameObject.StartCoroutine( task );
	}
	
	/// <summary>
	/// Forwards the count and reward list to the stored callback once, then sets the reward status
	/// to 2.
	/// </summary>
	public void receiveLoginQuizReward( int result, int correctCount, List<LoginQuizRewardData> rewardList )
	{
		if( loginQuizRewardDelegate != null ){
			loginQuizRewardDelegate(
						result,
						correctCount,
						rewardList
				);
			loginQuizRewardDelegate	= null;
		}

		requestLoginQuizRewardStatus	= 2;	// connected.
	}

    public void requestNotificationRegistration (
        string                              mainToken,
        string                              registerId,                 // < if empty, unregister.
        string                              clientVer,
        NotificationRegistrationDelegate    _notificationRegistrationDelegate
    ) {
        requestNotificationRegistrationStatus = 0;
        notificationRegistrationDelegate = _notificationRegistrationDelegate;

        NotificationRegistrationAction  action  = new NotificationRegistrationAction();
        ArrayList                       postData    = new ArrayList();

        // The three strings are added as given, in this order, with no encoding step.
        postData.Add( new PostData( "mainToken", mainToken ) );
        postData.Add( new PostData( "registerId", registerId ) );
        postData.Add( new PostData( "clientVer", clientVer ) );

        action.preparePostData( postData );
        action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestNotificationRegistrationStatus = ExceptionHandler( t.Error );
				if( notificationRegistrationDelegate != null )	{
					// The registration callback takes only a status code.
					notificationRegistrationDelegate( requestNotificationRegistrationStatus );
					notificationRegistrationDelegate = null;
				}			
			}
		});
	
		requestNotificationRegistrationStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
    }

    /// <summary>
    /// Unlike its neighbours, this recieve method sets the status to 2 without a trailing comment;
    /// the behaviour is the same.
    /// </summary>
    public void recieveNotificationRegistration( int result ) {

        if( notificationRegistrationDelegate != null ) {
            notificationRegistrationDelegate( result );
            notificationRegistrationDelegate = null;
        }

        requestNotificationRegistrationStatus   = 2;
    }

	/* Follower,Following request */
	
	public void requestFollowerFollowingNum (
		FollowerFollowingNumDelegate	_followerFollowingNumDelegate
	) {
		requestFollowerFollowingNumStatus = 0;
		followerFollowingNumDelegate = _followerFollowingNumDelegate;

		// The action is FriendTotalNumAction, and no post data is prepared before it sends.
		FriendTotalNumAction	action	= new FriendTotalNumAction();

		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestFollowerFollowingNumStatus = ExceptionHandler( t.Error );
				if( followerFollowingNumDelegate != null ) {
					// Null friend data is passed on failure.
					followerFollowingNumDelegate( requestFollowerFollowingNumStatus, null );
					followerFollowingNumDelegate = null;
				}
			}
		});
	
		requestFollowerFollowingNumStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
	}
	
	/// <summary>
	/// Passes the friend totals to the stored callback once and marks the request complete.
	/// </summary>
	public void recieverequestFollowerFollowingNum (
		int				result,
		FriendTotalNumData	friendTotalNumData
	){
		if( followerFollowingNumDelegate != null ) {
		
			followerFollowingNumDelegate(
						result,
						friendTotalNumData
						);
			followerFollowingNumDelegate = null;
		}
		requestFollowerFollowingNumStatus = 2;	// connected.
	}

	/* TutorialStep request */

	// サーバーが保持している、終了したチュートリアルのstepの項目を更新する
	public void storeFinishedTutorialStep ( int step, TutorialStepDelegate _tutorialStepDelegate ) {
		storeFinishedTutorialStepStatus = 0;
		tutorialStepDelegate = _tutorialStepDelegate;

		TutorialStepAction action = new TutorialStepAction();
		ArrayList postData = new ArrayList();

		// The finished step number is sent under the key "t".
		postData.Add( new PostData ("t", step ) );

		action.preparePostData( postData );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				// The status for this request lives in storeFinishedTutorialStepStatus, which
				// follows the same 0/1/2 scheme as the request-named fields.
				storeFinishedTutorialStepStatus = ExceptionHandler( t.Error );
				if( tutorialStepDelegate != null ) {
					tutorialStepDelegate( storeFinishedTutorialStepStatus );
					tutorialStepDelegate = null;
				}
			}
		});
	
		storeFinishedTutorialStepStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Reports the server's result for the stored tutorial step once, then sets the status to 2.
	/// </summary>
	public void recieveStoreFinishedTutorialStep (
		int result		// result
	) {
		if( tutorialStepDelegate != null ) {
			tutorialStepDelegate( result );
			tutorialStepDelegate = null;
		}

		storeFinishedTutorialStepStatus = 2;	// connected.
	}

	/* TutorialChoosingCard request */

	// チュートリアルのカード選択機能（ワールド７以降）で使用するリストを生成する
	public void requestTutorialChoosingCardList (
		TutorialChoosingCardDelegate	_tutorialChoosingCardDelegate
	) {
		requestTutorialChoosingCardStatus = 0;
		tutorialChoosingCardDelegate = _tutorialChoosingCardDelegate;

		GetTutorialChoosingCardsAction action = new GetTutorialChoosingCardsAction();

		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestTutorialChoosingCardStatus = ExceptionHandler( t.Error );
				if( tutorialChoosingCardDelegate != null ) {
					// An empty card list is passed on failure.
					tutorialChoosingCardDelegate( requestTutorialChoosingCardStatus, new ArrayList () );
					tutorialChoosingCardDelegate = null;
				}
			}
		});
	
		requestTutorialChoosingCardStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Delivers the choosable card list to the stored callback once.
	/// </summary>
	public void recieveTutorialChoosingCard (
			int		result,
			ArrayList	userCardDataList
	) {
		if( tutorialChoosingCardDelegate != null ) {
			tutorialChoosingCardDelegate(
					result,
					userCardDataList
					);
			tutorialChoosingCardDelegate = null;
		}

		requestTutorialChoosingCardStatus = 2;	// connected.
	}

	/* TutorialBossEnemy */
	
	// チュートリアルの第三戦目の敵を取得するリクエスト
	public void requestTutorialBossEnemy (
			TutorialBossEnemyDelegate	_tutorialBossEnemyDelegate
	) {
		requestTutorialBossEnemyStatus = 0;
		tutorialBossEnemyDelegate = _tutorialBossEnemyDelegate;


		GetTutorialBossCardsAction action = new GetTutorialBossCardsAction();

		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				requestTutorialBossEnemyStatus = ExceptionHandler( t.Error );
				if( tutorialBossEnemyDelegate != null ) {
					// On failure the card list is empty and the enemy data is null.
					tutorialBossEnemyDelegate( requestTutorialBossEnemyStatus, new ArrayList (), null );
					tutorialBossEnemyDelegate = null;
				}
			}
		});
	
		requestTutorialBossEnemyStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Passes both the card list and the enemy data to the stored callback once, then marks the
	/// request complete.
	/// </summary>
	public void recieveTutorialBossEnemy (
			int		result,
			ArrayList 	userCardDataList,
			BattleEnemyData	battleEnemyData
	) {
		if( tutorialBossEnemyDelegate != null ) {
			tutorialBossEnemyDelegate(
					result,
					userCardDataList,
					battleEnemyData
					);
			tutorialBossEnemyDelegate = null;
		}

		requestTutorialBossEnemyStatus = 2;	// connected.
	}

	/* UsingCrystal request */
	
	public void requestUsingCrystal (
		int				actionType,
		UsingCrystalDelegate	_usingCrystalDelegate
	) {
		usingCrystalDelegateStatus = 0;
		usingCrystalDelegate = _usingCrystalDelegate;
		
		UsingCrystalAction action = new UsingCrystalAction();
		ArrayList postData = new ArrayList();
		
		// actionType is sent under the key "actionId", together with the same two notification
		// settings that requestUserStatus sends.
		postData.Add( new PostData( "actionId", actionType ) );
		postData.Add( new PostData( "notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE() ) );
		postData.Add( new PostData( "notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL() ) );

		action.preparePostData( postData );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				usingCrystalDelegateStatus = ExceptionHandler( t.Error );
				if( usingCrystalDelegate != null ) {
					// Null user status is passed on failure, so callers must check the code before
					// reading it.
					usingCrystalDelegate( usingCrystalDelegateStatus, null );
					usingCrystalDelegate = null;
				}
			}
		});
	
		usingCrystalDelegateStatus	= 1;	// connecting.

		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Hands the updated user status to the stored crystal callback once and sets
	/// usingCrystalDelegateStatus to 2.
	/// </summary>
	public void recieveUsingCrystal (
		int	result,
		UserStatusData	userStatusData
	) {

		if( usingCrystalDelegate != null ){
			usingCrystalDelegate(
							result,
							userStatusData
							);
			usingCrystalDelegate = null;
		}
		usingCrystalDelegateStatus = 2; //connected.

	}

	public void requestCheckPurchase (	/* チェック購入リクエスト */
		string			productId,   // 商品ID
		int				stopperFlag, // 停止フラグ(1ならストッパーを確認)
		int				isAndroid,	 // (暫定)不具合解消の為、GoogleはiOSとassetBundleKindを合わせる
		CheckPurchaseDelegate  _checkPurchaseDelegate
	) {
		checkPurchaseStatus = 0;
		checkPurchaseDelegate = _checkPurchaseDelegate;

		CheckPurchaseAction action = new CheckPurchaseAction();
		ArrayList postData = new ArrayList();

		// The three values are sent as given; stopperFlag and isAndroid go as ints.
		postData.Add( new PostData("productId", productId));
		postData.Add( new PostData("stopperFlag", stopperFlag));
		postData.Add( new PostData("isAndroid", isAndroid) );
		
		action.preparePostData( postData );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				checkPurchaseStatus = ExceptionHandler( t.Error );
				if( checkPurchaseDelegate != null ) {
					// Null AgeLimitData is passed on failure.
					checkPurchaseDelegate( checkPurchaseStatus, null );
					checkPurchaseDelegate = null;
				}
			}
		});
	
		checkPurchaseStatus	= 1;	// connecting.
		
		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Passes the age-limit data from the purchase check to the stored callback once.
	/// </summary>
	public void recieveCheckPurchase (	/* チェック購入レスポンス */
		int result ,
		AgeLimitData ageLimitData
	) {

		if( checkPurchaseDelegate != null ){
			checkPurchaseDelegate(
					result,
					ageLimitData
					);
			checkPurchaseDelegate = null;
		}
		checkPurchaseStatus = 2; //connected.
	}

	public void requestCheckContinue (	/* チェック月額リクエスト*/
		CheckContinueDelegate _checkContinueDelegate
	) {
		checkContinueStatus = 0;
		checkContinueDelegate = _checkContinueDelegate;

		CheckContinueAction action = new CheckContinueAction();

		// No post data is prepared; the request is sent straight from a new action.
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				checkContinueStatus = ExceptionHandler( t.Error );
				if( checkContinueDelegate != null ) {
					// Null user status is passed on failure.
					checkContinueDelegate( checkContinueStatus, null );
					checkContinueDelegate = null;
				}
			}
		});
	
		checkContinueStatus = 1;	// connecting.
		
		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Delivers the user status from the continuation check to the stored callback once, then sets
	/// the status to 2.
	/// </summary>
	public void recieveCheckContinue (	/* チェック月額レスポンス */
		int result,
		UserStatusData userStatusData
	) {

		if( checkContinueDelegate != null ){
			checkContinueDelegate(
					result,
					userStatusData
					);
			checkContinueDelegate = null;
		}
		checkContinueStatus = 2; //connected.
	}

    public void requestSetParentPassword(  /* パスワード変更 */
		string			password,		// パスワード
		string			confirmPassword,	// 確認パスワード
		string			newPassword,	// 新しいパスワード 
		int				parentPassFlag,
		ParentalPasswordDelegate _parentalPasswordDelegate
    ) {
		parentalPasswordStatus = 0;
		parentalPasswordDelegate = _parentalPasswordDelegate;

		ParentalPasswordAction action = new ParentalPasswordAction();
		// action.type is set to 0 here. It is the only action in this file given a type before its
		// post data is prepared.
		action.type = 0;
		ArrayList postData = new ArrayList();

		// The three password strings are added as given, without the urlEncode step used for
		// comments, followed by parentPassFlag as an int.
		postData.Add( new PostData("password", password));
		postData.Add( new PostData("confirmPassword", confirmPassword));
		postData.Add( new PostData("newPassword", newPassword));
		postData.Add( new PostData("parentPassFlag", parentPassFlag));
		
		action.preparePostData( postData );
		action.request2Server();

		var task = new IteratorTasks.Task<WWW>( action.WaitForNetworkConnection ).OnComplete( t => {
			if( t.Error != null ) {
				parentalPasswordStatus = ExceptionHandler( t.Error );
				if( parentalPasswordDelegate != null ) {
					// Null user status is passed on failure.
					parentalPasswordDelegate( parentalPasswordStatus, null );
					parentalPasswordDelegate = null;
				}
			}
		});
	
		parentalPasswordStatus	= 1;	// connecting.
		
		gameObject.StartCoroutine( task );
    }
    
	/// <summary>
	/// This is the recieve counterpart of requestSetParentPassword. It clears
	/// parentalPasswordDelegate after one call and sets parentalPasswordStatus to 2.
	/// </summary>
	public void recieveParentalPassword (	/* パスワード変更 */
		int	result,
		UserStatusData	userStatusData
	) {

		if( parentalPasswordDelegate != null ){
			parentalPasswordDelegate(
							result,
							userStatusData
							);
			parentalPasswordDelegate = null;
		}
		parentalPasswordStatus = 2; //connected.
	}
}
