using UnityEngine;
using System.Collections;

/// <summary>
/// Updates the player's comment. A rejected comment reports the secondary code when present.
/// </summary>
public class UpdateUserCommentAction : AbstractNetworkAction
{
	public UpdateUserCommentAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/user/updatecomment";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		if (resultu < 0 && decryptedJsonObject.HasField(SECONDARY_RESULTDATA))
		{
			resultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
		}

		NetworkRequestManager.GetInstance().recieveUserCommentUpdate(resultu);
	}
}
