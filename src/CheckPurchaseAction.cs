/// <summary>
/// Calls /item/checkpurchaselimit. On failure it reports the secondary code when present, else the
/// main code, with null data. On success it reads PurchaseStatus into AgeLimitData for
/// recieveCheckPurchase.
/// </summary>
public class CheckPurchaseAction : AbstractNetworkAction
{
	/// <summary>
	/// Names of the request fields for this call.
	/// </summary>
	public const string POSTDATA_STOPPERFLAG = "stopperFlag";
	public const string POSTDATA_PRODUCTID = "productId";
	public const string POSTDATA_ISANDROID = "isAndroid";
	
	public CheckPurchaseAction(){
	}
	
	public virtual void request2Server()
	{
		url = HOST+"/item/checkpurchaselimit";
		openConnection();
	}

	protected override	void	doAction(string rawDecryptedData)
	{
		JSONObject obj = decrypt2JSON(rawDecryptedData);
		
		int resultCode = (int)obj.GetField(RESULTDATA).n;
		
		if(resultCode < 0){
			if(obj.HasField(SECONDARY_RESULTDATA))
			{
				int secResultCode = (int)obj.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().recieveCheckPurchase(secResultCode, null);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveCheckPurchase(resultCode, null);
			}
			
			return;
		}

		// PurchaseStatus must be present on success; it is read without a HasField check.
		JSONObject json = obj.GetField("PurchaseStatus");

		AgeLimitData ageLimitData = new AgeLimitData();
		ageLimitData.json2Data(json);

		NetworkRequestManager.GetInstance().recieveCheckPurchase(resultCode, ageLimitData);
	}
}
