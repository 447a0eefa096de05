using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches the quests of one stage.
/// </summary>
public class QuestAction : AbstractNetworkAction
{
	public int stageId;

	public QuestAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/quest/list";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		// On failure the receiver gets an empty list, never null.
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveQuestDataList(resultu, new ArrayList());
			return;
		}

		// The helpers offered for the stage's quests, as ListEventDungeonAction takes them.
		ArrayList helperInfo = JsonManager.parseJson(JsonManager.HELPERINFODATA, decryptedJsonObject);
		if (helperInfo != null && helperInfo.Count >= 2)
		{
			GameManager.GetInstance().DeleteHelpers();
			GameManager.GetInstance().SetHelperVersion((string)helperInfo[0]);
			GameManager.GetInstance().SetHelpers((HelperData[])helperInfo[1]);
		}

		ArrayList questDataList = JsonManager.parseJson(JsonManager.QUESTDATA, decryptedJsonObject);

		NetworkRequestManager.GetInstance().recieveQuestDataList(resultu, questDataList);
	}
}
