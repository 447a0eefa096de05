/*
 * Calls /gacha/gacharetrydone. A negative result reports the secondary code, or 0 if it is absent,
 * logs an error and stops. Otherwise any secondary code is only logged,
 * CheckRegisterAction.ResetRetryGacha_us is called, and the result is reported.
 */
using UnityEngine;

public class GachaRetryDoneAction : AbstractNetworkAction
{
	
	public void request2Server()
	{
		this.url	= HOST + "/gacha/gacharetrydone";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		
		
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		// The code starts at -1, so a reply without a result field skips the error branch and
		// reports -1 after the reset.
		int resultu = -1;
		if(decryptedJsonObject.HasField(RESULTDATA)) {
			resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
			if(resultu < 0) {
				int secondaryResultu = 0;
				if (decryptedJsonObject.HasField(SECONDARY_RESULTDATA)) {
					secondaryResultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
				}
				NetworkRequestManager.GetInstance().recieveGachaRetryDone(secondaryResultu);
				Debug.LogError("api error.  url:" + url + ", resultu:" + secondaryResultu);
				return;
			}
		}

		if (decryptedJsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int secondaryResultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
			Debug.LogError("api caution.   url:" + url + ", resultu:" + secondaryResultu);
		}

		CheckRegisterAction.ResetRetryGacha_us();

		NetworkRequestManager.GetInstance().recieveGachaRetryDone(resultu);
	}
}
