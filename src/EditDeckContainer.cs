/*
 * Holds one deck's slot cells and keeps them in step with the saved deck in EditCardManager.
 * Rollback reloads the cells, Focus(true) and DoLeftJustifiy take a snapshot of the current cards,
 * and IsChanged compares the cells against that snapshot. Refresh redraws the icons and updates
 * the deck number and cost labels, both flashing an alert when the total cost exceeds the player's
 * cost limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EditDeckContainer : MonoBehaviour
{
  public List<EditDeckCell> m_cells;

  /// <summary>
  /// Snapshot taken by Record. It starts empty, so before the first Record IsChanged reports true
  /// whenever there is at least one cell.
  /// </summary>
  private EditCardInfo[] m_infoBuff = new EditCardInfo[0];

  [SerializeField]
  private EffectableLabel m_deckNoLabel;
  
  [SerializeField]
  private EffectableLabel m_costLabel;
  
  public void Initialize(int deckNo)
  {
    No = deckNo;
    Rollback();
  }

  public int No{ get; private set; }

  public bool IsChanged()
  {
    EditCardInfo[] infos = GetInfos();
    // Compares slot by slot with the default equality of EditCardInfo, including empty (null)
    // slots, so a reorder also counts as a change.
    return !m_infoBuff.SequenceEqual(infos);
  }

  public void Rollback()
  {
		// The first pass empties occupied cells; the second fills cells in order from the saved
		// deck, and any cell past the deck's length stays empty.
		foreach(EditDeckCell cell in m_cells)
    {
      if(cell.IsEmpty)
      	continue;

      cell.Initialize(null);
    }

    EditCardInfo[] infos = EL_Singleton<EditCardManager>.GetInstance().SearchDeckCardInfos(No);

    for(int i=0;i<m_cells.Count; i++)
    {
      if(i >= infos.Length)
        m_cells[i].Initialize(null);
      else
        m_cells[i].Initialize(infos[i]);
    }
  }

  public void Refresh()
  {
    foreach(EditDeckCell cell in m_cells)
    {
      if(cell.IsEmpty)
        continue;
      // Re-initializing with the same info redraws the icon from current card data.
      cell.Initialize(cell.CurrentInfo);
    }

		m_deckNoLabel.SetText(GetDeckNoText(), IsOverCostLimit() ? EffectableLabel.Effect.ALERT : EffectableLabel.Effect.NONE);
		m_costLabel.SetText(GetCostText(), IsOverCostLimit() ? EffectableLabel.Effect.ALERT : EffectableLabel.Effect.NONE);
  }

  public void Focus(bool enable)
  {
    foreach(EditDeckCell cell in m_cells)
    {
      if(cell.IsEmpty) 
        continue;
      cell.CurrentInfo.IsSelected = enable;
    }
    
    // Only enabling records, so the snapshot marks the deck as it was when focus began.
    if(enable)
      Record();
  }

  public EditCardInfo[] GetInfosNotEmpty()
  {
    return m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
  }

  public int[] GetCardIDs()
  {
    return m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo.cardID).ToArray();
  }

  private void Record()
  {
    m_infoBuff = GetInfos();
  }

  private EditCardInfo[] GetInfos()
  {
    return m_cells.Select(c => c.CurrentInfo).ToArray();
  }
  
  public EditDeckCell[] FindCellsNotEmpty()
  {
    return m_cells.Where(c => !c.IsEmpty).ToArray();
  }

  public int TotalCost()
  {
    int cost = 0;
    foreach(EditDeckCell cell in FindCellsNotEmpty())
    {
      cost += cell.CurrentInfo.cost;
    }
    return cost;
  }

  public void DoLeftJustifiy()
  {
    // Cards keep their order and are packed to the front; for example [A, empty, B, empty] becomes
    // [A, B, empty, empty], and the result becomes the new snapshot.
    EditCardInfo[] infos = FindCellsNotEmpty().Select(c => c.CurrentInfo).ToArray();

    foreach(EditDeckCell cell in m_cells)
    {
        cell.Initialize(null);
    }

    int count=0;
    foreach(EditCardInfo info in infos)
    {
      m_cells[count].Initialize(info);
      count ++;
    }

    Record();
  }

  public bool HasLeader()
  {
    // The first cell holds the leader.
    return !m_cells[0].IsEmpty;
  }
  
  private bool IsOverCostLimit()
  {
    // A total equal to the limit is allowed; only going above it alerts.
    return TotalCost() > PlayersStatus.GetInstance().UserCostMax;
  }

  private string GetDeckNoText ()
  {
    // No is zero-based, so deck 0 is shown as 1.
    return string.Format ("{0} {1}", GameString.GetString ("PVN_DECK"), No + 1);
  }
  
  private string GetCostText ()
  {
    return string.Format ("{0}{1} / {2}", GameString.GetString ("CARD_COST"), TotalCost(), PlayersStatus.GetInstance().UserCostMax);
  }
}
