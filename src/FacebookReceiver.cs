/*
 * Holds the pending callback for each kind of native Facebook request and turns the string replies
 * into FacebookOperationResult calls. Registering stores a delegate and replaces any pending one
 * of the same kind. Each Completed, Error or Cancel handler reads the field, clears it and then
 * invokes it, so a stored callback fires at most once and later replies for that slot are dropped.
 * GetMe and GetFriends also start a 10-second coroutine, and if the slot is still set when it
 * ends, the callback gets a FAILED result with "Time out.".
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class FacebookReceiver : Singleton<FacebookReceiver> {
	
	public const float TimeOut = 10.0f;

	private Action<FacebookUserData, FacebookOperationResult> mOnGetMe = null;
	private Action<List<FacebookUserData>, FacebookOperationResult> mOnGetFriends = null;
	private Action<string, FacebookOperationResult> mOnInviteFriends = null;

	private Action<bool> boolDelegate = null;
	private Action<FacebookOperationResult> fbResultDelegate = null;

	public void RegestUserDataDelegate( Action<FacebookUserData, FacebookOperationResult> callback) { 

		this.mOnGetMe = callback;
		// The timer is started after the callback is stored, so it always sees this registration
		// unless a reply clears it first.
		StartCoroutine(this.UserDataDelegateTimeOut(TimeOut));

	}

	private IEnumerator UserDataDelegateTimeOut(float timeOut) {
		yield return new WaitForSeconds(timeOut);
		OnGetMeError("Time out.");
	}

	public void RegestUserDatasDelegate( Action<List<FacebookUserData>, FacebookOperationResult> callback) { 
		this.mOnGetFriends = callback;
		StartCoroutine(this.UserDataDelegatesTimeOut(TimeOut));
	}

	private IEnumerator UserDataDelegatesTimeOut(float timeOut) {
		yield return new WaitForSeconds(timeOut);
		OnGetFriendsError("Time out.");
	}

	/// <summary>
	/// Invite, logout and post callbacks have no timeout and wait until a reply arrives.
	/// </summary>
	public void RegestInviteFriendsDelegate( Action<string, FacebookOperationResult> callback) { 
		this.mOnInviteFriends = callback; 
	}

	public void RegestBoolDelegate( Action<bool> callback) { 
		this.boolDelegate = callback;
	}
	
	public void RegestFbResultDelegate( Action<FacebookOperationResult> callback) { 
		this.fbResultDelegate = callback;
	}

	#region Callback

	private void OnGetMeCompleted(string param) {
		Action<FacebookUserData, FacebookOperationResult> receiver = this.mOnGetMe;
		this.mOnGetMe = null;
		
		if (receiver != null) {
			// The reply is a JSON array, and only its first element is handed on as the user.
			List<FacebookUserData> me = JsonMapper.ToObject<List<FacebookUserData>>(param);
			receiver(me[0], new FacebookOperationResult(FacebookOperationResult.SUCCESS));
		}
	}

	private void OnGetMeError(string param) {
		Action<FacebookUserData, FacebookOperationResult> receiver = this.mOnGetMe;
		this.mOnGetMe = null;
		
		if (receiver != null) {
			receiver(
				null, 
				new FacebookOperationResult(
					FacebookOperationResult.FAILED,
                    new Exception(param)));
		}
	}
	
	private void OnGetFriendsCompleted(string param) {
		// Only logs the raw JSON and changes nothing.
		CheckJsonData(param);
		
		Action<List<FacebookUserData>, FacebookOperationResult> receiver = this.mOnGetFriends;
		this.mOnGetFriends = null;
		
		if (receiver != null) {
			List<FacebookUserData> friends = JsonMapper.ToObject<List<FacebookUserData>>(param);
			receiver(friends, new FacebookOperationResult(FacebookOperationResult.SUCCESS));
		}
	}

	private void OnGetFriendsError(string param) {
		Action<List<FacebookUserData>, FacebookOperationResult> receiver = this.mOnGetFriends;
		this.mOnGetFriends = null;
		
		if (receiver != null) {
			receiver( null, new FacebookOperationResult(FacebookOperationResult.FAILED, new Exception(param)) );
		}
	}

	private void OnInviteFriendsCompleted(string param) {
		CheckJsonData(param);
		
		Action<string, FacebookOperationResult> receiver = this.mOnInviteFriends;
		this.mOnInviteFriends = null;
		
		// On success the raw reply string is passed on unparsed.
		if (receiver != null) {
			receiver(
				param, 
				new FacebookOperationResult(FacebookOperationResult.SUCCESS));
		}
	}

	private void OnInviteFriendsError(string param) {
		Action<string, FacebookOperationResult> receiver = this.mOnInviteFriends;
		this.mOnInviteFriends = null;
		
		if (receiver != null) {
			receiver(
                null, 
                new FacebookOperationResult(
                    FacebookOperationResult.FAILED,
                    new Exception(param)));
		}
	}

	private void OnInviteFriendsCancel(string param) {
		Action<string, FacebookOperationResult> receiver = this.mOnInviteFriends;
		this.mOnInviteFriends = null;

		if (receiver != null) {
			// A cancel still carries an exception holding the reply text, which callers log.
			receiver(null, new FacebookOperationResult(FacebookOperationResult.CANCEL, new Exception(param)));
		}
	}

	private void OnLogoutCompleted (string param) {
		// Reports true whatever the reply says.
		InvokeBoolDeleate (true);
	}

	private void OnPostFeedCompleted(string param) {
		Action<FacebookOperationResult> receiver = this.fbResultDelegate;
		this.fbResultDelegate = null;
		
		if (receiver != null) {
			receiver(new FacebookOperationResult(FacebookOperationResult.SUCCESS));
		}
	}
	
	private void OnPostFeedError(string param) {
		Action<FacebookOperationResult> receiver = this.fbResultDelegate;
		this.fbResultDelegate = null;
		
		if (receiver != null) {
			receiver(
				new FacebookOperationResult(
					FacebookOperationResult.FAILED, 
					new Exception(param)
				));
		}
	}
	
	private void OnPostFeedCancel(string param) {
		Action<FacebookOperationResult> receiver = this.fbResultDelegate;
		this.fbResultDelegate = null;
		
		if (receiver != null) {
                        // This cancel result carries no exception.
                        receiver(new FacebookOperationResult(FacebookOperationResult.CANCEL));
		}
	}

	#endregion // Callback
	private void InvokeBoolDeleate(bool param) {
		Action<bool> receiver = this.boolDelegate;
		this.boolDelegate = null;
		
		if (receiver != null) {
			receiver(param);
		}
	}

	private void CheckJsonData(string jsonString) {
		Debug.Log( jsonString );
	}

}
