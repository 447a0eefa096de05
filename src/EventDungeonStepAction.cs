/*
 * A QuestStepAction variant for event dungeons. It requests /dungeon/getstepdeck and sends the
 * parsed step results to recieveEventDungeonStep instead of the base receiver.
 */
using UnityEngine;
using System.Collections;

public class EventDungeonStepAction : QuestStepAction
{
	public	const	string	POSTDATA_QUESTDUNGEONID		=	"qdi";

	public EventDungeonStepAction() : base()
	{
	}

	public override void request2Server()
	{
		this.url = HOST + "/dungeon/getstepdeck";
		this.openConnection();
	}

	// 通信終了
	protected override void recieveQuestStepData(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower)
	{
		// Passes the same values the hook receives, but helperLeaderCard moves to after the two
		// status objects in the argument order.
		NetworkRequestManager.GetInstance().recieveEventDungeonStep(resultu, questStepData, userDeckDataList, quizDataList, userStatusData, helpUserStatusData, helperLeaderCard, isHelperFollow, isHelperFollower);
	}
}
