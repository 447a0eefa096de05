/// <summary>
/// Holds a user's battle count and win count read from JSON; it is valid only when userId is
/// positive.
/// </summary>
public class UserBattleRecordData : AbstractData
{
	public int userId;
	
	public int battleCount;
	
	public int winCount;
	
	public UserBattleRecordData() : base()
	{
	}

	/// <summary>
	/// Reads the three fields by key, with no check between the two counts.
	/// </summary>
	public override void json2Data(JSONObject jsonObject) 
	{
		userId = getJsonIntField(jsonObject, "userId");
		
		battleCount = getJsonIntField(jsonObject, "battleCount");
		
		winCount = getJsonIntField(jsonObject, "winCount");
	}

	public void printData()
	{
		Debug.Log("userId: " + userId + ", battleCount: " + battleCount + ", winCount: " + winCount);
	}

	public override bool validateData()
	{
		if (userId > 0)
		{
			return true;
		}
		return false;
	}
}
