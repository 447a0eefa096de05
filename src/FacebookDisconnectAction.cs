/*
 * Unlinks the account via /facebook/disconnect. On failure it reports the secondary code when
 * present, otherwise the primary code, and leaves the player data untouched.
 */
using UnityEngine;

public class FacebookDisconnectAction : AbstractNetworkAction
{
	public FacebookDisconnectAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/facebook/disconnect";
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
				NetworkRequestManager.GetInstance().recieveFacebookDisconnect(secondaryResultu);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveFacebookDisconnect(resultu);
			}
			return;
		}

		// 取得に成功したらplayerの情報を更新する
		PlayersStatus.GetInstance().SetFacebookId(string.Empty);

		NetworkRequestManager.GetInstance().recieveFacebookDisconnect(resultu);
	}

}
