/*
 * Shows the login-quiz reward window in three asynchronous steps: Show stores bootRewardDialog as
 * the pending action and requests reward data, the data callback builds RewardData rows and splits
 * them into achieved and pending lists, then icons for card rewards among the first five pending
 * rows are fetched before the pending action opens the window. A network failure at either step
 * offers a retry dialog that repeats only that step. Closing the window cancels outstanding image
 * requests and destroys this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginQuizRewardManager : EL_Singleton<LoginQuizRewardManager>
{
	public enum LoadState
	{
		IDLE,
		LOADING,
	};

	public class RewardData
	{
		public enum Type
		{
			CARD, 
			CRYSTAL, 
			MONEY, 
			MATE, 
			MAX, 
		}

		public bool m_isAchieve;
		public int m_rewardNum;
		public string m_rewardMainText;
		public string m_rewardSubText;
		public CardData m_cardData;
		public Type m_type;
	}

	LoadState m_loadState = LoadState.IDLE;

	int m_correctTotal = 0;
	List<RewardData> m_rewardDataList = new List<RewardData>();

	List<RewardData> m_rewardCompList = new List<RewardData>();
	List<RewardData> m_rewardIncompList = new List<RewardData>();

	Action m_loadRewardAction;

	UnityEngine.Texture2D[] m_topRewardTexList;

	protected override void Initialize()
	{
	}

	public void Show()
	{
		loadRewardData (bootRewardDialog);
	}

	private void loadRewardData(Action _act)
	{
		// Kept until the textures arrive, so a retry after a network error still ends in the same
		// action.
		m_loadRewardAction = _act;
		NetworkRequestManager.GetInstance().requestLoginQuizReward(loadRewardDataComplete);
	}

	private void loadRewardDataComplete(int result, int correctTotal, List<LoginQuizRewardData> rewardList)
	{
		if (result < 0) {
			//ネットワークエラー表示
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO, 
				result, 
				delegate(int _result)
				{
					// Answer 1 retries with the saved action; any other answer leaves the flow
					// stopped.
					if(_result == 1){
						//リトライ
						this.loadRewardData( m_loadRewardAction );
					}else{
					}
				}
			);
			return;
		}

		this.m_correctTotal = correctTotal;
		// The list is rebuilt on each successful load, so a retry does not duplicate rows.
		m_rewardDataList.Clear ();
		for (int i = 0; i < rewardList.Count; i++)
		{
			RewardData data = new RewardData();

			data.m_cardData = rewardList[i].cardData;
			data.m_isAchieve = rewardList[i].isGetReward;
			data.m_rewardNum = rewardList[i].correctCount;
			data.m_rewardMainText = rewardList[i].mainText;
			data.m_rewardSubText = string.Empty;
			data.m_type = getRewardType(rewardList[i]);

			m_rewardDataList.Add(data);
		}

		decompRewardList ();

		loadTopRewardTexture ();
	}

	private RewardData.Type getRewardType(LoginQuizRewardData data)
	{
		// Checked in this order, so a card wins over currencies and crystal over friend points
		// over gold; a row with none of them is logged and shown as MONEY.
		if (data.cardData != null) return RewardData.Type.CARD;
		if (data.rewardCrystal > 0) return RewardData.Type.CRYSTAL;
		if (data.rewardFriendPt > 0) return RewardData.Type.MATE;
		if (data.rewardGoldPt > 0) return RewardData.Type.MONEY;
		Debug.LogError("Unknown Reward Type! ID:" + data.id);
		return RewardData.Type.MONEY;
	}

	private void decompRewardList()
	{
		m_rewardCompList.Clear ();
		m_rewardIncompList.Clear ();
		foreach (RewardData data in m_rewardDataList) {
			if( data.m_isAchieve ) m_rewardCompList.Add( data );
			else m_rewardIncompList.Add( data );
		}
	}

	private void loadTopRewardTexture()
	{
		List<string> pathList = new List<string> ();
		// Only the first five pending rows are scanned and non-card rows are skipped; e.g. pending
		// rows card, crystal, card give two paths.
		for( int i = 0; i < 5 && i < m_rewardIncompList.Count; i++ ){
			if( m_rewardIncompList[i].m_cardData != null ){
				pathList.Add( Utils.GetCardIconPath( m_rewardIncompList[i].m_cardData.smallImg ) );
			}
		}

		if (pathList.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(pathList, loadTopRewardTextureComplete, 0);
		}
		else 
		{
			// With no card icons the completion runs at once with result 0 and a null texture
			// list.
			loadTopRewardTextureComplete(0, null);
		}
	}

	private void loadTopRewardTextureComplete(int result, Texture2D[] texList)
	{
		if (result < 0)
		{
			//ネットワークエラー表示
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO, 
				result, 
				delegate(int _result)
				{
					if(_result == 1){
						//リトライ
						this.loadTopRewardTexture();
					}else{
					}
				}
			);
			return;
		}

		m_topRewardTexList = texList;

		// Cleared after running, so a later texture completion does not open a second window.
		if( m_loadRewardAction != null ){
			m_loadRewardAction();
			m_loadRewardAction = null;
		}
	}


	private void bootRewardDialog()
	{
		// ロード
		GameObject loNewsWindow = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizRewardWindow"));
		loNewsWindow.transform.parent = gameObject.transform;
		loNewsWindow.transform.localPosition = UnityEngine.Vector3.zero;
		loNewsWindow.transform.localScale = UnityEngine.Vector3.one;

		LoginQuizRewaradWindow controller = (LoginQuizRewaradWindow) loNewsWindow.GetComponent(typeof(LoginQuizRewaradWindow));
		controller.initialize( m_correctTotal, m_topRewardTexList, m_rewardCompList, m_rewardIncompList );
		controller.SetOnClose(OnFinish);

		m_loadState = LoadState.IDLE;
	}

	private void OnFinish()
	{
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively ();

		GameObject.Destroy(gameObject);
	}
}
