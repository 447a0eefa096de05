/// <summary>
/// Posts to /advanced/changepassword and reports one code to recieveChangeQuizAccount. On failure
/// this is the secondary code when present, otherwise the main code; on success it is the main
/// code.
/// </summary>
public class ChangeQuizAccountPasswordAction : AbstractNetworkAction
{
	public ChangeQuizAccountPasswordAction(){}
	
	public	void	request2Server()
	{
		url = HOST+"/advanced/changepassword";
		openConnection();
	}
	
	protected override	void	doAction(string rawDecryptedData)
	{
		JSONObject obj = decrypt2JSON(rawDecryptedData);

		int resultCode = (int)obj.GetField(RESULTDATA).n;

		if(resultCode < 0)
		{
			// On failure the secondary code takes the place of the main one.
			if(obj.HasField(SECONDARY_RESULTDATA))
			{
				int secondaryResultCode = (int)obj.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().recieveChangeQuizAccount( secondaryResultCode );
				return;
			}

			NetworkRequestManager.GetInstance().recieveChangeQuizAccount(resultCode);

			return;
		}

		NetworkRequestManager.GetInstance().recieveChangeQuizAccount( resultCode );
	}
}
