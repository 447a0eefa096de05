/// <summary>
/// Requests friend totals from /friend/friendtop. Only a positive result fills FriendTotalNumData,
/// so a zero or negative result reaches recieverequestFollowerFollowingNum with null.
/// </summary>
public class FriendTotalNumAction : AbstractNetworkAction
{
	public void request2Server()
	{
		this.url	= HOST + "/friend/friendtop";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		FriendTotalNumData friendTotalNumData = null;

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		if(resultu > 0)
		{
			friendTotalNumData = new FriendTotalNumData();
			friendTotalNumData.json2Data(decryptedJsonObject.GetField("FriendTopData"));
		}

		NetworkRequestManager.GetInstance().recieverequestFollowerFollowingNum(resultu, friendTotalNumData);

	}
}
