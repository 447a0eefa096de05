/*
 * Screen for selling cards. A card dropped from the inventory fills the first empty slot in
 * m_cells, and removing one shifts later cards left to close the gap. Submitting sends the
 * occupied slots through SellCardScene. Every change calls Refresh, which updates the submit
 * button, the inventory, the player's money and the total price of the occupied slots. Cards at
 * rarity 3 or above need a confirmation first. Touch stays blocked from the request until
 * OnCompleteSell empties the slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// カード売却のみに使われる画面
// 選択されたカードの最大枚数は m_cells.Count 
public class SellCardWindow : EditCardWindowBase {

	/// <summary>
	/// Any selected card whose rarity is at or above this value triggers the confirmation dialog in
	/// OnSubmit.
	/// </summary>
	readonly int RARITY_CONFILM = 3;

	[SerializeField] // カードの選択枠
	private List<SellCardCell> m_cells;

	[SerializeField] // 所持金{ HAVE }
	private EffectableLabel m_moneyLabel;
	[SerializeField] // 合計売却額{ TOTAL }
	private EffectableLabel m_sellTotalMoneyLabel;

	private System.Action m_onBack;

	//---------------------------------------------------------------------------------------
	public void Initialize ( System.Action onBack )
	{
		m_onBack = onBack;

		SetupCommonUI();

		int index = 0;
		foreach (var c in m_cells) {
			c.Entry( this );
			c.InitializeAsEmpty();
			// Indexes are assigned in list order starting at 0, after each cell has been emptied.
			c.Index = index++;
		}

		m_inventory.SetOnPushSortButton( StopTranslation );

		Refresh();

		// シンプルチュートリアル（カードの売却）
		if ( EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial ) {
			EL_Singleton<EditCardTutorialManager>.GetInstance().TrySimpleSellTutorialDialog();
		}
	}

	// ドラック開始
	public void OnDrag ( SellCardCell cell )
	{
		StopTranslation();
	}

	// アイコンの移動のキャンセル
	private void StopTranslation ()
	{
		foreach (var c in m_cells) {
			c.StopTranslation();
		}
	}

	// カードをセット
	public bool OnReceive ( SellCardCell cell, EditCardInfo info )
	{
		StopTranslation();

		SellCardCell empty = FindEmpty();
		// When every slot is full, the card is rejected, and false tells the caller it was not
		// placed.
		if (empty == null) {
			Debug.LogWarning("full");
			return false;
		}

		empty.Initialize( info );
		// These two flags stay set while the card occupies a slot; DoLeftJustifiy restores both
		// when it is removed.
		info.IsSelected = true;
	    info.IsSettableFavorite = false;

		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.CARD_SET );

		return true;
	}

	// カードの除去
	public void OnRemove ( SellCardCell cell )
	{
		StopTranslation();

		DoLeftJustifiy( cell );

		Refresh();

		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.CARD_REMOVE );
	}

	//-------------------------------------------------------------------------------
	// 売却できるか
	private bool IsSellable () { return m_cells.Any( c => !c.IsEmpty ); }

	// 売却のリクエスト
	protected override void OnSubmit ()
	{
		StopTranslation();

		if ( !IsSellable() ) return;

		var infos = m_cells.Where( c => !c.IsEmpty ).Select( c => c.CurrentInfo ).ToArray();

		// レア度の高いのが含まれていれば確認ダイアログ。	
		if ( infos.Any( i => i.rarity >= RARITY_CONFILM ) ) {
			// Only answer 1 sends the request; any other answer leaves the slots unchanged.
			ShowRareConfirmDialog( (int r) => {
				if (r == 1) RequestSell( infos );
			} );
		} else {
			RequestSell( infos );
		}
	}

	// 売却の確認後リクエスト
	private void RequestSell (EditCardInfo[] infos)
	{
		// Touch is unblocked only in OnCompleteSell, which SellCardScene calls after a successful
		// sale and status refresh.
		BlockTouch( true );
		EL_Singleton<SellCardScene>.GetInstance().RequestSell( infos, OnCompleteSell );
	}

	private void OnCompleteSell ()
	{
		foreach (var c in m_cells) c.InitializeAsEmpty();

		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.CARD_SELL );

		Refresh();
		BlockTouch( false );
	}

	// 空セルを検索
	private SellCardCell FindEmpty () { foreach (var c in m_cells) { if ( c.IsEmpty ) return c; } return null; }

	// 各ウインドウの
	public void Refresh ()
	{
		RefreshSubmitBtn( EditCardCommonUI.SubmitType.SELL, IsSellable() );
		m_inventory.Refresh();
		m_moneyLabel.SetText( GetMoneyText(), EffectableLabel.Effect.NONE );
		m_sellTotalMoneyLabel.SetText( GetSellTotalMoneyText(), EffectableLabel.Effect.NONE );
	}

	// 左づめ
	// 移動したスロットはcellの上にある in_inventoryが保持する。
	private void DoLeftJustifiy (SellCardCell cell)
	{
		// The icon is found and its flags restored while the slot still holds its card, so the
		// slot's icon can animate back to it before the slot is emptied.
		var icon = m_inventory.SearchCell( cell.CurrentInfo );// その前に選択解除
		cell.CurrentInfo.IsSelected = false;
	    cell.CurrentInfo.IsSettableFavorite = true;
        if (icon != null) {
			icon.Initialize( cell.CurrentInfo, false );
			cell.IconTranslate( icon.transform, () => {} );
		}
		cell.InitializeAsEmpty();

		int removedIndex = m_cells.IndexOf( cell );
		// Removing the last slot, or a slot followed by an empty one, needs no shifting.
		if ( removedIndex >= m_cells.Count - 1 ) {// 末尾だったら何もしなくていい。
			return;
		}

		if ( m_cells[removedIndex + 1].IsEmpty ) {// 後続が空だったら何もしなくていい。
			return;
		}

		// Each slot takes the next slot's card. Removing B from [A,B,C,D] gives [A,C,D,_]: each
		// next icon animates onto its target, and the target refreshes on arrival.
		for ( int targetIndex = removedIndex; targetIndex + 1 < m_cells.Count; ++targetIndex ) {
			var target = m_cells[targetIndex];
			var next = m_cells[targetIndex + 1]; 
			target.SetReceivableIconTrans( next.CurrentInfo );
			if ( !next.IsEmpty ) {

				next.IconTranslate( target.transform, () => {
					target.Refresh();
				} );

			}
		}

		// The final slot has no successor to take from, so it is emptied.
		m_cells.Last().InitializeAsEmpty();
	}

	// 確認ダイアログ
	private void ShowRareConfirmDialog (System.Action<int> onClose)
	{
		var title = GameString.GetString( "CARD_SELL_DIALOG_TITLE" );
		var message = GameString.GetString( "CARD_SELL_DIALOG_WARNING_RARE" );

		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );

		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, title, message );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );

		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( onClose );
	}

	// 戻る
	protected override void OnBack ()
	{

		StopTranslation();
		m_onBack();
	}

	private string GetMoneyText ()
	{
		var money = EL_Singleton<PlayersStatus>.GetInstance().Money;
		// "#,0" groups thousands, e.g. 1234567 becomes 1,234,567 with the current culture's
		// separator.
		return money.ToString( "#,0" );
	}
	private string GetSellTotalMoneyText ()
	{
		int money = 0;
		foreach ( var c in m_cells.Where( c => !c.IsEmpty ) ) {
			// Sums price over the occupied slots, so cards at 300 and 1200 display 1,500 after the
			// CARD_SELL_TOTAL text.
			money += c.CurrentInfo.price;
		}
		return string.Format("{0}{1}", GameString.GetString("CARD_SELL_TOTAL"), money.ToString("#,0"));
	}

}
