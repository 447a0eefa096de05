/// <summary>
/// Holds one user's quiz tally for a genre, the number of questions asked and answered correctly,
/// parsed from JSON; it is valid only when id is positive.
/// </summary>
public class UserQuizRecordData : AbstractData
{
	public int id;

	public int userId;
	
	public int genreId;

	public int quizCount;

	public int correctCount;
	
	public UserQuizRecordData() : base()
	{
	}
	
	/// <summary>
	/// Overwrites all five fields by key, with no check of correctCount against quizCount.
	/// </summary>
	public override void json2Data(JSONObject jsonObject) {
		id = getJsonIntField(jsonObject, "id");
		
		userId = getJsonIntField(jsonObject, "userId");
		
		genreId = getJsonIntField(jsonObject, "genreId");
		
		quizCount = getJsonIntField(jsonObject, "quizCount");
		
		correctCount = getJsonIntField(jsonObject, "correctCount");
	}

	public void printData()
	{
		Debug.Log("id: " + id + ", userId: " + userId + ", genreId: " + genreId + ", quizCount: " + quizCount + ", correctCount: " + correctCount);
	}

	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}
}
