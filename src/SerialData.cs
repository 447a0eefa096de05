/// <summary>
/// Holds one serial-code campaign read from JSON: its id, texts, required input length, end date,
/// and the card, money, crystal and friend-point rewards.
/// </summary>
public class SerialData : AbstractData
{
	public int id = 0;
	
	public string title = string.Empty;

	public string info = string.Empty;

	public int inputLen = 0;
	
	public string presentMsg = string.Empty;
	
	public string endDate = string.Empty;
	
	public int cardId = 0;
	
	public int money = 0;
	
	public int crystal = 0;

	public int friendPoint = 0;

	public SerialData ()
	{

	}

	/// <summary>
	/// Overwrites every field from the response, with no checks.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		info = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "info"));
		inputLen = getJsonIntField(jsonObject, "inputLen");
		presentMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "presentMsg"));
		endDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "endDate"));
		cardId = getJsonIntField(jsonObject, "cardId");
		money = getJsonIntField(jsonObject, "money");
		crystal = getJsonIntField(jsonObject, "crystal");
		friendPoint = getJsonIntField(jsonObject, "friendPoint");
	}
	
	/// <summary>
	/// Accepts any parsed content, including an id of 0.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}

	/// <summary>
	/// Builds one space-separated line holding every field, writes it to the log and returns it, so
	/// each string conversion also adds a log entry.
	/// </summary>
	public override string ToString()
	{
		string result = " id:" + id + " title:" + title + " info:" + info + " inputLen:" + inputLen
						+ " presentMsg:" + presentMsg + " endDate:" + endDate + " cardId:" + cardId
						+ " money:" + money + " crystal:" + crystal + " friendPoint:" + friendPoint;
		Debug.Log(result);
		return result;
	}
}
