using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches the login stamp: today's place in the round, the days of the round, today's presents
/// and the presents of every day of the round.
/// </summary>
public class StampGetAction : AbstractNetworkAction
{
	public const string STAMPORDER = "stampOrder";
	public const string STAMPDAY = "stampDay";
	public const string STAMPGOAROUND = "stampGoAround";
	public const string STAMPPRESENT = "stampPresent";
	public const string STAMPITEMLIST = "stampItemList";

	public StampGetAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/stamp/get";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		// On failure the numbers are 0 and both lists are empty, never null.
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveStampGet(resultu, 0, 0, new ArrayList(), new ArrayList(), 0);
			return;
		}

		int stampOrder = decryptedJsonObject.GetInt(STAMPORDER, 0);
		int stampDay = decryptedJsonObject.GetInt(STAMPDAY, 0);
		int stampGoAround = decryptedJsonObject.GetInt(STAMPGOAROUND, 0);

		// Presents that give nothing are dropped.
		ArrayList stampPresentDataList = new ArrayList();
		if (decryptedJsonObject.HasField(STAMPPRESENT))
		{
			ArrayList list = decryptedJsonObject.GetField(STAMPPRESENT).list;
			for (int i = 0; i < list.Count; i++)
			{
				StampPresentData stampPresentData = new StampPresentData();
				stampPresentData.json2Data((JSONObject)list[i]);
				if (stampPresentData.validateData())
				{
					stampPresentDataList.Add(stampPresentData);
				}
			}
		}

		// One entry per day of the round, each an array of that day's presents.
		ArrayList stampItemListDataList = new ArrayList();
		if (decryptedJsonObject.HasField(STAMPITEMLIST))
		{
			ArrayList list = decryptedJsonObject.GetField(STAMPITEMLIST).list;
			for (int i = 0; i < list.Count; i++)
			{
				StampItemListData stampItemListData = new StampItemListData();
				stampItemListData.json2Data((JSONObject)list[i]);
				stampItemListDataList.Add(stampItemListData);
			}
		}

		NetworkRequestManager.GetInstance().recieveStampGet(resultu, stampOrder, stampDay, stampPresentDataList, stampItemListDataList, stampGoAround);
	}
}
