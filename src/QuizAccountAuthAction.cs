using UnityEngine;

/// <summary>
/// Signs in with a quick-login account and stores the returned token, user id and network hash.
/// </summary>
public class QuizAccountAuthAction : AbstractNetworkAction
{
	public QuizAccountAuthAction()
	{
	}

	public void request2Server()
	{
		url = HOST + "/register/authquiz";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

		int resultData = (int)jsonObject.GetField(RESULTDATA).n;

		// A negative code reports the secondary code when present.
		if (resultData < 0)
		{
			if (jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				resultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			}
			NetworkRequestManager.GetInstance().recieveAuthQuizAccount(resultData, null);
			return;
		}

		JSONObject tokenField = jsonObject.GetField(GUESTUSERTOKEN);
		if (tokenField != null)
		{
			PlayerPrefs.SetString(GUESTUSERTOKEN, tokenField.str);
		}

		JSONObject userIdField = jsonObject.GetField(USERID);
		if (userIdField != null)
		{
			userId = (int)userIdField.n;
		}

		// The new hash is used at once for this session too.
		JSONObject nHashField = jsonObject.GetField(NETWORKHASH);
		if (nHashField != null)
		{
			PlayerPrefs.SetString(NETWORKHASH, nHashField.str);
			sKy = nHashField.str;
		}

		PlayerPrefs.Save();

		AdvancedUserData quizUser = null;
		if (jsonObject.HasField("QuizUser"))
		{
			quizUser = new AdvancedUserData();
			quizUser.type = AdvancedUserData.ADVANCEDUSER_QUIZ;
			quizUser.json2Data(jsonObject.GetField("QuizUser"));
		}

		NetworkRequestManager.GetInstance().recieveAuthQuizAccount(resultData, quizUser);
	}
}
