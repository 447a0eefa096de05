/*
 * Links a game account to Facebook, unlinks it, invites friends and posts a feed, by chaining
 * asynchronous steps. Each public entry point saves the caller's success and failure callbacks in
 * static fields. It then calls FacebookService, and on success sends a request through
 * NetworkRequestManager, whose delegate picks a localized message and passes it to the saved
 * callbacks. The callbacks, friend list and post text are all static, so starting a new flow
 * before the last one finishes overwrites them. Server results of zero or more count as success.
 * The timing helpers log the seconds elapsed between steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FacebookConnectHelper 
{
	/// <summary>
	/// A single start mark shared by every flow; each step resets it and the next reply logs the
	/// time elapsed since.
	/// </summary>
	private static float sDbgTime = 0 ;
	private static void resetElapsedTime(){
		sDbgTime = Time.realtimeSinceStartup;
	}
	private static void dumpElapsedTime(string tag=""){
		Debug.Log(tag + (Time.realtimeSinceStartup - sDbgTime).ToString() + " [sec]");
	}

	/// <summary>
	/// Negative server result codes. The delegates compare against them to pick a specific message,
	/// and any other negative value gets the generic failure text.
	/// </summary>
	private static int RET_EMPTY_FB_ACCOUNT			= -1;	//facebook無しのアカウントに紐付け
	private static int RET_CONNECTED_FB_ACCOUNT		= -2;	//facebook紐付け済みのアカウントにfacebook紐付け
	private static int RET_CONNECTRD_QUIZ_ACCOUNT	= -3;	//f51ログイン済みのアカウントにfacebook紐付け
    private static int RET_EMPTY_INVITE_ACCOUNT      = -4;   //招待者なし
    private static int RET_OVER_INVITE_COUNT         = -5;   //招待上限
    private static int RET_NO_FB_ACCOUNT             = -6;

	private static System.Action<string> facebookComplete = null;
	private static System.Action<string> facebookFailed = null;

	/// <summary>
	/// Passed as the count argument to GetFriends.
	/// </summary>
	private static int GET_FRIEDNS_LIMIT;
	/// <summary>
	/// Stored from the friend fetch in InviteFriends and read later by GetInviteFriends, once the
	/// server's invite-check reply arrives.
	/// </summary>
	private static List<FacebookUserData> fbFriends = null;

	/// <summary>
	/// msg and img hold the post between PostFeedFacebook and OnFbEventComplete, because a server
	/// round trip sits between them.
	/// </summary>
	private static string msg;
    private static string img;

	/// <summary>
	/// FacebookのOAuth認証し、認証成功した場合Facebookのアカウント情報を取得する
	/// 表向きメソッド名は「連携」
	/// </summary>
	public static void LoginFacebook(
		System.Action<string> onComplete,
		System.Action<string> onFail)
	{
		facebookComplete = onComplete;
		facebookFailed = onFail;
		// The Facebook profile is fetched first. Only on success is the server asked to link it,
		// and its reply comes back through delegateConnectFacebook.
		GetMe(
			// 認証成功
			(user) => {

			// ラップ設定を呼び出す
			NetworkRequestManager.GetInstance().requestFacebookConnect(user, delegateConnectFacebook);

		}, onFail);

	}
	
	public static void delegateConnectFacebook(int result)
	{

		Debug.Log("delegateConnectFacebook: " + result.ToString());
		dumpElapsedTime("[API_ConnectFacebook]:");

		if (0 <= result && facebookComplete != null)
		{
			facebookComplete(GameString.GetString("FB_LOGIN_OK"));
		}
		else
		{
			// After any failure message the device's Facebook session is logged out, with no
			// callback.
			if (result == FacebookConnectHelper.RET_CONNECTED_FB_ACCOUNT)
			{
				facebookFailed(GameString.GetString("FB_LOGIN_NG_CONNECTED_FB"));
			}
			else if (result == FacebookConnectHelper.RET_CONNECTRD_QUIZ_ACCOUNT)
			{
				facebookFailed(GameString.GetString("FB_LOGIN_NG_CONNECTED_QUIZ"));
			}
			else
			{
				facebookFailed(GameString.GetString("FB_LOGIN_NG"));
			}

			Singleton<FacebookService>.GetInstance().Logout(null);
		}

	}
	
	/// <summary>
	/// Facebookのアカウント情報を取得する
	/// </summary>
	private static void GetMe(System.Action<FacebookUserData> onComplete, System.Action<string> onFail)
	{
		resetElapsedTime();
		Singleton<FacebookService>.GetInstance().GetMe((facebookUser, getMeResult) =>
		{
			// A FAILED result also arrives when FacebookReceiver's 10-second timeout runs out
			// before a reply.
			if (getMeResult.Ret != FacebookOperationResult.SUCCESS)
			{
				// 失敗
				Debug.LogError("Facebook login failed:\n\t" + getMeResult.InnerException.ToString());
				onFail(GameString.GetString("FB_LOGIN_NG"));
			}
			else
			{
				// 成功
				Debug.Log(
					"Facebook login:\n\t" + 
					facebookUser.uid + "\n\t" + 
					facebookUser.first_name + " " + 
					facebookUser.last_name);

				dumpElapsedTime("[FacebookService.GetMe]:");
				if (onComplete != null)
				{
					onComplete(facebookUser);
				}
			}

		});

	}
	
	/// <summary>
	/// FacebookのOAuth認証し、認証成功した場合Facebookのフレンド情報を取得する
	/// </summary>
	public static void InviteFriends(System.Action<string> onComplete, System.Action<string> onFail, System.Action<string> onLoginFail)
	{
		facebookComplete = onComplete;
		facebookFailed = onFail;
        
		GetMe((user) => {

			// Inviting requires the Facebook user to be the one already linked to the player. On a
			// mismatch the flow reports a login failure and logs out.
			if (EL_Singleton<PlayersStatus>.GetInstance().GetFacebookId() != user.uid.ToString()) {
				// 失敗
				onLoginFail (GameString.GetString ("FB_LOGIN_NG"));
				Singleton<FacebookService>.GetInstance ().Logout (null);
                return;
            }

			GetUserFriends((users) => {
                fbFriends = users;

                // ラップ招待チェック
                NetworkRequestManager.GetInstance().requestFacebookInviteCheck(fbFriends.ToList(), delegateInviteCheckFacebook);

			}, onFail);

		}, onLoginFail);
	}
	
	public static void delegateInviteCheckFacebook(int result, string facebookUsers)
	{
		
		Debug.Log("delegateInviteCheckFacebook: " + result.ToString());
		
		dumpElapsedTime("[API_InviteCheckFacebook]:");

		// The result code is only logged here; the returned id list alone decides what happens
		// next.
		string inviteFriends = GetInviteFriends(facebookUsers);
        
        // 招待済みを除いたフレンドが0件
        if (inviteFriends == string.Empty)
        {
            facebookFailed(GameString.GetString("FB_INVITE_NO_FRIEND"));
            return;
        }

        // 招待を送る
        InviteNewFriends(inviteFriends, (users) => {
            // ラップ招待登録
            resetElapsedTime();
            // users is the raw string that the native invite dialog returned, passed unchanged to
            // the server.
            NetworkRequestManager.GetInstance().requestFacebookInviteReserve(users, delegateInviteReserveFacebook);
        
        }, facebookFailed);

	}

	public static void delegateInviteReserveFacebook(int result, string inviteSuccessIdList)
	{
		Debug.Log("delegateInviteReserveFacebook: " + result.ToString());
		
		dumpElapsedTime("[API_InviteReserveFacebook]:");

        if (0 <= result && facebookComplete != null)
		{
            if (string.IsNullOrEmpty(inviteSuccessIdList))
			{
				facebookFailed(GameString.GetString("FB_INVITE_NG") + "\n\n" + GameString.GetString("FB_INVITE_ADVICE"));
            }
            else
			{
                // For "11,22,33" the count is 3, so FB_INVITE_OK is formatted with "3". A single
                // id uses the separate FB_INVITE_OK_1 text.
                string[] successIdList = inviteSuccessIdList.Split(',');
                int successCnt = successIdList.Length;

                if(1<successCnt){
                    string baseString = GameString.GetString("FB_INVITE_OK");
                    string result_msg = string.Format(baseString, successCnt.ToString());
                    facebookComplete(result_msg + "\n\n" + GameString.GetString("FB_INVITE_ADVICE"));
                }
                else if(successCnt==1){
                    facebookComplete(GameString.GetString("FB_INVITE_OK_1") + "\n\n" + GameString.GetString("FB_INVITE_ADVICE"));
                }
                else{
                    facebookFailed(GameString.GetString("FB_INVITE_NG") + "\n\n" + GameString.GetString("FB_INVITE_ADVICE"));
                }
            }
		}
		else
		{
			facebookFailed(GameString.GetString("FB_INVITE_NG"));
		}

	}

    //招待済みフレンド除外
    private static string GetInviteFriends(string invitedFrineds)
    {
        // フレンドを取得
        int count = 0;
        // Sized for every friend and filled from the front with ids not yet invited; count says
        // how many slots are used.
        string[] inviteFriendsIdList = new string[fbFriends.Count];

        string[] invitedList = invitedFrineds.Split(',');

        for (int i = 0; i < fbFriends.Count; i++)
        {
            FacebookUserData fb = fbFriends[i];

            bool match = false;
            // An empty reply splits to one empty element, so matching is skipped and every friend
            // becomes a candidate.
            if (invitedFrineds != string.Empty)
            {
                foreach (var invited in invitedList)
                {
                    if (fb.uid.ToString() == invited)
                    {
                        match = true;
                        break;
                    }
                }
            }

            // アカウントが招待対象と一致しなかったら
            if (!match)
            {
                inviteFriendsIdList[count] = Convert.ToString(fb.uid);
                count++;
            }
        }

        if(count<0)
        {
            return string.Empty;
        }

        // A single candidate is returned as it is, without shuffling.
        if(count == 1)
        {
            return inviteFriendsIdList[0];
        }

        string inviteFriends = string.Empty;
        // The first count slots are shuffled and then up to 10 are taken. With friends 1, 2 and 3
        // and invited "2", the candidates are 1 and 3 in random order, giving "1,3" or "3,1".
        string[] list = Order(inviteFriendsIdList, count);

        // Caps a send at 10 ids; with 25 candidates, 10 random ones are joined. Zero candidates
        // produce an empty string, which the caller reports as no friends.
        int inviteCnt = 10;
        if(count<inviteCnt){
            inviteCnt = count;
        }

        for (int i = 0; i < inviteCnt; i++)
        {
            if (i != 0) {
	            inviteFriends += ",";
            };
            inviteFriends += list[i];
        }

        return inviteFriends;
    }

	/// <summary>
	/// フレンドリストをランダムに並び替える
	/// </summary>
	private static string[] Order(string[] facebookAccounts, int listCnt)
	{

        // 配列をシャッフルする
        foreach (var str in facebookAccounts)
        {
            // Makes one random swap per array element. Both indices lie in [0, listCnt), because
            // Unity's integer Range excludes its maximum, so unused slots past listCnt never move
            // in. The array is changed in place and returned.
            int fromPos = UnityEngine.Random.Range(0, listCnt);
            int toPos = UnityEngine.Random.Range(0, listCnt);

            // A <-> B
            string current = facebookAccounts[fromPos];
            facebookAccounts[fromPos] = facebookAccounts[toPos];
            facebookAccounts[toPos] = current;
        }

		return facebookAccounts;;
	}


	/// <summary>
	/// フレンドに招待を送る
	/// </summary>
	private static void InviteNewFriends(  string inviteIdList, System.Action<string> onComplete, System.Action<string> onFail)
	{
		// 招待を送る
		resetElapsedTime();
        string invite_code = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
        string source = GameString.GetString("SNS_MESSAGE");

        // The localized template receives the invite code as {0}, and its {1} and {2} are filled
        // with empty strings.
        string inviteMsg = string.Format(source, invite_code, string.Empty, string.Empty);

        Singleton<FacebookService>.GetInstance().InviteFriends(inviteIdList, inviteMsg, (users, getFriendsResult) =>
		{
			// A cancel reaches onFail with an empty string. Any result other than FAILED or CANCEL
			// goes to onComplete with the native reply.
			if (getFriendsResult.Ret == FacebookOperationResult.FAILED)
			{
				// 失敗
				Debug.LogError("Facebook friends failed:\n\t" + getFriendsResult.InnerException.ToString());
                onFail(GameString.GetString("FB_INVITE_NG"));
			}
			else if (getFriendsResult.Ret == FacebookOperationResult.CANCEL)
			{
				Debug.Log("Facebook invite friends canceled:\n\t" + getFriendsResult.InnerException.ToString());
				onFail(string.Empty);
			}
			else
			{
				// 成功
				Debug.Log("Facebook friends:\n\t" + users);

				dumpElapsedTime("[FacebookService.InviteFriends]:");
				if (onComplete != null)
				{
					onComplete(users);
				}
			}
		});
	}
	
	/// <summary>
	/// Facebookフレンドリストを取得する
	/// </summary>
	private static void GetUserFriends(System.Action<List<FacebookUserData>> onComplete, System.Action<string> onFail)
	{
		resetElapsedTime();
		// Asks for friends of any app status, excluding the player, from offset 0.
		Singleton<FacebookService>.GetInstance().GetFriends(false, false, 0, GET_FRIEDNS_LIMIT,
			(facebookUsers, getFriendsResult) =>
		{
			if (getFriendsResult.Ret != FacebookOperationResult.SUCCESS)
			{
				// 失敗
				Debug.LogError("Facebook friends failed:\n\t" + getFriendsResult.InnerException.ToString());
				onFail(GameString.GetString("FB_INVITE_NG"));
			}
			else
			{
				// 成功
				Debug.Log("Facebook friends:\n\t" + 
					string.Join("\n\t", facebookUsers.Select(u => u.uid.ToString() + " " + u.first_name + " " + u.last_name).ToArray()));
				
				dumpElapsedTime("[FacebookService.GetUserFriends]:");
				if (onComplete != null)
				{
					onComplete(facebookUsers);
				}
			}

		});

	}

	/// <summary>
	/// FacebookのOAuthを解除する
	/// 表向きメソッド名は「連携解除」
	/// </summary>
	public static void LogoutFacebook(System.Action<string> onComplete, System.Action<string> onFail)
	{
		facebookComplete = onComplete;
		facebookFailed = onFail;
		resetElapsedTime();
		// Whatever the logout result, the server is then asked to drop the link.
		Singleton<FacebookService>.GetInstance().Logout((logoutResult) =>
		{
			dumpElapsedTime("[FacebookService.Logout]:");

			// ラップ解除アクション
			NetworkRequestManager.GetInstance().requestFacebookDisconnect(delegateDisconnectFacebook);

		});
	}

	public static void delegateDisconnectFacebook(int result)
	{
		
		Debug.Log("delegateDisconnectFacebook: " + result.ToString());
		dumpElapsedTime("[API_DisconnectFacebook]:");

		if (0 <= result && facebookComplete != null)
		{
            facebookComplete(GameString.GetString("FB_LOGOUT_OK"));
        }
        else if (result == FacebookConnectHelper.RET_NO_FB_ACCOUNT && facebookComplete != null)
        {
            facebookComplete(GameString.GetString("FB_LOGOUT_OK"));
		}
		else
		{
			facebookFailed(GameString.GetString("FB_LOGOUT_NG"));
		}
	}
	

	/// <summary>
	/// Facebookのアカウント情報を取得し、Facebookに投稿する
	/// </summary>
	public static void PostFeedFacebook(string message, string image, System.Action<string> onComplete)
	{
		msg = message;
        img = image;
		facebookComplete = onComplete;
		
		// This flow has no failure callback, so a GetMe failure passes FB_LOGIN_NG to onComplete.
		GetMe((user) => {
            resetElapsedTime();

            // Facebook投稿を通知する
            NetworkRequestManager.GetInstance().requestTwFbEvent(true, OnFbEventComplete);

        }, onComplete);
		
	}


    private static void OnFbEventComplete(int resultu)
    {
        Debug.Log("delegateTwFbEvent: " + resultu.ToString());
        dumpElapsedTime("[API_TwFbEvent]:");

		if (0 <= resultu)
        {
            resetElapsedTime();

            // 投稿する文言を追加
            msg = msg + "\n" + GameString.GetString("POST_FEED_COMMON");

            // Facebook投稿
            string caption = "invite code: " + EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
            Singleton<FacebookService>.GetInstance().PostFeed(msg, caption, img, (postFeedResult) =>
            {
                dumpElapsedTime("[FacebookService.PostFeed]:");
                // A CANCEL result matches neither branch, so the caller gets no message.
                if (postFeedResult.Ret == FacebookOperationResult.SUCCESS)
                {
                    facebookComplete(GameString.GetString("FB_POST_FEED_OK"));
                }
                else if (postFeedResult.Ret == FacebookOperationResult.FAILED)
                {
                    // 失敗
                    Debug.Log("Facebook post feed error");
                    facebookComplete(GameString.GetString("FB_POST_FEED_NG"));
                }
            });
        }
        else
		{
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                               AbstractNetworkAction.RetCode.ERR_SYSTEM, resultu, ((_result) =>
               {
                   // A dialog result of 1 resends the same request with this method as its
                   // handler, so failures can be retried repeatedly.
                   if (_result == 1) {
                       NetworkRequestManager.GetInstance().requestTwFbEvent(true, OnFbEventComplete);
                   }
               }));
        }
    }

}
