/*
 * Sends friend, follower, messaging, guild, event-dungeon and player-versus-player quest requests
 * to the server, and hands each answer back through a delegate the caller supplies. Every requestX
 * method sets its status field to 0, stores the caller's delegate, configures a network action and
 * calls request2Server. It then wraps the action's WaitForNetworkConnection in an IteratorTasks
 * task, sets the status to 1 and starts the task as a coroutine. If that task ends with an error,
 * the status becomes the ExceptionHandler code, and the error callback, if still set, is called
 * once with that code and placeholder values. The matching recieveX method passes the server's
 * values to the stored delegate, clears it so it fires at most once, and sets the status to 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using IteratorTasks;

public partial class NetworkRequestManager
{
	//フォロー中リスト
	public void requestListFollowing(int pageNo, ListFriendDelegate _listFollowingDelegate, ListFriendErrorDelegate _listFollowingErrorDelegate)
	{
		// Status codes used throughout this file: 0 while the request is being built, 1 once the
		// coroutine starts, 2 after recieveX delivers, or the ExceptionHandler result after a
		// failed wait.
		requestListFollowingStatus = 0;
		
		// Only the success delegate goes into a field, so a second follow-list request made before
		// the first answers replaces the first caller's delegate. The error delegate stays with
		// this call's action and closure.
		listFollowingDelegate = _listFollowingDelegate;
		ListFollowingAction listFollowingAction = new ListFollowingAction();
		listFollowingAction.pageNo = pageNo;
		
		listFollowingAction.listFriendErrorDelegate = _listFollowingErrorDelegate;
		
		// request2Server is called before the wait task exists; WaitForNetworkConnection is only
		// driven once StartCoroutine runs below.
		listFollowingAction.request2Server();
		
		// OnComplete handles only a non-null t.Error. The success delegate is invoked nowhere in
		// this closure, only in recieveListFollowing.
		IteratorTasks.Task iteratorTask = new Task<WWW>(listFollowingAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestListFollowingStatus = ExceptionHandler(t.Error);
				if(_listFollowingErrorDelegate != null)
				{
					_listFollowingErrorDelegate(requestListFollowingStatus);
					// Nulling the captured parameter means this closure calls the error delegate
					// at most once.
					_listFollowingErrorDelegate = null;
				}
			}
		});
		
		// Set to 1 just before the coroutine starts, so a failure in OnComplete later overwrites
		// it with the handler code.
		requestListFollowingStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Calls and clears the stored delegate, so a second delivery for the same request reaches
	/// nobody. The status still becomes 2 when no delegate is waiting.
	/// </summary>
	public void recieveListFollowing(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		if(listFollowingDelegate != null)
		{
			listFollowingDelegate(maxPage, friendDataList, friendTotalNumData);
			listFollowingDelegate = null;
		}
		
		requestListFollowingStatus = 2;
	}
	
	//フォロワーリスト
	public void requestListFollower(int pageNo, ListFriendDelegate _listFollowerDelegate, ListFriendErrorDelegate _listFollowerErrorDelegate)
	{
		requestListFollowerStatus = 0;
		
		listFollowerDelegate = _listFollowerDelegate;
		// The follower list repeats the following-list flow with its own status, delegate field
		// and action. Only the success delegate field differs.
		ListFollowerAction listFollowerAction = new ListFollowerAction();
		listFollowerAction.pageNo = pageNo;
		
		listFollowerAction.listFriendErrorDelegate = _listFollowerErrorDelegate;
		
		listFollowerAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(listFollowerAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestListFollowerStatus = ExceptionHandler(t.Error);
				if(_listFollowerErrorDelegate != null)
				{
					_listFollowerErrorDelegate(requestListFollowerStatus);
					// Clears the captured error delegate so it fires once per request.
					_listFollowerErrorDelegate = null;
				}
			}
		});
		
		requestListFollowerStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}


	/// <summary>
	/// Invokes and clears listFollowerDelegate; the follower status becomes 2 either way.
	/// </summary>
	public void recieveListFollower(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		if(listFollowerDelegate != null)
		{
			listFollowerDelegate(maxPage, friendDataList, friendTotalNumData);
			listFollowerDelegate = null;
		}
		requestListFollowerStatus = 2;
	}
	
	//フレンド詳細所得
	public void requestFriendDetail(int friendId, FriendDetailDelegate _friendDetailDelegate)
	{
		requestFriendDetailStatus = 0;
		
		friendDetailDelegate = _friendDetailDelegate;
		FriendDetailAction friendDetailAction = new FriendDetailAction();
		
		ArrayList param = new ArrayList();
		// friendId goes into the post data, not onto an action property as pageNo does in the list
		// requests.
		param.Add(new PostData("friendId", friendId));
		
		friendDetailAction.preparePostData(param);
		
		friendDetailAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(friendDetailAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestFriendDetailStatus = ExceptionHandler(t.Error);
				if(friendDetailDelegate != null)
				{
					// The failure call keeps recieveFriendDetail's parameter order. It passes the
					// status code, null objects, empty ArrayLists, 0 for the follow count, false
					// for every flag and -1 for bestGenreId.
					friendDetailDelegate(requestFriendDetailStatus, null, null, new ArrayList(), null, 0, false, false, new ArrayList(), false, false, -1);
					friendDetailDelegate = null;
				}
			}
		});
		
		requestFriendDetailStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}


	/// <summary>
	/// Forwards all twelve values unchanged to the stored delegate, then clears it and marks status
	/// 2.
	/// </summary>
	public void recieveFriendDetail(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, 
									bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId)
	{
		if(friendDetailDelegate != null)
		{
			friendDetailDelegate(result, userData, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, isFollowing,
			                     isFollower, pvnRecordDataList, messagePossibility, greetingFlag, bestGenreId);
			friendDetailDelegate = null;
		}
		requestFriendDetailStatus = 2;
	}

	public void requestFriendCandidatesByLevel(int pageNo, int lvType, FriendCandidateListDelegate _friendCandidateListDelegate)
	{
		requestFriendCandidateByLevelStatus = 0;
		
		// friendCandidateListDelegate is shared with requestFriendCandidatesByName. A level search
		// and a name search in flight together share one callback slot: the later call replaces
		// the delegate, and the first response to arrive consumes it.
		friendCandidateListDelegate = _friendCandidateListDelegate;
		ListFollowingCandidateAction friendCandidatesAction = new ListFollowingCandidateAction();
		
		// requestType 0 is used for the level search, and requestFriendCandidatesByName uses 1.
		// Only this path sets lvType.
		friendCandidatesAction.requestType = 0;
		friendCandidatesAction.pageNo = pageNo;
		friendCandidatesAction.lvType = lvType;
		
		friendCandidatesAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(friendCandidatesAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestFriendCandidateByLevelStatus = ExceptionHandler(t.Error);
				if(friendCandidateListDelegate != null)
				{
					// Failure reports pageMax 0 and an empty candidate list.
					friendCandidateListDelegate(requestFriendCandidateByLevelStatus, 0, new ArrayList());
					friendCandidateListDelegate = null;
				}
			}
		});
		
		requestFriendCandidateByLevelStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Clears the shared candidate delegate but marks only the by-level status 2;
	/// requestFriendCandidateByNameStatus is left as it was.
	/// </summary>
	public void recieveFriendCandidateByLevelList(int result, int pageMax, ArrayList friendCandidateList)
	{
		if(friendCandidateListDelegate != null)
		{
			friendCandidateListDelegate(result, pageMax, friendCandidateList);
			friendCandidateListDelegate = null;
		}
		requestFriendCandidateByLevelStatus = 2;
	}

	public void requestFriendCandidatesByName(int pageNo, string name, FriendCandidateListDelegate _friendCandidateListDelegate)
	{
		requestFriendCandidateByNameStatus = 0;
		
		friendCandidateListDelegate = _friendCandidateListDelegate;
		ListFollowingCandidateAction friendCandidatesAction = new ListFollowingCandidateAction();
		
		// requestType 1 with the name posted as a field, instead of lvType, is the by-name variant
		// of the same action.
		friendCandidatesAction.requestType = 1;
		friendCandidatesAction.pageNo = pageNo;
		
		ArrayList param = new ArrayList();
		param.Add(new PostData("name", name));
		friendCandidatesAction.preparePostData(param);
		
		friendCandidatesAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(friendCandidatesAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestFriendCandidateByNameStatus = ExceptionHandler(t.Error);
				if(friendCandidateListDelegate != null)
				{
					// Writes the by-name status but clears the same shared delegate field as the
					// level search.
					friendCandidateListDelegate(requestFriendCandidateByNameStatus, 0, new ArrayList());
					friendCandidateListDelegate = null;
				}
			}
		});
		
		requestFriendCandidateByNameStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}
	
	/// <summary>
	/// Mirror of recieveFriendCandidateByLevelList. It consumes the shared delegate and sets only
	/// the by-name status to 2.
	/// </summary>
	public void recieveFriendCandidateByNameList(int result, int pageMax, ArrayList friendCandidateList)
	{
		if(friendCandidateListDelegate != null)
		{
			friendCandidateListDelegate(result, pageMax, friendCandidateList);
			friendCandidateListDelegate = null;
		}
		requestFriendCandidateByNameStatus = 2;
	}

	public void requestSendGreeting(int[] friendIdArray, SendGreetingDelegate _sendGreetingDelegate)
	{
		requestSendGreetingStatus = 0;
		
		ArrayList param = new ArrayList();
		// Builds a comma list. For example, {3, 7, 12} yields "3,7,12," and Substring drops the
		// last character, giving "3,7,12".
		string idListStr = string.Empty;
		foreach(int friendId in friendIdArray) {
			idListStr += friendId + ",";
		}
		// friendIdArray must hold at least one id. With an empty array the string stays empty,
		// Length - 1 is -1 and Substring throws ArgumentOutOfRangeException. The status is then
		// left at 0, and the delegate field keeps its previous value because it is assigned only
		// further down.
		idListStr = idListStr.Substring(0, idListStr.Length - 1);
		param.Add(new PostData("friendIdList", idListStr));

		sendGreetingDelegate = _sendGreetingDelegate;
		SendGreetingAction sendGreetingAction = new SendGreetingAction();
		sendGreetingAction.preparePostData(param);

		sendGreetingAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(sendGreetingAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestSendGreetingStatus = ExceptionHandler(t.Error);
				if(sendGreetingDelegate != null)
				{
					// Failure reports pointTotal 0 alongside the status code.
					sendGreetingDelegate(requestSendGreetingStatus, 0);
					sendGreetingDelegate = null;
				}
			}
		});
		
		requestSendGreetingStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}
	
	/// <summary>
	/// Passes the server's pointTotal through with the result, clears the delegate and marks status
	/// 2.
	/// </summary>
	public void recieveSendGreeting(int result, int pointTotal)
	{
		if(sendGreetingDelegate != null)
		{
			sendGreetingDelegate(result, pointTotal);
			sendGreetingDelegate = null;
		}
		
		requestSendGreetingStatus = 2;
	}

	public void requestListMessageSendFriend(int pageNo, ListMessageSendFriendDelegate _listMessageSendFriendDelegate)
	{
		requestListMessageSendFriendStatus = 0;
		
		listMessageSendFriendDelegate = _listMessageSendFriendDelegate;
		ListMessageSendFriendAction listMessageSendFriendAction = new ListMessageSendFriendAction();
		// Here the page number is an action property. requestListMessage instead posts pageNo as a
		// field.
		listMessageSendFriendAction.pageNo = pageNo;

		listMessageSendFriendAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(listMessageSendFriendAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestListMessageSendFriendStatus = ExceptionHandler(t.Error);
				if(listMessageSendFriendDelegate != null)
				{
					// Failure passes an empty friend list and pageMax 0.
					listMessageSendFriendDelegate(requestListMessageSendFriendStatus, new ArrayList(), 0);
					listMessageSendFriendDelegate = null;
				}
			}
		});
		
		requestListMessageSendFriendStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	public void recieveListMessageSendFriend(int result, ArrayList friendDataList, int pageMax)
	{
		if(listMessageSendFriendDelegate != null)
		{
			listMessageSendFriendDelegate(result, friendDataList, pageMax);
			listMessageSendFriendDelegate = null;
		}
		requestListMessageSendFriendStatus = 2;
	}
	
	public void requestSendMessage(int[] friendIdArray, string message, SendMessageDelegate _sendMessageDelegate)
	{
		requestSendMessageStatus = 0;

		// The delegate is stored before the id list is built. An empty friendIdArray then throws
		// at Substring after the field has already been replaced.
		sendMessageDelegate = _sendMessageDelegate;
		string idListStr = string.Empty;
		foreach(int friendId in friendIdArray) {
			idListStr += friendId + ",";
		}
		idListStr = idListStr.Substring(0, idListStr.Length - 1);

		Debug.Log("idListStr: " + idListStr);

		SendMessageAction sendMessageAction = new SendMessageAction();
		ArrayList param = new ArrayList();
		// The same comma-joined ids as in requestSendGreeting, but posted under "friendId" rather
		// than "friendIdList".
		param.Add(new PostData("friendId", idListStr));
		// Only the message text goes through AbstractNetworkAction.urlEncode; the id list is
		// posted as built.
		param.Add(new PostData("message", AbstractNetworkAction.urlEncode(message)));
		sendMessageAction.preparePostData(param);
		sendMessageAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(sendMessageAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestSendMessageStatus = ExceptionHandler(t.Error);
				if(sendMessageDelegate != null)
				{
					// The send-message delegate takes only a status, so failure and success share
					// one signature.
					sendMessageDelegate(requestSendMessageStatus);
					sendMessageDelegate = null;
				}
			}
		});
		
		requestSendMessageStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Delivers the server's result code alone, clears the delegate and sets status 2.
	/// </summary>
	public void recieveSendMessage(int result)
	{
		if(sendMessageDelegate != null)
		{
			sendMessageDelegate(result);
			sendMessageDelegate = null;
		}
		
		requestSendMessageStatus = 2;
	}

	public void requestListMessage(int friendId, int pageNo, ListMessageDelegate _listMessageDelegate)
	{
		requestListMessageStatus = 0;
		
		listMessageDelegate = _listMessageDelegate;
		
		ArrayList param = new ArrayList();
		param.Add(new PostData("pageNo", pageNo));
		// Page size is fixed at 10 here; callers cannot change it.
		param.Add(new PostData("numPerPage", 10));
		param.Add(new PostData("friendId", friendId));
		
		ListMessageAction listMessageAction = new ListMessageAction();
		listMessageAction.preparePostData(param);
		
		listMessageAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(listMessageAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestListMessageStatus = ExceptionHandler(t.Error);
				if(listMessageDelegate != null)
				{
					// Failure passes an empty message list and pageMax 0.
					listMessageDelegate(requestListMessageStatus, new ArrayList(), 0);
					listMessageDelegate = null;
				}
			}
		});
		
		requestListMessageStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Forwards the message list and pageMax, clears the delegate and marks status 2.
	/// </summary>
	public void recieveListMessage(int result, ArrayList friendMessageDataList, int pageMax)
	{
		if(listMessageDelegate != null)
		{
			listMessageDelegate(result, friendMessageDataList, pageMax);
			listMessageDelegate = null;
		}
		requestListMessageStatus = 2;
	}

	//GuildInfo
	public void requestGuildInfo(int areaId, GuildInfoDelegate _guildInfoDelegate)
	{
		requestGuildInfoStatus = 0;
		
		guildInfoDelegate = _guildInfoDelegate;
		GuildInfoAction guildInfoAction = new GuildInfoAction();
		// areaId is set on the action directly; no post data is prepared for this request.
		guildInfoAction.areaId = areaId;
		guildInfoAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(guildInfoAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestGuildInfoStatus = ExceptionHandler(t.Error);
				if(guildInfoDelegate != null)
				{
					// On failure the delegate gets a newly constructed GuildInfoData rather than
					// null.
					guildInfoDelegate(requestGuildInfoStatus, new GuildInfoData());
					guildInfoDelegate = null;
				}
			}
		});
		
		requestGuildInfoStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Hands over the server's GuildInfoData, clears the delegate and sets status 2.
	/// </summary>
	public void recieveGuildInfo(int result, GuildInfoData guildInfo)
	{
		if(guildInfoDelegate != null)
		{
			guildInfoDelegate(result, guildInfo);
			guildInfoDelegate = null;
		}
		
		requestGuildInfoStatus = 2;
	}

	//対人クエスト開始のデータ取得
	public void requestPvnMatchUser(PvnMatchUserDelegate _pvnMatchUserDelegate)
	{
		requestPvnMatchUserStatus = 0;
		
		pvnMatchUserDelegate = _pvnMatchUserDelegate;
		PvnMatchingAction pvnMatchingAction = new PvnMatchingAction();
		// Sent with no parameters; the action goes out exactly as constructed.
		pvnMatchingAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(pvnMatchingAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestPvnMatchUserStatus = ExceptionHandler(t.Error);
				if(pvnMatchUserDelegate != null)
				{
					// Failure passes null for rankUpComment and userStatusData, with an empty
					// match list.
					pvnMatchUserDelegate(requestPvnMatchUserStatus, null, new ArrayList(), null);
					pvnMatchUserDelegate = null;
				}
			}
		});
		
		requestPvnMatchUserStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Forwards the matched users and status data, clears the delegate and sets status 2.
	/// </summary>
	public void recievePvnMatchUser(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData)
	{
		if(pvnMatchUserDelegate != null)
		{
			pvnMatchUserDelegate(result, rankUpComment, matchUserDataList, userStatusData);
			pvnMatchUserDelegate = null;
		}
		
		requestPvnMatchUserStatus = 2;
	}
	
	public void requestPvnStep(int deckNo, PvnStepDelegate _pvnStepDelegate, bool retry=false)
	{
		requestPvnStepStatus = 0;
		pvnStepDelegate = _pvnStepDelegate;
		
		// A fresh step records a new timestamp and resets the retry count. A retry keeps the old
		// timestamp and increments the count. For example, a first call sends rcnt 0 and two
		// retries send rcnt 1 and 2, all with the same tms.
		if(!retry) {
			// Milliseconds since the Unix epoch measured on the local clock (DateTime.Now, not
			// UTC), with the fraction truncated by the ulong cast.
			pvnqReqTimeStamp = (ulong)(DateTime.Now-new DateTime(1970, 1, 1)).TotalMilliseconds;
			pvnqRetryCount = 0;
		}
		else {
			// pvnqReqTimeStamp and pvnqRetryCount are fields, so a retry continues from whatever
			// the last requestPvnStep call left in them.
			pvnqRetryCount ++;
		}
		Debug.Log("[PvnStep] TimeStamp="+pvnqReqTimeStamp+"   retry="+pvnqRetryCount+"   "+DateTime.Now);
		
		PvnStepAction pvnStepAction = new PvnStepAction();
		ArrayList param = new ArrayList(); 
		param.Add(new PostData("tms", pvnqReqTimeStamp.ToString()));
		param.Add(new PostData("rcnt", pvnqRetryCount.ToString()));
		// deckNo is posted one higher than passed: deckNo 0 is sent as deck 1.
		param.Add(new PostData("deck", deckNo + 1));
		// Both notification settings are read from the PlayersStatus singleton at the moment of
		// the request.
		param.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		param.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		pvnStepAction.preparePostData(param);
		pvnStepAction.request2Server();
		
		//IteratorTasksを利用してネットワーク通信中の待ち処理を行ってます
		IteratorTasks.Task iteratorTask = new Task<WWW>(pvnStepAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestPvnStepStatus = ExceptionHandler(t.Error);
				if(pvnStepDelegate != null)
				{
					// Failure passes null step and status data with two empty lists.
					pvnStepDelegate(requestPvnStepStatus, null, new ArrayList(), new ArrayList(), null);
					pvnStepDelegate = null;
				}
			}
		});
		
		requestPvnStepStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}
	
	/// <summary>
	/// resultu is forwarded as the result argument, then the delegate is cleared and the status set
	/// to 2.
	/// </summary>
	public void recievePvnStep(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData)
	{
		if(pvnStepDelegate != null)
		{
			pvnStepDelegate(resultu, questStepData, userDeckDataList, quizDataList, userStatusData);
			pvnStepDelegate = null;
		}
		
		requestPvnStepStatus = 2;
	}
	
	public void requestPvnLogSendResult(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, ArrayList treasureResultDataList, PvnLogSendDelegate _pvnLogSendDelegate)
	{
		requestPvnLogSendStatus = 0;

		pvnLogSendDelegate = _pvnLogSendDelegate;
		PvnLogSendAction pvnLogSendAction = new PvnLogSendAction();
		
		// Unlike most requests here, the action builds its own post data from the finished flag,
		// quiz logs, result and time strings, and treasure results.
		pvnLogSendAction.preparePostData(questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, treasureResultDataList);
		
		pvnLogSendAction.request2Server();

		IteratorTasks.Task iteratorTask = new Task<WWW>(pvnLogSendAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestPvnLogSendStatus = ExceptionHandler(t.Error);
				if(pvnLogSendDelegate != null)
				{
					// Failure passes nulls for the reward, status, user result and event result,
					// and empty lists for the two list arguments.
					pvnLogSendDelegate(requestPvnLogSendStatus, null, null, null, new ArrayList(), new ArrayList(), null);
					pvnLogSendDelegate = null;
				}
			}
		});
		
		requestPvnLogSendStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}
	
	/// <summary>
	/// Forwards all seven values to the log-send delegate, clears it and marks status 2.
	/// </summary>
	public void recievePvnLogResult(int result, RewardData questReward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList pvnMatchUserResultDataList, ArrayList levelDataList, PvnEvResultData evResultData)
	{
		if(pvnLogSendDelegate != null)
		{
			pvnLogSendDelegate(result, questReward, userStatusData, pvnUserResultData, pvnMatchUserResultDataList, levelDataList, evResultData);
			pvnLogSendDelegate = null;
		}
		
		requestPvnLogSendStatus = 2;
	}
	
	public void requestPvnLoseSendResult(bool questFinished, QuestManager.LoseType loseType, ArrayList quizLogDataList, PvnLoseSendDelegate _pvnLoseSendDelegate)
	{
		requestPvnLoseSendStatus = 0;

		pvnLoseSendDelegate = _pvnLoseSendDelegate;
		PvnLoseSendAction pvnLoseSendAction = new PvnLoseSendAction();
		
		// The lose type is passed through to the action's own post-data builder, alongside the
		// quiz logs.
		pvnLoseSendAction.preparePostData(questFinished, loseType, quizLogDataList);
		
		pvnLoseSendAction.request2Server();

		IteratorTasks.Task iteratorTask = new Task<WWW>(pvnLoseSendAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestPvnLoseSendStatus = ExceptionHandler(t.Error);
				if(pvnLoseSendDelegate != null)
				{
					// On failure all four data arguments are null; no empty list is substituted
					// for levelDataList here.
					pvnLoseSendDelegate(requestPvnLoseSendStatus, null, null, null, null);
					pvnLoseSendDelegate = null;
				}
			}
		});
		
		requestPvnLoseSendStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}
	
	/// <summary>
	/// Forwards the lose result, clears the delegate and sets status 2.
	/// </summary>
	public void recievePvnLoseResult(int result, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList levelDataList, PvnEvResultData evResultData)
	{
		if(pvnLoseSendDelegate != null)
		{
			pvnLoseSendDelegate(result, userStatusData, pvnUserResultData, levelDataList, evResultData);
			pvnLoseSendDelegate = null;
		}
		
		requestPvnLoseSendStatus = 2;
	}
	
	public void requestListEventDungeon(int evid, ListEventDungeonDelegate _listEventDungeonDelegate)
	{
		requestListEventDungeonStatus = 0;
		
		listEventDungeonDelegate = _listEventDungeonDelegate;
		ListEventDungeonAction listEventDungeonAction = new ListEventDungeonAction();
		// evid is set on the action; no post data is prepared.
		listEventDungeonAction.evid = evid;
		
		listEventDungeonAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(listEventDungeonAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestListEventDungeonStatus = ExceptionHandler(t.Error);
				if(listEventDungeonDelegate != null)
				{
					// Failure passes an empty dungeon list.
					listEventDungeonDelegate(requestListEventDungeonStatus, new ArrayList());
					listEventDungeonDelegate = null;
				}
			}
		});
		
		requestListEventDungeonStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	public void recieveListEventDungeon(int result, ArrayList questDataEventDungeonList)
	{
		if(listEventDungeonDelegate != null)
		{
			listEventDungeonDelegate(result, questDataEventDungeonList);
			listEventDungeonDelegate = null;
		}
		requestListEventDungeonStatus = 2;
	}

	public void requestListEvent(ListEventDelegate _listEventDelegate)
	{
		requestListEventStatus = 0;
		
		listEventDelegate = _listEventDelegate;
		ListEventAction listEventAction = new ListEventAction();
		
		listEventAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(listEventAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestListEventStatus = ExceptionHandler(t.Error);
				if(listEventDelegate != null)
				{
					// This failure path uses a typed empty List<DungeonData>, matching
					// recieveListEvent, rather than an ArrayList.
					listEventDelegate(requestListEventStatus, new List<DungeonData>());
					listEventDelegate = null;
				}
			}
		});
		
		requestListEventStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}

	/// <summary>
	/// Forwards the typed dungeon list, clears the delegate and sets status 2.
	/// </summary>
	public void recieveListEvent(int result, List<DungeonData> dungeonDataList)
	{
		if(listEventDelegate != null)
		{
			listEventDelegate(result, dungeonDataList);
			listEventDelegate = null;
		}
		requestListEventStatus = 2;
	}

	//イベントクエストで利用
	public void requestEventDungeonStep(QuestDataForEventDungeon questData, int deckNo, string helperVersion, int helperUserId, EventDungeonStepDelegate _eventDungeonStepDelegate, bool retry=false)
	{
		requestEventDungeonStepStatus = 0;
		eventDungeonStepDelegate = _eventDungeonStepDelegate;
		
		// Uses its own evdReqTimeStamp and evdRetryCount, separate from the PvnStep pair, with the
		// same scheme: a new timestamp and count 0 on a fresh call, and the kept timestamp with
		// the count plus one on a retry.
		if(!retry) {
			evdReqTimeStamp = (ulong)(DateTime.Now-new DateTime(1970, 1, 1)).TotalMilliseconds;
			evdRetryCount = 0;
		}
		else {
			evdRetryCount ++;
		}
		Debug.Log("[EvDungeonStep] TimeStamp="+evdReqTimeStamp+"   retry="+evdRetryCount+"   "+DateTime.Now);
		
		EventDungeonStepAction eventDungeonStepAction = new EventDungeonStepAction();
		ArrayList param = new ArrayList();
		// questData must not be null; otherwise reading id4StepGen throws after the status has
		// been set to 0 and the delegate field replaced.
		param.Add(new PostData("qdi", questData.id4StepGen));
		param.Add(new PostData("tms", evdReqTimeStamp.ToString()));
		param.Add(new PostData("rcnt", evdRetryCount.ToString()));
		// The same one-based deck conversion as requestPvnStep: deckNo 2 is posted as deck 3.
		param.Add(new PostData("deck", deckNo + 1));
		// Helper version and user id are posted as given.
		param.Add(new PostData("huver", helperVersion));
		param.Add(new PostData("huid", helperUserId));
		param.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		param.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		eventDungeonStepAction.preparePostData(param);
		eventDungeonStepAction.request2Server();
		
		IteratorTasks.Task iteratorTask = new Task<WWW>(eventDungeonStepAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null)
			{
				requestEventDungeonStepStatus = ExceptionHandler(t.Error);
				if(eventDungeonStepDelegate != null)
				{
					// Failure passes null step, status, helper and card data, empty lists, and
					// false for both helper follow flags.
					eventDungeonStepDelegate(requestEventDungeonStepStatus, null, new ArrayList(), new ArrayList(), null, null, null, false, false);
					eventDungeonStepDelegate = null;
				}
			}
		});
		
		requestEventDungeonStepStatus = 1;
		gameObject.StartCoroutine(iteratorTask);
	}
	
	/// <summary>
	/// Forwards all nine values, clears the delegate and sets the event-dungeon step status to 2.
	/// </summary>
	public void recieveEventDungeonStep(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList
		                                , UserStatusData userStatusData, UserStatusData helpUserStatusData, UserCardData helperLeaderCard, bool isHelperFollow, bool isHelperFollower)
	{
		if(eventDungeonStepDelegate != null) {
			eventDungeonStepDelegate(resultu, questStepData, userDeckDataList, quizDataList, userStatusData, helpUserStatusData, helperLeaderCard, isHelperFollow, isHelperFollower);
			eventDungeonStepDelegate = null;
		}
		requestEventDungeonStepStatus = 2;
	}
}
