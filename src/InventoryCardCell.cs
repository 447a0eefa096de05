/*
 * Shows one inventory card as a small icon and turns touch input into three gestures. A short
 * press opens the card's status view. A release outside the cell after a mostly horizontal move
 * pages the inventory through the page set by Entry. A drag carries the card to another
 * CardCellBase. Initialize builds the icon once, then InitializeCover picks an overlay from the
 * category current in EditCardManager. During a drag, m_ghost holds a copy of the icon that
 * follows the pointer, and every release path and RefreshChara destroy it.
 */
using System;
using UnityEngine;

public class InventoryCardCell : CardCellBase
{
	[SerializeField]
	private GameObject m_bgCellImage;

	private EditCardIconSet m_icon;

	private GameObject m_ghost;

	private EditCardInventoryPage m_page;

	/// <summary>
	/// Vertical offset of the dragged ghost above the pointer, used both when the ghost is created
	/// and on each OnDragging move.
	/// </summary>
	private readonly float DRAG_UP_ICON_Y = 40f;

	/// <summary>
	/// A release outside the cell counts as a page slide only when the move is under 90 vertically
	/// and over 50 horizontally; from (0,0), a release at (60,20) slides but one at (60,120) does
	/// not.
	/// </summary>
	private readonly float SLIDE_RANGE_UNDER_Y = 90f;

	private readonly float SLIDE_RANGE_OVER_X = 50f;

	/// <summary>
	/// While pressing, an upward move of more than 70 from m_startPos forces a drag; 80 up
	/// qualifies, a purely sideways move never does.
	/// </summary>
	private readonly float DRAG_IMMEDIATE_OVER_Y = 70f;

	public bool IsCovered()
	{
		return this.m_icon != null && this.m_icon.IsCovered();
	}

	public void Entry(EditCardInventoryPage page)
	{
		this.m_page = page;
	}

	/// <summary>
	/// Applies the card's small texture to the icon, or clears it when no card is set; Initialize
	/// registers this cell through EntryRefreshCharaOnUpdateSmallTex.
	/// </summary>
	public void RefreshChara()
	{
		if (this.m_icon != null)
		{
			if (this.CurrentInfo == null)
			{
				this.m_icon.RefreshChara(null);
			}
			else
			{
				this.m_icon.RefreshChara(this.CurrentInfo.smallTex);
			}
		}
		if (this.m_ghost != null)
		{
			UnityEngine.Object.Destroy(this.m_ghost);
			this.m_ghost = null;
		}
	}

	public void Initialize(EditCardInfo info, bool isSimple = false)
	{
		this.CurrentInfo = info;
		// The icon is created once per cell and reused by later calls; an empty cell only hides
		// it.
		if (this.m_icon == null)
		{
			this.m_icon = base.CreateIconSetS(new Vector3(0f, 0f, -2f), 1f);
			this.m_icon.transform.parent = base.transform;
		}
		if (info == null)
		{
			this.m_icon.gameObject.SetActive(false);
			this.m_bgCellImage.SetActive(false);
		}
		else
		{
			if (isSimple)
			{
				this.m_icon.InitializeAsSimple(this.CurrentInfo);
			}
			else
			{
				this.m_icon.Initialize(this.CurrentInfo);
			}
			this.m_icon.gameObject.SetActive(true);
			this.m_bgCellImage.SetActive(true);
			this.InitializeCover();
			this.CurrentInfo.EntryRefreshCharaOnUpdateSmallTex(this);
		}
	}

	protected override void OnPressing(Vector3 pos)
	{
		if (this.IsImmediateDragArea(pos))
		{
			base.ForceDrag(pos);
		}
	}

	private bool IsImmediateDragArea(Vector3 releasePos)
	{
		return (releasePos - this.m_startPos).y > this.DRAG_IMMEDIATE_OVER_Y;
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if (this.CurrentInfo == null)
		{
			return;
		}
		if (this.m_ghost != null)
		{
			UnityEngine.Object.Destroy(this.m_ghost);
			this.m_ghost = null;
		}
		// RefreshWindow refreshes the scene of the current category once the status view calls
		// back.
		EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(this.CurrentInfo.id, new Action(this.RefreshWindow));
	}

	protected override void OnPressReleaseOut(Vector3 pos)
	{
		if (this.IsInSlideArea(pos))
		{
			// A release left of the start point passes true.
			this.m_page.OnSlide(pos.x < this.m_startPos.x);
		}
		if (this.m_ghost != null)
		{
			UnityEngine.Object.Destroy(this.m_ghost);
			this.m_ghost = null;
		}
	}

	private bool IsInSlideArea(Vector3 releasePos)
	{
		Vector3 vector = releasePos - this.m_startPos;
		return Mathf.Abs(vector.x) > this.SLIDE_RANGE_OVER_X && Mathf.Abs(vector.y) < this.SLIDE_RANGE_UNDER_Y;
	}

	private void RefreshWindow()
	{
		switch (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory)
		{
		case EditCardManager.Category.DECK:
			EL_Singleton<EditDeckScene>.GetInstance().Refresh();
			return;
		case EditCardManager.Category.MIX:
			EL_Singleton<MixCardScene>.GetInstance().Refresh();
			return;
		case EditCardManager.Category.EVOL:
			EL_Singleton<EvolCardScene>.GetInstance().Refresh();
			return;
		case EditCardManager.Category.SELL:
			EL_Singleton<SellCardScene>.GetInstance().Refresh();
			return;
		default:
			return;
		}
	}

