/*
 * Fills one helper row of a scrolling list from a HelperData: the helper's name, level, appeal
 * comment and mutual-follow marker, plus the leader card's texture, frame, expire-time label and
 * card level label. SetData must run before OnPressed or OnCardPressed, because those two just
 * pass the stored HelperData to the delegates SetData saved. GetHelperData lets the owning list
 * find a row by its helper's user id.
 */
using UnityEngine;

public class HelperListItem : ScrollListItem
{
	public delegate void OnPressedDelegate(HelperData helperData);
	public delegate void OnCardPressedDelegate(HelperData helperData);

	[SerializeField] private SysFontText nameText;
	[SerializeField] private SysFontText levelText;
	[SerializeField] private GameObject charaObject;
	[SerializeField] private exSprite frameSprite;
	[SerializeField] private SysFontText commentText;
	[SerializeField] private GameObject mutualObject;
	[SerializeField] private exSpriteFont expireTimeText;
	[SerializeField] private exSpriteFont cardInfoText;
	[SerializeField] private exSprite ssCardEffect;

	private OnPressedDelegate _del;
	private OnCardPressedDelegate _cardDel;
	private HelperData _helperData;

	public void SetData(HelperData helperData, OnPressedDelegate del, OnCardPressedDelegate cardDel)
	{
		_helperData = helperData;
		_del = del;
		_cardDel = cardDel;
		
		nameText.Text = helperData.status.name;
		levelText.Text = "Lv." + helperData.status.level;
		commentText.Text = helperData.status.appealComment;
		
		// The mutual marker is shown only when both isFollower and isFollowing are true; one-way
		// follows hide it.
		bool isFriend = (helperData.status.isFollower == true) && (helperData.status.isFollowing == true);
		mutualObject.SetActive(isFriend);
		
		charaObject.renderer.material.mainTexture = helperData.leaderCard.smallTexture;
		string frameName = Utils.GetFrameName(helperData.leaderCard.attr, helperData.leaderCard.rarity);
		// The frame is looked up by name in the sprite's own current atlas, so the name from
		// Utils.GetFrameName must exist in that atlas.
		frameSprite.SetSprite(frameSprite.atlas, frameSprite.atlas.GetIndexByName(frameName), false);

		// Rarity 9 and above shows the effect sprite; both branches set it, so the row always
		// matches the data just given.
		if(helperData.leaderCard.rarity >= 9)
		{
			ssCardEffect.gameObject.SetActive(true);
		}
		else
		{
			ssCardEffect.gameObject.SetActive(false);
		}

		// A negative expireTime selects the fixed string instead of a duration.
		if(helperData.expireTime >= 0)
		{
			expireTimeText.text = GetExpireTimeText(helperData.expireTime);
		}
		else
		{
			expireTimeText.text = GameString.GetString("HELPER_NO_FOLLOW_NO_FOLLOWER");
		}
		expireTimeText.Commit();
		
		cardInfoText.text = GetLevelText(helperData.leaderCard.level, helperData.leaderCard.maxLv);
		cardInfoText.Commit();
	}
	
	public void OnPressed()
	{
		// Requires SetData to have stored a delegate first; the HelperData passed is the one from
		// the last SetData call.
		_del(_helperData);
	}
	
	public void OnCardPressed()
	{
		_cardDel(_helperData);
	}
	
	public HelperData GetHelperData()
	{
		return _helperData;
	}

	private string GetExpireTimeText(int expireTime)
	{
		// expireTime is read as seconds. The largest unit is picked from the truncated Days and
		// Hours parts, but the shown value is rounded from the total: 90000 s is 1 day 1 h, giving
		// TotalDays 1.04 and "1" day; 5400 s has Days 0 and Hours 1, and TotalHours 1.5 rounds to
		// even, giving 2.
		System.TimeSpan timeSpan = new System.TimeSpan(0, 0, expireTime);
		string dayFormat = GameString.GetString("HELPER_FORMAT_DAY");
		string hourFormat = GameString.GetString("HELPER_FORMAT_HOUR");
		string minuteFormat = GameString.GetString("HELPER_FORMAT_MINUTE");

		string text = string.Empty;
		if(timeSpan.Days >= 1)
		{
			text = string.Format(dayFormat, (int)System.Math.Round(timeSpan.TotalDays));
		}
		else if(timeSpan.Hours >= 1)
		{
			text = string.Format(hourFormat, (int)System.Math.Round(timeSpan.TotalHours));
		}
		else
		{
			text = string.Format(minuteFormat, (int)System.Math.Round(timeSpan.TotalMinutes));
		}
		return text;
	}

	private string GetLevelText(int currentLv, int maxLv)
	{
		// A level at or above maxLv shows the max label; otherwise the label prefix is followed by
		// the current level.
		if (currentLv >= maxLv)
		{
			return GameString.GetString("CARD_PARAM_MAXLV");
		}
		return GameString.GetString("CARD_LV") + currentLv;
	}
}
