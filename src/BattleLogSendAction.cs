/*
 * Sends the end-of-battle log to the server's /battlelog endpoint and turns the reply into reward
 * and status data. The caller first runs preparePostData, which packs into one JSON object the
 * quiz logs, the treasure results, the helper user, the step id, the answered count and, when it
 * applies, a cheat report. It then encrypts the printed JSON and stores it in encryptedPostData.
 * request2Server sets the URL and opens the connection. The reply arrives in doAction, which
 * passes a negative result straight to NetworkRequestManager with empty data and otherwise hands
 * the JSON to parseAndRecieveResult.
 */
using System.Collections;

public class BattleLogSendAction : AbstractNetworkAction
{
	/// <summary>
	/// Keys used in the request body and in the reply; some, such as "r", are shared by the quiz
	/// and treasure entries.
	/// </summary>
	public const string POSTDATA_TYPE = "type";
	public const string POSTDATA_TYPEID = "typeid";
	public const string POSTDATA_QUESTFINISHED = "questfinished";
	public const string POSTDATA_BATTLERESULT = "BattleResult";
	public const string POSTDATA_BATTLEID = "bid";
	public const string POSTDATA_REWARDMONEY = "money";
	public const string POSTDATA_REWARDCARD = "card";
	public const string POSTDATA_RESULT = "r";
	public const string POSTDATA_QUIZRESULT = "QuizResult";
	public const string POSTDATA_QUIZID = "z";
	public const string POSTDATA_QUIZTYPE = "zy";
	public const string POSTDATA_GENRE = "gn";
	public const string POSTDATA_LOSETYPE = "loseType";
	public const string POSTDATA_QUIZRESULTLIST = "qr";
	public const string POSTDATA_QUIZTIMELIST = "qt";
	public const string POSTDATA_TREASURERESULT = "TreasureResult";
	public const string POSTDATA_STEPNUM = "stpnum";

	/// <summary>
	/// Field names read from the BattleResult block of the reply.
	/// </summary>
	public const string REWARDDATA_BATTLEREWARD	= "BattleResult";
	public const string REWARDDATA_QUEST = "QuestReward";
	public const string REWARDDATA_STAGE = "StageReward";
	public const string REWARDDATA_AREA = "AreaReward";
	public const string REWARDDATA_TREASURE = "TreasureReward";
	public const string USERSTATUS_DATA = "UserStatus";

	public const string POSTDATA_HELPERUSER = "HelperUserId";

	public const string RECIEVEDDATA_LEVELUP = "LvUp";

	public const string PUSTDATA_QUIZANSWEREDNUM = "QAnsNm";

	// check cheat
	public const string CHEAT_INFO = "cheat";

	public BattleLogSendAction(){
	}
	
	/// <summary>
	/// Builds no body itself; encryptedPostData is filled by preparePostData, so that method is the
	/// one to call first.
	/// </summary>
	public virtual void	request2Server()
	{
		url = HOST+"/battlelog";
		openConnection();
	}
	
