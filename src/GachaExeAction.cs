/*
 * Runs a gacha draw through /gacha/exe and reports to recieveGachaExe. A secondary result field
 * takes precedence. If it is negative, it is reported with empty data. If it is zero or more,
 * nothing else is parsed and the empty card list is sent with that code. Without it, a negative
 * primary result is reported alone; otherwise the cards, user status, retry id, next cost and
 * reload flag are read, and each optional field keeps its default.
 */
using System.Collections;

public class GachaExeAction : AbstractNetworkAction
{
	
	public void request2Server()
	{
		this.url	= HOST + "/gacha/exe";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		ArrayList gachaUserCardDataList = new ArrayList();
		UserStatusData tempUserStatusData = null;
		int retryId = 0;
		
		int secondaryResultu = 1;
		// -1 is sent as the next cost whenever nextCost is not read.
		int next_pay_point = -1;
		bool isReload = false;
		
		if (decryptedJsonObject.HasField(SECONDARY_RESULTDATA))
		{
			secondaryResultu = (int)decryptedJsonObject.GetField(SECONDARY_RESULTDATA).n;
			
			if (secondaryResultu < 0)
			{
				NetworkRequestManager.GetInstance().recieveGachaExe(secondaryResultu, new	ArrayList(), null, 0, next_pay_point, isReload);
				return;
			}
		}
		else
		{	
			int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;

			if (resultu < 0)
			{
				NetworkRequestManager.GetInstance().recieveGachaExe(resultu, new	ArrayList(), null, 0, next_pay_point, isReload);
				return;
			}
			gachaUserCardDataList	=	JsonManager.parseJson("GachaUserCard", decryptedJsonObject);
			
			if (decryptedJsonObject.HasField("UserStatus"))
			{
				tempUserStatusData			=	new	UserStatusData();
				tempUserStatusData.json2User(decryptedJsonObject.GetField("UserStatus"));
			}
			
			if (decryptedJsonObject.HasField(POSTDATA_RETRYID))
			{
				retryId		=	(int)decryptedJsonObject.GetField(POSTDATA_RETRYID).n;
			}
			
			if (decryptedJsonObject.HasField("nextCost"))
			{
				next_pay_point	=	(int)decryptedJsonObject.GetField("nextCost").n;
			}
			
			if (decryptedJsonObject.HasField("reload"))
			{
				isReload	=	decryptedJsonObject.GetField("reload").b;
			}
		}
		
		// The reported code is secondaryResultu, which stays 1 on the primary-success path, so the
		// primary value itself is never passed here.
		NetworkRequestManager.GetInstance().recieveGachaExe(secondaryResultu, gachaUserCardDataList, tempUserStatusData, retryId, next_pay_point, isReload);
	}
}
