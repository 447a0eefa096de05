using UnityEngine;
using System.Collections;

/// <summary>
/// Reuses quest step parsing for a PvN quest; the helper part of the reply is not used.
/// </summary>
public class PvnStepAction : QuestStepAction
{
	public PvnStepAction() : base()
	{
	}

	public override void request2Server()
	{
		this.url = HOST + "/pvn/step";
		this.openConnection();
	}

	// 通信終了
	protected override void recieveQuestStepData(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower)
	{
		NetworkRequestManager.GetInstance().recievePvnStep(resultu, questStepData, userDeckDataList, quizDataList, userStatusData);
	}
}