	/// <summary>
	/// Both lists must be non-null, because their Count is read without a check. Each element is
	/// cast to QuizLogData or TreasureResultData, so any other element type throws
	/// InvalidCastException. Both JSON arrays are always built, but each is added only when its
	/// list is non-empty, so an empty quiz list sends no QuizResult field at all.
	/// </summary>
	public virtual void preparePostData( 
	                                    bool questFinished, 
	                                    ArrayList quizLogDataList,
	                                    string quizResultListStr,
	                                    string quizTimeListStr,
	                                    int helperUserId,
	                                    ArrayList treasureResultDataList
	                                   )
	{
		JSONObject tmpQuizLogListJson = new JSONObject(JSONObject.Type.ARRAY);
		for(int i = 0; i < quizLogDataList.Count; i++){
			JSONObject tmpQuizLogJson = createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
			
			tmpQuizLogListJson.Add(tmpQuizLogJson);
		}
		
		JSONObject tmpTreasureLogListJson = new JSONObject(JSONObject.Type.ARRAY);
		for(int i = 0; i < treasureResultDataList.Count; i++){
			JSONObject tmpTreasureLogJson = createTreasureResultDataJson((TreasureResultData)treasureResultDataList[i]);
			
			tmpTreasureLogListJson.Add(tmpTreasureLogJson);
		}
		
		JSONObject top = new JSONObject(JSONObject.Type.OBJECT);

		// questfinished and HelperUserId are written on every call, whatever the lists contain.
		top.AddField(POSTDATA_QUESTFINISHED, questFinished);

		if(quizLogDataList.Count > 0){
			top.AddField(POSTDATA_QUIZRESULT, tmpQuizLogListJson);
		}

		// check cheat
		bool isSendCheatCheck = true;
		// The cheat report is considered only when the version stored at quest start equals the
		// current native version name; on a mismatch no cheat field is sent.
		isSendCheatCheck = EL_Singleton<PlayersStatus>.GetInstance().GetQuestStartVersionID() == NetworkNative.getNativeVersionName();
		if(isSendCheatCheck){
			isSendCheatCheck = true;
			if(EL_Singleton<DebugManager>.GetInstance() != null && !EL_Singleton<DebugManager>.GetInstance().isIgnoreCheatCheck)
			{
				isSendCheatCheck = true;
			}
		}
		if(isSendCheatCheck)
		{
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			// 送信直前に判定。特訓回数は自分だけはチート判定を後でやっているのでここでだけ実行
			gm.CheckDeckParamMightCheatUser();
			if(gm.cheatPattern != GameManager.CheatPattern.None)
			{
				// cheatPattern is a set of flags. The text starts with its integer value, adds one
				// labelled mismatch log for each flag that is set, and ends with the raw quiz
				// result and time strings. With only AttackFalsification set it reads "flg:<value>
				// atk:<log> qr:<results> qt:<times>".
				string cheatInfo = "flg:"+(int)gm.cheatPattern;
				if ((gm.cheatPattern & GameManager.CheatPattern.AttackFalsification)       != 0) cheatInfo += " atk:"+gm.attackMismatchLog;
				if ((gm.cheatPattern & GameManager.CheatPattern.MaxHPFalsification)        != 0) cheatInfo += " mhp:"+gm.maxHPMismatchLog;
				if ((gm.cheatPattern & GameManager.CheatPattern.SpecialSkillTurnFalsification)        != 0) cheatInfo += " sst:"+gm.spesialSkillTurnMismatchLog;
				if ((gm.cheatPattern & GameManager.CheatPattern.SpecialSkillTurnFocusChangeParamMismatch)        != 0) cheatInfo += " sft:"+gm.spesialSkillTurnFocusMismatchLog;
				cheatInfo += " qr:" + quizResultListStr;
				cheatInfo += " qt:" + quizTimeListStr;
				
				top.AddField(CHEAT_INFO, cheatInfo);
			}
		}
		top.AddField(POSTDATA_HELPERUSER, helperUserId);

		if(treasureResultDataList.Count > 0){
			top.AddField(POSTDATA_TREASURERESULT, tmpTreasureLogListJson);
		}

		// Adds "stid" only when a step id is set.
		setStepId(top);

		// The answered count is sent only when a QuestManager instance exists.
		if( EL_Singleton<QuestManager>.GetInstance() != null )
		{
			top.AddField( PUSTDATA_QUIZANSWEREDNUM, EL_Singleton<QuestManager>.GetInstance().totalCorrectNum );
		}

		// Takes the key from PlayerPrefs under NETWORKHASH and falls back to DEFAULTNHASH when
		// none is stored; sIV comes from the base class.
		sKy = UnityEngine.PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		encryptedPostData = SimpleHash.EncryptRJ256(sKy, sIV, top.print());
	}

	/// <summary>
	/// Writes "stid" only for a positive QuestStepAction.stepId, so a zero or negative id leaves
	/// the field out.
	/// </summary>
	protected void setStepId(JSONObject battleLogSendJson)
	{
		if(QuestStepAction.stepId > 0)
		{
			battleLogSendJson.AddField("stid", QuestStepAction.stepId);
		}
	}

	/// <summary>
	/// Maps one QuizLogData to an object with keys "i", "z", "zy", "gn" and "r".
	/// </summary>
	protected JSONObject createQuizLogDataJson(QuizLogData quizLogData)
	{
		JSONObject tmpQuizLogJson = new JSONObject(JSONObject.Type.OBJECT);
		tmpQuizLogJson.AddField("i", quizLogData.userId);
		tmpQuizLogJson.AddField(POSTDATA_QUIZID, quizLogData.quizId);
		tmpQuizLogJson.AddField(POSTDATA_QUIZTYPE, quizLogData.quizType);
		tmpQuizLogJson.AddField(POSTDATA_GENRE, quizLogData.genre);
		tmpQuizLogJson.AddField(POSTDATA_RESULT, quizLogData.result);

		return tmpQuizLogJson;
	}