	protected override void OnDragRelese(Vector3 pos)
	{
		if (this.m_ghost != null)
		{
			UnityEngine.Object.Destroy(this.m_ghost);
			this.m_ghost = null;
		}
		this.m_icon.gameObject.SetActive(true);
		base.IsIgnoreDrag = false;
		// Dropping on nothing, on this cell, or on a target that refuses the card restores the
		// normal cover. When the target accepts, the Selecting cover and drag lock set at drag
		// start stay in place.
		CardCellBase cardCellBase = base.TryRaycast<CardCellBase>(pos);
		if (cardCellBase == null || cardCellBase == this)
		{
			this.InitializeCover();
			return;
		}
		if (!cardCellBase.TryReceive(this.CurrentInfo))
		{
			this.InitializeCover();
		}
	}

	protected override bool OnTryDragStart(Vector3 pos)
	{
		if (this.CurrentInfo == null)
		{
			return false;
		}
		if (this.m_ghost != null)
		{
			UnityEngine.Object.Destroy(this.m_ghost);
			this.m_ghost = null;
		}
		this.m_ghost = this.CreateGhost(EditCardIconSet.CoverType.CardList_CoverSelecting, pos);
		// SetCover also sets IsIgnoreDrag, so this cell cannot start another drag until its cover
		// is reinitialized.
		this.SetCover(EditCardIconSet.CoverType.CardList_CoverSelecting, true);
		return true;
	}

	private GameObject CreateGhost(EditCardIconSet.CoverType type, Vector3 pos)
	{
		EditCardIconSet editCardIconSet = base.CreateIconSetS(new Vector3(0f, this.DRAG_UP_ICON_Y, -100f), CardCellBase.DRAGGING_ICON_SCALE);
		editCardIconSet.InitializeAsSimple(this.CurrentInfo);
		editCardIconSet.SetCover(type);
		return editCardIconSet.gameObject;
	}

	protected override void OnDragging(Vector3 pos)
	{
		if (this.m_ghost != null)
		{
			this.m_ghost.transform.position = new Vector3(pos.x, pos.y + this.DRAG_UP_ICON_Y, this.m_ghost.transform.position.z);
		}
	}

	private void SetCover(EditCardIconSet.CoverType type, bool disableDrag = true)
	{
		base.IsIgnoreDrag = disableDrag;
		if (this.m_icon == null)
		{
			return;
		}
		this.m_icon.SetCover(type);
	}

	private void ClearCover()
	{
		if (this.m_icon == null)
		{
			return;
		}
		this.m_icon.ClearCover();
	}

	private void InitializeCover()
	{
		// Starts from no cover with drag allowed, and a selected card first gets the Disable
		// cover, which a category branch below may replace; CurrentInfo must be non-null here.
		this.ClearCover();
		base.IsIgnoreDrag = false;
		if (this.CurrentInfo.IsSelected)
		{
			this.SetCover(EditCardIconSet.CoverType.CardList_CoverDisable, true);
		}
		switch (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory)
		{
		case EditCardManager.Category.DECK:
			if (this.CurrentInfo.IsSelected)
			{
				this.SetCover(EditCardIconSet.CoverType.CardList_CoverDeck, true);
				return;
			}
			break;
		case EditCardManager.Category.MIX:
			// In the mix tutorial's base-selection step only the tutorial base card stays
			// uncovered and every other card is disabled.
			if (EL_Singleton<MixCardScene>.GetInstance().IsSelectBaseStep())
			{
				if (EL_Singleton<EditCardTutorialManager>.GetInstance().IsTutorialMix())
				{
					EditCardInfo editCardInfo = EL_Singleton<EditCardManager>.GetInstance().FindMixTutorialBaseInfo();
					if (editCardInfo != null)
					{
						if (editCardInfo == this.CurrentInfo)
						{
							this.ClearCover();
							return;
						}
						this.SetCover(EditCardIconSet.CoverType.CardList_CoverDisable, true);
						return;
					}
				}
			}
			else
			{
				// Once the base is chosen, the first match wins: base, material, in any deck, then
				// favorite.
				if (EL_Singleton<MixCardScene>.GetInstance().IsBaseCard(this.CurrentInfo))
				{
					this.SetCover(EditCardIconSet.CoverType.CardList_CoverMixBase, true);
					return;
				}
				if (EL_Singleton<MixCardScene>.GetInstance().IsMaterialCard(this.CurrentInfo))
				{
					this.SetCover(EditCardIconSet.CoverType.CardList_CoverMixSozai, true);
					return;
				}
				if (this.CurrentInfo.IsInAnyDeck())
				{
					this.SetCover(EditCardIconSet.CoverType.CardList_CoverDeck, true);
					return;
				}
				if (this.CurrentInfo.favorite > 0)
				{
					this.SetCover(EditCardIconSet.CoverType.CardList_CoverDisable, true);
					return;
				}
			}
			break;
		case EditCardManager.Category.EVOL:
			// A selected favorite keeps the earlier Disable cover; an unselected card whose
			// evolNextID is 0 gets NoEvol.
			if (this.CurrentInfo.IsSelected)
			{
				if (this.CurrentInfo.favorite <= 0)
				{
					this.SetCover(EditCardIconSet.CoverType.CardList_CoverSelecting, true);
					return;
				}
			}
			else if (this.CurrentInfo.evolNextID == 0)
			{
				this.SetCover(EditCardIconSet.CoverType.CardList_Cover_NoEvol, true);
				return;
			}
			break;
		case EditCardManager.Category.SELL:
			if (this.CurrentInfo.IsInAnyDeck())
			{
				this.SetCover(EditCardIconSet.CoverType.CardList_CoverDeck, true);
			}
			// A favorite of exactly 1 replaces any deck cover just set with Disable.
			if (this.CurrentInfo.favorite == 1)
			{
				this.SetCover(EditCardIconSet.CoverType.CardList_CoverDisable, true);
				return;
			}
			break;
		default:
			return;
		}
	}
}
