/*
 * Requests the PvN matching and reports it in one recievePvnMatchUser call. On a negative code the
 * comment and status are null and the opponent list is empty. On success the rank-up comment has
 * its JSON unicode escapes converted, defaulting to an empty string.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches the opponents of a PvN quest, the rank-up comment and the player's status.
/// </summary>
public class PvnMatchingAction : AbstractNetworkAction
{
	public const string RANKUPCOMMENT = "rankUpComment";
	public const string MATCHUSER = "matchUsers";

	public PvnMatchingAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/pvn/matching";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recievePvnMatchUser(resultu, null, new ArrayList(), null);
			return;
		}

		string rankUpComment = AbstractData.convertJSONUnicode2UTF8(decryptedJsonObject.GetString(RANKUPCOMMENT, string.Empty));

		// Entries that fail validation are dropped.
		ArrayList matchUserDataList = new ArrayList();
		if (decryptedJsonObject.HasField(MATCHUSER))
		{
			ArrayList list = decryptedJsonObject.GetField(MATCHUSER).list;
			for (int i = 0; i < list.Count; i++)
			{
				PvnMatchUserData matchUserData = new PvnMatchUserData();
				matchUserData.json2Data((JSONObject)list[i]);
				if (matchUserData.validateData())
				{
					matchUserDataList.Add(matchUserData);
				}
			}
		}

		ArrayList userStatusList = JsonManager.parseJson(JsonManager.USERSTATUSDATA, decryptedJsonObject);
		// Only the first parsed user status is passed on, and it is null when none was parsed.
		UserStatusData userStatusData = (userStatusList.Count > 0) ? (UserStatusData)userStatusList[0] : null;

		NetworkRequestManager.GetInstance().recievePvnMatchUser(resultu, rankUpComment, matchUserDataList, userStatusData);
	}
}
