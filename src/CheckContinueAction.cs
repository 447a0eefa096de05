/*
 * Asks /item/continue whether play can continue. A negative code is reported with a null status;
 * otherwise the first UserStatus entry goes to recieveCheckContinue.
 */
using System.Collections;

public class CheckContinueAction : AbstractNetworkAction
{
	
	public CheckContinueAction(){
	}
	
	public virtual void	request2Server()
	{
		url = HOST+"/item/continue";
		openConnection();
	}

	protected override	void	doAction(string rawDecryptedData)
	{
		
		JSONObject obj = decrypt2JSON(rawDecryptedData);
		
		int resultCode = (int)obj.GetField(RESULTDATA).n;
		
		if(resultCode < 0){
			NetworkRequestManager.GetInstance().recieveCheckContinue(resultCode, null);
			
			return;
		}
		
		ArrayList statusDatas = JsonManager.parseJson("UserStatus", obj);

		// The cast expects UserStatusData, and an empty list throws.
		NetworkRequestManager.GetInstance().recieveCheckContinue(resultCode, (UserStatusData)statusDatas[0]);
	}
}
