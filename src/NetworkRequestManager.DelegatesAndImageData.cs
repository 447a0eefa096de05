/*
 * Loads images over the network with retries, error codes and error dialogs, and handles several
 * server requests whose callbacks are stored in fields and fired once. Single images go through
 * requestImageData, which judges each attempt with setImageResult. Dungeon textures go through
 * requestDungeonImageData: one task per texture name, all sharing a DungeonTextureCount that
 * checkAndSendResultDungeon uses to judge the batch once every entry has finished. Each request
 * sets its status field to 0 (reset), 1 (in flight) and 2 (done), and ExceptionHandler turns task
 * failures into the negative status codes the callers compare against. The defence methods only
 * store a callback and a status, which their Receive counterparts complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;
using UnityEngine;

public partial class NetworkRequestManager
{
	/// <summary>
	/// Bundles the guild-related results into one object, so GuildInfoDelegate passes them with a
	/// single argument beside the result code.
	/// </summary>
	public class GuildInfoData
	{
		public GuildMasterData guildMasterData;
		public PvnData pvnData;
		public PvnEvData pvnEvData;
		public UserStatusData userStatusData;
		public PvnEventPresent pvnEvPresent;
		public List<PvnEventPresentPersonalData> pvnEvPersonal;
		public PvnEventPresentTotalData pvnEvTotal;
	}

	public delegate void AddFollowUserDelegate(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList);
	public delegate void AddFollowUserErrorDelegate(int status);
	public delegate void AdditionalQuizDelegate(int result, ArrayList quizDataList);
	public delegate void AreaDataListDelegate(int result, ArrayList areaDataList, ArrayList dungeonDataList, List<BannerData> bannerDataList, PvnEventPresent pvnEventPresent, List<PvnEventPresentPersonalData> personalPresent, PvnEventPresentTotalData totalPresent);
	public delegate void AuthQuizAccountDelegate(int status, AdvancedUserData advancedUserData);
	public delegate void BattleLogSendDelegate(int result, RewardData questRewardData, RewardData stageRewardData, RewardData worldRewardData, RewardData treasureRewardData, UserStatusData userStatuasData, ArrayList levelDataList);
	public delegate void CardCompoDelegate(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel);
	public delegate void CardCompoErrorDelegate(int state);
	public delegate void CardEvolveDelegate(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList);
	public delegate void CardEvolveErrorDelegate(int state);
	public delegate void CardNewTagUpdateDelegate(int result, Dictionary<string, string> userCardStatusList);
	public delegate void CardSellDelegate(int sales, int totalMoney);
	public delegate void CardSellErrorDelegate(int state);
	public delegate void CatMessageDataListDelegate(ArrayList catMessageDataList);
	public delegate void ChangeQuizAccountPasswordDelegate(int result);
	public delegate void CheckContinueDelegate(int result, UserStatusData userStatusData);
	public delegate void CheckPurchaseDelegate(int result, AgeLimitData ageLimitData);
	public delegate void CheckRegisteredDelegate(int status, int userId, AdvancedUserData advancedUserData);
	/// <summary>
	/// The Create*ImageRequest factories each build a RequestImageAction; requestImageData and
	/// createDungeonImageRequestList treat a null return as "no request to make", and
	/// createCardImageRequest has the CreateImageRequest shape.
	/// </summary>
	public delegate RequestImageAction CreateCommonImageRequest(object imgContainingData);
	public delegate RequestImageAction CreateDungeonImageRequest(int index, string path, string[] imgNameArray);
	public delegate RequestImageAction CreateImageRequest(object imgData, int imageSizeType);
	public delegate void CreateQuizAccountDelegate(int status);
	public delegate void DeleteFollowUserDelegate(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);
	public delegate void DeleteFollowUserErrorDelegate(int status);
	public delegate void EventDungeonStepDelegate(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, UserCardData helperLeaderCard, bool isHelperFollow, bool isHelperFollower);
	public delegate void FacebookConnectDelegate(int result);
	public delegate void FacebookDisconnectDelegate(int result);
	public delegate void FacebookInviteCheckDelegate(int result, string facebookUsers);
	public delegate void FacebookInviteReserveDelegate(int result, string inviteSuccessIdList);
	public delegate void FollowerFollowingNumDelegate(int result, FriendTotalNumData friendTotalNumData);
	public delegate void FriendCandidateListDelegate(int result, int pageMax, ArrayList friendCandidateList);
	public delegate void FriendDetailDelegate(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId);
	public delegate void GachaDataListDelegate(int result, bool free, ArrayList gachaDataList, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList, GachaEventData evGachaData, ArrayList gachaBannerDataList);
	public delegate void GachaExeDelegate(int resultu, ArrayList gachaResultList, UserStatusData userStatusData, int retryId, int nextGachaCost, bool shouldReloadMenu);
	public delegate void GachaRetryDoneDelegate(int resultu);
	public delegate void GoodGenreQuizDelegate(int result, ArrayList quizDataList);
	public delegate void GoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData);
	public delegate void GuildInfoDelegate(int result, GuildInfoData guildInfo);
	public delegate void ImageCacheFinished(int result);
	/// <summary>
	/// Receives the request status; the image paths in this file pass 2 when the images are
	/// complete.
	/// </summary>
	public delegate void ImageRequestDelegate(int status);
	public delegate void ListEventDelegate(int result, List<DungeonData> dungeonDataList);
	public delegate void ListEventDungeonDelegate(int result, ArrayList questDataEventDungeonList);
	public delegate void ListFriendDelegate(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData);
	public delegate void ListFriendErrorDelegate(int status);
	public delegate void ListMessageDelegate(int result, ArrayList friendMessageDataList, int pageMax);
	public delegate void ListMessageSendFriendDelegate(int result, ArrayList friendDataList, int pageMax);
	public delegate void ListPurchaseItemDelegate(int result, List<PurchaseItemData> pucrchaseItemList);
	public delegate void NewNHashDelegate(int status);
	public delegate void NotificationRegistrationDelegate(int result);
	/// <summary>
	/// Retry hook that setImageResult and checkAndSendResultDungeon call to start the request over;
	/// the caller binds the arguments in a closure.
	/// </summary>
	public delegate void OnRetryRequestImageDelegate();
	public delegate void ParentalPasswordDelegate(int result, UserStatusData userStatusData);
	public delegate void PresentAcceptDelegate(int result, ArrayList presentAcceptList);

	/// <summary>
	/// Fetches one image for imgContainingData and hands the texture to setImage. Returns false
	/// only when the factory yields no action; otherwise it starts a coroutine and reports later
	/// through imageRequestDelegate or an error dialog. reqRetryCnt counts automatic retries of the
	/// whole call, separate from the action's own retryCount.
	/// </summary>
	private bool requestImageData(object imgContainingData, CreateCommonImageRequest createImageRequest, SetCommonImage setImage, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0)
	{
		Debug.Log("Network Request : requestImageData2()");
		// Reset before the factory runs, so a null action leaves the status at 0.
		requestImageStatus = 0;
		RequestImageAction requestImageAct = createImageRequest(imgContainingData);
		if (requestImageAct == null)
		{
			return false;
		}
		requestImageAct.index = 0;
		// A single image means a fully successful attempt ends with exactly 1 here, the value
		// setImageResult checks.
		int retrievedCount = 0;
		// Starts at 0 on every call, so the code that is judged comes from this attempt only.
		int exception = 0;
		Task c = new Task<WWW>(requestImageAct.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> w)
		{
			// && binds tighter than ||, so this branch runs when the texture is missing or the
			// task reported an error.
			if (requestImageAct != null && requestImageAct.imgTexture == null || w.Error != null)
			{
				Debug.Log("requestImageData, could not find image [" + requestImageAct.imgName + "], will retry request.");
				if (w.Error != null)
				{
					requestImageStatus = ExceptionHandler(w.Error);
					// GetImageExceptionFromPrio combines the running code with the new status and
					// keeps one of them.
					exception = GetImageExceptionFromPrio(exception, requestImageStatus);
					// An empty image name or a bare ".png" turns a -1119 into -1120, so the two
					// cases arrive at setImageResult and the error report as different codes.
					if (requestImageAct.imgName == ".png" || requestImageAct.imgName == string.Empty)
					{
						if (exception == -1119)
						{
							exception = -1120;
						}
					}
				}
				// A texture that arrived despite an error is still used when there is no code, or
				// the code is the cache error -1121, and the action has retried fewer than two
				// times.
				if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null && (exception == 0 || exception == -1121))
				{
					Debug.Log("requestImageData, could not find image [" + requestImageAct.imgName + "], error retry count: " + requestImageAct.retryCount);
					setImage(imgContainingData, requestImageAct.imgTexture);
					if (requestImageAct.imgTexture != null)
					{
						retrievedCount++;
					}
				}
				else
				{
					Debug.LogError("requestImageData, cound not find image [" + requestImageAct.imgName + "] after retrying. retry count: " + requestImageAct.retryCount);
				}
			}
			else
			{
				setImage(imgContainingData, requestImageAct.imgTexture);
				if (requestImageAct.imgTexture != null)
				{
					retrievedCount++;
				}
			}
			// reqRetryCnt is this call's captured parameter, so the increment that setImageResult
			// makes through ref is the value the retry closure passes on. Example: 0 fails and
			// retries with 1, that fails and retries with 2, and a third failure returns an error
			// code.
			int errorCode = setImageResult(ref retrievedCount, ref requestImageStatus, ref imageRequestDelegate, ref reqRetryCnt, exception, delegate
			{
				requestImageData(imgContainingData, createImageRequest, setImage, imageRequestDelegate, reqRetryCnt);
			});
			if (errorCode != 0)
			{
				// A cache error shows only an OK dialog, and afterwards the caller is told the
				// request completed (status 2), so the flow goes on without the image.
				if (errorCode == -1121)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, -1121, delegate
					{
						requestImageStatus = 2;
						imageRequestDelegate(requestImageStatus);
					});
				}
				else
				{
					if (errorCode == -1119 || errorCode == -1120)
					{
						// Image-specific failures are also posted as "code,imageName" before the
						// dialog appears.
						EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, errorCode.ToString() + "," + requestImageAct.imgName);
					}
					// In the yes/no dialog a result of 0 leaves for the FATAL scene; any other
					// answer starts again, with reqRetryCnt already reset to 0 by setImageResult,
					// so it gets two more automatic retries.
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, errorCode, delegate(int _result)
					{
						if (_result == 0)
						{
							EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						}
						else
						{
							requestImageData(imgContainingData, createImageRequest, setImage, imageRequestDelegate, reqRetryCnt);
						}
					});
				}
			}
		});
		// Marked in flight only after the task is built, just before the coroutine starts.
		requestImageStatus = 1;
		gameObject.StartCoroutine(c);
		return true;
	}

	/// <summary>
	/// Judges one finished image attempt. It returns 0 when it has succeeded (the delegate gets 2)
	/// or has scheduled a retry; otherwise it returns the error code for the caller's dialog. Any
	/// exception code counts as a failure even when the texture was set.
	/// </summary>
	private int setImageResult(ref int retrievedCount, ref int requestImageStatus, ref ImageRequestDelegate imageRequestDelegate, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry)
	{
		if (retrievedCount != 1)
		{
			// Written through ref, which changes the caller's requestImageStatus field.
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		if (retrievedCount != 1 || exception != 0)
		{
			Debug.LogWarning("requestImageData*****************************************************************reqRetryCnt: " + reqRetryCnt);
			if (reqRetryCnt < 2)
			{
				reqRetryCnt++;
				onRetry();
				return 0;
			}
			reqRetryCnt = 0;
			int errorCode = -1116;
			// The cache error goes back unchanged, so the caller can pick its OK-only dialog.
			if (exception == -1121)
			{
				return exception;
			}
			// Only these codes pass through; every other failure becomes -1116.
			if (exception == -1119 || exception == NETWORKREQUESTSTATUS_TIMEOUT || exception == -1120)
			{
				errorCode = exception;
			}
			return errorCode;
		}
		requestImageStatus = 2;
		imageRequestDelegate(requestImageStatus);
		return 0;
	}

	/// <summary>
	/// Requests all battle and dungeon textures of a quest at once. The result arrives through
	/// imageRequestDelegate once the shared counter shows every entry finished. Returns false when
	/// neither list produced a task, and in that case the delegate is not called here.
	/// </summary>
	public bool requestDungeonImageData(QuestData currentQuestData, CreateDungeonImageRequest createImageRequest, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0)
	{
		Debug.Log("Network Request : requestDungeonImageData()");
		// Target for the shared counter; for example 2 battle and 3 dungeon textures give 5, and
		// the batch is judged at the fifth finished entry.
		int totalTextureNum = currentQuestData.bTexNum + currentQuestData.dTexNum;
		// One counter instance is shared by both lists, so battle and dungeon completions add to
		// the same totals.
		DungeonTextureCount dungeonTextureCount = new DungeonTextureCount();
		ArrayList battleTasks = createDungeonImageRequestList(currentQuestData, currentQuestData.b_texture, "battle", totalTextureNum, createImageRequest, imageRequestDelegate, dungeonTextureCount, reqRetryCnt);
		ArrayList dungeonTasks = createDungeonImageRequestList(currentQuestData, currentQuestData.d_texture, "dungeon", totalTextureNum, createImageRequest, imageRequestDelegate, dungeonTextureCount, reqRetryCnt);
		ArrayList tasks = new ArrayList();
		tasks.AddRange(battleTasks);
		tasks.AddRange(dungeonTasks);
		if (tasks.Count > 0)
		{
			// All tasks run together in one coroutine; each task's own completion handler does the
			// counting.
			gameObject.StartCoroutine(Task.WhenAll((Task[])tasks.ToArray(typeof(Task))));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Requests the serial list and stores the callback in a field for one use. The task handler
	/// below only acts on failure; the successful result is delivered through
	/// recieveSendSerialList, and whichever path runs first clears the delegate.
	/// </summary>
	public void requestSendSerialList(RequestSerialListDelegate _requestSerialListDelegate)
	{
		requestSendSerialListStatus = 0;
		requestSerialListDelegate = _requestSerialListDelegate;
		ListSerialAction action = new ListSerialAction();
		action.preparePostData(null);
		action.request2Server();
		Task t2 = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				// The failure is turned into a status code and passed on with a null list.
				requestSendSerialListStatus = ExceptionHandler(t.Error);
				if (requestSerialListDelegate != null)
				{
					requestSerialListDelegate(requestSendSerialListStatus, null);
					requestSerialListDelegate = null;
				}
			}
		});
		requestSendSerialListStatus = 1;
		gameObject.StartCoroutine(t2);
	}

	/// <summary>
	/// Passes the server result to the stored callback once, clears it, and marks the request done
	/// (2).
	/// </summary>
	public void recieveSendSerialList(int result, List<SerialData> serialList)
	{
		if (requestSerialListDelegate != null)
		{
			requestSerialListDelegate(result, serialList);
			requestSerialListDelegate = null;
		}
		requestSendSerialListStatus = 2;
	}

	/// <summary>
	/// Sends a serial code with its id, keeping the callback for one use just as
	/// requestSendSerialList does; failures are reported here and results through
	/// recieveInputSerial.
	/// </summary>
	public void requestInputSerial(int id, string code, RequestInputSerialDelegate _requestInputSerialDelegate)
	{
		requestSendInputSerialStatus = 0;
		requestInputSerialDelegate = _requestInputSerialDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("id", id));
		// The code is URL-encoded before it goes into the post data, while the id is posted as
		// given.
		arrayList.Add(new PostData("code", AbstractNetworkAction.urlEncode(code)));
		InputSerialAction action = new InputSerialAction();
		action.preparePostData(arrayList);
		action.request2Server();
		Task t2 = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestSendInputSerialStatus = ExceptionHandler(t.Error);
				if (requestInputSerialDelegate != null)
				{
					requestInputSerialDelegate(requestSendInputSerialStatus);
					requestInputSerialDelegate = null;
				}
			}
		});
		requestSendInputSerialStatus = 1;
		gameObject.StartCoroutine(t2);
	}

	public void recieveInputSerial(int result)
	{
		if (requestInputSerialDelegate != null)
		{
			requestInputSerialDelegate(result);
			requestInputSerialDelegate = null;
		}
		requestSendInputSerialStatus = 2;
	}

	/// <summary>
	/// Requests one page of the event ranking. On failure the callback gets the mapped status with
	/// null data; results come through receivePvnEventRanking.
	/// </summary>
	public void requestPvnEventRanking(PvnEventRankingAction.RankingTarget target, int startOrder, int pageNo, int numPerPage, RequestPvnEventRankingDelegate _requestPvnEventRankingDelegate)
	{
		requestPvnEventRankingStatus = 0;
		requestPvnEventRankingDelegate = _requestPvnEventRankingDelegate;
		PvnEventRankingAction pvnEventRankingAction = new PvnEventRankingAction();
		// The target and paging values are set on the action before preparePostData and
		// request2Server run.
		pvnEventRankingAction.setRankTarget(target);
		pvnEventRankingAction.StartOrder = startOrder;
		pvnEventRankingAction.PageNo = pageNo;
		pvnEventRankingAction.NumPerPage = numPerPage;
		pvnEventRankingAction.preparePostData(null);
		pvnEventRankingAction.request2Server();
		Task t2 = new Task<WWW>(pvnEventRankingAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestPvnEventRankingStatus = ExceptionHandler(t.Error);
				if (requestPvnEventRankingDelegate != null)
				{
					requestPvnEventRankingDelegate(requestPvnEventRankingStatus, null, null, null);
					requestPvnEventRankingDelegate = null;
				}
			}
		});
		requestPvnEventRankingStatus = 1;
		gameObject.StartCoroutine(t2);
	}

	public void receivePvnEventRanking(int result, PvnEventRankInfoData eventInfo, PvnEventRankData userRank, List<PvnEventRankData> rankList)
	{
		if (requestPvnEventRankingDelegate != null)
		{
			requestPvnEventRankingDelegate(result, eventInfo, userRank, rankList);
			requestPvnEventRankingDelegate = null;
		}
		requestPvnEventRankingStatus = 2;
	}

	/// <summary>
	/// Requests one page of event history with the same one-shot callback pattern; a failure
	/// reports 0 records and a null list.
	/// </summary>
	public void requestPvnEventHistory(int pageNo, int numPerPage, RequestPvnEventHistoryDelegate _requestPvnEventHistoryDelegate)
	{
		requestPvnEventHistoryStatus = 0;
		requestPvnEventHistoryDelegate = _requestPvnEventHistoryDelegate;
		PvnEventHistoryAction pvnEventHistoryAction = new PvnEventHistoryAction();
		pvnEventHistoryAction.PageNo = pageNo;
		pvnEventHistoryAction.NumPerPage = numPerPage;
		pvnEventHistoryAction.preparePostData(null);
		pvnEventHistoryAction.request2Server();
		Task t2 = new Task<WWW>(pvnEventHistoryAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestPvnEventHistoryStatus = ExceptionHandler(t.Error);
				if (requestPvnEventHistoryDelegate != null)
				{
					requestPvnEventHistoryDelegate(requestPvnEventHistoryStatus, 0, null);
					requestPvnEventHistoryDelegate = null;
				}
			}
		});
		requestPvnEventHistoryStatus = 1;
		gameObject.StartCoroutine(t2);
	}

	/// <summary>
	/// Hands the server results to the stored callback once, clears it, and marks the history
	/// request done (2).
	/// </summary>
	public void receivePvnEventHistory(int result, int totalRecords, List<PvnEventHistoryData> historyList)
	{
		if (requestPvnEventHistoryDelegate != null)
		{
			requestPvnEventHistoryDelegate(result, totalRecords, historyList);
			requestPvnEventHistoryDelegate = null;
		}
		requestPvnEventHistoryStatus = 2;
	}

	/// <summary>
	/// Asks the server for the user's age data and hands back its result, community, charge and
	/// ToAge values.
	/// </summary>
	public void CheckUserAge(Action<int, bool, bool, int> onCompleteHandle)
	{
		CheckUserAgeAction checkUserAgeAction = new CheckUserAgeAction();
		// The action is kept in m_ActionList while in flight and removed after the callback has
		// run.
		m_ActionList.Add(checkUserAgeAction);
		Task<WWW> t = new Task<WWW>(checkUserAgeAction.WaitForNetworkConnection);
		t.OnComplete(delegate
		{
			// The handler does not check the task's Error, so the callback runs on failure too,
			// with whatever values the action holds.
			onCompleteHandle(checkUserAgeAction.Result, checkUserAgeAction.Community, checkUserAgeAction.Charge, checkUserAgeAction.ToAge);
			m_ActionList.Remove(checkUserAgeAction);
		});
		gameObject.StartCoroutine(t);
	}

	/// <summary>
	/// Sends the user's birth year and month with the same m_ActionList bookkeeping, and passes
	/// only the action's Result to the callback.
	/// </summary>
	public void RequestSetUserAge(int year, int month, Action<int> onCompleteHandle)
	{
		SetUserAgeAction setUserAgeAction = new SetUserAgeAction(year, month);
		m_ActionList.Add(setUserAgeAction);
		Task<WWW> t = new Task<WWW>(setUserAgeAction.WaitForNetworkConnection);
		t.OnComplete(delegate
		{
			onCompleteHandle(setUserAgeAction.Result);
			m_ActionList.Remove(setUserAgeAction);
		});
		gameObject.StartCoroutine(t);
	}

	/// <summary>
	/// Builds one unstarted task per non-empty texture name of one list, with each task's
	/// completion writing its texture and counting toward totalTextureNum. A null name list gives
	/// an empty result.
	/// </summary>
	private ArrayList createDungeonImageRequestList(QuestData currentQuestData, string[] textureNameList, string path, int totalTextureNum, CreateDungeonImageRequest createImageRequest, ImageRequestDelegate imageRequestDelegate, DungeonTextureCount dungeonTextureCount, int reqRetryCnt = 0)
	{
		ArrayList arrayList = new ArrayList();
		if (textureNameList == null)
		{
			return arrayList;
		}
		for (int i = 0; i < textureNameList.Length; i++)
		{
			// Null or empty names make no task and touch neither counter.
			if (textureNameList[i] != null && !(textureNameList[i] == string.Empty))
			{
				RequestImageAction requestImageAct = createImageRequest(i, path, textureNameList);
				if (requestImageAct == null)
				{
					// No request was made: the entry counts as done, so the batch is still judged.
					dungeonTextureCount.index++;
					dungeonTextureCount.retrievedCount++;
					continue;
				}
				// The array position becomes the action's index, so saveDungeonTextures writes the
				// texture into the matching slot.
				requestImageAct.index = i;
				Task t = new Task<WWW>(requestImageAct.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> w)
				{
					if (requestImageAct != null && requestImageAct.imgTexture == null || w.Error != null)
					{
						Debug.Log("createDungeonImageRequestList, could not find image [" + requestImageAct.imgName + "], will retry request.");
						if (w.Error != null)
						{
							requestDungeonTextureListStatus = ExceptionHandler(w.Error);
						}
						// A texture that arrived despite a failure is kept while the action has
						// retried fewer than two times; otherwise a dummy texture fills the slot.
						if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null)
						{
							Debug.Log("createDungeonImageRequestList, could not find image [" + requestImageAct.imgName + "], error retry count: " + requestImageAct.retryCount);
							saveDungeonTextures(ref dungeonTextureCount, ref requestImageAct, ref currentQuestData, ref path);
						}
						else
						{
							Debug.LogError("createDungeonImageRequestList, cound not find image [" + requestImageAct.imgName + "] after retrying. retry count: " + requestImageAct.retryCount);
							requestImageAct.imgTexture = RequestImageAction.getDummyTexture();
							saveDungeonTextures(ref dungeonTextureCount, ref requestImageAct, ref currentQuestData, ref path);
						}
						// A failed entry still counts as finished. The retry re-requests the whole
						// texture list through requestDungeonTextureList, using this call's
						// captured reqRetryCnt.
						checkAndSendResultDungeon(ref dungeonTextureCount, totalTextureNum, ref requestDungeonTextureListStatus, ref imageRequestDelegate, ref reqRetryCnt, delegate
						{
							requestDungeonTextureList(currentQuestData, imageRequestDelegate, reqRetryCnt);
						});
					}
					else
					{
						saveDungeonTextures(ref dungeonTextureCount, ref requestImageAct, ref currentQuestData, ref path);
						checkAndSendResultDungeon(ref dungeonTextureCount, totalTextureNum, ref requestDungeonTextureListStatus, ref imageRequestDelegate, ref reqRetryCnt, delegate
						{
							requestDungeonTextureList(currentQuestData, imageRequestDelegate, reqRetryCnt);
						});
					}
				});
				arrayList.Add(t);
			}
		}
		return arrayList;
	}

	/// <summary>
	/// Stores the texture in the battle or dungeon slot named by path and counts it as retrieved
	/// when it is not null.
	/// </summary>
	public void saveDungeonTextures(ref DungeonTextureCount dungeonTextureCount, ref RequestImageAction requestImageAct, ref QuestData currentQuestData, ref string path)
	{
		// Any other path string stores nothing, but a non-null texture still counts.
		if (path == "battle")
		{
			currentQuestData.bTexture2dList[requestImageAct.index] = requestImageAct.imgTexture;
		}
		else if (path == "dungeon")
		{
			currentQuestData.dTexture2dList[requestImageAct.index] = requestImageAct.imgTexture;
		}
		if (requestImageAct.imgTexture != null)
		{
			dungeonTextureCount.retrievedCount++;
		}
	}

	/// <summary>
	/// Called once per finished entry. It advances the finished count in index and does nothing
	/// more until it reaches totalTextureNum; then it reports success through the delegate, or
	/// retries when fewer textures were retrieved than expected.
	/// </summary>
	private void checkAndSendResultDungeon(ref DungeonTextureCount dungeonTextureCount, int totalTextureNum, ref int requestDungeonTextureListStatus, ref ImageRequestDelegate imageRequestDelegate, ref int reqRetryCnt, OnRetryRequestImageDelegate onRetry)
	{
		if (dungeonTextureCount.retrievedCount != totalTextureNum)
		{
			// Also set mid-batch whenever the count falls short, and replaced by 2 only when the
			// batch ends complete.
			requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		// index doubles as the finished counter; with a total of 5 the first four calls return
		// here and the fifth judges the batch.
		int finishedCount = dungeonTextureCount.index + 1;
		dungeonTextureCount.index = finishedCount;
		if (finishedCount < totalTextureNum)
		{
			return;
		}
		if (dungeonTextureCount.retrievedCount != totalTextureNum)
		{
			Debug.Log("checkAndSendResultDungeon*****************************************************************reqRetryCnt: " + reqRetryCnt);
			// Two automatic retries; after that the counter resets, and closing the -1113 OK
			// dialog calls onRetry again, so the batch restarts rather than ending.
			if (reqRetryCnt < 2)
			{
				reqRetryCnt++;
				onRetry();
				return;
			}
			reqRetryCnt = 0;
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, -1113, delegate
			{
				onRetry();
			});
		}
		else
		{
			requestDungeonTextureListStatus = 2;
			imageRequestDelegate(requestDungeonTextureListStatus);
		}
	}

	/// <summary>
	/// Builds and sends the request for one card image. imgData must be a CardData, or the cast
	/// throws. The request is already sent when the action is returned.
	/// </summary>
	public RequestImageAction createCardImageRequest(object imgData, int imageSizeType)
	{
		CardData cardData = (CardData)imgData;
		RequestImageAction requestImageAction = new RequestImageAction();
		// Cards of rarity 9 and above use the extra image path for size type 3; all other cases
		// pick the path by size type.
		if (cardData.rarity >= 9 && imageSizeType == 3)
		{
			requestImageAction.setImagePath(Cards.GetExtra2ImagePath(cardData.middleImg2));
		}
		else
		{
			requestImageAction.setImagePathBySize(imageSizeType, cardData.getImageAccordingtoSizeType(imageSizeType));
		}
		requestImageAction.imgSize = imageSizeType;
		requestImageAction.request2Server();
		return requestImageAction;
	}

	/// <summary>
	/// Stores one user card texture and counts it in the shared cardCount field. recieveImage fires
	/// once the count reaches totalUserCardCount, and again on each later call, because the test is
	/// &gt;=.
	/// </summary>
	public void setUserCardImage(int result, Texture2D texture, object imgData, int imageSizeType, RecieveImage recieveImage)
	{
		((UserCardData)imgData).setTextureBySizeType(texture, imageSizeType);
		cardCount++;
		if (cardCount >= totalUserCardCount)
		{
			recieveImage(result, imageSizeType);
		}
	}

	/// <summary>
	/// Logs the aggregate and turns its inner exceptions into a status code. The first inner
	/// exception of a listed type decides the code; unlisted ones are logged and skipped. With no
	/// match, or no inner exceptions, it returns the system error code.
	/// </summary>
	public int ExceptionHandler(IteratorTasks.AggregateException aggregateException)
	{
		Debug.Log(aggregateException.Message + ", " + aggregateException.StackTrace + ", ROOT ERROR: " + aggregateException.GetBaseException().Message + ", ROOT STACK: " + aggregateException.GetBaseException().StackTrace + ", SOURCE: " + aggregateException.Source);
		IEnumerator enumerator = aggregateException.Exceptions.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Exception ex = (Exception)enumerator.Current;
			Type type = ex.GetType();
			string text = "EXCEPTION: " + ex.Message + " " + ex.StackTrace;
			// Cache errors are logged as warnings and the rest as errors, before the type is
			// mapped.
			if (type == typeof(CacheException))
			{
				Debug.LogWarning(text);
			}
			else
			{
				Debug.LogError(text);
			}
			// The types are compared exactly, so a subclass of a listed exception matches none of
			// them.
			if ((object)type == typeof(MaintenanceException))
			{
				return -999;
			}
			if ((object)type == typeof(ImageNotFoundException))
			{
				// Besides returning the code, a missing image starts another fetch of the same
				// action.
				retryImage(((ImageNotFoundException)ex).action);
				return NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
			}
			if ((object)type == typeof(DummyImageException))
			{
				return -1119;
			}
			if ((object)type == typeof(CacheException))
			{
				return -1121;
			}
			if ((object)type == typeof(VersionException))
			{
				return NETWORKREQUESTSTATUS_VERSIONERROR;
			}
			if ((object)type == typeof(DecryptException))
			{
				return NETWORKREQUESTSTATUS_DECRYPTIONERROR;
			}
			if ((object)type == typeof(NullReferenceException))
			{
				return NETWORKREQUESTSTATUS_NULL_EXCEPTION;
			}
			if ((object)type == typeof(ResponseChecksumException))
			{
				return NETWORKREQUESTSTATUS_CHECKSUMERROR_EXCEPTION;
			}
			Debug.Log("IteratorTasks.AggregateException: " + aggregateException);
		}
		return NETWORKREQUESTSTATUS_SYSTEMERROR;
	}

	/// <summary>
	/// Re-sends an image action after a failure, retrying itself on each error until retryCount
	/// reaches 2. Success needs no action here.
	/// </summary>
	private void retryImage(RequestImageAction imageAction)
	{
		if (imageAction.retryCount < 2)
		{
			Task t2 = new Task<WWW>(imageAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
			{
				if (t.Error != null)
				{
					Debug.LogError("Error on retryImage: [" + imageAction.imgName + "], retrycount: " + imageAction.retryCount);
					retryImage(imageAction);
				}
			});
			// Incremented before the coroutine starts, so actions at 0 and 1 get one more attempt
			// each and one already at 2 only logs.
			imageAction.retryCount++;
			gameObject.StartCoroutine(t2);
		}
		else
		{
			Debug.LogError("Error on retryImage: No more retryCount. requesting image: [" + imageAction.imgName + "] failed.");
		}
	}

	/// <summary>
	/// True while any of the three defence requests is in flight (status 1).
	/// </summary>
	public bool IsConnectEvDefence()
	{
		return requestDefenceMainDataStatus == 1 || requestDefenceRankingDataStatus == 1 || requestDefenceMemberDataStatus == 1;
	}

	/// <summary>
	/// Issues no network call: it only stores the callback and marks the request in flight until
	/// ReceiveDefenceMain sets it to 2.
	/// </summary>
	public void requestDefenceMain(Action<int, DefenceMainData> _act)
	{
		requestDefenceMainDataStatus = 0;
		m_delegateDefenceMain = _act;
		requestDefenceMainDataStatus = 1;
	}

	/// <summary>
	/// The callback is not cleared, so each later receive calls it again.
	/// </summary>
	public void ReceiveDefenceMain(int result, DefenceMainData data)
	{
		if (m_delegateDefenceMain != null)
		{
			m_delegateDefenceMain(result, data);
		}
		requestDefenceMainDataStatus = 2;
	}

	public void DisposeDefenceMain()
	{
	}

	/// <summary>
	/// Like requestDefenceMain, it only stores the callback and sets status 1.
	/// </summary>
	public void requestDefenceRanking(Action<int> _act)
	{
		requestDefenceRankingDataStatus = 0;
		m_delegateDefenceRanking = _act;
		requestDefenceRankingDataStatus = 1;
	}

	/// <summary>
	/// The callback receives only the result code.
	/// </summary>
	public void ReceiveDefenceRanking(int result, DefenceRankingData data)
	{
		if (m_delegateDefenceRanking != null)
		{
			m_delegateDefenceRanking(result);
		}
		requestDefenceRankingDataStatus = 2;
	}

	/// <summary>
	/// Stores the callback and status only, like the other defence requests.
	/// </summary>
	public void requestDefenceMember(Action<int> _act)
	{
		requestDefenceMemberDataStatus = 0;
		m_delegateDefenceMember = _act;
		requestDefenceMemberDataStatus = 1;
	}

	/// <summary>
	/// Calls the stored callback with only the result code, keeps the callback, and marks the
	/// member request done (2).
	/// </summary>
	public void ReceiveDefenceMember(int result, DefenceMemberData data)
	{
		if (m_delegateDefenceMember != null)
		{
			m_delegateDefenceMember(result);
		}
		requestDefenceMemberDataStatus = 2;
	}
}
