/*
 * Posts to /card/newupdate and passes the result code, together with UserCardStatus turned into a
 * string dictionary, to recieveCardNewTagUpdate. A negative main or secondary code sends an empty
 * dictionary. A successful reply without UserCardStatus sends null.
 */
using System.Collections.Generic;

public class CardNewTagUpdateAction : AbstractNetworkAction
{
	private const string USER_CARD_STATUS = "UserCardStatus";

	public	CardNewTagUpdateAction() {}
	
	public	void	request2Server()
	{
		url = HOST+"/card/newupdate";
		openConnection();
	}
	
	protected override	void	doAction( string rawDecryptedData)
	{
		JSONObject obj = decrypt2JSON(rawDecryptedData);

		int resultCode = (int)obj.GetField(RESULTDATA).n;
		int errorCode = 0;
		if (obj.HasField(SECONDARY_RESULTDATA))
		{
			errorCode = (int)obj.GetField(SECONDARY_RESULTDATA).n;
		}
		// When only the secondary code is negative, the main code is still what gets reported, so
		// the receiver may see a non-negative code paired with an empty dictionary.
		if (resultCode < 0 || errorCode < 0)
		{
			NetworkRequestManager.GetInstance().recieveCardNewTagUpdate(resultCode, new Dictionary<string, string>());
			return;
		}

		Dictionary<string, string> dic = null;
		if (obj.HasField(USER_CARD_STATUS))
		{
			JSONObject statusJson = obj.GetField(USER_CARD_STATUS);
			dic = statusJson.ToDictionary();
		}
		NetworkRequestManager.GetInstance().recieveCardNewTagUpdate((int)obj.GetField(RESULTDATA).n, dic);
	}
}
