/*
 * Calls /facebook/invite and forwards the POSTDATA_FBACCOUNTS string from the reply to
 * recieveFacebookInviteReserve. On a negative result it sends the secondary code if present,
 * otherwise the primary code, with a null string.
 */
using UnityEngine;

public class FacebookInviteReserveAction : AbstractNetworkAction
{
	public FacebookInviteReserveAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/facebook/invite";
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
				NetworkRequestManager.GetInstance().recieveFacebookInviteReserve(secondaryResultu, null);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveFacebookInviteReserve(resultu, null);
			}
			return;
		}


		// The value stays null when the successful reply has no such field.
		string tempValue = null;
		if (decryptedJsonObject.HasField(POSTDATA_FBACCOUNTS))
		{
			tempValue = decryptedJsonObject.GetField(POSTDATA_FBACCOUNTS).str;
		}


		NetworkRequestManager.GetInstance().recieveFacebookInviteReserve(resultu, tempValue);
	}
}
