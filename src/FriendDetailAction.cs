/*
 * Loads a friend's profile from /friend/frienddetails and sends it to recieveFriendDetail in a
 * single call. On a negative result every data argument is a default: nulls, 0, false, an empty
 * PvN list and -1 for the genre. On success it builds the user, status, quiz records, battle
 * record and PvN records, then reads the following count and the flags. The greeting flag and best
 * genre are optional and keep false and -1 when absent.
 */
using UnityEngine;
using System.Collections;

public class FriendDetailAction : AbstractNetworkAction
{
	public const string BATTLE_RECORD = "BattleRecord";
	public const string QUIZ_RECORD = "QuizRecord";
	public const string USERDATA = "User";
	public const string USERFOLLOWINGNUM = "userFollowingNum";
	public const string FOLLOWING = "following";
	public const string FOLLOWER = "followering";
	public const string PVN_RECORD = "PvnRecord";
	public const string MESSAGEPOSSIBLE = "messagePossibility";
	public const string GREETING = "greetingFlag";
	public const string BEST_GENRE_ID = "bestGenreId";

	public void request2Server()
	{
		this.url	= HOST + "/friend/frienddetails";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		
		if(resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveFriendDetail(resultu, null, null, null, null, 0, false, false, new ArrayList(), false, false, -1);
			return;
		}

		UserData tempUserData = new UserData();
		tempUserData.json2Data(decryptedJsonObject.GetField(USERDATA));
		
		UserStatusData tempUserStatusData = new UserStatusData();
		tempUserStatusData.json2User(decryptedJsonObject.GetField("UserStatus"));
		
		ArrayList tempQuizRecord = new ArrayList();
		ArrayList quizArrayList = decryptedJsonObject.GetField(QUIZ_RECORD).list;
		// Quiz entries whose printed JSON contains the text "null" anywhere are skipped, so such a
		// record is left out entirely rather than partly filled.
		for(int i  = 0; i < quizArrayList.Count; i++)
		{
			JSONObject tempJsonObject	=	(JSONObject)quizArrayList[i];
			if(!tempJsonObject.print().Contains("null"))
			{
				UserQuizRecordData	tempUserQuizRecordData		=	new UserQuizRecordData();
				tempUserQuizRecordData.json2Data(tempJsonObject);
				tempQuizRecord.Add(tempUserQuizRecordData);
			}
		}
		
		UserBattleRecordData tempUserBattleRecordData	= new UserBattleRecordData();
		JSONObject temp = decryptedJsonObject.GetField(BATTLE_RECORD);
		// The same text check decides the battle record: if the printout contains "null", the
		// receiver gets null instead of an object.
		if(!temp.print().Contains("null"))
		{
			tempUserBattleRecordData.json2Data(temp);
		}
		else
		{
			tempUserBattleRecordData = null;
		}

		ArrayList pvnRecordList = new ArrayList();
		if (decryptedJsonObject.HasField(PVN_RECORD))
		{
			ArrayList pvnArrayList = decryptedJsonObject.GetField(PVN_RECORD).list;
			// Each array value is a point figure, and its position plus one becomes the first
			// constructor argument. For example, [120, 80] gives (1, 120) and (2, 80).
			for (int index = 0; index < pvnArrayList.Count; ++index)
			{
				var pvnPoint = ((JSONObject)pvnArrayList[index]).n;
				PvnRecordData tempPvnRecordData = new PvnRecordData((index + 1), (int)pvnPoint);
				pvnRecordList.Add(tempPvnRecordData);
			}
		}

		int userFollowingNum = (int)decryptedJsonObject.GetField(USERFOLLOWINGNUM).n;
		
		bool following = decryptedJsonObject.GetField(FOLLOWING).b;
		
		bool follower = decryptedJsonObject.GetField(FOLLOWER).b;
		
		bool messagePossible = decryptedJsonObject.GetField(MESSAGEPOSSIBLE).b;
		
		//メッセージを送っているか
		bool greeting = false;
		if (decryptedJsonObject.HasField(GREETING))
		{
			greeting = decryptedJsonObject.GetField(GREETING).b;
		}
		
		int bestGenreId = -1;
		if (decryptedJsonObject.HasField(BEST_GENRE_ID))
		{
			// If the key is absent, -1 is sent. Otherwise GetInt reads the key, with 0 as its
			// fallback argument.
			bestGenreId = decryptedJsonObject.GetInt(BEST_GENRE_ID, 0);
		}

		NetworkRequestManager.GetInstance().recieveFriendDetail(resultu, tempUserData, tempUserStatusData, tempQuizRecord, tempUserBattleRecordData,
			userFollowingNum, following, follower, pvnRecordList, messagePossible, greeting, bestGenreId);

	}
}
