/*
 * Fetches several kinds of game data in one request and hands each kind to its consumer.
 * detectRequestType reads postingJson, so postingJson must be filled before request2Server is
 * called. It builds a digit string from the section keys it finds; for example, Quiz and Stage
 * give "26". That string goes into the URL as rt. doAction runs every retrieve method whose key is
 * in the response or whose digit is in rt. Each method parses its section with JsonManager, keeps
 * the list in a field, and forwards it to NetworkRequestManager or BattleDataManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DataRequestAction : AbstractNetworkAction
{
	public	ArrayList		battleEnemyDataList;
	public	ArrayList		battleQuizDataList;
	public	ArrayList		userDeckDataList;
	public	ArrayList		worldDataList;
	public	ArrayList		areaDataList;
	public	ArrayList		stageDataList;
	public	ArrayList		catMessageDataList;
	public	ArrayList		userStatusDataList;
	
	public List<BannerData>		bannerDataList;
	
	public	NetworkRequestManager.ImageRequestDelegate	imageRequestDelegate;
	
	/// <summary>
	/// rt is kept from the request so doAction can still trigger a section's retrieve call when the
	/// response omits that key.
	/// </summary>
	private	string		rt;
	
	public void request2Server()
	{
		rt = detectRequestType();
		
		this.url	= HOST + "/dataresponse?rt=" + rt;
		
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
			
		// isResultOK folds the code, passing any negative value on and turning everything else
		// into 1.
		int resultu = isResultOK(decryptedJsonObject);
	
		// The sections are checked in digit order 1 to 9, and several can run for one response.
		// Digits 3 and 9 both write userDeckDataList, so when both run, the list from UserDecks is
		// what remains.
		if (decryptedJsonObject.HasField("BattleEnemies") || rt.Contains("1"))
			retrieveBattleEnemyDataList(resultu, decryptedJsonObject, imageRequestDelegate);
		
		if (decryptedJsonObject.HasField("Quiz") || rt.Contains("2"))
			retrieveBattleQuizDataList(resultu, decryptedJsonObject);
		
		if (decryptedJsonObject.HasField("UserDeck") || rt.Contains("3"))
			retrieveUserDeckDataList(resultu, decryptedJsonObject);
		
		if (decryptedJsonObject.HasField("World") || rt.Contains("4"))
			retrieveWorldDataList(resultu, decryptedJsonObject);
		
		if (decryptedJsonObject.HasField("Area") || rt.Contains("5"))
			retrieveAreaDataList(resultu, decryptedJsonObject);
		
		if (decryptedJsonObject.HasField("Stage") || rt.Contains("6"))
			retrieveStageDataList(resultu, decryptedJsonObject);
		
		if (decryptedJsonObject.HasField("CatMsgs") || rt.Contains("7"))
			retrieveCatMessageDataList(resultu, decryptedJsonObject);

		if (decryptedJsonObject.HasField("UserStatus") || rt.Contains("8"))
			retrieveUserStatusDataList(resultu, decryptedJsonObject);
		
		if (decryptedJsonObject.HasField("UserDecks") || rt.Contains("9"))
			retrieveMultiDeckDataList(resultu, decryptedJsonObject);
		
	}
	
	/// <summary>
	/// Appends one digit per section key found in postingJson, in fixed order. With no keys present
	/// it returns an empty string, and the URL ends in "rt=".
	/// </summary>
	string detectRequestType()
	{
		
		string responseStr = string.Empty;
		
		if (postingJson.HasField("BattleEnemies"))
			responseStr += "1";
		if (postingJson.HasField("Quiz"))
			responseStr += "2";
		if (postingJson.HasField("UserDeck"))
			responseStr += "3";
		if (postingJson.HasField("World"))
			responseStr += "4";
		if (postingJson.HasField("Area"))
			responseStr += "5";
		if (postingJson.HasField("Stage"))
			responseStr += "6";
		if (postingJson.HasField("CatMsgs"))
			responseStr += "7";
		if (postingJson.HasField("UserStatus"))
			responseStr += "8";
		if (postingJson.HasField("UserDecks"))
			responseStr += "9";
		return responseStr;
	}
	
	public void retrieveBattleEnemyDataList(int result, JSONObject jsonObject, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
	{
		// Enemy images are requested right after parsing, using the delegate that doAction passes
		// in from the field.
		battleEnemyDataList = JsonManager.parseJson("BattleEnemies", jsonObject);
		
		NetworkRequestManager.GetInstance().requestEnemyImage(battleEnemyDataList, imageRequestDelegate);
	}
	
	public void	retrieveBattleQuizDataList(int result, JSONObject jsonObject)
	{
		battleQuizDataList		=	JsonManager.parseJson("Quiz", jsonObject);
		
		// Quiz data goes straight to BattleDataManager instead of NetworkRequestManager, and the
		// result code is not used here.
		EL_Singleton<BattleDataManager>.GetInstance().setBattleQuizData(battleQuizDataList);
	}
	
	public void	retrieveUserDeckDataList(int result, JSONObject jsonObject)
	{
		userDeckDataList	=	JsonManager.parseJson("UserDeck", jsonObject);
		
		NetworkRequestManager.GetInstance().recieveUserDeckData(result, userDeckDataList);
	}
	
	public void	retrieveWorldDataList(int result, JSONObject jsonObject)
	{
		worldDataList	=	JsonManager.parseJson("World", jsonObject);
		
		NetworkRequestManager.GetInstance().recieveWorldData(result, worldDataList);
	}
	
	public void	retrieveAreaDataList(int result, JSONObject jsonObject)
	{
		areaDataList		=	JsonManager.parseJson("Area", jsonObject);
		// Besides Area, the same response supplies dungeon and banner lists and optional event
		// reward blocks, all forwarded together in one call.
		ArrayList questAreaDataList	=	JsonManager.parseJson("dungeon", jsonObject);
		
		bannerDataList	=	JsonManager.parseJson<BannerData>("banner", jsonObject);
		Debug.Log("bannerDataList: "+ ((bannerDataList!=null)? bannerDataList.Count.ToString() : "NULL"));
		
		// The common and total rewards stay null when their keys are absent. The personal list is
		// always a list, and is empty if its key is absent.
		PvnEventPresent commonPresent = null;
		if (jsonObject.HasField("pvnEveReward"))
		{
			commonPresent = new PvnEventPresent();
			commonPresent.json2Data(jsonObject.GetField("pvnEveReward"));
		}
		
		List<PvnEventPresentPersonalData> personalPresentList = new List<PvnEventPresentPersonalData>();
		if (jsonObject.HasField("pvnEvntPsnlRwd"))
		{
			JSONObject jsonRootArray = jsonObject.GetField("pvnEvntPsnlRwd");
			// Each array element becomes one personal reward entry, kept in response order.
			foreach (JSONObject jsonArray in jsonRootArray.list)
			{
				PvnEventPresentPersonalData personalData = new PvnEventPresentPersonalData();
				personalData.json2Data(jsonArray);
				personalPresentList.Add(personalData);
			}
		}
		
		PvnEventPresentTotalData localTotalPresent = null;
		if (jsonObject.HasField("pvnEvntTotalRwd"))
		{
			localTotalPresent = new PvnEventPresentTotalData();
			localTotalPresent.json2Data(jsonObject.GetField("pvnEvntTotalRwd"));
		}
		
		NetworkRequestManager.GetInstance().recieveAreaDataList(result, areaDataList, questAreaDataList, bannerDataList, commonPresent, personalPresentList, localTotalPresent);
	}
	
	public void	retrieveStageDataList(int result, JSONObject jsonObject)
	{
		UnityEngine.Debug.Log("retrieveStageDataList "+ result);
		
		stageDataList	=	JsonManager.parseJson("Stage", jsonObject);
		
		NetworkRequestManager.GetInstance().recieveStageDataList(result, stageDataList);
	}
	
	public void retrieveCatMessageDataList(int result, JSONObject jsonObject)
	{
		
		catMessageDataList		=	JsonManager.parseJson("CatMsgs", jsonObject);
		
			
		// The result code is not forwarded for cat messages.
		NetworkRequestManager.GetInstance().recieveCatMessageDataList(catMessageDataList);
		
	}
	
	public void retrieveUserStatusDataList(int result, JSONObject jsonObject)
	{
		userStatusDataList	=	JsonManager.parseJson("UserStatus", jsonObject);
		
		// Only the first parsed status is passed on. A null or empty list reports null with the
		// same result code.
		if (userStatusDataList != null && userStatusDataList.Count > 0)
			NetworkRequestManager.GetInstance().recieveUserStatus(result, (UserStatusData)userStatusDataList[0]);
		else
			NetworkRequestManager.GetInstance().recieveUserStatus(result, null);
	}
	
	public void	retrieveMultiDeckDataList(int result, JSONObject jsonObject)
	{
		userDeckDataList	=	JsonManager.parseJson("UserDecks", jsonObject);
		
		NetworkRequestManager.GetInstance().recieveUserMultiDeckData(result, userDeckDataList);
	}
	
	/// <summary>
	/// A negative result comes back unchanged. A missing field, zero or any positive value gives 1.
	/// For example, -3 stays -3, and 0 becomes 1.
	/// </summary>
	int isResultOK(JSONObject jsonObject)
	{
		if (jsonObject.HasField(RESULTDATA))
		{
			int resultu = (int)jsonObject.GetField(RESULTDATA).n;
			
			if (resultu < 0)
				return resultu;
		}
		
		return 1;
	}
}
