/*
 * Holds one page of card cells: cell i shows entry PageNum*15 + i of EditCardManager's filtered
 * card list, so page 2 covers entries 30 to 44.
 */
using UnityEngine;
using System.Linq;

public class EditCardInventoryPage : MonoBehaviour
{
	public static readonly int CELL_MAX = 15;

	[SerializeField]
	private InventoryCardCell[] m_cells;

	public int PageNum
	{
		get;
		private set;
	}

	public void Initialize(int pageNum)
	{
		PageNum = pageNum;
		this.gameObject.name = string.Format("{0}_{1}", this.GetType().ToString(), PageNum);

		// Each cell is registered with this page before Refresh fills it.
		foreach (InventoryCardCell cell in m_cells)
			cell.Entry(this);

		Refresh();
	}

	public void Refresh()
	{
		// 有効なカード呼び出して
		int i = 0;
		int start = GetFirstCellIndex();
		// m_cells must hold at least CELL_MAX cells, since every index from 0 to 14 is used.
		for (; i < CELL_MAX; i++)
		{
			m_cells[i].Initialize(EditCardManager.GetInstance().GetCardInfoAttrFiltered(start + i), false);
		}
	}

	public void LockDragCards(bool enable)
	{
		foreach (InventoryCardCell cell in m_cells)
			cell.LockDrag(enable);
	}

	public int[] GetAllCardID()
	{
		// Returns cardID values, while FindCell matches the separate id field.
		return m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo.cardID).ToArray();
	}

	public InventoryCardCell FindCell(int id)
	{
		return m_cells.Where(c => !c.IsEmpty).Where(c => c.CurrentInfo.id == id).FirstOrDefault();
	}

	private int GetFirstCellIndex()
	{
		return PageNum * CELL_MAX;
	}

	private System.Action<bool> m_onSlide;

	public void SetOnSlide(System.Action<bool> onSlide)
	{
		m_onSlide = onSlide;
	}

	public void OnSlide(bool forward)
	{
		// SetOnSlide must run first, since the callback is invoked without a null check.
		m_onSlide(forward);
	}
}
