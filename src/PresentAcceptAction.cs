/*
 * Sends a present-accept request and reports the result code and any returned State entries to
 * NetworkRequestManager.recievePresentAccept.
 */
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
        // Starts as an empty list, so a failure still passes a non-null list to the receiver.
        ArrayList userStatuslist = new ArrayList();
        
        // A non-negative result parses states; a negative one falls to the secondary-code branch
        // as a failure.
        if (resultData >= 0)
        {
            userStatuslist = JsonManager.parseJson("State", jsonResult);
        }
        else if (jsonResult.HasField(SECONDARY_RESULTDATA))
        {
            // When no secondary code exists, the primary negative code is kept.
            resultData = (int)jsonResult.GetField(SECONDARY_RESULTDATA).n;
        }
        
        NetworkRequestManager.GetInstance().recievePresentAccept(resultData, userStatuslist);
	}
}
