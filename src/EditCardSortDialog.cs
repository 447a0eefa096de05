/*
 * Drives the card sort dialog: each sort button handler funnels into Execute. Execute asks the
 * EditCardManager singleton to sort, calls the completion callback given to Initialize, and moves
 * the highlight from the previous button to the new one. Sort type and direction are read from and
 * written to EditCardManager. The fire, water and thunder filter toggles are kept in PlayersStatus
 * as one combined mode value. Initialize must run before any button is used, because it stores the
 * callback and sets m_curObj, which Execute compares against and un-highlights.
 */
using UnityEngine;
using System;


/// <summary>
/// カードソート条件選択ダイアログ
/// </summary>
public class EditCardSortDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_sortNew;		// 新しく手に入れた順
	[SerializeField]
	private GameObject m_sortAtk;		// 攻撃力の順
	[SerializeField]
	private GameObject m_sortElem;		// 属性の順
	[SerializeField]
	private GameObject m_sortCost;		// コストの順
	[SerializeField]
	private GameObject m_sortHp;		// HPの順
	[SerializeField]
	private GameObject m_sortLv;		// Lvの順
	[SerializeField]
	private GameObject m_sortFav;		// お気に入りの順
	[SerializeField]
	private GameObject m_sortRace;		// 種族の順
	[SerializeField]
	private GameObject m_sortRarity;	// レアリティの順
	[SerializeField]
	private GameObject m_sortAscendig;	// 昇順
	[SerializeField]
	private GameObject m_sortDescending;// 降順
	[SerializeField]
	private GameObject m_sortAttrFire;
	[SerializeField]
	private GameObject m_sortAttrWater;
	[SerializeField]
	private GameObject m_sortAttrThunder;

	[SerializeField]
	private EX2D_Button m_dialogClose;	// ダイアログを閉じる

	/// <summary>
	/// The button currently highlighted; Execute compares against it to skip re-sorting with the
	/// type already shown.
	/// </summary>
	private GameObject m_curObj;		// 現在選択中のソートボタン

	private System.Action m_onCompleteSort;	// ソートが完了した

	//------------------------------------------
	// Public functions
	//------------------------------------------

	// 初期化
	public void Initialize( Action onCompleteSort )
	{
		m_onCompleteSort = onCompleteSort;

		// Highlights the button matching the manager's current sort type, falling back to the
		// newest-first button for unmatched types.
		EditCardManager.SortType sortType = EL_Singleton<EditCardManager>.GetInstance().GetSortType();
		m_curObj = GetSortButton( sortType );
		SetButtonSprite( m_curObj, true );

		bool asc = EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();
		SetButtonSprite( m_sortAscendig, asc );
		SetButtonSprite( m_sortDescending, !asc );

		RefreshAttrButton();
	}

	private void RefreshAttrButton()
	{
		int mode = EL_Singleton<PlayersStatus>.GetInstance().GetCardFilterMode();

		bool fire, thunder, water;
		Utils.AttrToFlags( mode, out fire, out thunder, out water );

		SetButtonSprite( m_sortAttrFire, fire );
		SetButtonSprite( m_sortAttrWater, water );
		SetButtonSprite( m_sortAttrThunder, thunder );
	}

	//------------------------------------------
	// Private functions
	//------------------------------------------

	// Close
	private void onButtonClose()
	{
		Destroy( gameObject );
	}

	// 新しく手に入れた順
	private void onSortNew()
	{
		Execute( EditCardManager.SortType.NONE );
	}

	// 攻撃力の順
	private void onSortAttack()
	{
		Execute( EditCardManager.SortType.ATK );
	}

	// 属性の順
	private void onSortElement()
	{
		Execute( EditCardManager.SortType.ATTR );
	}

	// コストの順
	private void onSortCost()
	{
		Execute( EditCardManager.SortType.COST );
	}

	// HPの順
	private void onSortHp()
	{
		Execute( EditCardManager.SortType.HP );
	}

	// Lvの順
	private void onSortLevel()
	{
		Execute( EditCardManager.SortType.LV );
	}

	// お気に入りの順
	private void onSortFavorite()
	{
		Execute( EditCardManager.SortType.FAVORITE );
	}

	// 種族の順
	private void onSortRace()
	{
		Execute( EditCardManager.SortType.RACE );
	}

	// レアリティの順
	private void onSortRarity()
	{
		Execute( EditCardManager.SortType.RARITY );
	}

	// 昇順
	private void onSortAscending()
	{
		// prev is true only when the direction was descending, so Execute re-sorts on a real
		// change; if the direction was already ascending, Execute runs unforced and returns early
		// because that type's button is still current.
		bool prev = !EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();

		EL_Singleton<EditCardManager>.GetInstance().SetSortAscending( true );

		Execute( EL_Singleton<EditCardManager>.GetInstance().GetSortType(), prev );

		SetButtonSprite( m_sortAscendig, true );
		SetButtonSprite( m_sortDescending, false );
	}

	// 降順
	private void onSortDescending()
	{
		// prev is true only when the direction was ascending, mirroring onSortAscending.
		bool prev = EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();

		EL_Singleton<EditCardManager>.GetInstance().SetSortAscending( false );

		Execute( EL_Singleton<EditCardManager>.GetInstance().GetSortType(), prev );

		SetButtonSprite( m_sortAscendig, false );
		SetButtonSprite( m_sortDescending, true );
	}

	private void OnSortAttrFire()
	{
		OnSortAttr( 0 );
	}

	private void OnSortAttrWater()
	{
		OnSortAttr( 1 );
	}

	private void OnSortAttrThunder()
	{
		OnSortAttr( 2 );
	}

	/// <summary>
	/// toggleAttr 0, 1 and 2 flip fire, water and thunder; note that AttrToFlags and ToAttr take
	/// the flags in fire, thunder, water order.
	/// </summary>
	private void OnSortAttr( int toggleAttr )
	{
		int mode = EL_Singleton<PlayersStatus>.GetInstance().GetCardFilterMode();

		bool fire, thunder, water;
		Utils.AttrToFlags( mode, out fire, out thunder, out water );

		switch( toggleAttr )
		{
		case 0:	fire = !fire;	break;
		case 2:	thunder = !thunder;	break;
		case 1:	water = !water;	break;
		}


		int new_mode = Utils.ToAttr( fire, thunder, water );

		// A combined mode of -1 or -99999 is rejected with a warning dialog, and the stored filter
		// mode stays unchanged.
		if( new_mode == -1 || new_mode == -99999 )
		{
			SortAttrWarningDialog();

			return;
		}

		// DBへ状態セット
		EL_Singleton<PlayersStatus>.GetInstance().SetCardFilterMode( new_mode );

		RefreshAttrButton();

		// Forced so the current sort type runs again even though its button is already
		// highlighted.
		Execute( EL_Singleton<EditCardManager>.GetInstance().GetSortType(),true );
	}

	private void SortAttrWarningDialog()
	{
		string title = GameString.GetString( "CARD_SOTR_ATTR_DIALOG_WARNING_TITLE" );
		string text = GameString.GetString( "CARD_SOTR_ATTR_DIALOG_WARNING_DESCRIPTION" );

		// The dialog prefab is created first and then configured through the DialogManager
		// singleton.
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, title, text );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( obj =>
		{
		} );
	}

	// 共通
	private void Execute( EditCardManager.SortType type, bool force = false )
	{
		GameObject obj = GetSortButton( type );
		// Without force, choosing the already highlighted type does nothing; with force the sort
		// runs and the highlight is reset on the same button.
		if ( ! force )
		if ( obj == m_curObj ) return;
		
		// 連打抑止
		LockButton( true );

		// SE再生
		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.SORT );

		// ソートする
		EL_Singleton<EditCardManager>.GetInstance().Sort( type );

		// The callback runs after Sort and before the highlight moves, while the buttons are still
		// locked.
		if( m_onCompleteSort != null ) m_onCompleteSort();

		SetButtonSprite( m_curObj, false );
		m_curObj = obj;
		SetButtonSprite( m_curObj, true );

		// 連打抑止解除
		LockButton( false );
	}

	private void SetButtonSprite( GameObject obj, bool isEnable )
	{
		// obj must carry an exSprite; the selected look uses sprite 4_btn_card_ok at height 56,
		// and the normal look uses 2_btn_sort at height 48.
		exSprite sprite = (exSprite)obj.GetComponent( typeof( exSprite ) );

		if( isEnable )
		{
			sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName( "4_btn_card_ok"), false );
			sprite.height = 56f;
		}
		else
		{
			sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName( "2_btn_sort"), false );
			sprite.height = 48f;
		}
	}
	
	private GameObject GetSortButton( EditCardManager.SortType type )
	{
		switch( type )
		{
		case EditCardManager.SortType.NONE:			return m_sortNew;
		case EditCardManager.SortType.ATK:			return m_sortAtk;
		case EditCardManager.SortType.ATTR:			return m_sortElem;
		case EditCardManager.SortType.COST:			return m_sortCost;
		case EditCardManager.SortType.HP:			return m_sortHp;
		case EditCardManager.SortType.LV:			return m_sortLv;
		case EditCardManager.SortType.FAVORITE:		return m_sortFav;
		case EditCardManager.SortType.RACE:			return m_sortRace;
		case EditCardManager.SortType.RARITY:		return m_sortRarity;
		}
		// Any type not listed falls back to the newest-first button.
		return m_sortNew;
	}

	/// <summary>
	/// ボタンロック
	/// </summary>
	/// <param name="isEnable">true:ロック、false:ロック解除</param>
	public void LockButton( bool isEnable )
	{
		// Casts 0 to 8 to SortType and locks the button GetSortButton maps each one to; the
		// attribute and direction buttons are not locked.
		int max = 9;	//ソートボタンの個数
		for( int i = 0; i < max; i++ )
		{
			//ボタン用のコンポーネント取得
			EX2D_Button button = (EX2D_Button)GetSortButton( (EditCardManager.SortType)i ).GetComponent( typeof( EX2D_Button ) );
			button.ButtonEnable = ( !isEnable );
		}

		m_dialogClose.ButtonEnable = ( !isEnable );
	}
}
