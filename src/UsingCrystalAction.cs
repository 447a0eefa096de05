using UnityEngine;
using System.Collections;

/// <summary>
/// Spends crystals on a continue, a card limit raise or a stamina refill.
/// </summary>
public class UsingCrystalAction : AbstractNetworkAction
{
	public UsingCrystalAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/item/usecrystal";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		// On failure no user status is passed.
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveUsingCrystal(resultu, null);
			return;
		}

		ArrayList userStatusList = JsonManager.parseJson(JsonManager.USERSTATUSDATA, decryptedJsonObject);
		UserStatusData userStatusData = (userStatusList.Count > 0) ? (UserStatusData)userStatusList[0] : null;

		NetworkRequestManager.GetInstance().recieveUsingCrystal(resultu, userStatusData);
	}
}
