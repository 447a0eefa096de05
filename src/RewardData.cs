/*
 * Collects the rewards from one response: exp, money, crystal, friend points, the clear total, the
 * clear-present flag and cards. Each value is overwritten only when its key is present.
 */
using System.Collections;

public class RewardData : AbstractData
{
	public int exp = 0;
	public int money = 0;
	public int crystal = 0;
	public int friendPoint = 0;
	public bool isExistClearPresent = false;

	// card
	public System.Collections.ArrayList cardDataList = new System.Collections.ArrayList();

	public int clearNum = 0;

	public RewardData () : base()
	{

	}

	/// <summary>
	/// An absent key leaves its field untouched, so on a new object the defaults of 0 and false
	/// stand.
	/// </summary>
	public virtual void jsonToReward(JSONObject jsonObject)
	{
		// exp
		if (jsonObject.HasField("exp"))
		{
			exp = getJsonIntField(jsonObject, "exp");
		}
		// genki
		if (jsonObject.HasField("money"))
		{
			money = getJsonIntField(jsonObject, "money");
		}
		// crystal
		if (jsonObject.HasField("crystal"))
		{
			crystal = getJsonIntField(jsonObject, "crystal");
		}
		// friendpoint
		if (jsonObject.HasField("friendPoint"))
		{
			friendPoint = getJsonIntField(jsonObject, "friendPoint");
		}

		// card
		if (jsonObject.HasField("card"))
		{
			// Cards are appended and the list is never cleared, so calling jsonToReward twice on
			// one object gathers both card lists.
			System.Collections.ArrayList list = jsonObject.GetField("card").list;
			for (int i = 0; i < list.Count; i++)
			{
				CardData cardData = new CardData();
				JSONObject card = (JSONObject) list[i];
				// Entries that print as the literal null are skipped, and the others are added
				// only if CardData.validateData accepts them.
				if (card.print() == "null")
				{
					continue;
				}
				cardData.json2CardDataWithId(card);
				if (cardData.validateData())
				{
					cardDataList.Add(cardData);
				}
			}
		}

		if (jsonObject.HasField("cleartotal"))
		{
			clearNum = getJsonIntField(jsonObject, "cleartotal");
		}
		if (jsonObject.HasField("clearPresent"))
		{
			isExistClearPresent = getJsonBoolField(jsonObject, "clearPresent");
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
	
	public virtual void printReward()
	{
		Debug.Log("exp: " + exp + ", money: " + money + ", crystal: " + crystal + ", cardDataList: " + cardDataList.Count + ", friendpoint: " + friendPoint);
	}
}
