/*
 * Reads the reply to accepting a present: a status code and the id from key "presentid".
 * validateData requires a positive id.
 */
using UnityEngine;
public class PresentAcceptData : AbstractData
{
	public int status;

	public int presentId;

	public PresentAcceptData()
	{
	}

	public void json2PresentAccept(JSONObject jsonObject)
	{
		status = getJsonIntField(jsonObject, "status");
		presentId = getJsonIntField(jsonObject, "presentid");
	}

	public void printPresentAccept()
	{
		UnityEngine.Debug.Log("status: " + status + ", presentId: " + presentId);
	}

	public override bool validateData()
	{
		if (presentId > 0)
		{
			return true;
		}
		return false;
	}
}
