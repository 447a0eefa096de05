/*
 * Requests the defence ranking from the host root URL and passes it to ReceiveDefenceRanking. A
 * negative result is sent along with an unfilled DefenceRankingData object, so the receiver never
 * gets null.
 */
using UnityEngine;

public class DefenceRankingAction : AbstractNetworkAction //イベント、ディフェンスランキング
{
	public void request2Server()
	{
		this.url	= HOST + "/";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		DefenceRankingData defenceRankingData = new DefenceRankingData();

		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveDefenceRanking(resultu, defenceRankingData);
			return;
		}

		defenceRankingData.json2Data(decryptedJsonObject);

		NetworkRequestManager.GetInstance().ReceiveDefenceRanking(resultu, defenceRankingData);
	}
}
