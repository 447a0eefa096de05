/*
 * Serializable data classes for Facebook users, scores, feed parameters and app requests.
 * FacebookUserData's field names match the JSON keys that LitJson maps in FacebookReceiver.
 * FacebookOperationResult carries a status code (0 success, -1 failed, -2 cancel) and an optional
 * exception.
 */
using System;

using UnityEngine;
using LitJson;

[Serializable]
public class FacebookUserData {

	/// <summary>
	/// Held as a number; callers compare it as a string against server and player ids.
	/// </summary>
	public long uid;
	public string name;
	public string first_name;
	public string last_name;
	public bool is_app_user;

}

[Serializable]
public class FacebookScoreData {

	public string user_id = string.Empty;
	public uint value;

}

[Serializable]
public class FacebookUserScoreData : FacebookUserData {
	
	public long score;
	
}

[Serializable]
public class FacebookParameters {
	public string LinkName;
	public string Description;
	public string LinkURL;
	public string PictureURL;
}

[Serializable]
public class FacebookAppRequestData {
	public string request_id;
	public string message;
	public string data;
	public long sender_uid;
	public long created_time;
}

public class FacebookOperationResult {
	
	public const int SUCCESS = 0;
	public const int FAILED = -1;
	public const int CANCEL = -2;
	
	public int Ret;
	public Exception InnerException;

	public FacebookOperationResult(int ret) {
		this.Ret = ret;
	}

	public FacebookOperationResult(int ret, Exception exception) : this(ret) {
		this.InnerException = exception;
	}

}
