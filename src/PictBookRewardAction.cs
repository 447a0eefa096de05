/*
 * Fetches the card collection's completion reward list and passes it, with the result code, to
 * NetworkRequestManager.receivePictBookReward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public class PictBookRewardAction : AbstractNetworkAction {
	private readonly string REWARD_LIST = "CollectionRewards";

	public PictBookRewardAction ()
	{
	}

	public void request2Server ()
	{
		url = HOST + "/cardcollect/usercompleterewardlist";
		
		openConnection ();
	}

    protected override void doAction (string rawDecryptedData)
	{
		JSONObject jsonResult = decrypt2JSON (rawDecryptedData);
		
		int resultData = (int)jsonResult.GetField (RESULTDATA).n;
		
		if (resultData < 0) {
			// A negative result still delivers an empty list, never null.
			NetworkRequestManager.GetInstance ().receivePictBookReward (resultData, new List<PictBookRewardData> ());
		}
		else {
			// CollectionRewards is read without a HasField check; each element becomes one
			// PictBookRewardData in the order received.
			JSONObject rewardList = jsonResult.GetField (REWARD_LIST);
            List<PictBookRewardData> rewardData = new List<PictBookRewardData>();

            foreach (JSONObject reward in rewardList.list) {
                PictBookRewardData data = new PictBookRewardData();

				data.json2Data(reward);
				rewardData.Add (data);
			}

            NetworkRequestManager.GetInstance().receivePictBookReward(resultData, rewardData);
		}
	}
}
