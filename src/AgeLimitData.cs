public class AgeLimitData : AbstractData
{
	/// <summary>
	/// True if the login user can purchase with real money.
	/// </summary>
	public bool canPurchase;
	/// <summary>
	/// Parsed as an int, and 0 when missing.
	/// </summary>
	public int remaining;

	public override void json2Data(JSONObject jsonObject)
	{
		this.canPurchase = getJsonBoolField(jsonObject,"canPurchase");
		this.remaining = getJsonIntField(jsonObject,"remaining");
	}

	public override bool validateData(){
		return true;
	}

	public void printData(){
		Debug.Log ("canPurchase: " + this.canPurchase + ", remaining: " + this.remaining);
	}
}
