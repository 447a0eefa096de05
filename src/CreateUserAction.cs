/*
 * Registers a new user. request2Server gathers the device id, profile answers, invite and
 * attribution values into post data, sets url to /register/create after preparePostData, and then
 * opens the connection. doAction reads the JSON reply. On a negative result it reports an error
 * code and stops. Otherwise it stores the guest token, user id and network hash, sets the userId
 * and sKy fields, and reports the result to NetworkRequestManager.
 */
using UnityEngine;
using System.Collections;

public class CreateUserAction : AbstractNetworkAction
{
	public string name = "hoge";
	
	public bool agreement;
	
	public bool above18;
	
	public int birthYear;
	public int birthMonth;
	
	public string inviteCode;
	
	public bool hasKtB;
	
	public const string POSTDATA_DEVICEID = "d";
	
	public	int		chosenCardId;

	public UserFromAttributeData userFromAttributeData;
	public void request2Server()
	{
		string	tmp	= NetworkNative.getUniqueDeviceId();
		
		ArrayList		providerdDatas;
		
		providerdDatas = new ArrayList();
		providerdDatas.Add(new PostData(POSTDATA_DEVICEID, tmp));
		providerdDatas.Add(new PostData("name", name));
		providerdDatas.Add(new PostData("agreement", agreement));
		providerdDatas.Add(new PostData("above18", above18));
		providerdDatas.Add(new PostData("inviteCode", inviteCode));
		providerdDatas.Add(new PostData("preRegistCode", hasKtB));
		providerdDatas.Add(new PostData("chosenCardId", chosenCardId));
		
		// The birthday is sent only when either part is positive. For example, 2001 and 7 format
		// as "2001-07", with the year padded to four digits and the month to two. When both are
		// zero the key is left out.
		if (birthYear>0 || birthMonth>0)
		{
			string tmp_date = string.Format ("{0,0:D4}-{1,0:D2}", birthYear, birthMonth);
			providerdDatas.Add(new PostData("birthday", tmp_date));
		}
		
		// The three attribution keys are added only when an attribution object has been assigned.
		if (userFromAttributeData != null)
		{
			providerdDatas.Add(new PostData("fromCode", userFromAttributeData.fromCode));
			providerdDatas.Add(new PostData("fromParam", userFromAttributeData.fromParam));
			providerdDatas.Add(new PostData("fromAffiliate", userFromAttributeData.fromAffiliate));
		}
		
		preparePostData(providerdDatas);
		
		this.url	= HOST + "/register/create";
	
		this.openConnection();
	}
	
	
	protected override void doAction(string rawDecryptedData)
	{
		
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
			
		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		
		
		if (resultu < 0)
		{

			// If a secondary code is present, it replaces the negative primary code, so the
			// receiver gets that code instead.
			if (decryptedJsonObject.HasField(SECONDARY_RESULTDATA))
			{	
				int secondaryResultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
				resultu = secondaryResultu;
			}
			
			NetworkRequestManager.GetInstance().recieveRegisterUser(resultu);
			
			return;
			
		}
		
		
		
		JSONObject tokenField = decryptedJsonObject.GetField(GUESTUSERTOKEN);
		
		if (tokenField != null)
		{
			Debug.Log("tokenField: received");
			
			// The token is stored under the same key it arrived with, and only then is
			// createRegistrationId called.
			PlayerPrefs.SetString(GUESTUSERTOKEN, tokenField.str);
			
			NetworkNative.createRegistrationId();
		}
		
		
		JSONObject userIdField = decryptedJsonObject.GetField(USERID);
		
		if (userIdField != null)
		{	
			Debug.Log("userIdField: "+((int)userIdField.n));
			userId = (int)userIdField.n;
		}
		
		
		
		JSONObject networkHashField = decryptedJsonObject.GetField(NETWORKHASH);
		
		if (networkHashField != null)
		{	
			Debug.Log("nHashField: received");
			
			PlayerPrefs.SetString(NETWORKHASH, networkHashField.str);
			
			sKy = networkHashField.str;
		}

		// A single Save call persists whichever PlayerPrefs writes happened above, before the
		// result is reported.
		PlayerPrefs.Save();
		
		NetworkRequestManager.GetInstance().recieveRegisterUser(resultu);
		
	}
}
