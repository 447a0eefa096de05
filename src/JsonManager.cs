/*
 * Turns named fields of a parsed JSONObject into lists of game data objects. parseJson first
 * checks that the root exists and contains the field, returning an empty ArrayList if not, and
 * otherwise dispatches on the field name to a parser. Most parsers build one data object per array
 * element by calling that type's own json2 method. Some filter entries through validateData, and
 * others treat the whole field as a single object. Unknown field names return null. The generic
 * parseJson<T> covers only the banner field, through parseArray<T>, and returns null rather than
 * an empty list when the field is missing.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class JsonManager
{
	/// <summary>
	/// Each constant is both the key looked up in the root object and the switch label that selects
	/// the parser.
	/// </summary>
	public const string ENEMYDATA = "Enemies";
	public const string BATTLEENEMYDATA = "BattleEnemies";
	public const string BOSSBATTLEENEMYDATA = "BossBattleEnemies";
	public const string QUIZDATA = "Quiz";
	public const string USERDECKDATA = "UserDeck";
	public const string QUESTDATA = "Quest";
	public const string WORLDDATA = "World";
	public const string AREADATA = "Area";
	public const string STAGEDATA = "Stage";
	public const string CATMESSAGEDATA = "CatMsgs";
	public const string GACHADATA = "Gacha";
	public const string GACHAUSERCARDDATA = "GachaUserCard";
	public const string PRESENTDATA = "Present";
	public const string PRESENTACCEPTDATA = "State";
	public const string QUESTSTEPDATA = "QuestStep";
	public const string CARDSELLDATA = "CardSell";
	public const string CARDCOMPODATA = "CardCompo";
	public const string CARDEVOLVEDATA = "CardEvolve";
	public const string USERCARDDATA = "UserCard";
	public const string USERSTATUSDATA = "UserStatus";
	public const string USERMULTIDECKDATA = "UserDecks";
	/// <summary>
	/// Not a switch case: it is read as an integer from the root, next to the UserDecks field.
	/// </summary>
	public const string USERMAINDACKDATA = "mainDeckNo";
	public const string DUNGEONDATA = "dungeon";
	public const string BANNERDATA = "banner";
	public const string HELPERINFODATA = "helpinfo";

	public JsonManager ()
	{
	}
	/// <summary>
	/// Returns true only when the root is non-null and GetField finds the named field.
	/// </summary>
	private static bool ChackFieldContains (string fieldName, JSONObject rootJsonObject)
	{
		if (rootJsonObject == null)
		{
			return false;
		}
		else
		{
			JSONObject enemyArrayJsonObject = rootJsonObject.GetField (fieldName);
			if (enemyArrayJsonObject == null)
				return false;
			else
				return true;
		}

	}
	public static ArrayList parseJson (string fieldName, JSONObject rootJsonObject)
	{
		// A missing field gives an empty ArrayList, while an unrecognised field name falls through
		// to default and gives null, so callers can get either one.
		if (!ChackFieldContains (fieldName, rootJsonObject))
			return new ArrayList ();

		switch (fieldName)
		{
		case ENEMYDATA :
			return parseEnemyArray (rootJsonObject.GetField (ENEMYDATA));
		case BATTLEENEMYDATA:
			return parseBattleEnemyArray (rootJsonObject.GetField (BATTLEENEMYDATA));
		case BOSSBATTLEENEMYDATA:
			return parseBossBattleEnemyArray (rootJsonObject.GetField (BOSSBATTLEENEMYDATA));
		case QUIZDATA :
			return parseBattleQuizArray(rootJsonObject.GetField (QUIZDATA));
		case USERDECKDATA :
			return parseUserDeckArray(rootJsonObject.GetField (USERDECKDATA));
		case QUESTDATA :
			return parseQuestArray(rootJsonObject.GetField (QUESTDATA));
		case WORLDDATA :
			return parseWorldArray(rootJsonObject.GetField (WORLDDATA));
		case AREADATA :
			return parseAreaArray(rootJsonObject.GetField (AREADATA));
		case STAGEDATA :
			return parseStageArray(rootJsonObject.GetField (STAGEDATA));
		case CATMESSAGEDATA :
			return parseCatMessageArray(rootJsonObject.GetField (CATMESSAGEDATA));
		case GACHADATA :
			return parseGachaArray(rootJsonObject.GetField (GACHADATA));
		case GACHAUSERCARDDATA :
			return parseGachaUserCardArray(rootJsonObject.GetField (GACHAUSERCARDDATA));
		case PRESENTDATA :
			return parsePresentListArray(rootJsonObject.GetField (PRESENTDATA));
		case PRESENTACCEPTDATA :
			return parsePresentAcceptArray(rootJsonObject.GetField (PRESENTACCEPTDATA));
		case QUESTSTEPDATA :
			return parseQuestStepArray(rootJsonObject.GetField (QUESTSTEPDATA));
		case USERCARDDATA :
			return parseUserCardArray(rootJsonObject.GetField (USERCARDDATA));
		case USERSTATUSDATA :
			return parseUserStatus(rootJsonObject.GetField (USERSTATUSDATA));
		case DUNGEONDATA :
			return parseDungeonArray(rootJsonObject.GetField (DUNGEONDATA));
		case USERMULTIDECKDATA :
			// mainDeckNo is read from the root, not from inside UserDecks, and defaults to 0 when
			// absent.
			return parseUserMultiDeckArray(rootJsonObject.GetField (USERMULTIDECKDATA), rootJsonObject.GetInt (USERMAINDACKDATA, 0));
		case HELPERINFODATA :
			return parseHelperInfoArray(rootJsonObject.GetField (HELPERINFODATA));
		default :
			return null;
		}
	}
	public static List<T> parseJson<T>(string fieldName, JSONObject rootJsonObject) where T : AbstractData, new()
	{
		// Unlike the non-generic overload, a missing field returns null here.
		if (!ChackFieldContains (fieldName, rootJsonObject))
			return null;
		
		switch (fieldName)
		{
		case BANNERDATA:
			return parseArray<T>(rootJsonObject.GetField (BANNERDATA));
		default :
			return null;
		}
	}

	private static ArrayList parseEnemyArray (JSONObject enemyArrayJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = enemyArrayJsonObject.list;
		// Each element is cast to JSONObject and filled through json2Card, so output order follows
		// the JSON array.
		for (int i = 0; i < jsonArray.Count; i++)
		{
			EnemyData enemyData = new EnemyData ();
			enemyData.json2Card ((JSONObject) jsonArray [i]);
			arrayList.Add (enemyData);
		}
		return arrayList;
	}

	private static ArrayList parseBattleEnemyArray (JSONObject battleEnemyDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = battleEnemyDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			BattleEnemyData battleEnemyData = new BattleEnemyData ();
			// Each element of this field is itself an enemy array; for example [[a,b],[c]] yields
			// two BattleEnemyData entries holding 2 and 1 enemies.
			battleEnemyData.enemyDataList = parseEnemyArray ((JSONObject) jsonArray[i]);
			arrayList.Add (battleEnemyData);
		}
		return arrayList;
	}

	private static ArrayList parseBossBattleEnemyArray (JSONObject battleEnemyDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		BattleEnemyData battleEnemyData = new BattleEnemyData ();
		// The whole field is treated as one enemy array, so the result always holds exactly one
		// BattleEnemyData.
		battleEnemyData.enemyDataList = parseEnemyArray (battleEnemyDataListJsonObject);
		arrayList.Add (battleEnemyData);
		return arrayList;
	}

	private static ArrayList parseBattleQuizArray (JSONObject battleQuizDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = battleQuizDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			QuizData quiz = new QuizData();
			quiz.json2Quiz(jsonObj);
			arrayList.Add (quiz);
		}
		return arrayList;
	}

	private static ArrayList parseUserDeckArray (JSONObject userDeckDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = userDeckDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			UserDeckData data = new UserDeckData();
			data.json2UserDeck(jsonObj);
			arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parseQuestArray (JSONObject questDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = questDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			QuestData data = new QuestData();
			data.json2Data(jsonObj);
			// Entries that fail validateData are dropped, so the result can be shorter than the
			// JSON array.
			if (data.validateData())
				arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parseWorldArray (JSONObject worldDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = worldDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			WorldData data = new WorldData();
			data.json2Data(jsonObj);
			arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parseAreaArray (JSONObject areaDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = areaDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			AreaData data = new AreaData();
			data.json2Data(jsonObj);
			arrayList.Add (data);
		}
		return arrayList;
	}
	
	private static ArrayList parseStageArray (JSONObject stageDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = stageDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			StageData data = new StageData();
			data.json2Data(jsonObj);
			arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parseCatMessageArray (JSONObject catMessageDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
	
		// The whole field becomes a single CatMessageData, so the list always has exactly one
		// element.
		CatMessageData data = new CatMessageData();
		data.json2Data(catMessageDataListJsonObject);
		arrayList.Add (data);
	
		return arrayList;
	}

	private static ArrayList parseGachaArray (JSONObject gachaDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = gachaDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject jsonObj = (JSONObject)jsonArray [i];
			GachaData data = new GachaData();
			data.json2Gacha(jsonObj);
			arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parseGachaUserCardArray (JSONObject gachaUserCardDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = gachaUserCardDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			GachaUserCardData data = new GachaUserCardData();
			data.json2GachaUserCardData((JSONObject)jsonArray[i]);
			data.printCardData();
			arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parsePresentListArray (JSONObject presentDataListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = presentDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			PresentData data = new PresentData ();
			data.json2Present((JSONObject)jsonArray [i]);
			data.printPresent ();
			// Entries that fail validateData are left out after being parsed and printed.
			if (data.validateData())
				arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parsePresentAcceptArray (JSONObject presentAcceptListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = presentAcceptListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			PresentAcceptData data = new PresentAcceptData();
			data.json2PresentAccept((JSONObject)jsonArray [i]);
			arrayList.Add (data);
		}
		return arrayList;
	}

	private static ArrayList parseQuestStepArray (JSONObject questStepJsonObject)
	{
		ArrayList jsonArray = questStepJsonObject.list;
		
		ArrayList arrayList = new ArrayList ();
		
		for (int i=0; i<jsonArray.Count; i++)
		{
			QuestStepData data = new QuestStepData ();
			data.json2Step(questStepJsonObject);
			
			if (data.validateData())
			     arrayList.Add (data);
		}
		
		return arrayList;
	}
	
	private static ArrayList parseUserCardArray (JSONObject userCardListJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = userCardListJsonObject.list;
		
		for (int i=0; i<jsonArray.Count; i++)
		{
			UserCardData data = new UserCardData ();
			data.json2UserCard(userCardListJsonObject[i]);
			arrayList.Add (data);
		}
		
		return arrayList;
	}

	public static ArrayList parseUserStatus (JSONObject userStatusJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = userStatusJsonObject.list;
		// An array with exactly one element is unwrapped and that element is parsed; any other
		// shape, including an object or an array of zero or several elements, is parsed as a
		// whole, so exactly one UserStatusData is always returned.
		if (jsonArray.Count == 1)
		{
			UserStatusData data = new UserStatusData ();
			data.json2User((JSONObject)jsonArray [0]);
			arrayList.Add (data);
		}
		else
		{
			UserStatusData data = new UserStatusData ();
			data.json2User(userStatusJsonObject);
			arrayList.Add (data);
		}
		return arrayList;
	}

	public static ArrayList parseDungeonArray (JSONObject dungeonJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		ArrayList jsonArray = dungeonJsonObject.list;
		
		for (int i=0; i<jsonArray.Count; i++)
		{
			DungeonData data = new DungeonData();
			data.json2Data ((JSONObject)jsonArray[i]);
			arrayList.Add (data);
		}
		
		return arrayList;
	}
	
	/// <summary>
	/// Result layout: index 0 is the boxed mainDeckNo, then one UserDeckData[] per deck; for
	/// example, main deck 2 with three decks gives four entries.
	/// </summary>
	private static ArrayList parseUserMultiDeckArray (JSONObject userDeckDataListJsonObject, int mainDeckNo)
	{
		ArrayList arrayList = new ArrayList ();
		arrayList.Add (mainDeckNo);
		
		ArrayList jsonArray = userDeckDataListJsonObject.list;
		for (int i = 0; i < jsonArray.Count; i++)
		{
			JSONObject deckObj = (JSONObject)jsonArray [i];
			ArrayList jsonCardArray = deckObj.list;
			List <UserDeckData> deckCardsList = new List<UserDeckData>();
			
			// Each deck is itself an array of card objects, each turned into a UserDeckData.
			foreach (JSONObject jsonObj in jsonCardArray)
			{
				UserDeckData data = new UserDeckData ();
				data.json2UserDeck (jsonObj);
				deckCardsList.Add (data);
			}
			
			arrayList.Add(deckCardsList.ToArray());
		}
		return arrayList;
	}
	
	/// <summary>
	/// Result layout: index 0 is the "ver" string, or an empty string when absent, and index 1 is a
	/// HelperData[] built from the "list" field.
	/// </summary>
	private static ArrayList parseHelperInfoArray (JSONObject helperInfoJsonObject)
	{
		ArrayList arrayList = new ArrayList ();
		string version = helperInfoJsonObject.GetString ("ver", string.Empty);
		arrayList.Add (version);
		
		JSONObject listObj = helperInfoJsonObject.GetField ("list");
		ArrayList helpersArray = listObj.list;
		List<HelperData> helpersList = new List<HelperData>();
		
		for (int i = 0; i < helpersArray.Count; i ++)
		{
			JSONObject helperObj = (JSONObject) helpersArray[i];
			
			// Each helper combines its "status" object as a FriendData and its "card" object as a
			// UserDeckData.
			JSONObject statusObj = helperObj.GetField ("status");
			FriendData friend = new FriendData ();
			friend.json2Data (statusObj);
			
			JSONObject cardObj = helperObj.GetField ("card");
			UserDeckData deckData = new UserDeckData();
			deckData.json2UserDeck(cardObj);
			
			HelperData helper = new HelperData ();
			helper.status = friend;
			helper.leaderCard = deckData;
			// When "endDate" is absent, expireTime becomes -1.
			helper.expireTime = helperObj.GetInt("endDate", -1);
			helpersList.Add (helper);
		}
		
		arrayList.Add (helpersList.ToArray());
		return arrayList;
	}
	
	/// <summary>
	/// Returns null rather than an empty list when the JSON array is null or has no elements, so
	/// callers must check for null.
	/// </summary>
	public static List<T> parseArray<T>(JSONObject jsonObject) where T : AbstractData, new()
	{
		ArrayList jsonArray = jsonObject.list;
		List<T> arrayList = new List<T> ();
		
		if (jsonArray == null)
			return null;
		if (jsonArray.Count == 0)
			return null;
		
		for (int i = 0; i < jsonArray.Count; i++)
		{
			// The new() constraint lets each element be built without knowing its type; filling it
			// is left to that type's json2Data.
			T data = new T();
			data.json2Data((JSONObject)jsonArray [i]);
			arrayList.Add (data);
		}
		return arrayList;
	}
}
