/*
 * Posts to the additional-quiz path of the stored host and passes the result code, with the
 * quizzes parsed from the reply, to NetworkRequestManager.
 */
using System.Collections;

/// <summary>
/// Sends the quiz log of a quest like GoodGenreQuizQuizAction and receives further quizzes.
/// </summary>
public class AdditionalQuizAction : GoodGenreQuizQuizAction
{
	public AdditionalQuizAction()
	{
	}

	public override void request2Server()
	{
		url = HOST + "/battlelog/additionalquiz";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

		int resultData = (int)jsonObject.GetField(RESULTDATA).n;

		// A negative result code is passed on with an empty list instead of parsed quizzes.
		if (resultData < 0)
		{
			NetworkRequestManager.GetInstance().recieveAdditionalQuiz(resultData, new ArrayList());
		}
		else
		{
			ArrayList quizs = JsonManager.parseJson(JsonManager.QUIZDATA, jsonObject);
			NetworkRequestManager.GetInstance().recieveAdditionalQuiz(resultData, quizs);
		}
	}
}
