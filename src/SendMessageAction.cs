using UnityEngine;
using System.Collections;

/// <summary>
/// Sends a message to friends. A rejected message reports the secondary code when present (e.g.
/// -21000 for an NG word).
/// </summary>
public class SendMessageAction : AbstractNetworkAction
{
	public SendMessageAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/Userboard/sendmessage";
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

		NetworkRequestManager.GetInstance().recieveSendMessage(resultu);
	}
}
