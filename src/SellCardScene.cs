/*
 * Coordinates the card-selling screen as a singleton. Enter loads card data, builds the window,
 * removes the top menu and category window, and fades in. Exit destroys the window and calls back.
 * RequestSell buffers the chosen cards and the completion callback, then sends their ids to the
 * server. On success it removes the cards locally, reloads nearby images, refreshes the player
 * status, and finally runs the buffered callback. Network errors show a yes/no dialog: answer 0
 * moves to the fatal scene, and any other answer retries.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class SellCardScene : EL_Singleton<SellCardScene> {
	private SellCardWindow m_window;

	private System.Action m_onExit;

	private EditCardManager Manager { get { return EL_Singleton<EditCardManager>.GetInstance(); } }

	private EditCardInfo[] m_sellInfoBuff;
	private System.Action m_onCompleteSell;

	protected override void Initialize ()
	{
	}

	public void Refresh ()
	{
		m_window.Refresh();
	}

	public void Enter (System.Action onExit)
	{
		m_onExit = onExit;

		Manager.RequestCardInfo(() =>
		{
			SetupEditWindow();

			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			Manager.DestoryCategoryWindow();
			
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
		});
	}

	private void SetupEditWindow ()
	{
		m_window = (Instantiate(Resources.Load("Prefabs/EditCard/Sell/SellCardWindow")) as GameObject).GetComponent<SellCardWindow>();
		m_window.transform.parent = Manager.transform;
		m_window.transform.localPosition = new Vector3(0f, 0f, -100f);
		// Exit is passed to the window as its back action, so leaving the window destroys it and
		// then runs m_onExit.
		m_window.Initialize(Exit);
	}

	public void Exit ()
	{
		Destroy(m_window.gameObject);
		m_window = null;

		// m_onExit is set only in Enter, so Exit must follow an Enter call.
		m_onExit();
	}

	public void RequestSell (EditCardInfo[] infos, System.Action onComplete)
	{
		m_sellInfoBuff = infos;
		m_onCompleteSell = onComplete;

		// The request sends each card's id field, while OnSell also collects cardID for the image
		// reload.
		var list = new System.Collections.ArrayList();
		foreach (var i in m_sellInfoBuff) {
			list.Add(i.id);
		}
		
		NetworkRequestManager.GetInstance().requestCardSell(list, OnSell, OnErrorSell);
	}

	private void OnSell (int count, int result)
	{
		var removedCardIDs = new System.Collections.Generic.List<int>();
		if (m_sellInfoBuff != null && m_sellInfoBuff.Length > 0) {
			foreach (var i in m_sellInfoBuff) {
				removedCardIDs.Add(i.cardID);
			}

			var clientListIDs = new System.Collections.Generic.List<int>();
			foreach (var cardInfo in m_sellInfoBuff) {
				clientListIDs.Add(cardInfo.id);
			}

			EL_Singleton<EditCardManager>.GetInstance().RemoveCardInfos(clientListIDs);
			EL_Singleton<EditCardManager>.GetInstance().RefreshDeckOrder();
			EL_Singleton<EditCardManager>.GetInstance().Sort( EL_Singleton<EditCardManager>.GetInstance().GetSortType() );
		}
				
		// This runs even with an empty buffer, so the status request and the completion callback
		// still fire.
		EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() =>
		{
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteSell);
		}, force: true, noReleaseCardIds: removedCardIDs.ToArray());
	}

	private void OnCompleteSell (int result)
	{
		// A negative result means the status request failed. Answer 0 leaves for the fatal scene,
		// and any other answer retries only the status request, not the sale.
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) =>
			{
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteSell);
				}
			});

			return;
		}

		m_onCompleteSell();
	}

	private void OnErrorSell (int state)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, (int _result) =>
		{
			if (_result == 0) {
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			} else {
				// Retries the whole sale with the same buffered cards and callback.
				this.RequestSell(m_sellInfoBuff, m_onCompleteSell);
			}
		});
	}
}
