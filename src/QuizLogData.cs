/// <summary>
/// Carries one answered-quiz record and writes it with toJson under short one- and two-letter keys;
/// it has no parser, and validateData accepts any values.
/// </summary>
public class QuizLogData : AbstractData
{
	public int userId;

	public int quizId;

	public int quizType;

	public int genre;

	public int result = 0;

	public QuizLogData() : base()
	{
	}

	/// <summary>
	/// Copies all five values as given, with no range checks.
	/// </summary>
	public QuizLogData(int userId, int quizId, int quizType, int genre, int result) : base()
	{
		this.userId = userId;
		this.quizId = quizId;
		this.quizType = quizType;
		this.genre = genre;
		this.result = result;
	}

	public JSONObject toJson()
	{
		var jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		jsonObj.AddField("i", userId);// ゲームユーザーID
		jsonObj.AddField("z", quizId);// クイズID
		jsonObj.AddField("zy", quizType);// クイズ種別
		jsonObj.AddField("gn", genre);//クイズジャンル
		jsonObj.AddField("r", result);// 解答結果
		return jsonObj;
	}
	
	public override bool validateData()
	{
		return true;
	}
}
