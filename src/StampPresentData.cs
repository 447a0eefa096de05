/// <summary>
/// Holds one stamp reward: friend points, crystal, money and an optional card parsed from
/// cardMaster.
/// </summary>
public class StampPresentData : AbstractData
{
	public int friendPoint = 0;
	
	public int crystal = 0;

	public int money = 0;

	public CardData cardMaster = null;
	
	public StampPresentData() : base()
	{
	}

    public override void json2Data(JSONObject jsonObject)
	{
		friendPoint = getJsonIntField(jsonObject, "friendPoint");
		crystal = getJsonIntField(jsonObject, "crystal");
		money = getJsonIntField(jsonObject, "money");
		// Cleared first, so a reused object does not keep a card from an earlier parse.
		cardMaster = null;
		if (jsonObject.HasField("cardMaster"))
		{
			cardMaster = new CardData();
			cardMaster.json2CardDataWithId(jsonObject.GetField("cardMaster"));
		}
	}

	public void printData()
	{
		Debug.Log("friendPoint: " + friendPoint + ", crystal: " + crystal + ", money: " + money);
		if (cardMaster != null)
		{
			cardMaster.printCardData();
		}
	}

	public override bool validateData()
	{
		// Invalid only when nothing is given. For example, money 0, crystal 0 and friendPoint 0
		// with a card still counts as valid.
		if (friendPoint == 0 &&
		    crystal == 0 &&
		    money == 0 &&
		    cardMaster == null)
		{
			return false;
		}
		return true;
	}
}
