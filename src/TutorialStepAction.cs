using UnityEngine;
using System.Collections;

/// <summary>
/// Stores the last finished tutorial step on the server.
/// </summary>
public class TutorialStepAction : AbstractNetworkAction
{
	public TutorialStepAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/tutorial/step";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		NetworkRequestManager.GetInstance().recieveStoreFinishedTutorialStep(resultu);
	}
}