	/// <summary>
	/// Maps one TreasureResultData to an object holding its step number ("stpnum") and result
	/// ("r").
	/// </summary>
	protected JSONObject createTreasureResultDataJson(TreasureResultData treasureResultData)
	{
		JSONObject tmpTreasureResultJson = new JSONObject(JSONObject.Type.OBJECT);
		tmpTreasureResultJson.AddField(POSTDATA_STEPNUM, treasureResultData.stepNum);
		tmpTreasureResultJson.AddField(POSTDATA_RESULT, treasureResultData.result);

		return tmpTreasureResultJson;
	}

	/// <summary>
	/// A negative result code goes to recieveBattleLogResult with five nulls and an empty
	/// ArrayList, so the receiver always gets a non-null level list; zero and positive codes are
	/// parsed.
	/// </summary>
	protected override	void	doAction(string rawDecryptedData)
	{
		JSONObject obj = decrypt2JSON(rawDecryptedData);

		int resultCode = (int)obj.GetField(RESULTDATA).n;
		if(resultCode < 0)
		{
			NetworkRequestManager.GetInstance().recieveBattleLogResult(resultCode, 
				                                                       null, 
				                                                       null, 
				                                                       null, 
				                                                       null, 
				                                                       null, 
				                                                       new ArrayList());

			return;
		}
		
		parseAndRecieveResult(obj);
	}

	/// <summary>
	/// The reply must hold BattleResult, and inside it UserStatus, because both are read without
	/// HasField. A reward block that is present always yields a RewardData. Quest rewards are
	/// filled only when they have "exp", and stage and area rewards only when they have "money";
	/// treasure rewards are always filled. So a block without its key gives an empty RewardData,
	/// while a missing block gives null.
	/// </summary>
	protected virtual void parseAndRecieveResult(JSONObject jsonObject)
	{
		JSONObject rewardJson = jsonObject.GetField(REWARDDATA_BATTLEREWARD);
		RewardData questRewardData = null;
		if(rewardJson.HasField(REWARDDATA_QUEST))
		{
			JSONObject questRewardJson = rewardJson.GetField(REWARDDATA_QUEST);
			questRewardData = new RewardData();
			if(questRewardJson.HasField("exp"))
			{
				questRewardData.jsonToReward(questRewardJson);
			}
		}
		RewardData stageRewardData = null;
		if(rewardJson.HasField(REWARDDATA_STAGE))
		{
			stageRewardData = new RewardData();
			JSONObject stageRewardJson = rewardJson.GetField(REWARDDATA_STAGE);
			if(stageRewardJson.HasField(POSTDATA_REWARDMONEY))
			{
				stageRewardData.jsonToReward(stageRewardJson);
			}
			
		}
		RewardData areaRewardData = null;
		if(rewardJson.HasField(REWARDDATA_AREA))
		{
			areaRewardData = new RewardData();
			JSONObject areaRewardJson = rewardJson.GetField(REWARDDATA_AREA);
			if(areaRewardJson.HasField(POSTDATA_REWARDMONEY))
			{
				areaRewardData.jsonToReward(areaRewardJson);
			}
		}
		RewardData treasureRewardData = null;
		if(rewardJson.HasField(REWARDDATA_TREASURE))
		{
			treasureRewardData = new RewardData();
			JSONObject treasureRewardJson = rewardJson.GetField(REWARDDATA_TREASURE);
			treasureRewardData.jsonToReward(treasureRewardJson);
		}

		// statusData is never null; it is filled only when UserStatus carries the user id.
		UserStatusData statusData = new UserStatusData();
		JSONObject statusJson = rewardJson.GetField(USERSTATUS_DATA);
		if(statusJson.HasField(AbstractNetworkAction.USERID))
		{
			statusData.json2User(statusJson);
		}

		// Stays empty when the reply has no LvUp list, so the receiver gets an empty list rather
		// than null.
		ArrayList levelDataList = new ArrayList();
		if(rewardJson.HasField(RECIEVEDDATA_LEVELUP))
		{
			ArrayList _list = rewardJson.GetField(RECIEVEDDATA_LEVELUP).list;
			for(int i = 0; i < _list.Count; i++)
			{
				LevelData data = new LevelData();
				data.json2Data((JSONObject)_list[i]);
				levelDataList.Add(data);
			}
		}

		// Only a strictly positive result reaches the receiver. From doAction a result of zero
		// gets here and throws.
		if(jsonObject.HasField(RESULTDATA) && (int)jsonObject.GetField(RESULTDATA).n > 0)
		{
			NetworkRequestManager.GetInstance().recieveBattleLogResult((int)jsonObject.GetField(RESULTDATA).n, questRewardData, stageRewardData, areaRewardData, treasureRewardData, statusData, levelDataList);
		}
		else
		{
			throw new System.Exception("No result returned!");
		}
	}
}
