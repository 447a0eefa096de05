/*
 * Parses one card-collection reward tier: the card count that earns it, its text, its crystal,
 * friend and gold amounts, a claimed flag and an optional card. The JSON key names are held in
 * private readonly fields.
 */
using UnityEngine;
public class PictBookRewardData : AbstractData
{
	public int id;

	public int cardCount;

	public string mainText;

	public int rewardCrystal;

	public int rewardFriendPt;

	public int rewardGoldPt;

	public CardData cardData;

	public bool isGetReward;

	private readonly string ID = "id";

	private readonly string CARD_COUNT = "cardCnt";

	private readonly string MAIN_TEXT = "mainText";

	private readonly string REWARD_CRYSTAL = "rewardCrystalCnt";

	private readonly string REWARD_FRIEND = "rewardFriendPt";

	private readonly string REWARD_GOLD = "rewardGoldPt";

	private readonly string REWARD_CARD = "rewardCard";

	private readonly string STATUS = "rewardStatus";

	public PictBookRewardData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, ID);
		cardCount = getJsonIntField(jsonObject, CARD_COUNT);
		mainText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, MAIN_TEXT));
		rewardCrystal = getJsonIntField(jsonObject, REWARD_CRYSTAL);
		rewardFriendPt = getJsonIntField(jsonObject, REWARD_FRIEND);
		rewardGoldPt = getJsonIntField(jsonObject, REWARD_GOLD);
		// Any nonzero rewardStatus counts as claimed; only 0 reads as false.
		isGetReward = (getJsonIntField(jsonObject, STATUS) != 0);
		JSONObject field = jsonObject.GetField(REWARD_CARD);
		// cardData is created only when the rewardCard field's type is not the Type enum's zero
		// value. Otherwise it stays null, and printData skips the card.
		if (field.type != 0)
		{
			cardData = new CardData();
			cardData.json2CardData(field);
		}
	}

	public void printData()
	{
		UnityEngine.Debug.Log("id:" + id + " cardCnt:" + cardCount + " mainText:" + mainText + " rewardCrystalCnt:" + rewardCrystal + " rewardFrinedPt:" + rewardFriendPt + " rewardGoldPt:" + rewardGoldPt + " rewardStatus:" + isGetReward);
		if (cardData != null)
		{
			cardData.printCardData();
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
