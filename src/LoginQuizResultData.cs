/// <summary>
/// Reads state from the outer JSON object and the correct-answer total from its nested
/// "loginQuizResult" object; validateData accepts any result.
/// </summary>
public class LoginQuizResultData : AbstractData
{
	public enum State
	{
		None = 0,
		Before = 1,
		After = 2,
		Max = 3
	}

	public State state;

	public int m_correctAnswerTotal;

	public LoginQuizResultData()
	{
	}

	public LoginQuizResultData(JSONObject src)
	{
		JSONObject field = src.GetField("loginQuizResult");
		state = (State)src.GetInt("state", 0);
		m_correctAnswerTotal = getJsonIntField(field, "correctAnswerTotal");
	}

	public override bool validateData()
	{
		return true;
	}
}
