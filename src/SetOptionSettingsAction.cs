using UnityEngine;
using System.Collections;

/// <summary>
/// Saves the parental password flag and the purchase stopper flag. The single-flag actions reuse
/// it with their own endpoint.
/// </summary>
public class SetOptionSettingsAction : AbstractNetworkAction
{
	public SetOptionSettingsAction()
	{
	}

	public virtual void request2Server()
	{
		this.url = HOST + "/user/setoptionsettings";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		if (resultu < 0 && decryptedJsonObject.HasField(SECONDARY_RESULTDATA))
		{
			resultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
		}

		NetworkRequestManager.GetInstance().recieveSetOptionSettings(resultu);
	}
}
