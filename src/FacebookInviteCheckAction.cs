/*
 * Calls /facebook/invite-check and passes the reply's POSTDATA_FBACCOUNTS string to
 * recieveFacebookInviteCheck. Failures report the secondary code when present, otherwise the
 * primary code, and always pass a null value.
 */
using UnityEngine;

public class FacebookInviteCheckAction : AbstractNetworkAction
{
	public FacebookInviteCheckAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/facebook/invite-check";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		if (resultu < 0)
		{
			if (decryptedJsonObject.HasField(SECONDARY_RESULTDATA))
			{
				int secondaryResultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().recieveFacebookInviteCheck(secondaryResultu, null);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveFacebookInviteCheck(resultu, null);
			}
			return;
		}

		// 取得に成功したら値をかえす
		string tempValue = null;
		if (decryptedJsonObject.HasField(POSTDATA_FBACCOUNTS))
		{
			tempValue = decryptedJsonObject.GetField(POSTDATA_FBACCOUNTS).str;
		}

		NetworkRequestManager.GetInstance().recieveFacebookInviteCheck(resultu, tempValue);
	}
}
