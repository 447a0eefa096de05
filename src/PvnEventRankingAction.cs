/*
 * Fetches one page of a Pvn event ranking for a chosen target. Callers set StartOrder, PageNo,
 * NumPerPage and the target through setRankTarget before request2Server, which builds the query
 * string from them. doAction parses the event info, the user's own rank and the ranking list, each
 * null when its field is missing, and passes them all to
 * NetworkRequestManager.receivePvnEventRanking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


public class PvnEventRankingAction : AbstractNetworkAction
{
	/// <summary>
	/// Sent as plain integers: DAILY is 0, TOTAL 1 and MAX 2.
	/// </summary>
	public enum RankingTarget : int
	{
		DAILY = 0, 
		TOTAL,
		MAX
	}


	public const string PARAM_START_ORDER = "startOrder=";
	public const string PARAM_PAGE_NUM = "pageNo=";
	public const string PARAM_NUM_PER_PAGE = "numPerPage=";
	public const string PARAM_RANKING_TARGET = "rankType=";


	/// <summary>
	/// Kept as an int and sent as the raw number; it is 0, the DAILY value, if setRankTarget is
	/// never called.
	/// </summary>
	private int m_rankTarget;
	
	// 返却するランキングの最小順位
	private int startOrder = 1;
	
	// 持ち帰り・取得したいページ番号（１オリジン）
	private	int pageNo = 1;
	
	// 返却する１ページ当たりの上限数です。
	private int numPerPage = 10;

	public PvnEventRankingAction()
	{
	}

	public int StartOrder
	{
		get{ return startOrder; }
		set{ startOrder = value; }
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

	
	public void setRankTarget(RankingTarget target)
	{
		m_rankTarget = (int)target;
	}

	public RankingTarget getRankTarget()
	{
		return (RankingTarget)m_rankTarget;
	}

	public void request2Server()
	{
		url = HOST + "/pvneventranking/getranking";
		
        // Example: with the defaults and TOTAL the query is
        // ?startOrder=1&pageNo=1&numPerPage=10&rankType=1.
        string param = "?" 
        + PARAM_START_ORDER + startOrder
        + "&" + PARAM_PAGE_NUM + pageNo
        + "&" + PARAM_NUM_PER_PAGE + numPerPage
        + "&" + PARAM_RANKING_TARGET + m_rankTarget;
        url += param;
        openConnection();
    }
	
	protected override void doAction(string rawDecryptedData)
    {
		JSONObject jsonResult = decrypt2JSON (rawDecryptedData);
		
		int resultData = (int)jsonResult.GetField(RESULTDATA).n;


		if(resultData < 0)
        {
			NetworkRequestManager.GetInstance().receivePvnEventRanking(resultData, null, null, null);
			return;
		}

		
		// Event info and user rank each become null when their field is absent, so receivers must
		// null-check them even on success.
		PvnEventRankInfoData infoData = new PvnEventRankInfoData();
		if(jsonResult.HasField("eventInfo"))
        {
			JSONObject json =  jsonResult.GetField("eventInfo");
			infoData.json2Data(json);
			Debug.Log (infoData.ToString());
		} else {
			infoData = null;
		}

		
		PvnEventRankData userData = new PvnEventRankData();
		if(jsonResult.HasField("userRank"))
        {
			JSONObject json =  jsonResult.GetField("userRank");
			userData.json2Data(json);
			Debug.Log (userData.ToString());
		} else {
			userData = null;
		}
		
		
		List<PvnEventRankData> ranking = new List<PvnEventRankData>();
		string rankings = "rankings";
		if(jsonResult.HasField(rankings))
        {
			JSONObject json =  jsonResult.GetField(rankings);
			ArrayList list = json.list;
			for(int i=0; i < list.Count; i++) {
				JSONObject rankingData = (JSONObject)list[i];
				PvnEventRankData data = new PvnEventRankData();
				data.json2Data(rankingData);
				Debug.Log (data.ToString());
				ranking.Add(data);
			}
			// Sort uses the default comparer of PvnEventRankData, so the delivered order comes
			// from that comparison rather than from the server; a missing rankings field gives
			// null, while an empty array gives an empty list.
			if (ranking.Count > 0) {
				ranking.Sort();
			}
		} else {
			ranking = null;
		}
		
		NetworkRequestManager.GetInstance().receivePvnEventRanking(resultData, infoData, userData, ranking);
	}

}
