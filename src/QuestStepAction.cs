using UnityEngine;
using System.Collections;

/// <summary>
/// Starts a quest: the server draws its steps and answers them with the deck, the quizzes, the
/// player's status and the helper. The step id it issues is sent back as "stid" by the battle
/// logs.
/// </summary>
public class QuestStepAction : AbstractNetworkAction
{
	public	const	string	STEPID				=	"stid";
	public	const	string	HELPERCARD			=	"Helper";
	public	const	string	HELPERSTATUS		=	"HelperStatus";
	public	const	string	HELPERFOLLOW		=	"isHelperFollow";
	public	const	string	HELPERFOLLOWER		=	"isHelperFollower";

	public static int stepId;

	public QuestStepAction()
	{
	}

	public virtual void request2Server()
	{
		this.url = HOST + "/quest/step";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		// On failure the lists are empty and the rest null, as the manager's own error path sends.
		if (resultu < 0)
		{
			recieveQuestStepData(resultu, null, null, new ArrayList(), new ArrayList(), null, null, false, false);
			return;
		}

		stepId = decryptedJsonObject.GetInt(STEPID, 0);

		// Every entry of the parsed list holds the whole step array, so the first one is enough.
		ArrayList questStepList = JsonManager.parseJson(JsonManager.QUESTSTEPDATA, decryptedJsonObject);
		QuestStepData questStepData = (questStepList.Count > 0) ? (QuestStepData)questStepList[0] : null;

		ArrayList userDeckDataList = JsonManager.parseJson(JsonManager.USERDECKDATA, decryptedJsonObject);
		ArrayList quizDataList = JsonManager.parseJson(JsonManager.QUIZDATA, decryptedJsonObject);

		ArrayList userStatusList = JsonManager.parseJson(JsonManager.USERSTATUSDATA, decryptedJsonObject);
		UserStatusData userStatusData = (userStatusList.Count > 0) ? (UserStatusData)userStatusList[0] : null;

		// The receivers read the helper's JSON on success, so both objects always exist.
		UserCardData helperLeaderCard = new UserCardData();
		if (decryptedJsonObject.HasField(HELPERCARD))
		{
			helperLeaderCard.json2UserCard(decryptedJsonObject.GetField(HELPERCARD));
		}
		UserStatusData helpUserStatusData = new UserStatusData();
		if (decryptedJsonObject.HasField(HELPERSTATUS))
		{
			helpUserStatusData.json2User(decryptedJsonObject.GetField(HELPERSTATUS));
		}

		bool isHelperFollow = decryptedJsonObject.GetBool(HELPERFOLLOW, false);
		bool isHelperFollower = decryptedJsonObject.GetBool(HELPERFOLLOWER, false);

		recieveQuestStepData(resultu, questStepData, helperLeaderCard, userDeckDataList, quizDataList, userStatusData, helpUserStatusData, isHelperFollow, isHelperFollower);
	}

	// 通信終了
	protected virtual void recieveQuestStepData(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower)
	{
		NetworkRequestManager.GetInstance().recieveQuestStepData(resultu, questStepData, helperLeaderCard, userDeckDataList, quizDataList, userStatusData, helpUserStatusData, isHelperFollow, isHelperFollower);
	}
}
