/// <summary>
/// One field of a request's posted JSON. The value keeps its JSON type (string, number or bool).
/// </summary>
public class PostData
{
	public string postKey;
	public JSONObject postData;

	public PostData(string key, string value)
	{
		postKey = key;
		postData = new JSONObject(JSONObject.Type.STRING);
		postData.str = value;
	}

	public PostData(string key, int value)
	{
		postKey = key;
		postData = new JSONObject(JSONObject.Type.NUMBER);
		postData.n = value;
	}

	public PostData(string key, bool value)
	{
		postKey = key;
		postData = new JSONObject(JSONObject.Type.BOOL);
		postData.b = value;
	}
}
