/*
 * Fetches one page of the user's Pvn event history. Callers set PageNo and NumPerPage before
 * request2Server, which appends them as query parameters. doAction parses the reply into
 * PvnEventHistoryData entries and passes them, with the total record count, to
 * NetworkRequestManager.receivePvnEventHistory.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


public class PvnEventHistoryAction : AbstractNetworkAction
{
	public const string PARAM_PAGE_NUM = "pageNo=";
	public const string PARAM_NUM_PER_PAGE = "numPerPage=";
	
	// 持ち帰り・取得したいページ番号（１オリジン）
	private int pageNo = 1;
	
	// 返却する１ページ当たりの上限数です。
	private int numPerPage = 10;

	
	public PvnEventHistoryAction()
	{
	}


	public int PageNo
	{
		get{ return pageNo; }
		set{ pageNo = value; }
	}

	public int NumPerPage
	{
		get{ return numPerPage; }
		set{ numPerPage = value; }
	}

	
	public void request2Server()
	{
		url = HOST + "/pvneventranking/gethistory";
		
       // With the defaults this appends ?pageNo=1&numPerPage=10; url is reassigned first, so
       // repeated calls do not stack parameters.
       string param = "?" 
        + PARAM_PAGE_NUM + pageNo + "&" 
        + PARAM_NUM_PER_PAGE + numPerPage;
        url += param;
        openConnection();
    }
	
	protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonResult = decrypt2JSON (rawDecryptedData);
		
		int resultData = (int)jsonResult.GetField(RESULTDATA).n;

		if(resultData < 0)
        {
			NetworkRequestManager.GetInstance().receivePvnEventHistory(resultData, 0, null);
			return;
		}
		
		// totalRecords stays 0 when the reply omits it.
		int totalRecords = 0;
		if(jsonResult.HasField("totalRecords"))
        {
			totalRecords = (int)jsonResult.GetField("totalRecords").n;
		}

		List<PvnEventHistoryData> history = new List<PvnEventHistoryData>();
		if(jsonResult.HasField("history"))
        {
			JSONObject json =  jsonResult.GetField("history");
			ArrayList list = json.list;
			for(int i=0; i < list.Count; i++) {
				JSONObject rankingData = (JSONObject)list[i];
				PvnEventHistoryData data = new PvnEventHistoryData();
				data.json2Data(rankingData);
				history.Add(data);
			}
			// An empty history array and a missing history field both become null, so the receiver
			// sees null rather than an empty list when there are no entries.
			if (history.Count == 0) {
				history = null;
			}
		} else {
			history = null;
		}
		NetworkRequestManager.GetInstance().receivePvnEventHistory(resultData, totalRecords, history);
	}
}
