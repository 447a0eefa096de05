/*
 * Links the account via /facebook/connect. On a negative result it reports the secondary code if
 * present, otherwise the primary code, and stops. On success it stores the returned Facebook user
 * id in PlayersStatus, or null if the reply lacks that field, and then reports the result.
 */
using UnityEngine;

public class FacebookConnectAction : AbstractNetworkAction
{
	public FacebookConnectAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/facebook/connect";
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
				NetworkRequestManager.GetInstance().recieveFacebookConnect(secondaryResultu);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveFacebookConnect(resultu);
			}
			return;
		}

		// 取得に成功したらplayerの情報を更新する
		string facebookUserId = null;
		if (decryptedJsonObject.HasField(POSTDATA_FACEBOOKUSERID))
		{
			facebookUserId = decryptedJsonObject.GetField(POSTDATA_FACEBOOKUSERID).str;
		}
		PlayersStatus.GetInstance().SetFacebookId(facebookUserId);

		NetworkRequestManager.GetInstance().recieveFacebookConnect(resultu);
	}


}
