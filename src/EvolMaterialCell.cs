/*
 * One material slot on the evolution screen: it shows a required material's icon with a cover
 * telling whether the player can use it, and forwards cards dropped on it to the window, which
 * treats them as a new base card.
 */
using UnityEngine;

public class EvolMaterialCell : CardCellBase
{
	private EditCardIconSet m_iconSet;

	public MaterialCardInfo MaterialInfo { get; private set; }

	public bool IsEmpty
	{
		get { return MaterialInfo == null; }
	}

	EvolCardWindow m_window;

	public void Entry(EvolCardWindow window)
	{
		m_window = window;
	}

	public void Initialize(MaterialCardInfo info)
	{
		MaterialInfo = info;
		// The icon set is built on first use and reused afterwards; emptying the cell only hides
		// it.
		if(m_iconSet == null)
		{
			m_iconSet = CreateIconSetS(new Vector3(0, 0, -1), 1f);
			m_iconSet.transform.parent = this.transform;
			m_iconSet.transform.localScale = Vector3.one;
		}
		m_iconSet.InitializeAsMaterial(MaterialInfo);
		m_iconSet.gameObject.SetActive(true);
		RefreshCover();
	}

	public void InitializeAsEmpty()
	{
		MaterialInfo = null;
		if (m_iconSet != null) m_iconSet.gameObject.SetActive(false);
		RefreshCover();
	}

	void RefreshCover()
	{
		if (m_iconSet == null) return;
		m_iconSet.ClearCover();
		if (MaterialInfo == null) return;
		// Covers follow a priority of not owned, then in a deck, then favorite; an owned card that
		// is in no deck and not a favorite gets no cover.
		if (!MaterialInfo.Have)
		{
			m_iconSet.SetCover(EditCardIconSet.CoverType.CardList_Cover_EvolNone);
		}
		else if (MaterialInfo.IsInDeck)
		{
			m_iconSet.SetCover(EditCardIconSet.CoverType.CardList_CoverDeck);
		}
		else if (MaterialInfo.IsFavorite)
		{
			m_iconSet.SetCover(EditCardIconSet.CoverType.CardList_CoverDisable);
		}
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return m_window.OnReceive(info);
	}
}
