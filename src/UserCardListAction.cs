using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches every card the player owns.
/// </summary>
public class UserCardListAction : AbstractNetworkAction
{
	public UserCardListAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/card/list";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		// On failure the receiver gets an empty list, never null.
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveUserCardList(resultu, new ArrayList());
			return;
		}

		ArrayList userCardDataList = JsonManager.parseJson(JsonManager.USERCARDDATA, decryptedJsonObject);

		NetworkRequestManager.GetInstance().recieveUserCardList(resultu, userCardDataList);
	}
}
