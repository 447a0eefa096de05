using UnityEngine;
using System.Collections;

/// <summary>
/// Reports a post to Twitter or Facebook, so the server can reward it.
/// </summary>
public class TwFbEventAction : AbstractNetworkAction
{
	public const string POSTDATA_ISFB = "isFb";

	public TwFbEventAction()
	{
	}

	public void request2Server(bool isFb)
	{
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData(POSTDATA_ISFB, isFb));
		preparePostData(postDataList);

		this.url = HOST + "/sns/twfbevent";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		NetworkRequestManager.GetInstance().recieveTwFbEventDone(resultu);
	}
}
