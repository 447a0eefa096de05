using UnityEngine;
using System.Collections;

/// <summary>
/// Greets friends; the reply gives the friend points the greetings earned.
/// </summary>
public class SendGreetingAction : AbstractNetworkAction
{
	public const string POINTTOTAL = "pointTotal";

	public SendGreetingAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/friend/greeting";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		// On failure the point total is 0.
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveSendGreeting(resultu, 0);
			return;
		}

		NetworkRequestManager.GetInstance().recieveSendGreeting(resultu, decryptedJsonObject.GetInt(POINTTOTAL, 0));
	}
}
