/*
 * Builds the encrypted body of a PvN battle log and turns the server's reply into result objects
 * for NetworkRequestManager. preparePostData fills a JSON object from the caller's lists and
 * strings, the current step id and QuestManager's correct-answer count, then encrypts it into
 * encryptedPostData with the saved network hash. request2Server then opens the connection to the
 * PvN log endpoint. doAction decodes the reply and either reports the failure at once or hands the
 * whole object to parseAndRecieveResult. That method reads everything from the battle reward
 * object and makes one recievePvnLogResult call.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Reports a finished PvN battle using the battle-log sending machinery, with the quiz result and
/// time strings, and parses rewards, status, the PvN results of the player and of the opponents,
/// and the event result.
/// </summary>
public class PvnLogSendAction : BattleLogSendAction
{
	public const string PVNRESULT_DATA = "Pvn";
	public const string USERRESULT_DATA = "user";
	public const string MATCHUSERRESULT_DATA = "matchUsers";
	public const string EVRESULT_DATA = "evResult";

	public PvnLogSendAction()
	{
	}

	public override void request2Server()
	{
		url = HOST + "/battlelog/pvn";
		openConnection();
	}

	public void preparePostData(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, ArrayList treasureResultDataList)
	{
		JSONObject data = new JSONObject(JSONObject.Type.OBJECT);

		data.AddField(POSTDATA_QUESTFINISHED, questFinished);

		// The list fields are left out entirely when nothing was logged.
		if (quizLogDataList.Count > 0)
		{
			JSONObject quizLogListJson = new JSONObject(JSONObject.Type.ARRAY);
			for (int i = 0; i < quizLogDataList.Count; i++)
			{
				quizLogListJson.Add(createQuizLogDataJson((QuizLogData)quizLogDataList[i]));
			}
			data.AddField(POSTDATA_QUIZRESULT, quizLogListJson);
		}

		// Unlike the lists above, these two strings are always sent, even when empty.
		data.AddField(POSTDATA_QUIZRESULTLIST, quizResultListStr);
		data.AddField(POSTDATA_QUIZTIMELIST, quizTimeListStr);

		if (treasureResultDataList.Count > 0)
		{
			JSONObject treasureLogListJson = new JSONObject(JSONObject.Type.ARRAY);
			for (int i = 0; i < treasureResultDataList.Count; i++)
			{
				treasureLogListJson.Add(createTreasureResultDataJson((TreasureResultData)treasureResultDataList[i]));
			}
			data.AddField(POSTDATA_TREASURERESULT, treasureLogListJson);
		}

		setStepId(data);

		// The correct-answer count comes from QuestManager at the time of sending, not from the
		// passed quiz logs.
		data.AddField(PUSTDATA_QUIZANSWEREDNUM, QuestManager.GetInstance().totalCorrectNum);

		// The key is the network hash saved at sign-in, or DEFAULTNHASH when none has been stored
		// yet.
		sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		// The printed JSON text is encrypted with that key and sIV, and only the encrypted form is
		// kept.
		encryptedPostData = SimpleHash.EncryptRJ256(sKy, sIV, data.print());
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonResult = decrypt2JSON(rawDecryptedData);

		int resultData = (int)jsonResult.GetField(RESULTDATA).n;

		// On failure every result is null and both lists are empty.
		if (resultData < 0)
		{
			NetworkRequestManager.GetInstance().recievePvnLogResult(resultData, null, null, null, new ArrayList(), new ArrayList(), null);
			return;
		}
		parseAndRecieveResult(jsonResult);
	}

	protected override void parseAndRecieveResult(JSONObject jsonObject)
	{
		// On success the reply is read as if it always carries the battle reward object, because
		// its fields are queried with no null check.
		JSONObject battleResultData = jsonObject.GetField(REWARDDATA_BATTLEREWARD);

		RewardData rewardData = null;
		// When the quest block exists but has no "exp", the receiver gets an unfilled RewardData
		// rather than null.
		if (battleResultData.HasField(REWARDDATA_QUEST))
		{
			rewardData = new RewardData();
			JSONObject rewardHolder = battleResultData.GetField(REWARDDATA_QUEST);
			if (rewardHolder.HasField("exp"))
			{
				rewardData.jsonToReward(rewardHolder);
			}
		}

		UserStatusData userData = null;
		// User status works the same way: the object exists whenever the block does, but it is
		// only filled when it carries a user id.
		if (battleResultData.HasField(USERSTATUS_DATA))
		{
			userData = new UserStatusData();
			JSONObject userHolder = battleResultData.GetField(USERSTATUS_DATA);
			if (userHolder.HasField(USERID))
			{
				userData.json2User(userHolder);
			}
		}

		// The player's and the event results stay null when the Pvn block or their field is
		// missing, while the opponent list is never null and is empty in that case.
		PvnUserResultData pvnUserResultData = null;
		PvnEvResultData pvnEvResultData = null;
		ArrayList matchUserResultDataList = new ArrayList();
		if (battleResultData.HasField(PVNRESULT_DATA))
		{
			JSONObject pvnHolder = battleResultData.GetField(PVNRESULT_DATA);

			if (pvnHolder.HasField(USERRESULT_DATA))
			{
				pvnUserResultData = new PvnUserResultData();
				pvnUserResultData.json2Data(pvnHolder.GetField(USERRESULT_DATA));
			}

			if (pvnHolder.HasField(MATCHUSERRESULT_DATA))
			{
				ArrayList list = pvnHolder.GetField(MATCHUSERRESULT_DATA).list;
				// Opponents are added in the order the server lists them.
				for (int i = 0; i < list.Count; i++)
				{
					PvnMatchUserResultData matchUserResultData = new PvnMatchUserResultData();
					matchUserResultData.json2Data((JSONObject)list[i]);
					matchUserResultDataList.Add(matchUserResultData);
				}
			}

			if (pvnHolder.HasField(EVRESULT_DATA))
			{
				pvnEvResultData = new PvnEvResultData();
				pvnEvResultData.json2Data(pvnHolder.GetField(EVRESULT_DATA));
			}
		}

		ArrayList levelUpDataList = new ArrayList();
		// Level-ups are read from the battle reward object itself, not from the Pvn block, and the
		// list is empty when there are none.
		if (battleResultData.HasField(RECIEVEDDATA_LEVELUP))
		{
			ArrayList list = battleResultData.GetField(RECIEVEDDATA_LEVELUP).list;
			for (int i = 0; i < list.Count; i++)
			{
				LevelData levelUpData = new LevelData();
				levelUpData.json2Data((JSONObject)list[i]);
				levelUpDataList.Add(levelUpData);
			}
		}

		// The result code is read again from the top-level object, which is the same non-negative
		// code doAction checked.
		NetworkRequestManager.GetInstance().recievePvnLogResult((int)jsonObject.GetField(RESULTDATA).n, rewardData, userData, pvnUserResultData, matchUserResultDataList, levelUpDataList, pvnEvResultData);
	}
}
