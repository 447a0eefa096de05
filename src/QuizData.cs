/// <summary>
/// Holds one quiz question and moves it between two JSON shapes. json2Quiz reads the server's field
/// names, while QuizDataToJson and JsonToQuizData write and read back a separate upper-case key
/// set. The two shapes do not cover the same fields: state, timelimit and attr exist only in the
/// upper-case form, and type exists only in the server form. A quiz counts as valid only when its
/// id is positive.
/// </summary>
[System.Serializable]
public class QuizData : AbstractData
{
	public enum State
	{
		NotAppear = 0,
		Appeared,
		Selected,
		Max
	}

	public enum Genre
	{
		Geinou = 0,
		Anime,
		Bunkei,
		Rikei,
		Seikatu,
		Sports,
		EventQuiz,
		Max,
		None = -1
	}

	public int id;

	public State state;

	public int difficulty;

	public int timelimit;

	public string text = null;

	/// <summary>
	/// Fixed at four slots, and both JSON loops walk answer.Length, so the keys are ANSWER0 to
	/// ANSWER3.
	/// </summary>
	public string[] answer = new string[4];

	public int special = 0;

	public int type;

	public int answerRatio;

	public Genre genre = Genre.None;

	public int attr = -1;

	public QuizData() : base()
	{
	}

	public void json2Quiz(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "quizText"));
		genre = (Genre)getJsonIntField(jsonObject, "genreId");
		difficulty = getJsonIntField(jsonObject, "difficulty");
		answer[0] = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "answer1"));
		answer[1] = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "answer2"));
		answer[2] = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "answer3"));
		answer[3] = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "answer4"));
		type = getJsonIntField(jsonObject, "type");
		answerRatio = getJsonIntField(jsonObject, "answerRatio");
	}
	public JSONObject QuizDataToJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		json.AddField("ID", id);
		json.AddField("STATE", (int)state);
		json.AddField("GENRE", (int)genre);
		json.AddField("DIFFICULTY", difficulty);
		json.AddField("RATIO", answerRatio);
		json.AddField("LIMIT", timelimit);
		json.AddField("ATTR", (int)attr);

		if (text != null)
		{
			// Newlines are written as "@@" and turned back on read, so a multi-line question is
			// stored as one line of text.
			json.AddField ("TEXT", text.Replace ("\n", "@@"));
		} else {
			json.AddField("TEXT", string.Empty);
		}

		for (int i=0; i<answer.Length; i++) {
			json.AddField("ANSWER"+i, answer[i]);
		}
		return json;
	}

	public void JsonToQuizData(JSONObject json)
	{
		id = json.GetInt("ID", 0);
		state = (State)json.GetInt("STATE", 0);
		// Missing keys read as 0, so an absent GENRE becomes Geinou and an absent ATTR becomes 0,
		// not the field's initial None or -1.
		genre = (Genre)json.GetInt("GENRE", 0);
		difficulty = json.GetInt("DIFFICULTY", 0);
		answerRatio = json.GetInt("RATIO", 0);
		timelimit = json.GetInt("LIMIT", 0);
		text = json.GetString("TEXT", string.Empty).Replace("@@", "\n");
		attr = json.GetInt("ATTR", 0);


		for (int i=0; i<answer.Length; i++) {
			answer[i] = json.GetString("ANSWER"+i, string.Empty);
		}
	}


	public void printQuizData()
	{
		Debug.Log (
			"id: " + id + 
			", quizText: "+ text + 
			", answer1: " + answer[0] + 
			", difficulty: " + difficulty +
			", type: " + type +
			",  answerRatio: " + answerRatio);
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
