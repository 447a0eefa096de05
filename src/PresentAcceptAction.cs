using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

public class PresentAcceptAction : AbstractNetworkAction {
	public PresentAcceptAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/present/accept";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData) {
		JSONObject jsonResult = decrypt2JSON (rawDecryptedData);

        int resultData = (int)jsonResult.GetField(RESULTDATA).n;
        ArrayList userStatuslist = new ArrayList();
        
        // Only a strictly positive result parses states; zero falls to the secondary-code branch
        // like a failure.
        if (resultData > 0)
        {
            userStatuslist = JsonManager.parseJson("State", jsonResult);
        }
        else if (jsonResult.HasField(SECONDARY_RESULTDATA))
        {
            // The secondary code replaces the primary one, so the receiver may get a different
            // number than RESULTDATA.
            resultData = (int)jsonResult.GetField(SECONDARY_RESULTDATA).n;
        }
        
        NetworkRequestManager.GetInstance().recievePresentAccept(resultData, userStatuslist);
	}
}
