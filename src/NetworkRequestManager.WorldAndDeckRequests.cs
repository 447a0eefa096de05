/*
 * Sends the game's world, quest, deck, card-tag and picture-book requests to the server and passes
 * each result back through a callback. Each request method stores its caller's delegate in a
 * per-request field, fills an ArrayList of PostData, calls request2Server on an action object, and
 * starts a coroutine that waits on WaitForNetworkConnection. The matching status field goes 0
 * while the request is built, 1 once it is in flight, and 2 when the matching receive method runs.
 * On a network error the status becomes ExceptionHandler's result, and the pending delegate gets
 * empty or null data. Every delegate field holds one callback and is cleared after its single use,
 * so a second request of the same kind replaces the first's callback if it comes before the reply.
 * Image requests hand the loading work to BattleDataManager or requestImageData and only track
 * status here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public partial class NetworkRequestManager
{
	//Google会員登録パスワード登録
	public void setPasswordGoogleAccount(string CurrentPaswword, string Password, string Password2, SetPasswordGoogleAccountDelegate _setPasswordGoogleAccountDelegate) {
		// Status 0 marks the request as being prepared. The delegate is kept in a field so that
		// both the error path below and receiveSetPasswordGoogleAccount can reach it.
		setPasswordGoogleAccountStatus = 0;
		setPasswordGoogleAccountDelegate = _setPasswordGoogleAccountDelegate;

		GoogleAccountSetPasswordAction googleAccountSetPasswordAction = new GoogleAccountSetPasswordAction ();
		ArrayList postDataList = new ArrayList ();
		// Each user-supplied string is URL-encoded with AbstractNetworkAction.urlEncode before it
		// goes into the post list.
		postDataList.Add(new PostData ("currentPassword", AbstractNetworkAction.urlEncode(CurrentPaswword)));
		postDataList.Add(new PostData ("newPassword", AbstractNetworkAction.urlEncode(Password)));
		postDataList.Add(new PostData ("newPasswordConfirm", AbstractNetworkAction.urlEncode(Password2)));
		googleAccountSetPasswordAction.preparePostData (postDataList);
		// The request is dispatched before the task is created; the task only waits on the
		// action's connection.
		googleAccountSetPasswordAction.request2Server ();
		// OnComplete handles only the error case. A successful reply reaches the caller through
		// receiveSetPasswordGoogleAccount instead. The delegate is nulled after the call so that
		// it fires at most once.
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(googleAccountSetPasswordAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				setPasswordGoogleAccountStatus = ExceptionHandler(t.Error);
				if (setPasswordGoogleAccountDelegate != null)
				{
					setPasswordGoogleAccountDelegate(setPasswordGoogleAccountStatus);
					setPasswordGoogleAccountDelegate = null;
				}
			}
		});
		gameObject.StartCoroutine(idle);
		// Status 1 means in flight. It stays 1 until the receive method sets 2 or the error
		// handler overwrites it.
		setPasswordGoogleAccountStatus = 1;		
	}
	//Google会員登録パスワード登録コールバック
	public void receiveSetPasswordGoogleAccount(int result){
		// If no callback is pending, for example because the error path already used it, only the
		// status is updated.
		if (setPasswordGoogleAccountDelegate != null)
		{
			setPasswordGoogleAccountDelegate(result);
			setPasswordGoogleAccountDelegate = null;
		}
		setPasswordGoogleAccountStatus = 2;
	}

	//Google認証共通処理アクセス
	public void googleAuthForIos(string account, string password, string uniqueId, GoogleAuthForIosDelegate _googleAuthForIosDelegate){
		// Same lifecycle as the password request: status 0 while building, 1 once dispatched, 2 in
		// receiveGoogleAuthForIosDelegate.
		googleAuthForIosStatus = 0;
		googleAuthForIosDelegate = _googleAuthForIosDelegate;
		
		GoogleAuthForIosAction googleAuthForIosAction = new GoogleAuthForIosAction ();
		ArrayList postDataList = new ArrayList ();
		postDataList.Add(new PostData ("account", AbstractNetworkAction.urlEncode(account)));
		postDataList.Add(new PostData ("password", AbstractNetworkAction.urlEncode(password)));
		postDataList.Add(new PostData ("uniqueId", AbstractNetworkAction.urlEncode(uniqueId)));
		googleAuthForIosAction.preparePostData (postDataList);
		googleAuthForIosAction.request2Server ();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(googleAuthForIosAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				googleAuthForIosStatus = ExceptionHandler(t.Error);
				if (googleAuthForIosDelegate != null) {
					// On a network error no user data exists, so the callback gets the handler's
					// status and null for AdvancedUserData.
					googleAuthForIosDelegate(googleAuthForIosStatus, null);
					googleAuthForIosDelegate = null;
				}
			}
		});
		gameObject.StartCoroutine (idle);
		googleAuthForIosStatus = 1;
		
	}
	//Google認証共通処理コールバック
	public void receiveGoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData){
		// Passes the server's result code and the parsed user data to the stored callback, then
		// clears the callback so it is not called twice.
		if (googleAuthForIosDelegate != null)
		{
			googleAuthForIosDelegate(result, advancedUserData);
			googleAuthForIosDelegate = null;
		}
		googleAuthForIosStatus = 2;
	}
	
	//N時間毎ワーク更新
	public void requestNewNHash(int userId, NewNHashDelegate _newNHashDelegate) {
		requestNewHashStatus = 0;
		newNHashDelegate = _newNHashDelegate;
		NewNHashAction newNHashAction = new NewNHashAction();
		ArrayList postDataList = new ArrayList();
		// The user id goes in unencoded as an int under key "i", unlike the URL-encoded strings of
		// the Google requests.
		postDataList.Add (new PostData ("i", userId));
		newNHashAction.preparePostData (postDataList);
		newNHashAction.request2Server ();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(newNHashAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestNewHashStatus = ExceptionHandler(t.Error);
				if (newNHashDelegate != null)
				{
					newNHashDelegate(requestNewHashStatus);
					newNHashDelegate = null;
				}
			}
		});
		// Unlike the Google requests, status 1 is set here before the coroutine is started.
		requestNewHashStatus = 1;
		gameObject.StartCoroutine(idle);
		
	}

	//N時間毎ワーク更新コールバック
	public void recieveNewNHash(int status) {
		// Hands the status to the stored callback once, then marks the request done with status 2.
		if (newNHashDelegate != null)
		{
			newNHashDelegate(status);
			newNHashDelegate = null;
		}
		requestNewHashStatus = 2;
	}	
	
	//敵画像
	public void requestEnemyImage (ArrayList battleEnemyDataList, ImageRequestDelegate imageRequestDelegate) {
		requestEnemyImageStatus = 0;
		// BattleDataManager does the image loading. recieveEnemyImage is passed as its completion
		// callback, and that is how the status here reaches 2. The caller's imageRequestDelegate
		// is passed through unchanged.
		EL_Singleton<BattleDataManager>.GetInstance().setBattleEnemyData(battleEnemyDataList, recieveEnemyImage, imageRequestDelegate);
		requestEnemyImageStatus = 1;
	}
	
	/// <summary>
	/// Both arguments are ignored; the method only marks the enemy image request as finished.
	/// </summary>
	public void recieveEnemyImage(int result, int imageSizeType) {
		requestEnemyImageStatus = 2;
	}
	
	//クエスト終了時データリクエスト(Start)
	public void requestQuestStepData(QuestData questData, int userId, int deckNo, string helperVersion, int helperUserId, QuestStepDataDelegate _questStepDataDelegate , bool retry = false) {
		
		requestQuestStepDataStatus = 0;
		questStepDataDelegate = _questStepDataDelegate;
		
		// A fresh request takes a new timestamp and resets the retry count. A retry reuses the
		// stored timestamp and increments the count. Example: first call sends tms=T and rcnt=0,
		// and two retries send tms=T with rcnt=1 and then 2. The server therefore sees one
		// timestamp per logical request.
		if(!retry) {
			// Milliseconds since 1970-01-01, computed from DateTime.Now, which is local time
			// rather than UTC. The value is cast to ulong.
			qsdReqTimeStamp = (ulong)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
			qsdRetryCount = 0;
		}
		else {
			qsdRetryCount ++;
		}
		
		Debug.Log("TimeStamp="+qsdReqTimeStamp+"   retry="+qsdRetryCount+"   "+DateTime.Now);
		
		
		QuestStepAction questStepAction = new QuestStepAction ();
		ArrayList postDataList = new ArrayList();
		postDataList.Add (new PostData ("QuestStep", 1));
		postDataList.Add (new PostData ("i", userId));
		// The deck number goes out one higher than given, so deckNo 0 is sent as deck=1.
		postDataList.Add (new PostData ("deck", deckNo+1));
		postDataList.Add (new PostData ("huver", helperVersion));
		postDataList.Add (new PostData ("huid", helperUserId));
		//リクエスト重複対策
		postDataList.Add (new PostData ("tms", qsdReqTimeStamp.ToString()));
		postDataList.Add (new PostData ("rcnt", qsdRetryCount.ToString()));
		// Takes the quest step id from questData, so questData must not be null.
		postDataList.Add (new PostData ("qsi", questData.id4StepGen));
		// The player's two notification settings from PlayersStatus are sent with every quest step
		// request.
		postDataList.Add (new PostData ("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE() ));
		postDataList.Add (new PostData ("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL() ));
		questStepAction.preparePostData (postDataList) ;
		questStepAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(questStepAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestQuestStepDataStatus = ExceptionHandler(t.Error);
				if (questStepDataDelegate != null)
				{
					// On error the callback gets the handler's status, empty ArrayLists for deck
					// and quiz data, null for the other objects, and false for both helper follow
					// flags.
					questStepDataDelegate(requestQuestStepDataStatus, null, null, new ArrayList(), new ArrayList(), null, null, false, false);
					questStepDataDelegate = null;
				}
			}
		});
		requestQuestStepDataStatus = 1;
		gameObject.StartCoroutine(idle);

	}

	//クエスト終了時データリクエスト(End)
	public void recieveQuestStepData(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower) {
		// Passes all nine parsed values through unchanged to the stored callback, then clears it.
		if (questStepDataDelegate != null)
		{
			questStepDataDelegate(resultu, questStepData, helperLeaderCard, userDeckDataList, quizDataList, userStatusData, helpUserStatusData, isHelperFollow, isHelperFollower);
			questStepDataDelegate = null;
		}
		requestQuestStepDataStatus = 2;
	}
	
	//ワールド情報リクエスト
	public void requestWorldData(int worldId, int userId, WorldDataDelegate _worldDataDelegate) {
		requestWorldDataStatus = 0;
		worldDataDelegate = _worldDataDelegate;

	  	DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		// The key "World" with value 1 selects world data. The area, stage, deck and multi-deck
		// requests use the same DataRequestAction with a different key.
		postDataList.Add(new PostData("World", 1));
		postDataList.Add(new PostData("i", userId));
		postDataList.Add(new PostData("w", worldId));
		dataRequestAction.preparePostData(postDataList);
		dataRequestAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestWorldDataStatus = ExceptionHandler(t.Error);
				if (worldDataDelegate != null)
				{
					// The status field keeps ExceptionHandler's value, but the callback is always
					// given NETWORKREQUESTSTATUS_SYSTEMERROR, whatever that handler returned.
					worldDataDelegate(NETWORKREQUESTSTATUS_SYSTEMERROR, null);
					worldDataDelegate = null;
				}
			}
		});
		requestWorldDataStatus = 1;
		gameObject.StartCoroutine(idle);
		
	}

	/// <summary>
	/// Forwards the result and world list as received, with no null substitution, then marks status
	/// 2.
	/// </summary>
	public void recieveWorldData(int result, ArrayList worldDataList) {
		if (worldDataDelegate != null) {
			worldDataDelegate (result, worldDataList);
			worldDataDelegate = null;
		}
		requestWorldDataStatus = 2;
	}

	//エリアリストデータリクエスト
	public void requestAreaDataList(int worldId, int userId, AreaDataListDelegate _areaDataListDelegate) {
		requestAreaDataListStatus = 0;
		areaDataListDelegate = _areaDataListDelegate;
		
	  	DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("Area", 1));
		postDataList.Add(new PostData("i", userId));
		postDataList.Add(new PostData("w", worldId));
		dataRequestAction.preparePostData(postDataList);
		dataRequestAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestAreaDataListStatus = ExceptionHandler(t.Error);
				if (areaDataListDelegate != null) {
					// On error only personalPresent gets an empty List; the area, dungeon, banner,
					// event and total data are all null.
					areaDataListDelegate(requestAreaDataListStatus, null, null, null, null, new List<PvnEventPresentPersonalData>(), null);
					areaDataListDelegate = null;
				}
			}
		});
		requestAreaDataListStatus = 1;
		gameObject.StartCoroutine(idle);
		
	}

	/// <summary>
	/// Passes all six data values as received to the stored callback, then clears it and sets
	/// status 2.
	/// </summary>
	public void recieveAreaDataList(int result, ArrayList areaDataList, ArrayList dungeonDataList, List<BannerData> bannerDataList, PvnEventPresent pvnEventPresent, List<PvnEventPresentPersonalData> personalPresent, PvnEventPresentTotalData totalPresent) {
		if (areaDataListDelegate != null) {
			areaDataListDelegate(result, areaDataList, dungeonDataList, bannerDataList, pvnEventPresent, personalPresent, totalPresent);
			areaDataListDelegate = null;
		}
		requestAreaDataListStatus = 2;
	}
	
	//ステージ画面リクエスト
	public void requestStageDataList(int worldId, int areaId, int userId, StageDataListDelegate _stageDataListDelegate, CatMessageDataListDelegate _catMessageDataListDelegate, ImageRequestDelegate imageRequestDelegate) {
		requestStageDataListStatus = 0;
		stageDataListDelegate = _stageDataListDelegate;
		// Two callbacks are stored for one request. The cat message callback is cleared only by
		// recieveCatMessageDataList; the error path never clears it.
		catMessageDataListDelegate = _catMessageDataListDelegate;
		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("Stage", 1));
		postDataList.Add(new PostData("i", userId));
		postDataList.Add(new PostData("w", worldId));
		postDataList.Add(new PostData("a", areaId));
		dataRequestAction.preparePostData(postDataList);
		dataRequestAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestStageDataListStatus = ExceptionHandler(t.Error);
				if (stageDataListDelegate != null)
				{
					// On error the stage callback gets an empty ArrayList rather than null.
					stageDataListDelegate(requestStageDataListStatus, new ArrayList());
					stageDataListDelegate = null;
				}
				// On error the caller's image callback is also told the failure status.
				imageRequestDelegate(requestStageDataListStatus);
			}
		});
		requestStageDataListStatus = 1;
		gameObject.StartCoroutine(idle);

		
	}	
	public void recieveStageDataList(int result, ArrayList stageDataList) {
		if (stageDataListDelegate != null) {
			// A null stage list is replaced with an empty ArrayList, so the callback always
			// receives a list it can iterate.
			stageDataListDelegate (result, stageDataList == null ? new ArrayList () : stageDataList);
			stageDataListDelegate = null;
		}
		requestStageDataListStatus = 2;
	}
	public void recieveCatMessageDataList(ArrayList catMessageDataList) {
		if (catMessageDataListDelegate != null) {
			// Same null-to-empty rule as the stage list. No status field is touched for cat
			// messages.
			catMessageDataListDelegate (catMessageDataList == null ? new ArrayList () : catMessageDataList);
			catMessageDataListDelegate = null;
		}
	}
	
	//クエスト画面リクエスト
	public void requestQuestDataList(int stageId, int userId, QuestDataListDelegate _questDataListDelegate) {
		requestQuestDataListStatus = 0;
		questDataListDelegate = _questDataListDelegate;
		QuestAction questAction = new QuestAction();
		// The stage id is both set on the QuestAction and sent as the value of the "Stage" key.
		// The world request, by contrast, sends a flag of 1.
		questAction.stageId = stageId;
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("Stage", stageId));
		postDataList.Add(new PostData("i", userId));
		questAction.preparePostData(postDataList);
		questAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(questAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestQuestDataListStatus = ExceptionHandler(t.Error);
				if (questDataListDelegate != null)
				{
					// On error the quest callback gets an empty ArrayList.
					questDataListDelegate(requestQuestDataListStatus, new ArrayList());
					questDataListDelegate = null;
				}
			}
		});
		requestQuestDataListStatus = 1;
		gameObject.StartCoroutine(idle);

	}	
	public void recieveQuestDataList(int result, ArrayList questDataList) {
		if (questDataListDelegate != null)
		{
			// The quest list is passed through as received, with no null substitution.
			questDataListDelegate(result, questDataList);
			questDataListDelegate = null;
		}
		requestQuestDataListStatus = 2;
	}

	//エリアテクスチャ
	public void requestAreaTexture(AreaData currentAreaData, ImageRequestDelegate imageRequestDelegate) {
		requestAreaTextureListStatus = 0;
		// requestImageData drives the load. createAreaBgImageRequest builds and sends the image
		// action, and setAreaBgImage receives the texture. Status 2 is set there, not in this
		// method.
		requestImageData(currentAreaData, createAreaBgImageRequest, setAreaBgImage, imageRequestDelegate);
		requestAreaTextureListStatus = 1;
	}
	
	public RequestImageAction createAreaBgImageRequest(object imgContainingData) {
		RequestImageAction requestImageAction = new RequestImageAction();
		// Requests the image named by the area's imgName from the "area" path. The argument must
		// be an AreaData or the cast throws.
		requestImageAction.setImagePath("area", ((AreaData)imgContainingData).imgName);
		requestImageAction.request2Server();
		return requestImageAction;
	}
	
	public void setAreaBgImage(object imgContainingData, Texture2D texture) {
		((AreaData)imgContainingData).setTexture(texture);	
		requestAreaTextureListStatus = 2;
	}
	
	//ダンジョンテクスチャ
	public void requestDungeonTextureList(QuestData currentQuestData, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0) {
		requestDungeonTextureListStatus = 0;
		// The retry count is passed on to requestDungeonImageData. No code in this method moves
		// the dungeon status to 2.
		requestDungeonImageData(currentQuestData, createDungeonImageRequest, imageRequestDelegate, reqRetryCnt);
		requestDungeonTextureListStatus = 1;
	}
	
	/// <summary>
	/// Builds and sends one image request for the name at index in imgNameArray. The index must lie
	/// inside the array.
	/// </summary>
	public RequestImageAction createDungeonImageRequest(int index, string path, string[] imgNameArray) {
		RequestImageAction requestImageAction = new RequestImageAction();
		requestImageAction.setImagePath(path, imgNameArray[index]);
		requestImageAction.request2Server();
		return requestImageAction;
	}

	//ユーザーデッキデータリクエスト
	public void requestUserDeckData(int userId, UserDeckDataListDelegate _userDeckDataListDelegate) {
		requestUserDeckDataListStatus = 0;
		userDeckDataListDelegate = _userDeckDataListDelegate;
		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		// The key "UserDeck" with value 1 asks for the single-deck list.
		postDataList.Add(new PostData("UserDeck", 1));
		postDataList.Add(new PostData("i", userId));
		dataRequestAction.preparePostData(postDataList);
		dataRequestAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestUserDeckDataListStatus = ExceptionHandler(t.Error);
				if (userDeckDataListDelegate != null)
				{
					// On error the deck callback gets an empty ArrayList.
					userDeckDataListDelegate(requestUserDeckDataListStatus, new ArrayList());
					userDeckDataListDelegate = null;
				}
			}
		});
		requestUserDeckDataListStatus = 1;
		gameObject.StartCoroutine(idle);
	}

	public void recieveUserDeckData(int result, ArrayList userDeckDataList) {
		if (userDeckDataListDelegate != null) {
			// A null deck list reaches the callback as an empty ArrayList.
			userDeckDataListDelegate (result, (userDeckDataList == null ? new ArrayList () : userDeckDataList));
			userDeckDataListDelegate = null;
		}
		requestUserDeckDataListStatus = 2;
	}
	
	//マルチデッキデータリクエスト
	public void requestUserMultiDeckData(int userId, UserMultiDeckDataListDelegate _userMultiDeckDataListDelegate) {
		requestUserMultiDeckDataListStatus = 0;
		userMultiDeckDataListDelegate = _userMultiDeckDataListDelegate;
		DataRequestAction dataRequestAction = new DataRequestAction();
		ArrayList postDataList = new ArrayList();
		// The key "UserDecks", plural, asks for the multi-deck data that recieveUserMultiDeckData
		// unpacks.
		postDataList.Add(new PostData("UserDecks", 1));
		postDataList.Add(new PostData("i", userId));
		dataRequestAction.preparePostData(postDataList);
		dataRequestAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(dataRequestAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestUserMultiDeckDataListStatus = ExceptionHandler(t.Error);
				if (userMultiDeckDataListDelegate != null) {
					// On error the callback gets -1 as the selected deck index and null for the
					// decks.
					userMultiDeckDataListDelegate(requestUserMultiDeckDataListStatus, -1, null);
					userMultiDeckDataListDelegate = null;
				}
			}
		});
		requestUserMultiDeckDataListStatus = 1;
		gameObject.StartCoroutine(idle);
	}	
	
	public void recieveUserMultiDeckData(int result, ArrayList userMultiDeckDataList) {
		if (userMultiDeckDataListDelegate != null) {
			// Element 0 of the list is the one-based selected deck number, and every later element
			// is a UserDeckData[]. With fewer than two elements there are no decks, so the
			// callback gets -1 and null, as on error. The list must not be null because Count is
			// read first.
			if (userMultiDeckDataList.Count < 2) {
				userMultiDeckDataListDelegate(result, -1, null);
			} else {
				// Converts the one-based number to a zero-based index. Example: a list of [2, a,
				// b, c] gives index 1 and three deck arrays.
				int selectedDeckIdx = (int)(userMultiDeckDataList[0]) - 1;
				List<UserDeckData[]> decks = new List<UserDeckData[]> ();
				for(int i = 1; i < userMultiDeckDataList.Count; i++){
					decks.Add((UserDeckData[])userMultiDeckDataList [i]);	
				}
				userMultiDeckDataListDelegate (result, selectedDeckIdx, decks.ToArray());
			}
			userMultiDeckDataListDelegate = null;
		}
		requestUserMultiDeckDataListStatus = 2;
	}	

	//ユーザデッキイメージ小
	public void requestUserDeckImageSmall(ArrayList userDeckDataList, ImageRequestDelegate imageRequestDelegate) {
		requestUserDeckImageSmallStatus = 0;
		// Same pattern as the enemy images: BattleDataManager loads the small images and calls
		// recieveDeckImageSmall to set status 2.
		EL_Singleton<BattleDataManager>.GetInstance().retrieveUserDeckImageSmall(userDeckDataList, recieveDeckImageSmall, imageRequestDelegate);
		requestUserDeckImageSmallStatus = 1;
	}

	public void recieveDeckImageSmall(int result, int imageSizeType) {
		requestUserDeckImageSmallStatus = 2;
	}

	//ユーザデッキイメージ大
	public void requestUserDeckImageBig(ArrayList userDeckDataList, ImageRequestDelegate imageRequestDelegate) {
		requestUserDeckImageBigStatus = 0;
		// Large images follow the same path, with recieveDeckImageBig as the completion callback.
		EL_Singleton<BattleDataManager>.GetInstance().retrieveUserDeckImageBig(userDeckDataList, recieveDeckImageBig, imageRequestDelegate);
		requestUserDeckImageBigStatus = 1;
	}

	public void recieveDeckImageBig(int result, int imageSizeType) {
		requestUserDeckImageBigStatus = 2;
	}
	
	//ユーザデッキ変更リクエスト
	public void requestUserDeckChange(int[] userCardIdArray, int deckNo, UserDeckChangeDelegate _userDeckChangeDelegate, UserDeckChangeErrorDelegate _userDeckChangeErrorDelegate) {
		requestUserDeckChangeStatus = 0;
		// Only the success callback is stored in a field. The error callback goes to the action
		// object and is also captured by the lambda below.
		userDeckChangeDelegate = _userDeckChangeDelegate;

		UserDeckChangeAction userDeckChangeAction = new UserDeckChangeAction();
		userDeckChangeAction.userDeckChangeErrorDelegate = _userDeckChangeErrorDelegate;
		string userCardIdArrayStr = string.Empty;
		// Joins the ids with commas and then removes the trailing comma. Example: [10, 20, 30]
		// becomes "10,20,30". The array needs at least one id, because Substring with length -1
		// throws.
		for(int i = 0; i < userCardIdArray.Length; i++) {
			userCardIdArrayStr += (userCardIdArray[i] + ",");
		}
		userCardIdArrayStr = userCardIdArrayStr.Substring(0, userCardIdArrayStr.Length - 1);
		Debug.Log ("userCardIdArrayStr: " + userCardIdArrayStr);
		ArrayList postDataList = new ArrayList ();
		postDataList.Add (new PostData ("udc", userCardIdArrayStr));
		// Unlike the quest step request, deckNo is sent here without adding 1.
		postDataList.Add (new PostData ("deck", deckNo));
		userDeckChangeAction.preparePostData (postDataList);
		userDeckChangeAction.request2Server ();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(userDeckChangeAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestUserDeckChangeStatus = ExceptionHandler(t.Error);
				if (_userDeckChangeErrorDelegate != null)
				{
					_userDeckChangeErrorDelegate(requestUserDeckChangeStatus);
					// Nulling the captured parameter only stops this lambda from calling the error
					// callback a second time.
					_userDeckChangeErrorDelegate = null;
				}
			}
		});
		requestUserDeckChangeStatus = 1;
		gameObject.StartCoroutine(idle);
	}

	public void recieveUserDeckChange(int status, int[][] decks, int mainDeckNo) {
		if (userDeckChangeDelegate != null) {
			// Passes the updated decks as int id arrays, plus the main deck number, to the stored
			// success callback.
			userDeckChangeDelegate (status, decks, mainDeckNo);
			userDeckChangeDelegate = null;
		}
		requestUserDeckChangeStatus = 2;
	}

	//カードのNEWタグ情報更新リクエスト
	public void requestCardNewTagUpdate(List<int> userCardIdList, List<int> userCardStatusList, CardNewTagUpdateDelegate _cardNewTagUpdateDelegate) {
		requestCardNewTagUpdateStatus = 0;
		cardNewTagUpdateDelegate = _cardNewTagUpdateDelegate;
		CardNewTagUpdateAction cardNewTagUpdateAction = new CardNewTagUpdateAction ();
		ArrayList postDataList = new ArrayList ();
		string userCardIdArrayStr = string.Empty;
		// Same comma join as the deck change, so userCardIdList must be non-null and non-empty.
		for(int i = 0; i < userCardIdList.Count; i++) {
			userCardIdArrayStr += userCardIdList[i] + ",";
		}
		userCardIdArrayStr = userCardIdArrayStr.Substring(0, userCardIdArrayStr.Length - 1);
		postDataList.Add(new PostData("usercardid", userCardIdArrayStr));
		string userCardStatusArrayStr = string.Empty;
		// "protinfo" is sent only when a status list is given. A non-null but empty list would
		// still reach Substring with length -1.
		if (userCardStatusList != null) {
			for (int i = 0; i < userCardStatusList.Count; i++) {
				userCardStatusArrayStr += userCardStatusList [i] + ",";
			}
			userCardStatusArrayStr = userCardStatusArrayStr.Substring(0, userCardStatusArrayStr.Length - 1);
			postDataList.Add(new PostData("protinfo", userCardStatusArrayStr));
		}
		cardNewTagUpdateAction.preparePostData (postDataList);
		cardNewTagUpdateAction.request2Server ();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(cardNewTagUpdateAction.WaitForNetworkConnection).OnComplete((t) => {
			if (t.Error != null) {
				requestCardNewTagUpdateStatus = ExceptionHandler(t.Error);
				if (cardNewTagUpdateDelegate != null)
				{
					// On error the callback gets an empty dictionary instead of null.
					cardNewTagUpdateDelegate(requestCardNewTagUpdateStatus, new Dictionary<string, string>());
					cardNewTagUpdateDelegate = null;
				}
			}
		});
		requestCardNewTagUpdateStatus = 1;
		gameObject.StartCoroutine(idle);
	}
	//カードのNEWタグ情報更新リクエストコールバック
	public void recieveCardNewTagUpdate(int result, Dictionary<string, string> userCardStatusList) {
		if (cardNewTagUpdateDelegate != null) {
			cardNewTagUpdateDelegate (result, userCardStatusList);
			cardNewTagUpdateDelegate = null;
		}
		requestCardNewTagUpdateStatus = 2;
	}
	
	//図鑑リストリクエスト
	public void requestPictBookCardList(Action<int, int, List<PictBookCardData>, List<PictBookRewardData>> _delegate) {
		requestPictBookCardListStatus = 0;
		pictBookCardListDelegate = _delegate;
		
		PictBookCardListAction pictBookCardListAction = new PictBookCardListAction();
		
		// No post data is prepared, so the request carries no parameters from this method.
		pictBookCardListAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(pictBookCardListAction.WaitForNetworkConnection).OnComplete((t) =>
		{
			if (t.Error != null)
			{
				requestPictBookCardListStatus = ExceptionHandler(t.Error);
				if (pictBookCardListDelegate != null)
				{
					// On error the callback gets a count of 0 and empty card and reward lists.
					pictBookCardListDelegate(requestPictBookCardListStatus, 0, new List<PictBookCardData>(), new List<PictBookRewardData>());
					pictBookCardListDelegate = null;
				}
			}
		});
		requestPictBookCardListStatus = 1;
		gameObject.StartCoroutine(idle);
		
	}	
	public void receivePictBookCardList(int result, int count, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
	{
		if (pictBookCardListDelegate != null)
		{
			// The count and both lists are passed through exactly as given.
			pictBookCardListDelegate(result, count, cardList, rewardList);
			pictBookCardListDelegate = null;
		}
		requestPictBookCardListStatus = 2;
	}

	//図鑑報酬リストリクエスト
	public void requestPictBookReward(Action<int, List<PictBookRewardData>> _delegate) {
		requestPictBookRewardStatus = 0;
		pictBookRewardDelegate = _delegate;
		
		PictBookRewardAction pictBookRewardAction = new PictBookRewardAction();
		
		// Like the card list, this request is sent without a post list.
		pictBookRewardAction.request2Server();
		IteratorTasks.Task idle = new IteratorTasks.Task<WWW>(pictBookRewardAction.WaitForNetworkConnection).OnComplete((t) =>
		{
			if (t.Error != null)
			{
				requestPictBookRewardStatus = ExceptionHandler(t.Error);
				if (pictBookRewardDelegate != null)
				{
					// On error the reward callback gets an empty list.
					pictBookRewardDelegate(requestPictBookRewardStatus, new List<PictBookRewardData>());
					pictBookRewardDelegate = null;
				}
			}
		});
		requestPictBookRewardStatus = 1;
		gameObject.StartCoroutine(idle);
		
	}	
	public void receivePictBookReward(int result, List<PictBookRewardData> rewardList)
	{
		if (pictBookRewardDelegate != null)
		{
			// Hands the reward list to the stored callback once, then marks the reward request
			// done.
			pictBookRewardDelegate(result, rewardList);
			pictBookRewardDelegate = null;
		}
		requestPictBookRewardStatus = 2;
	}	
}
