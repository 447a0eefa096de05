/*
 * Reports a lost Pvn battle to the server and parses the resulting battle data. preparePostData
 * builds the JSON body from the quiz logs, the lose type, the step id and the correct-answer
 * count, then stores it encrypted in encryptedPostData; request2Server only sets the URL and opens
 * the connection. On reply, doAction reports a failure with nulls or hands the object to
 * parseAndRecieveResult, which gathers the quest reward, user status, Pvn results and level-ups
 * for NetworkRequestManager.recievePvnLoseResult.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;

public class PvnLoseSendAction : BattleLogSendAction
{
	public const string PVNRESULT_DATA = "Pvn";
    public const string USERRESULT_DATA = "user";
    
    public const string POSTDATA_QUIZRESULTLIST = "qr";
    public const string POSTDATA_QUIZTIMELIST = "qt";

    
	public PvnLoseSendAction()
	{
	}

	
	public override void request2Server() {
		url = HOST + "/battlelog/pvnlose";
		openConnection();
	}
	
	public void preparePostData(bool questFinished, QuestManager.LoseType loseType, ArrayList quizLogDataList)
    {
		JSONObject listArray = 	new JSONObject(JSONObject.Type.ARRAY);
 
		// Each element must be a QuizLogData, or the cast throws; elements keep list order in the
		// array.
		for(int i = 0; i < quizLogDataList.Count; i++)
        {
			JSONObject quizResultJsonData = createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
			listArray.Add(quizResultJsonData);
		}
 
		JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
 
		data.AddField(POSTDATA_QUESTFINISHED, questFinished);

		// With no logs the quiz result field is omitted entirely rather than sent as an empty
		// array.
		if (quizLogDataList.Count > 0) {
			data.AddField(POSTDATA_QUIZRESULT, listArray);
		}
		
		data.AddField(POSTDATA_LOSETYPE, (int)loseType);
		setStepId(data);
		
		// The correct-answer count comes from the shared QuestManager instance at call time, not
		// from the logs passed in.
		data.AddField(PUSTDATA_QUIZANSWEREDNUM, QuestManager.GetInstance().totalCorrectNum);
 
        // The key is read from PlayerPrefs on each call and falls back to DEFAULTNHASH when
        // NETWORKHASH is not stored; the printed JSON text is encrypted with it and sIV.
        sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        encryptedPostData = SimpleHash.EncryptRJ256(sKy, sIV, data.print());
	}
	
	protected override void doAction(string rawDecryptedData) {
		JSONObject jsonResult = decrypt2JSON (rawDecryptedData);
		
		int resultData = (int)jsonResult.GetField(RESULTDATA).n;
		
		if(resultData < 0){
			NetworkRequestManager.GetInstance().recievePvnLoseResult(resultData,	null, null, null, null);
			
			return;
		}
		parseAndRecieveResult(jsonResult);
	}
	
	protected override void parseAndRecieveResult(JSONObject jsonObject) {
		JSONObject battleResultData = jsonObject.GetField("BattleResult");

		RewardData rewardData = null;
		
		// rewardData is non-null whenever the quest reward field exists, but it is filled only
		// when that field holds exp.
		if(battleResultData.HasField(REWARDDATA_QUEST)) {
			rewardData = new RewardData();
			JSONObject rewardHolder = battleResultData.GetField(REWARDDATA_QUEST);
			if(rewardHolder.HasField("exp")) {
				rewardData.jsonToReward(rewardHolder);
				
			}
		}
		
		UserStatusData userData = null;
		
		// Likewise, userData is created when the status field exists but filled only when it
		// carries USERID.
		if(battleResultData.HasField(USERSTATUS_DATA))
        {
			userData = new UserStatusData();
			
			JSONObject userHolder = battleResultData.GetField(USERSTATUS_DATA);
			if(userHolder.HasField(USERID)) {
	            userData.json2User(userHolder);
        	}
        }

		PvnUserResultData pvnUserResultData = null;
		PvnEvResultData pvnEvResultData = null;
		if(battleResultData.HasField(PVNRESULT_DATA)) {
			JSONObject pvnHolder = battleResultData.GetField(PVNRESULT_DATA);
			
			if(pvnHolder.GetField(USERRESULT_DATA)) {
				pvnUserResultData = new PvnUserResultData();
				pvnUserResultData.json2Data(pvnHolder.GetField(USERRESULT_DATA));
			}

			if (pvnHolder.HasField("evResult")) {
				pvnEvResultData = new PvnEvResultData();
				pvnEvResultData.json2Data (pvnHolder.GetField ("evResult"));
			}
		}
		
		// The level-up list is empty, never null, when no level-up data came back.
		ArrayList levelUpDataList = new ArrayList();
		if(battleResultData.HasField(RECIEVEDDATA_LEVELUP)) {
            ArrayList list = battleResultData.GetField(RECIEVEDDATA_LEVELUP).list;
			for(int i = 0; i < list.Count; i++) {
				LevelData levelUpData = new LevelData();
				levelUpData.json2Data((JSONObject)list[i]);
				levelUpDataList.Add(levelUpData);
			}
		}
		
		// The result code is read again from the top-level object, because only the JSON object is
		// passed in.
		NetworkRequestManager.GetInstance().recievePvnLoseResult((int)jsonObject.GetField(RESULTDATA).n, userData, pvnUserResultData, levelUpDataList, pvnEvResultData);
	}
}
