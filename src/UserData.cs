/// <summary>
/// Holds a user's profile and leader-card summary parsed from JSON; validateData accepts it only
/// when id is positive.
/// </summary>
public class UserData : AbstractData
{
	public int id;

	public int status;

	public string name;
	
	public string appealComment;
	
	public string leaderCardImg;

	public bool greetingFlag = false;

	public int leaderCardAttr = 0;
	
	public int leaderCardHealth = 0;
	
	public int leaderCardAttack = 0;

	public int leaderCardRarity = 0;

	public UserData() : base()
	{
	}

	//json からデータを代入する部分
	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		status = getJsonIntField(jsonObject, "status");
		// The name and appeal comment go through convertJSONUnicode2UTF8, the variant without
		// WithoutEncoding, while leaderCardImg is kept as received.
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
		greetingFlag = getJsonBoolField(jsonObject, "greetingFlag");

		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		leaderCardHealth = getJsonIntField(jsonObject, "leaderCardHealth");
		leaderCardAttack = getJsonIntField(jsonObject, "leaderCardAttack");
		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
	}

	/// <summary>
	/// Logs every field except leaderCardRarity.
	/// </summary>
	public void printData()
	{
		Debug.Log("id: " + id + ", status: " + status + ", name: " + name + ", appealComment: " + appealComment + ", greetingFlag: " + greetingFlag + 
					", leaderCardImg: " + leaderCardImg + ", leaderCardAttr: " + leaderCardAttr + ", leaderCardHealth: " + leaderCardHealth + ", leaderCardAttack: " + leaderCardAttack);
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
