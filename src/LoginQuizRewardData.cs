/*
 * Parses one login quiz reward tier: the correct-answer count that earns it, its text, its
 * crystal, friend and gold amounts, a claimed flag and an optional card. The JSON key names are
 * held in private readonly fields.
 */
using UnityEngine;
public class LoginQuizRewardData : AbstractData
{
	public int id;

	public int correctCount;

	public string mainText;

	public int rewardCrystal;

	public int rewardFriendPt;

	public int rewardGoldPt;

	public CardData cardData;

	public bool isGetReward;

	private readonly string ID = "id";

	private readonly string CORRECT_COUNT = "correctCnt";

	private readonly string MAIN_TEXT = "mainText";

	private readonly string REWARD_CRYSTAL = "rewardCrystalCnt";

	private readonly string REWARD_FRIEND = "rewardFriendPt";

	private readonly string REWARD_GOLD = "rewardGoldPt";

	private readonly string REWARD_CARD = "rewardCard";

	private readonly string STATUS = "rewardStatus";

	public LoginQuizRewardData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, ID);
		correctCount = getJsonIntField(jsonObject, CORRECT_COUNT);
		mainText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, MAIN_TEXT));
		rewardCrystal = getJsonIntField(jsonObject, REWARD_CRYSTAL);
		rewardFriendPt = getJsonIntField(jsonObject, REWARD_FRIEND);
		rewardGoldPt = getJsonIntField(jsonObject, REWARD_GOLD);
		// Any nonzero rewardStatus counts as claimed; only 0 reads as false.
		isGetReward = (getJsonIntField(jsonObject, STATUS) != 0);
		// cardData is built only when the rewardCard field's type is not the Type enum's zero
		// value. Otherwise it stays null, which printData checks before logging the card.
		JSONObject field = jsonObject.GetField(REWARD_CARD);
		if (field.type != 0)
		{
			cardData = new CardData();
			cardData.json2CardData(field);
		}
	}

	public void printData()
	{
		UnityEngine.Debug.Log("id:" + id + " correctCnt:" + correctCount + " mainText:" + mainText + " rewardCrystalCnt:" + rewardCrystal + " rewardFrinedPt:" + rewardFriendPt + " rewardGoldPt:" + rewardGoldPt + " rewardStatus:" + isGetReward);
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
