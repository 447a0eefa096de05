using UnityEngine;

/// <summary>
/// Creates a quick-login account with a mail address and a password. 2 means the player already
/// has one; on failure the secondary code is reported when present.
/// </summary>
public class QuizAccountCreateAction : AbstractNetworkAction
{
	public QuizAccountCreateAction()
	{
	}

	public void request2Server()
	{
		url = HOST + "/register/createquizaccount";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

		int resultData = (int)jsonObject.GetField(RESULTDATA).n;

		if (resultData < 0 && jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			resultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
		}

		NetworkRequestManager.GetInstance().recieveCreateQuizAccount(resultData);
	}
}
