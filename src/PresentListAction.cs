/*
 * Requests the present list and forwards the parsed Present entries together with the total count
 * and the page count.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

public class PresentListAction : AbstractNetworkAction
{
	public PresentListAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/present/list";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData) {
		JSONObject jsonResult = decrypt2JSON (rawDecryptedData);

        int resultData = (int)jsonResult.GetField(RESULTDATA).n;
		
		if(resultData < 0){
			// On failure the receiver gets zeros and a null list, and no parsing is done.
			NetworkRequestManager.GetInstance().recievePresentDataList(resultData, 0, 0, null);
			return;
		}
		
		ArrayList presentList = JsonManager.parseJson("Present", jsonResult);
		
		// pagemax and total each default to 0 when the reply omits them.
		int maxPage = 0;
		
		if(jsonResult.HasField("pagemax")){
			maxPage = (int)jsonResult.GetField("pagemax").n;
		}
		
		int total = 0;
		
		if(jsonResult.HasField("total")){
			total = (int)jsonResult.GetField("total").n;
		}

        NetworkRequestManager.GetInstance().recievePresentDataList(resultData, total, maxPage, presentList);
	}
}
