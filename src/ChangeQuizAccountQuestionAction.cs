/// <summary>
/// Posts to /advanced/changesecretquestion. It reports through the same recieveChangeQuizAccount
/// callback and uses the same code choice as the password change.
/// </summary>
public class ChangeQuizAccountQuestionAction : AbstractNetworkAction
{
	public ChangeQuizAccountQuestionAction(){}
	
	public	void	request2Server()
	{
		url = HOST+"/advanced/changesecretquestion";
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
