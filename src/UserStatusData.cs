/*
 * Keeps a user's status as read from a server JSON object. json2User stores the raw object, copies
 * each key into its field through the getJson helpers, then builds userLocalNotifications from the
 * optional LNotif block using values read earlier in the same call. validateData accepts the
 * record only when userId is positive, and printUser writes a selection of the fields to the Unity
 * log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserStatusData : AbstractData
{		
	public int userId;
	public int level;
	public int experience;
	public int action;
	public DateTime refreshedActionAt;
	public DateTime nowTimeAt;
	public int rating;
	public int money;
	public int crystal;
	public int friendPoint;
	public int deckNo;
	public int maxCard;
	public int battlePoint;
	public int pvnRank;
	public int nextExp;
	public int costMax;
	public int actionMax;
	public int followerNum;
	public int costNow;
	public int nowLvStartExp;
	
	public string name;
	public int status; //0:ACTIVE, 1:DUMMY(db is_dummy_data==true)
	public string appealComment;
	public int age;
	public string inviteCode;
	public int messageTotalNum;
	public bool isStampPlay;
	public int tutorialStep;
	
	public int agreement; //所属国 0:アヴァロン 1:ニルヴァ
	public int above18; //18歳以上か 2:回答していない
	public DateTime birthday;
	public bool under13;
	
	public int maxLv;
	public int presentNum;
	public int cardLimitNum;
	public int nowCard;
	public int enableInviteReward; //现在是否可以领取招待系统奖励
	public int enableFacebookInviteReward; //現在FBから送られていてまだ受け取っていない招待報酬の数
	
	public string pvnRankName;
	public int actionRecoverySec; //体力回復に必要な時間
	
	public int isParentPassSet; //0:してない,1:してる
	public int isStopperSet; //0:してない,1:してる

	public int hasParentPass; //0:してない,1:してる
	public int continueValue; //連続ログイン日数
	public bool pvnMax; //PvN No.1か
	public int nextBattlePoint;
	public bool pef;
	public int shopStatus;
	public int gachaEventStatus;
	public int gachaEventStatusEnd;
	public int newUI;
	public int isAwake;
	
	/// <summary>
	/// Raw object passed to the latest json2User call; each call replaces it.
	/// </summary>
	public JSONObject LastUserStatusJSONObject;
	
	/// <summary>
	/// ACTIONFULL comes from the actFull texts in LNotif, GRIMORE from each entry of its list.
	/// </summary>
	public enum LOCAL_NOTIFICATION_TYPE : int
	{
		ACTIONFULL,
		GRIMORE,
	}
	/// <summary>
	/// time is the delay in seconds, dateTimeToFire is the local clock at parse time plus that
	/// delay, and tag is "action" or "grimore" by source.
	/// </summary>
	public struct UserLocalNotification
	{
		public LOCAL_NOTIFICATION_TYPE type;
		public int time;
		public string subject;
		public string body;
		public DateTime dateTimeToFire;
		public string tag;
		
		public UserLocalNotification (LOCAL_NOTIFICATION_TYPE type, int time, string subject, string body, DateTime dateTimeToFire, string tag)
		{
			this.type = type;
			this.time = time;
			this.subject = subject;
			this.body = body;
			this.dateTimeToFire = dateTimeToFire;
			this.tag = tag;
		}
	}
	/// <summary>
	/// Null when the last JSON had no LNotif or its parsing threw; otherwise a new list, possibly
	/// empty.
	/// </summary>
	public List<UserLocalNotification> userLocalNotifications;
	/// <summary>
	/// Read from LNotif.maxId and reset to 0 at the start of every json2User call.
	/// </summary>
	public int maxLocalNotificationId;

	public UserStatusData(){
	}

	/// <summary>
	/// Order matters: the notification block at the end uses action, actionMax, actionRecoverySec,
	/// nowTimeAt and refreshedActionAt read above. Only that block is inside try/catch, so a
	/// failure in the plain field reads reaches the caller and leaves the object partly updated.
	/// </summary>
	public void json2User(JSONObject jsonObject)
	{
		if (LastUserStatusJSONObject != null) {
			LastUserStatusJSONObject = null;
		}
		LastUserStatusJSONObject = jsonObject;
		
		userId = this.getJsonIntField(jsonObject, "userId");
		level = this.getJsonIntField(jsonObject, "level");
		// experience may come as a JSON number or as text; the text form goes through
		// Convert.ToInt32, which throws on non-numeric text.
		if(jsonObject.GetField("experience").type == JSONObject.Type.NUMBER)
		{
			experience = this.getJsonIntField(jsonObject, "experience");
		}
		else
		{
			experience = Convert.ToInt32(this.getJsonStrField(jsonObject, "experience"));
		}
		action = this.getJsonIntField(jsonObject, "action");
		// t is reused for each optional date; when the helper returns null the field keeps its
		// value from an earlier call.
		DateTime? t;
		if((t = this.getJsonDateTime(jsonObject, "refreshedActionAt")) != null){
			refreshedActionAt = (DateTime)t;
		}
		if((t = this.getJsonDateTime(jsonObject, "nowTime")) != null){
			nowTimeAt = (DateTime)t;
		}
		rating = this.getJsonIntField(jsonObject, "rating");
		money = this.getJsonIntField(jsonObject, "money");
		crystal = this.getJsonIntField(jsonObject, "crystal");
		friendPoint = this.getJsonIntField(jsonObject, "friendPoint");
		deckNo = this.getJsonIntField(jsonObject, "deckNo");
		maxCard = this.getJsonIntField(jsonObject, "maxCard");
		battlePoint = this.getJsonIntField(jsonObject, "battlePoint");
		pvnRank = this.getJsonIntField(jsonObject, "pvnRank");
		nextExp = this.getJsonIntField(jsonObject, "nextExp");
		costMax = this.getJsonIntField(jsonObject, "costMax");
		actionMax = this.getJsonIntField(jsonObject, "actionMax");
		followerNum = this.getJsonIntField(jsonObject, "followerNum");
		
		// name and appealComment use convertJSONUnicode2UTF8, while pvnName and the list
		// notifications use the WithoutEncoding variant.
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		status = this.getJsonIntField(jsonObject, "status");
		appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		age = this.getJsonIntField(jsonObject, "age");
		inviteCode = this.getJsonStrField(jsonObject, "inviteCode");
		messageTotalNum = this.getJsonIntField(jsonObject, "messageTotalNum");
		isStampPlay = this.getJsonBoolField(jsonObject, "isStampPlay");
		tutorialStep = this.getJsonIntField(jsonObject, "tutorialStep");
		
		agreement = this.getJsonIntField(jsonObject, "agreement");
		above18 = this.getJsonIntField(jsonObject, "above18");
		under13 = this.getJsonBoolField(jsonObject, "under13");
		
		costNow = this.getJsonIntField(jsonObject, "costNow");
		
		// Several JSON keys differ from the field names, as here and for pvnName, hasPPss and the
		// capitalised Shop and Gacha keys.
		nowLvStartExp = this.getJsonIntField(jsonObject, "nowLvExp");
		actionRecoverySec = this.getJsonIntField(jsonObject, "actionRecoverySec");
		
		maxLv = this.getJsonIntField(jsonObject, "maxLv");
		presentNum = this.getJsonIntField(jsonObject, "presentNum");
		
		cardLimitNum = this.getJsonIntField(jsonObject, "cardLimitNum");
		nowCard = this.getJsonIntField(jsonObject, "nowCard");
		
		pvnRankName = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(jsonObject, "pvnName"));
		
		pvnMax = this.getJsonBoolField(jsonObject, "pvnMax");
		nextBattlePoint = this.getJsonIntField(jsonObject, "nextBattlePoint");
		
		enableInviteReward = this.getJsonIntField(jsonObject, "enableInviteReward");
		enableFacebookInviteReward = this.getJsonIntField(jsonObject, "enableFacebookInviteReward");
		continueValue = this.getJsonIntField(jsonObject, "continueValue");
		// A JSON null birthday is skipped, so the field keeps its prior value, DateTime.MinValue
		// on a new object.
		if (jsonObject.GetField("birthday").type != JSONObject.Type.NULL)
		{
			if ((t = this.getJsonDateTime(jsonObject, "birthday")) != null)
			{
				birthday = (DateTime)t;
			}
		}

		isParentPassSet = this.getJsonIntField(jsonObject, "isParentPassSet");
		isStopperSet = this.getJsonIntField(jsonObject, "isStopperSet");
		hasParentPass = this.getJsonIntField(jsonObject, "hasPPss");
		pef = this.getJsonBoolField(jsonObject, "pef");
		shopStatus = this.getJsonIntField(jsonObject, "ShopStatus");
		gachaEventStatus = this.getJsonIntField(jsonObject, "GachaEventStatus");
		gachaEventStatusEnd = this.getJsonIntField(jsonObject, "GachaEventStatusEnd");
		newUI = this.getJsonIntField(jsonObject, "newUI");
		isAwake = this.getJsonIntField(jsonObject, "isAwake");
		
		// Reset first so a response without LNotif leaves it at 0.
		maxLocalNotificationId = 0;
		try {
			if (jsonObject.HasField("LNotif"))
			{
				userLocalNotifications = new List<UserLocalNotification>();
				// Captured once so every notification from this parse shares one base time.
				DateTime now = DateTime.Now;
				JSONObject notifObj = jsonObject.GetField("LNotif");
				maxLocalNotificationId = getJsonIntField(notifObj, "maxId");
				if (notifObj.HasField("actFullBody") && notifObj.HasField("actFullSub"))
				{
					string body = convertJSONUnicode2UTF8(getJsonStrField(notifObj, "actFullBody"));
					string subject = convertJSONUnicode2UTF8(getJsonStrField(notifObj, "actFullSub"));
					// Schedule only when action is below its maximum and both texts are non-empty.
					if (actionMax > action && body.Length > 0 && subject.Length > 0)
					{
						// Missing points times seconds per point, minus time already elapsed since
						// the refresh on the server clock. Example: actionMax 50, action 40,
						// actionRecoverySec 180 give 1800; with nowTime 300 seconds after
						// refreshedActionAt, time becomes 1500 and it fires 1500 seconds after
						// now. A result of 0 or less adds nothing.
						int time = (actionMax - action) * actionRecoverySec;
						TimeSpan span = nowTimeAt - refreshedActionAt;
						time -= (int)span.TotalSeconds;
							
						Debug.Log("LocalNotification recover time:" + time + ", body:" + body + ", subject:" + subject);
						if (time > 0)
						{
							userLocalNotifications.Add(new UserLocalNotification(
								LOCAL_NOTIFICATION_TYPE.ACTIONFULL, time, subject, body, now.AddSeconds(time), "action"));
						}
					}
				}
				if (notifObj.HasField("list"))
				{
					JSONObject listObj = notifObj.GetField("list");
					// Each entry brings its own delay; entries with non-positive time or an empty
					// body or subject are skipped.
					for (int i=0; i<listObj.list.Count; ++i)
					{
						int time = getJsonIntField(listObj[i], "time");
						string body = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(listObj[i], "body"));
						string subject = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(listObj[i], "subject"));
						
						Debug.Log("LocalNotification time:" + time + ", body:" + body + ", subject:" + subject);
						if (time > 0 && body.Length > 0 && subject.Length > 0)
						{
							userLocalNotifications.Add(new UserLocalNotification(
								LOCAL_NOTIFICATION_TYPE.GRIMORE, time, subject, body, now.AddSeconds(time), "grimore"));
						}
					}
				}
			}
			else
			{
				userLocalNotifications = null;
			}
		}
		catch (Exception e) {
			// Any failure while reading LNotif drops the whole list, including entries already
			// added, but the status fields parsed above stay set.
			Debug.LogError ("parsing LocalNotification data failed.");
			Debug.LogError (e);
			userLocalNotifications = null;
		}
				
	}
	
	/// <summary>
	/// Valid only when userId is positive, so a default of zero fails.
	/// </summary>
	public override bool validateData(){
		if(userId > 0) {
			return true;
		}
		return false;
	}
	
	public void printUser(){
		Debug.Log( "userId: " + userId + ", level: " + level + ", experience: " + experience + ", money: "	+ money + ", nextExp: " + nextExp + 
		", name: " + name + ", inviteCode: " + inviteCode + ", isStampPlay: " + isStampPlay + ", tutorialStep: " + tutorialStep + 
		", agreement: " + agreement + ", above18: " + above18 + ", birthday: " + birthday + ",maxLv:" + maxLv + ",presentNum:" + presentNum 
		+ ", under13: " + under13 + ",cardLimitNum:" + cardLimitNum + ",nowCard:" + nowCard
		 + ",enableInviteReward:" + enableInviteReward + ",enableFacebookInviteReward:" + enableFacebookInviteReward + ",pvnRankName:" 
		 + pvnRankName + ",costNow:" + costNow + ",actionRecoverySec:" + actionRecoverySec + ",isParentPassSet:" + isParentPassSet 
		 + ",hasParentPass:" + hasParentPass + ",isStopperSet:" + isStopperSet + ",nowLvStartExp:" + nowLvStartExp + ",continueValue:" + 
		 continueValue + ",nowTimeAt:" + nowTimeAt);
	}
	
}
