/*
 * Sends gacha, social-account, present, user-card and follow requests to a game server and hands
 * each result to a caller-supplied delegate. Each request method first sets its static status
 * field to 0 and stores the success delegate in an instance field. It then builds name/value
 * PostData, makes a new action object and calls request2Server, and wraps the action's
 * WaitForNetworkConnection in a Task that is started as a coroutine after the status becomes 1.
 * The task's OnComplete handler acts only on errors; a successful response arrives through the
 * matching recieve* method, which calls the stored delegate once, clears it and sets the status to
 * 2. Each kind of request has one delegate field, so a second request of the same kind replaces
 * the callback of the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using IteratorTasks;

public partial class NetworkRequestManager
{
    /// <summary>
    /// Sends the gacha list request with no post fields. Results reach the caller either from the
    /// error handler below or from recieveGachaListData, and whichever runs first clears
    /// gachaDataListDelegate so the other cannot call it again.
    /// </summary>
    public void requestGachaListData(GachaDataListDelegate _gachaDataListDelegate)
    {
        // The static status is reset before the delegate and action are set up, so a poller
        // reading 0 knows a new request has begun but is not yet in flight.
        NetworkRequestManager.requestGachaDataListStatus = 0;
        this.gachaDataListDelegate = _gachaDataListDelegate;

        GachaListAction gachaListAction = new GachaListAction();
        // The request is sent here; the Task built below only waits for the action's connection
        // and does not send anything itself.
        gachaListAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(gachaListAction.WaitForNetworkConnection).OnComplete(t =>
        {
            // Only the failure case is handled here; on success this handler does nothing and
            // delivery is left to recieveGachaListData.
            if(t.Error != null)
            {
                // ExceptionHandler turns the exception into an int status code, which replaces the
                // in-flight value 1 and is also passed to the delegate as its result.
                requestGachaDataListStatus = ExceptionHandler(t.Error);

                if(this.gachaDataListDelegate != null)
                {
                    // On error every list argument gets a new empty ArrayList and the other
                    // arguments get null or false, so a handler that walks the lists sees zero
                    // items instead of a null reference.
                    this.gachaDataListDelegate(requestGachaDataListStatus, false, new ArrayList(), null, null, new ArrayList(), null, new ArrayList());
                    // Clearing the field after the call means a late recieveGachaListData for this
                    // request finds null and skips the callback.
                    this.gachaDataListDelegate = null;
                }
            }
        });

        // Status 1 is set only after the task is built and just before it starts, marking the
        // request as in flight while the coroutine runs.
        NetworkRequestManager.requestGachaDataListStatus = 1;
        // The wait task runs as a coroutine on gameObject; its OnComplete handler fires once the
        // wait finishes, with or without an error.
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Called with the parsed server response. All values pass straight to the stored delegate. The
    /// status becomes 2 whether or not a delegate was waiting, and the result code is not inspected
    /// here.
    /// </summary>
    public void recieveGachaListData(int result, bool free, ArrayList gachaDataList, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList, GachaEventData evGachaData, ArrayList gachaBannerDataList)
    {
        if(this.gachaDataListDelegate != null)
        {
            this.gachaDataListDelegate(result, free, gachaDataList, userStatusData, gachaInfo, cardDataArrayList, evGachaData, gachaBannerDataList);
            this.gachaDataListDelegate = null;
        }

        // Status 2 is written after the callback, so code the delegate runs still sees the
        // in-flight value 1.
        NetworkRequestManager.requestGachaDataListStatus = 2;
    }

    /// <summary>
    /// Posts gachaid, crystal and retryId, and adds evTok only for a non-empty token. The error
    /// path and recieveGachaExe both clear gachaExeDelegate, so the caller is called back once.
    /// </summary>
    public void requestGachaExe(int gachaId, string token, int retryId, int crystal, GachaExeDelegate _gachaExeDelegate)
    {
        NetworkRequestManager.requestGachaExeStatus = 0;
        this.gachaExeDelegate = _gachaExeDelegate;

        GachaExeAction gachaExeAction = new GachaExeAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("gachaid", gachaId));
        postData.Add(new PostData("crystal", crystal));
        postData.Add(new PostData("retryId", retryId));

        // ガチャID同梱ポリシー追加対応(140603)
        if(!string.IsNullOrEmpty(token))
            postData.Add(new PostData("evTok", token));

        // Every method in this file that sends fields calls preparePostData before request2Server
        // on the same action object.
        gachaExeAction.preparePostData(postData);
        gachaExeAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(gachaExeAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                requestGachaExeStatus = ExceptionHandler(t.Error);

                if(this.gachaExeDelegate != null)
                {
                    // The error payload is an empty list, null user status, retryId 0,
                    // nextGachaCost -1 and shouldReloadMenu false, so callers can tell a failed
                    // draw from a real cost value.
                    this.gachaExeDelegate(requestGachaExeStatus, new ArrayList(), null, 0, -1, false);
                    this.gachaExeDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestGachaExeStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Forwards the draw result and the server's retryId and next cost unchanged, then marks the
    /// exchange finished with status 2.
    /// </summary>
    public void recieveGachaExe(int resultu, ArrayList gachaExeList, UserStatusData userStatusData, int retryId, int nextGachaCost, bool shouldReloadMenu)
    {
        if(this.gachaExeDelegate != null)
        {
            this.gachaExeDelegate(resultu, gachaExeList, userStatusData, retryId, nextGachaCost, shouldReloadMenu);
            this.gachaExeDelegate = null;
        }

        NetworkRequestManager.requestGachaExeStatus = 2;
    }

    /// <summary>
    /// Posts only gachaid. Its delegate takes a single int, so the error path and the success path
    /// both report nothing but a status code.
    /// </summary>
    public void requestGachaRetryDone(int gachaId, GachaRetryDoneDelegate _gachaRetryDoneDelegate)
    {
        NetworkRequestManager.requestGachaRetryDoneStatus = 0;
        this.gachaRetryDoneDelegate = _gachaRetryDoneDelegate;

        GachaRetryDoneAction gachaRetryDoneAction = new GachaRetryDoneAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("gachaid", gachaId));
        gachaRetryDoneAction.preparePostData(postData);
        gachaRetryDoneAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(gachaRetryDoneAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                requestGachaRetryDoneStatus = ExceptionHandler(t.Error);

                if(this.gachaRetryDoneDelegate != null)
                {
                    // The delegate receives the code from ExceptionHandler, the same value just
                    // stored in requestGachaRetryDoneStatus.
                    this.gachaRetryDoneDelegate(requestGachaRetryDoneStatus);
                    this.gachaRetryDoneDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestGachaRetryDoneStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Passes the server's result code through and sets status 2 even when no delegate is stored.
    /// </summary>
    public void recieveGachaRetryDone(int result)
    {
        if(this.gachaRetryDoneDelegate != null)
        {
            this.gachaRetryDoneDelegate(result);
            this.gachaRetryDoneDelegate = null;
        }

        NetworkRequestManager.requestGachaRetryDoneStatus = 2;
    }

    /// <summary>
    /// Unlike the other requests, the isFb flag goes directly to request2Server as an argument
    /// instead of through preparePostData.
    /// </summary>
    public void requestTwFbEvent(bool isFb, TwFbEventDelegate _twFbEventDelegate)
    {
        NetworkRequestManager.requestTwFbEventStatus = 0;
        this.twFbEventDelegate = _twFbEventDelegate;

        TwFbEventAction twFbEventAction = new TwFbEventAction();
        twFbEventAction.request2Server(isFb);

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(twFbEventAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                requestTwFbEventStatus = ExceptionHandler(t.Error);

                if(this.twFbEventDelegate != null)
                {
                    // The only argument is the mapped error code.
                    this.twFbEventDelegate(requestTwFbEventStatus);
                    this.twFbEventDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestTwFbEventStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// The incoming resultu value is forwarded as is. Status 2 records that a response arrived, not
    /// that it succeeded.
    /// </summary>
    public void recieveTwFbEventDone(int resultu)
    {
        if(this.twFbEventDelegate != null)
        {
            this.twFbEventDelegate(resultu);
            this.twFbEventDelegate = null;
        }

        NetworkRequestManager.requestTwFbEventStatus = 2;
    }

    /// <summary>
    /// Posts facebookUser.uid as a string under facebookAccount. A null facebookUser throws before
    /// any request is sent, after status 0 and the delegate have already been set.
    /// </summary>
    public void requestFacebookConnect(FacebookUserData facebookUser, FacebookConnectDelegate _facebookConnectDelegate)
    {
        NetworkRequestManager.requestFacebookConnectStatus = 0;
        this.facebookConnectDelegate = _facebookConnectDelegate;

        FacebookConnectAction facebookConnectAction = new FacebookConnectAction();
        ArrayList postData = new ArrayList();
        // uid is converted with ToString, so the server receives its text form, not a numeric
        // field.
        postData.Add(new PostData("facebookAccount", facebookUser.uid.ToString()));
        facebookConnectAction.preparePostData(postData);
        facebookConnectAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(facebookConnectAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                requestFacebookConnectStatus = ExceptionHandler(t.Error);

                if (this.facebookConnectDelegate != null)
                {
                    // Reports only the mapped error code.
                    this.facebookConnectDelegate(requestFacebookConnectStatus);
                    this.facebookConnectDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestFacebookConnectStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    public void recieveFacebookConnect(int result)
    {
        if (this.facebookConnectDelegate != null)
        {
            this.facebookConnectDelegate(result);
            this.facebookConnectDelegate = null;
        }

        NetworkRequestManager.requestFacebookConnectStatus = 2;
    }

    /// <summary>
    /// Sends the invite-check request without any post data. On error the delegate gets the mapped
    /// code and a null user string, so handlers must allow null on that path.
    /// </summary>
    public void requestFacebookInviteCheck(List<FacebookUserData> facebookUsers, FacebookInviteCheckDelegate _facebookInviteCheckDelegate)
    {
        NetworkRequestManager.requestFacebookInviteCheckStatus = 0;
        this.facebookInviteCheckDelegate = _facebookInviteCheckDelegate;

        FacebookInviteCheckAction facebookInviteCheckAction = new FacebookInviteCheckAction();
        facebookInviteCheckAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(facebookInviteCheckAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                requestFacebookInviteCheckStatus = ExceptionHandler(t.Error);

                if (this.facebookInviteCheckDelegate != null)
                {
                    // The second argument is null here, while recieveFacebookInviteCheck passes
                    // whatever string the response held.
                    this.facebookInviteCheckDelegate(requestFacebookInviteCheckStatus, null);
                    this.facebookInviteCheckDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestFacebookInviteCheckStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    public void recieveFacebookInviteCheck(int result, string facebookUsers)
    {
        if (this.facebookInviteCheckDelegate != null)
        {
            this.facebookInviteCheckDelegate(result, facebookUsers);
            this.facebookInviteCheckDelegate = null;
        }

        NetworkRequestManager.requestFacebookInviteCheckStatus = 2;
    }

    /// <summary>
    /// The facebookUsers string is posted unchanged as facebookAccounts; any joining or formatting
    /// of several accounts must already be done by the caller.
    /// </summary>
    public void requestFacebookInviteReserve(string facebookUsers, FacebookInviteReserveDelegate _facebookInviteReserveDelegate)
    {
        NetworkRequestManager.requestFacebookInviteReserveStatus = 0;
        this.facebookInviteReserveDelegate = _facebookInviteReserveDelegate;

        FacebookInviteReserveAction facebookInviteReserveAction = new FacebookInviteReserveAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("facebookAccounts", facebookUsers));
        facebookInviteReserveAction.preparePostData(postData);
        facebookInviteReserveAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(facebookInviteReserveAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                requestFacebookInviteReserveStatus = ExceptionHandler(t.Error);

                if (this.facebookInviteReserveDelegate != null)
                {
                    // On failure inviteSuccessIdList is null, unlike the success path, which
                    // passes the server's string.
                    this.facebookInviteReserveDelegate(requestFacebookInviteReserveStatus, null);
                    this.facebookInviteReserveDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestFacebookInviteReserveStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    public void recieveFacebookInviteReserve(int result, string inviteSuccessIdList)
    {
        if (this.facebookInviteReserveDelegate != null)
        {
            this.facebookInviteReserveDelegate(result, inviteSuccessIdList);
            this.facebookInviteReserveDelegate = null;
        }

        NetworkRequestManager.requestFacebookInviteReserveStatus = 2;
    }

    /// <summary>
    /// Sends the disconnect request without post data; both exit paths report a single int to the
    /// stored delegate.
    /// </summary>
    public void requestFacebookDisconnect(FacebookDisconnectDelegate _facebookDisconnectDelegate)
    {
        NetworkRequestManager.requestFacebookDisconnectStatus = 0;
        this.facebookDisconnectDelegate = _facebookDisconnectDelegate;

        FacebookDisconnectAction facebookDisconnectAction = new FacebookDisconnectAction();
        facebookDisconnectAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(facebookDisconnectAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                requestFacebookDisconnectStatus = ExceptionHandler(t.Error);

                if (this.facebookDisconnectDelegate != null)
                {
                    this.facebookDisconnectDelegate(requestFacebookDisconnectStatus);
                    this.facebookDisconnectDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestFacebookDisconnectStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    public void recieveFacebookDisconnect(int result)
    {
        if (this.facebookDisconnectDelegate != null)
        {
            this.facebookDisconnectDelegate(result);
            this.facebookDisconnectDelegate = null;
        }

        NetworkRequestManager.requestFacebookDisconnectStatus = 2;
    }

    /// <summary>
    /// Posts the user id as field i and the page as field pg. On error the delegate gets zero
    /// totals and an empty list.
    /// </summary>
    public void requestPresentList(int userId, int pageId, PresentDataListDelegate _presentDataListDelegate)
    {
        NetworkRequestManager.requestPresentDataListStatus = 0;
        this.presentDataListDelegate = _presentDataListDelegate;

        PresentListAction presentListAction = new PresentListAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("i", userId));
        postData.Add(new PostData("pg", pageId));
        presentListAction.preparePostData(postData);
        presentListAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(presentListAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                NetworkRequestManager.requestPresentDataListStatus = ExceptionHandler(t.Error);

                if(this.presentDataListDelegate != null)
                {
                    // total and pageMax are both 0 on failure, so a paging screen built from this
                    // reply shows no pages.
                    this.presentDataListDelegate(NetworkRequestManager.requestPresentDataListStatus, 0, 0, new ArrayList());
                    this.presentDataListDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestPresentDataListStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Forwards total, pageMax and the page's items exactly as parsed, then sets status 2.
    /// </summary>
    public void recievePresentDataList(int result, int total, int pageMax, ArrayList presentDataList)
    {
        if(this.presentDataListDelegate != null)
        {
            this.presentDataListDelegate(result, total, pageMax, presentDataList);
            this.presentDataListDelegate = null;
        }

        NetworkRequestManager.requestPresentDataListStatus = 2;
    }

    /// <summary>
    /// Sends the user id and a comma-joined id list under presentid. A null presentIdArray throws
    /// at its Length, after the status and delegate are set.
    /// </summary>
    public void requestPresentAccept(int userId, int[] presentIdArray, PresentAcceptDelegate _presentAcceptDelegate)
    {
        NetworkRequestManager.requestPresentAcceptDataListStatus = 0;
        this.presentAcceptDelegate = _presentAcceptDelegate;

        PresentAcceptAction presentAcceptAction = new PresentAcceptAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("i", userId));

        // Each id is turned into text first so String.Join can join them; for example {12, 7, 30}
        // becomes "12,7,30", and an empty array gives "".
        String[] presentIdStringArray = new String[presentIdArray.Length];

        for(int i = 0; i < presentIdArray.Length; ++i)
            presentIdStringArray[i] = Convert.ToString(presentIdArray[i]);

        string presentIdString = String.Join(",", presentIdStringArray);

        postData.Add(new PostData("presentid", presentIdString));
        presentAcceptAction.preparePostData(postData);
        presentAcceptAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(presentAcceptAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                NetworkRequestManager.requestPresentAcceptDataListStatus = ExceptionHandler(t.Error);

                if(this.presentAcceptDelegate != null)
                {
                    // On error the accept list is a new empty ArrayList, never null.
                    this.presentAcceptDelegate(NetworkRequestManager.requestPresentAcceptDataListStatus, new ArrayList());
                    this.presentAcceptDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestPresentAcceptDataListStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    public void recievePresentAccept(int result, ArrayList presentAcceptList)
    {
        if(this.presentAcceptDelegate != null)
        {
            this.presentAcceptDelegate(result, presentAcceptList);
            this.presentAcceptDelegate = null;
        }

        NetworkRequestManager.requestPresentAcceptDataListStatus = 2;
    }

    /// <summary>
    /// Posts hash under unikey. This is the only request here that is also registered for a time
    /// check before it starts.
    /// </summary>
    public void requestUserCardList(int userId, int hash, UserCardListDelegate _userCardListDelegate)
    {
        NetworkRequestManager.requestUserCardDataListStatus = 0;
        this.userCardListDelegate = _userCardListDelegate;

        UserCardListAction userCardListAction = new UserCardListAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("unikey", hash));
        userCardListAction.preparePostData(postData);
        userCardListAction.request2Server();

        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(userCardListAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                NetworkRequestManager.requestUserCardDataListStatus = ExceptionHandler(t.Error);

                if(this.userCardListDelegate != null)
                {
                    this.userCardListDelegate(NetworkRequestManager.requestUserCardDataListStatus, new ArrayList());
                    this.userCardListDelegate = null;
                }
            }
        });

        NetworkRequestManager.requestUserCardDataListStatus = 1;
        // タイムアウトを検証する．
        responseWaitTask.Cancellation = new CancellationTokenSource();
        BattleDataManager.GetInstance().startCoutTime(responseWaitTask);
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Posts hash 0, as the card edit screen does.
    /// </summary>
    public void requestUserCardList(int userId, UserCardListDelegate _userCardListDelegate)
    {
        // userId and the delegate are forwarded unchanged.
        requestUserCardList(userId, 0, _userCardListDelegate);
    }

    /// <summary>
    /// Delivers the card list and sets status 2. The delegate is cleared so a repeated response
    /// cannot call it twice.
    /// </summary>
    public void recieveUserCardList(int result, ArrayList userCardList)
    {
        if(this.userCardListDelegate != null)
        {
            this.userCardListDelegate(result, userCardList);
            this.userCardListDelegate = null;
        }

        NetworkRequestManager.requestUserCardDataListStatus = 2;
    }

    /// <summary>
    /// Sets the status field for the chosen image size to 0, resets the shared card counters and
    /// hands the list to requestImageData, then sets that size's status to 1. An imageSizeType not
    /// among the four cases changes no status field, but the image request is still made.
    /// </summary>
    public void requestUserCardImage(ArrayList userCardDataList, int imageSizeType, ImageRequestDelegate imageRequestDelegate)
    {
        switch(imageSizeType)
        {
        case (int)NetworkImageSizeType.SIZE_TYPE_S:
        {
            requestUserCardSmallImageStatus = 0;
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_M:
        {
            requestUserCardMiddleImageStatus = 0;
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_L:
        {
            requestUserCardBigImageStatus = 0;
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_M_IMAGE2:
        {
            requestUserCardMiddleImage2Status = 0;
            break;
        }
        }

        // totalUserCardCount and cardCount are single instance fields, not kept per size, so a
        // call for one size resets them for any batch of another size still running.
        this.totalUserCardCount = userCardDataList.Count;

        this.cardCount = 0;

        // The three method groups become requestImageData's callbacks to build each request, store
        // each image and report completion. The final 0 is passed as is.
        requestImageData(userCardDataList, imageSizeType, createCardImageRequest, setUserCardImage, recieveUserCardImage, imageRequestDelegate, 0);

        switch(imageSizeType)
        {
        case (int)NetworkImageSizeType.SIZE_TYPE_S:
        {
            requestUserCardSmallImageStatus = 1;
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_M:
        {
            requestUserCardMiddleImageStatus = 1;
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_L:
        {
            requestUserCardBigImageStatus = 1;
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_M_IMAGE2:
        {
            requestUserCardMiddleImage2Status = 1;
            break;
        }
        }
    }

    /// <summary>
    /// Records the outcome for one image size. Only NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR is kept
    /// as a distinct status; any other result, other error codes included, becomes 2.
    /// </summary>
    public void recieveUserCardImage(int result, int imageSizeType)
    {
        switch(imageSizeType)
        {
        case (int)NetworkImageSizeType.SIZE_TYPE_S:
        {
            // For example, a small-size reply with the not-found code leaves
            // requestUserCardSmallImageStatus at that code, while a result of 0 sets it to 2.
            if (result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
            {
                requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
            }
            else
            {
                requestUserCardSmallImageStatus = 2;
            }
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_M:
        {
            if (result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
            {
                requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
            }
            else
            {
                requestUserCardMiddleImageStatus = 2;
            }
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_L:
        {
            if (result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
            {
                requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
            }
            else
            {
                requestUserCardBigImageStatus = 2;
            }
            break;
        }
        case (int)NetworkImageSizeType.SIZE_TYPE_M_IMAGE2:
        {
            if (result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
            {
                requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
            }
            else
            {
                requestUserCardMiddleImage2Status = 2;
            }
            break;
        }
        }
    }

    /// <summary>
    /// Sends the ids to sell as one comma-separated usercardid field. Only the success delegate is
    /// stored on this class; the error delegate goes to the action and is captured by the error
    /// handler below.
    /// </summary>
    public void requestCardSell(ArrayList cardIdList, CardSellDelegate _cardSellDelegate, CardSellErrorDelegate _cardSellErrorDelegate)
    {
        NetworkRequestManager.requestCardSellStatus = 0;
        this.cardSellDelegate = _cardSellDelegate;
        
        string usercardidStr = string.Empty;
        // Each element is unboxed with (int), so the list must hold boxed ints; any other element
        // type throws InvalidCastException.
        for(int i = 0; i < cardIdList.Count; i++)
        {
            int cardId = (int)cardIdList[i];
            usercardidStr += cardId + ",";
        }
        // Drops the trailing comma, so {101, 205} gives "101,205,", which becomes "101,205". An
        // empty list leaves "", and Substring(0, -1) throws ArgumentOutOfRangeException before
        // anything is sent.
        usercardidStr = usercardidStr.Substring(0, usercardidStr.Length - 1);

        ArrayList postData = new ArrayList();
        postData.Add(new PostData("usercardid", usercardidStr));
        CardSellAction cardSellAction = new CardSellAction();
        // The action keeps its own reference to the error delegate, separate from the local that
        // the handler below captures.
        cardSellAction.cardSellErrorDelegate = _cardSellErrorDelegate;
        cardSellAction.preparePostData(postData);
        cardSellAction.request2Server();
        
        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(cardSellAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                NetworkRequestManager.requestCardSellStatus = ExceptionHandler(t.Error);
                
                // A network failure is reported through the error delegate, not cardSellDelegate,
                // which stays set until the next request replaces it.
                if(_cardSellErrorDelegate != null)
                {
                    _cardSellErrorDelegate(NetworkRequestManager.requestCardSellStatus);
                    // This clears only the captured local, so a second run of this handler would
                    // not call it again; the action's own reference is untouched.
                    _cardSellErrorDelegate = null;
                }
            }
        });
        
        NetworkRequestManager.requestCardSellStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }
    
    /// <summary>
    /// The success delegate gets the sale amount and the new total money, with no status code.
    /// </summary>
    public void recieveCardSell(int sales, int totalMoney)
    {
        if(this.cardSellDelegate != null)
        {
            this.cardSellDelegate(sales, totalMoney);
            this.cardSellDelegate = null;
        }
        
        NetworkRequestManager.requestCardSellStatus = 2;
    }

    /// <summary>
    /// Same id-joining steps as requestCardSell, plus the base card id posted as a number under
    /// baseusercardid. Errors go to the error delegate that the action and the handler below both
    /// hold.
    /// </summary>
    public void requestCardCompo(int baseUserCardId, ArrayList cardIdList, CardCompoDelegate _cardCompoDelegate, CardCompoErrorDelegate _cardCompoErrorDelegate)
    {
        NetworkRequestManager.requestCardCompoStatus = 0;
        this.cardCompoDelegate = _cardCompoDelegate;
        
        string usercardidStr = string.Empty;
        for(int i = 0; i < cardIdList.Count; i++)
        {
            int cardId = (int)cardIdList[i];
            usercardidStr += cardId + ",";
        }
        // With {4, 9} the field becomes "4,9". An empty list throws here, after status 0 and
        // cardCompoDelegate are already set.
        usercardidStr = usercardidStr.Substring(0, usercardidStr.Length - 1);

        ArrayList postData = new ArrayList();
        postData.Add(new PostData("usercardid", usercardidStr));
        postData.Add(new PostData("baseusercardid", baseUserCardId));
        CardCompoAction cardCompoAction = new CardCompoAction();
        cardCompoAction.cardCompoErrorDelegate = _cardCompoErrorDelegate;
        cardCompoAction.preparePostData(postData);
        cardCompoAction.request2Server();
        
        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(cardCompoAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                NetworkRequestManager.requestCardCompoStatus = ExceptionHandler(t.Error);
                
                if(_cardCompoErrorDelegate != null)
                {
                    _cardCompoErrorDelegate(NetworkRequestManager.requestCardCompoStatus);
                    _cardCompoErrorDelegate = null;
                }
            }
        });
        
        NetworkRequestManager.requestCardCompoStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Passes the compose result, including the old and new awake skill levels, to the stored
    /// delegate, then sets status 2.
    /// </summary>
    public void recieveCardCompo(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel)
    {
        if(this.cardCompoDelegate != null)
        {
            this.cardCompoDelegate(totalMoney, composedCardData, userCardDataList, levelUpInfoDataArray, isAwakeSkillUp, oldAwakeSkillLevel, newAwakeSkillLevel);
            this.cardCompoDelegate = null;
        }
        
        NetworkRequestManager.requestCardCompoStatus = 2;
    }

    /// <summary>
    /// Follows the compose flow: joined usercardid plus baseusercardid, with failures reported
    /// through the error delegate instead of cardEvolveDelegate.
    /// </summary>
    public void requestCardEvolve(int baseUserCardId, ArrayList cardIdList, CardEvolveDelegate _cardEvolveDelegate, CardEvolveErrorDelegate _cardEvolveErrorDelegate)
    {
        NetworkRequestManager.requestCardEvolveStatus = 0;
        this.cardEvolveDelegate = _cardEvolveDelegate;
        
        string usercardidStr = string.Empty;
        for(int i = 0; i < cardIdList.Count; i++)
        {
            int cardId = (int)cardIdList[i];
            usercardidStr += cardId + ",";
        }
        // Removes the final comma, so an empty id list throws ArgumentOutOfRangeException before
        // the request is built.
        usercardidStr = usercardidStr.Substring(0, usercardidStr.Length - 1);

        ArrayList postData = new ArrayList();
        postData.Add(new PostData("usercardid", usercardidStr));
        postData.Add(new PostData("baseusercardid", baseUserCardId));
        CardEvolveAction cardEvolveAction = new CardEvolveAction();
        cardEvolveAction.cardEvolveErrorDelegate = _cardEvolveErrorDelegate;
        cardEvolveAction.preparePostData(postData);
        cardEvolveAction.request2Server();
        
        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(cardEvolveAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                NetworkRequestManager.requestCardEvolveStatus = ExceptionHandler(t.Error);
                
                if(_cardEvolveErrorDelegate != null)
                {
                    _cardEvolveErrorDelegate(NetworkRequestManager.requestCardEvolveStatus);
                    _cardEvolveErrorDelegate = null;
                }
            }
        });
        
        NetworkRequestManager.requestCardEvolveStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }

    /// <summary>
    /// Forwards total money, the evolved card and the updated card list, then clears the delegate
    /// and sets status 2.
    /// </summary>
    public void recieveCardEvolve(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList)
    {
        if(this.cardEvolveDelegate != null)
        {
            this.cardEvolveDelegate(totalMoney, composedCardData, userCardDataList);
            this.cardEvolveDelegate = null;
        }
        
        NetworkRequestManager.requestCardEvolveStatus = 2;
    }

    /// <summary>
    /// Joins friend ids with commas under friendId. Unlike the card methods there is no cast, so
    /// each element is joined by string concatenation and a null element adds an empty entry.
    /// </summary>
    public void requestAddFollowUser(ArrayList friendIdList, AddFollowUserDelegate _addFollowUserDelegate, AddFollowUserErrorDelegate _addFollowUserErrorDelegate)
    {
        NetworkRequestManager.requestAddFollowUserStatus = 0;
        this.addFollowUserDelegate = _addFollowUserDelegate;
        
        string friendIdStr = string.Empty;
        for(int i = 0; i < friendIdList.Count; i++)
        {
            friendIdStr += friendIdList[i] + ",";
        }
        // For {3, 8} the text is "3,8,", trimmed to "3,8". An empty list throws here.
        friendIdStr = friendIdStr.Substring(0, friendIdStr.Length - 1);

        FollowUserAction followUserAction = new FollowUserAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("friendId", friendIdStr));
        followUserAction.addFollowUserErrorDelegate = _addFollowUserErrorDelegate;
        followUserAction.preparePostData(postData);
        followUserAction.request2Server();
        
        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(followUserAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                NetworkRequestManager.requestAddFollowUserStatus = ExceptionHandler(t.Error);
                
                if(_addFollowUserErrorDelegate != null)
                {
                    _addFollowUserErrorDelegate(NetworkRequestManager.requestAddFollowUserStatus);
                    _addFollowUserErrorDelegate = null;
                }
            }
        });
        
        NetworkRequestManager.requestAddFollowUserStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }
    
    /// <summary>
    /// Hands the follow status, user status, friend totals and per-friend follow states to the
    /// stored delegate, then sets status 2.
    /// </summary>
    public void recieveFollowUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
        if(this.addFollowUserDelegate != null)
        {
            this.addFollowUserDelegate(status, userStatusData, friendTotalNumData, friendFollowStatusDataList);
            this.addFollowUserDelegate = null;
        }
        
        NetworkRequestManager.requestAddFollowUserStatus = 2;
    }

    /// <summary>
    /// Builds the friendId field as requestAddFollowUser does, with failures going to the delete
    /// error delegate held by both the action and the handler.
    /// </summary>
    public void requestDeleteFollowUser(ArrayList friendIdList, DeleteFollowUserDelegate _deleteFollowUserDelegate, DeleteFollowUserErrorDelegate _deleteFollowUserErrorDelegate)
    {
        NetworkRequestManager.requestDeleteFollowUserStatus = 0;
        this.deleteFollowUserDelegate = _deleteFollowUserDelegate;
        
        string friendIdStr = string.Empty;
        for(int i = 0; i < friendIdList.Count; i++)
        {
            friendIdStr += friendIdList[i] + ",";
        }
        friendIdStr = friendIdStr.Substring(0, friendIdStr.Length - 1);

        DeleteFollowUserAction deleteFollowUserAction = new DeleteFollowUserAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("friendId", friendIdStr));
        deleteFollowUserAction.deleteFollowUserErrorDelegate = _deleteFollowUserErrorDelegate;
        deleteFollowUserAction.preparePostData(postData);
        deleteFollowUserAction.request2Server();
        
        // レスポンスを全て受け取るルーチンをこのクラスに持たないように直した．
        Task responseWaitTask = new Task<WWW>(deleteFollowUserAction.WaitForNetworkConnection).OnComplete(t =>
        {
            if(t.Error != null)
            {
                NetworkRequestManager.requestDeleteFollowUserStatus = ExceptionHandler(t.Error);
                
                if(_deleteFollowUserErrorDelegate != null)
                {
                    _deleteFollowUserErrorDelegate(NetworkRequestManager.requestDeleteFollowUserStatus);
                    _deleteFollowUserErrorDelegate = null;
                }
            }
        });
        
        NetworkRequestManager.requestDeleteFollowUserStatus = 1;
        gameObject.StartCoroutine(responseWaitTask);
    }
    
    /// <summary>
    /// Forwards the delete result and updated totals, clears the delegate and marks the request
    /// finished with status 2.
    /// </summary>
    public void recieveDeleteFollowUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {
        if(this.deleteFollowUserDelegate != null)
        {
            this.deleteFollowUserDelegate(status, userStatusData, friendTotalNumData);
            this.deleteFollowUserDelegate = null;
        }
        
        NetworkRequestManager.requestDeleteFollowUserStatus = 2;
    }
}
