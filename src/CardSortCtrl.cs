/// 
/// CardSortCtrl.cs
/// カードの並び替えシーンのスクリプト
/// 


using UnityEngine;

/// <summary>
/// Sort dialog: each sort button calls executeSort with a SORT_STYLE, the order buttons flip
/// CardManager's ascending flag and re-sort, and the highlighted mode button is tracked in
/// m_curObj.
/// </summary>
public class CardSortCtrl : MonoBehaviour {
	/// 並び替え時のボタンの表示を管理するためのインターフェース
	[SerializeField] private GameObject m_sortNew;
	[SerializeField] private GameObject m_sortAtk;
	[SerializeField] private GameObject m_sortElem;
	[SerializeField] private GameObject m_sortCost;
	[SerializeField] private GameObject m_sortHp;
	[SerializeField] private GameObject m_sortLv;
	[SerializeField] private GameObject m_sortFav;
	[SerializeField] private GameObject m_sortRace;
	[SerializeField] private GameObject m_sortRarity;
	[SerializeField] private GameObject m_sortAscendig;
	[SerializeField] private GameObject m_sortDescending;
	
	[SerializeField] private EX2D_Button m_dialogClose;
	[SerializeField] private SysFontText m_sortMessage;

	/// <summary>
	/// Read from CardManager in initialize; later sorts don't update it and track only m_curObj.
	/// </summary>
	private int m_curSortMode;
	private GameObject m_curObj; // 現在選択している並び順式のオブジェクト

	/// <summary>
	/// Must run before any handler, because executeSort and the highlight calls use the m_curObj
	/// set here.
	/// </summary>
	public void initialize()
	{
		m_curSortMode = EL_Singleton<CardManager>.GetInstance().getSortMode();
		m_curObj = getObjFromMode(m_curSortMode);
		
		setButtonSprite(m_curObj, true);
		setButtonSprite(m_sortAscendig, EL_Singleton<CardManager>.GetInstance().getSortAscending());
		setButtonSprite(m_sortDescending, !EL_Singleton<CardManager>.GetInstance().getSortAscending());

		m_sortMessage.Text = GameString.GetString("CARD_SORT_MESSAGE");
	}
	
	void Start () {
	
	}
	
	void Update () {
	}
	
	private void onButtonClose()
	{
		// The dialog can't be closed while CardManager reports a touch lock.
		if(chkSortLock()) {
			return;
		}
		EL_Singleton<CardManager>.GetInstance().closeSortDialog();
		Object.Destroy(this.gameObject);
	}
	
	private void onSortNew()
	{
		executeSort(CardManager.SORT_STYLE.NONE);
	}
	
	private void onSortAttack()
	{
		executeSort(CardManager.SORT_STYLE.ATK);
	}
	
	private void onSortElement()
	{
		executeSort(CardManager.SORT_STYLE.ATTR);
	}
	
	private void onSortCost()
	{
		executeSort(CardManager.SORT_STYLE.COST);
	}
	
	private void onSortHp()
	{
		executeSort(CardManager.SORT_STYLE.HP);
	}
	
	private void onSortLevel()
	{
		executeSort(CardManager.SORT_STYLE.LV);
	}

	private void onSortFavorite()
	{
		executeSort(CardManager.SORT_STYLE.FAVORITE);
	}

	private void onSortRace()
	{
		executeSort(CardManager.SORT_STYLE.RACE);
	}

	private void onSortRarity()
	{
		executeSort(CardManager.SORT_STYLE.RARITY);
	}

	private void onSortAscending()
	{
		// Only when setSortAscending returns true are the buttons disabled and the current mode
		// re-sorted in the new order; the highlight then moves to the chosen direction.
		if(EL_Singleton<CardManager>.GetInstance().setSortAscending(true)) {	// trueで昇順
			setSortButtons(false);
			executeSort((CardManager.SORT_STYLE)EL_Singleton<CardManager>.GetInstance().getSortMode());
			setButtonSprite(m_sortAscendig, true);
			setButtonSprite(m_sortDescending, false);
		}
	}

	private void onSortDescending()
	{
		if(EL_Singleton<CardManager>.GetInstance().setSortAscending(false)) { // falseで降順
			setSortButtons(false);
			executeSort((CardManager.SORT_STYLE)EL_Singleton<CardManager>.GetInstance().getSortMode());
			setButtonSprite(m_sortAscendig, false);
			setButtonSprite(m_sortDescending, true);
		}
	}

	private void executeSort(CardManager.SORT_STYLE mode)
	{
		if(chkSortLock()) {
			return;
		}

		// The sort buttons and the close button are disabled before the request and stay disabled
		// until setSortButtons(true) is called.
		setSortButtons(false);
		EL_Singleton<CardManager>.GetInstance().reqSort((int)mode);
		// The old highlight is cleared before m_curObj moves, so only one mode button shows the
		// selected sprite.
		setButtonSprite(m_curObj, false);
		m_curObj = getObjFromMode((int)mode);
		setButtonSprite(m_curObj, true);
	}

	private void setButtonSprite(GameObject obj, bool isEnable)
	{
		// Selected buttons get the 4_btn_card_ok sprite at height 56, and the others get
		// 2_btn_sort at height 48.
		exSprite sprite = (exSprite)obj.GetComponent(typeof(exSprite));
		if(isEnable) {
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("4_btn_card_ok"), false);
			sprite.height = 56;
		} else {
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("2_btn_sort"), false);
			sprite.height = 48;
		}
	}

	private bool chkSortLock()
	{
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return true;
		} else {
			return false;
		}
	}

	private GameObject getObjFromMode(int mode)
	{
		switch((CardManager.SORT_STYLE)mode)
		{
		case CardManager.SORT_STYLE.NONE:
			return m_sortNew;
		case CardManager.SORT_STYLE.ATK:
			return m_sortAtk;
		case CardManager.SORT_STYLE.ATTR:
			return m_sortElem;
		case CardManager.SORT_STYLE.COST:
			return m_sortCost;
		case CardManager.SORT_STYLE.HP:
			return m_sortHp;
		case CardManager.SORT_STYLE.LV:
			return m_sortLv;
		case CardManager.SORT_STYLE.FAVORITE:
			return m_sortFav;
		case CardManager.SORT_STYLE.RACE:
			return m_sortRace;
		case CardManager.SORT_STYLE.RARITY:
			return m_sortRarity;
		// Unmatched modes fall back to m_sortNew, the same button as NONE.
		default:
			return m_sortNew;
		}
	}

	public void setSortButtons(bool isEnable)
	{
		// Casts each i from 0 to 8 to SORT_STYLE and resolves it through getObjFromMode; any value
		// without a case resolves to m_sortNew.
		for(int i = 0; i < 9; ++i)
		{
			EX2D_Button obj = (EX2D_Button)getObjFromMode(i).GetComponent(typeof(EX2D_Button));
			obj.ButtonEnable = isEnable;
		}
		m_dialogClose.ButtonEnable = isEnable;
	}
}
