/*
 * Forwards Facebook operations to a static Android Java class through JNI and registers each
 * caller's callback with FacebookReceiver, which later delivers the result. Initialize must create
 * the native class handle before any call. Each method makes the native call first and registers
 * the callback right after.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class FacebookService : Singleton<FacebookService>
{
    private static AndroidJavaClass native;

    protected override void Initialize()
    {

        // Facebook Toolを使ったPluginを読み込み
        native = new AndroidJavaClass("jp.brarovik.enquizwiz.FacebookNative");
		Debug.Log ("[FacebookService] Initialized");
		
    }

	public void GetMe(Action<FacebookUserData, FacebookOperationResult> callback)
	{
		
		Debug.Log("get me");
		native.CallStatic("getMe");

		Singleton<FacebookReceiver>.Instance.RegestUserDataDelegate( callback );
	}

	public void Logout (Action<bool> callback) 
	{
		
		Debug.Log("logout");
		native.CallStatic("logout");
		Singleton<FacebookReceiver>.Instance.RegestBoolDelegate( callback );

	}

	public void GetFriends(bool appUser, bool includeMe, int offset, int count, Action<List<FacebookUserData>, FacebookOperationResult> callback)
	{
		Debug.Log("GetFriends");
		// appUser, includeMe, offset and count are passed to the native side in that order.
		native.CallStatic("getFriends", appUser, includeMe, offset, count);
		Singleton<FacebookReceiver>.Instance.RegestUserDatasDelegate( callback );
	}

    public void InviteFriends(string friendsId, string inviteCode, Action<string, FacebookOperationResult> callback)
    {
        Debug.Log("InviteFriends");
        // friendsId is a comma-separated id list, and the second argument is the full invite
        // message text.
        native.CallStatic("inviteFriends", friendsId, inviteCode);
        Singleton<FacebookReceiver>.Instance.RegestInviteFriendsDelegate( callback );
    }

    public void PostFeed(string msg, string caption, string img, Action<FacebookOperationResult> callback)
    {
        Debug.Log("PostFeed");
		native.CallStatic("postFeed", msg, caption, img);
		Singleton<FacebookReceiver>.Instance.RegestFbResultDelegate( callback );
    }
}
