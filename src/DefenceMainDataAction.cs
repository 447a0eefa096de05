/*
 * Requests the defence main data from the host root URL and passes it to ReceiveDefenceMain. On a
 * negative result the receiver gets the code together with an empty, unfilled DefenceMainData
 * rather than null.
 */
using UnityEngine;

public class DefenceMainDataAction : AbstractNetworkAction //イベント、ディフェンスメイン
{
	public void request2Server()
	{
		this.url	= HOST + "/";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		DefenceMainData defenceMainData = new DefenceMainData();

		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveDefenceMain(resultu, defenceMainData);
			return;
		}

		defenceMainData.json2Data(decryptedJsonObject);

		NetworkRequestManager.GetInstance().ReceiveDefenceMain(resultu, defenceMainData);
	}
}
