/*
 * Requests the defence member data from the host root URL and passes it to ReceiveDefenceMember. A
 * negative result is reported with a freshly created, unfilled DefenceMemberData instead of null.
 */
using UnityEngine;

public class DefenceMemberDataAction : AbstractNetworkAction //イベント、ディフェンスメンバー
{
	public void request2Server()
	{
		this.url	= HOST + "/";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		DefenceMemberData defenceMemberData = new DefenceMemberData();

		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveDefenceMember(resultu, defenceMemberData);
			return;
		}

		defenceMemberData.json2Data(decryptedJsonObject);

		NetworkRequestManager.GetInstance().ReceiveDefenceMember(resultu, defenceMemberData);
	}
}
