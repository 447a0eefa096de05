/*
 * request2Server sets the route and opens the connection, and the reply comes back through
 * doAction, which either reports a failure or converts the decks into a jagged int array for
 * NetworkRequestManager.recieveUserDeckChange.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Saves a deck. The reply gives every deck as user card ids and the main deck number (from 1).
/// A secondary error code goes to the one-shot error delegate.
/// </summary>
public class UserDeckChangeAction : AbstractNetworkAction
{
	public const string DECKS = "decks";

	public NetworkRequestManager.UserDeckChangeErrorDelegate userDeckChangeErrorDelegate;

	public UserDeckChangeAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/card/deckchange";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);

		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

		if (resultu < 0)
		{
			// With both a secondary code and a delegate, only the delegate is told. It is cleared,
			// the status is set to 2, and recieveUserDeckChange is skipped.
			if (decryptedJsonObject.HasField(SECONDARY_RESULTDATA) && userDeckChangeErrorDelegate != null)
			{
				userDeckChangeErrorDelegate((int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n);
				userDeckChangeErrorDelegate = null;
				NetworkRequestManager.requestUserDeckChangeStatus = 2;
				return;
			}
			// Any other failure reaches the manager with null decks and main deck 0.
			NetworkRequestManager.GetInstance().recieveUserDeckChange(resultu, null, 0);
			return;
		}

		ArrayList deckList = decryptedJsonObject.GetField(DECKS).list;
		// Each inner array is sized to its own deck, so [[5,9],[]] gives arrays of 2 and 0 ids.
		int[][] decks = new int[deckList.Count][];
		for (int i = 0; i < deckList.Count; i++)
		{
			ArrayList cardIdList = ((JSONObject)deckList[i]).list;
			decks[i] = new int[cardIdList.Count];
			for (int j = 0; j < cardIdList.Count; j++)
			{
				decks[i][j] = (int)((JSONObject)cardIdList[j]).n;
			}
		}

		// A missing main deck number reads as 0.
		int mainDeckNo = decryptedJsonObject.GetInt(JsonManager.USERMAINDACKDATA, 0);

		NetworkRequestManager.GetInstance().recieveUserDeckChange(resultu, decks, mainDeckNo);
	}
}
