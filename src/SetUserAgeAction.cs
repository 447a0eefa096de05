using System.Collections;

/// <summary>
/// Saves the player's birth year and month. Like CheckUserAgeAction, the request is sent as soon
/// as the object is constructed, and Result holds the outcome.
/// </summary>
public class SetUserAgeAction : AbstractNetworkAction
{
	/// <summary>
	/// -50000 marks the result as not yet received, until doAction has run.
	/// </summary>
	private int m_Result = -50000;

	public SetUserAgeAction(int year, int month)
	{
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("year", year));
		postDataList.Add(new PostData("month", month));
		preparePostData(postDataList);

		url = HOST + "/user/setuserage";
		openConnection();
	}

	public int Result
	{
		get { return m_Result; }
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject obj = decrypt2JSON(rawDecryptedData);
		// The secondary code, when present, wins over the main one (-1 to -3: invalid input).
		m_Result = obj.GetInt(RESULTDATA, RESULT_DATAERROR);
		m_Result = obj.GetInt(SECONDARY_RESULTDATA, m_Result);
	}
}
