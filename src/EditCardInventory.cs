/*
 * Shows the player's card inventory as swipeable pages, with page and card-count labels, arrow,
 * first/last and page-jump controls, and a sort button. Two page objects are created once in
 * Initialize and then reused: each move reinitializes the spare page for the target number, swaps
 * roles, and tweens the new page in while the old one slides out. The selected page number is kept
 * in EditCardManager, not here, and page bounds come from its GetPageMax, used throughout as the
 * highest zero-based page index. Initialize must run before the other members, since it builds the
 * container and both pages.
 */
using UnityEngine;

public class EditCardInventory : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button m_sortButton;

	[SerializeField]
	private exSprite m_sortButtonLabelSprite;

	[SerializeField]
	private EX2D_Button m_btnArrowLeft;

	[SerializeField]
	private EX2D_Button m_btnArrowRight;

	[SerializeField]
	private exSpriteFont m_cardCountTextLabel;

	[SerializeField]
	private exSpriteFont m_cardCountLabel;

	[SerializeField]
	private exSpriteFont m_pageCountLabel;

	[SerializeField]
	private EX2D_Button m_btnToFirstPage;

	[SerializeField]
	private EX2D_Button m_btnToLastPage;

	private GameObject m_swipeMsgObj;

    private GameObject m_containerParent;

	/// <summary>
	/// Distance between a page's resting spot at x=0 and the off-screen spots it slides from or to.
	/// </summary>
	private readonly float CONTAINER_PADDING_X = 600;

	private EditCardInventoryPage m_currentPage;

	private EditCardInventoryPage m_prevPage;

	/// <summary>
	/// Cells per page, 15, passed to GetPageMax for every page bound check.
	/// </summary>
	private int CardCountPerPage
	{
		get
		{
			return EditCardInventoryPage.CELL_MAX;
		}
	}

	/// <summary>
	/// Zero-based, and stored in EditCardManager so the selection outlives this component.
	/// </summary>
	public int Page
	{
		get
		{
			return EditCardManager.GetInstance().SelectedInventoryPage;
		}
		private set
		{
			EditCardManager.GetInstance().SelectedInventoryPage = value;
		}
	}

	/// <summary>
	/// Invoked just before the sort dialog opens.
	/// </summary>
	System.Action m_onPushSortButton;

	public void Initialize()
	{
        
		// Both pages are parented to this container, which sits at -1 in z.
		m_containerParent = new GameObject("page_container");
		m_containerParent.transform.parent = this.transform;
		m_containerParent.transform.localPosition = new Vector3(0, 0, -1);

		UpdateSortButtonTextSprite();

		// Both pages start on the same number; the slide that follows swaps them and parks one off
		// screen.
		m_prevPage = CreatePage(Page);
		m_currentPage = CreatePage(Page);
        
		// With pageNo equal to Page, forward is false, so the spare page is parked at x=600 and
		// the current page at 0.
		SlideTo(Page, true); //一度、隠れ状態へ進める

        // The sort button stays hidden until the tutorial has moved past CARD_SALE, the end of the
        // card tutorial.
        if (PlayersStatus.GetInstance().TutorialId <= Consts.TUTORIAL_ID.CARD_SALE) //チュートリアル完了してなければソートボタン消す
        {
            m_sortButton.gameObject.SetActive(false);
        }
        else
        {
            m_sortButton.gameObject.SetActive(true);
        }
	}

	public void Refresh()
	{
		if (m_currentPage != null)
		{
			m_currentPage.Refresh();
		}

		if (m_prevPage != null)
		{
			m_prevPage.Refresh();
		}

        RefreshLabel();
		// These buttons show only when a page exists in that direction; on page 0 with GetPageMax
		// 4, the left arrow and first-page buttons hide.
		m_btnArrowLeft.gameObject.SetActive(Page > 0);
		m_btnArrowRight.gameObject.SetActive(Page < EditCardManager.GetInstance().GetPageMax(CardCountPerPage));
        m_btnToFirstPage.gameObject.SetActive(Page > 0);
        m_btnToLastPage.gameObject.SetActive(Page < EditCardManager.GetInstance().GetPageMax(CardCountPerPage));
	}

	public void LockDragCards(bool enable)
	{
		m_currentPage.LockDragCards(enable);
	}

	private EditCardInventoryPage CreatePage(int pageNum)
	{
		// Each page is its own prefab instance; its slide callback routes swipes through the arrow
		// handlers, so swipes keep the same bounds.
		GameObject obj = Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardInventoryPage")) as GameObject;
		EditCardInventoryPage page = obj.GetComponent<EditCardInventoryPage>();
		page.Initialize(pageNum);
		page.SetOnSlide(this.OnSlideForPage);
		page.transform.parent = m_containerParent.transform;
		// This x is overwritten by ExecSlide before the page is shown.
		page.transform.localPosition = new Vector3(pageNum * CONTAINER_PADDING_X, 0, 0);
		return page;
	}

	/// <summary>
	/// Reuses a page object by reinitializing it for a new number, which also refreshes its cells.
	/// </summary>
	private EditCardInventoryPage RefreshPage(EditCardInventoryPage page, int pageNum)
	{
		page.Initialize(pageNum);
		return page;
	}

	private void OnSlideForPage(bool forward)
	{
		if (forward) OnButtonRightPage();
		else OnButtonLeftPage();
	}

	public void SetOnPushSortButton(System.Action onPush)
	{
		m_onPushSortButton = onPush;
	}

	private void OnSortButton(EX2D_Button btn)
	{
		if (m_onPushSortButton != null) m_onPushSortButton();
		// The dialog is placed at -361 in z and calls OnExecuteSort when a sort is applied.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardSortDialog"));
		obj.transform.parent = this.transform;
		obj.transform.localPosition = new Vector3(0, 0, -361);
        obj.transform.localScale = Vector3.one;
		obj.GetComponent<EditCardSortDialog>().Initialize(this.OnExecuteSort);
	}

	/// <summary>
	/// Clamps Page back into 0..GetPageMax in case the page count changed; only the current page is
	/// reinitialized for the clamped number, and the closing Refresh updates both pages and the
	/// labels.
	/// </summary>
	private void OnExecuteSort()
	{
		if (Page > EditCardManager.GetInstance().GetPageMax(CardCountPerPage))
		{
			Page = EditCardManager.GetInstance().GetPageMax(CardCountPerPage);
			m_currentPage = RefreshPage(m_currentPage, Page);
		}
		else if (Page < 0)
		{
			Page = 0;
			m_currentPage = RefreshPage(m_currentPage, Page);
		}

		UpdateSortButtonTextSprite();

		EditCardManager.GetInstance().RequestImageSmallNearCurrentInventoryPage(() => { }, true, null);
		Refresh();
	}

	/// <summary>
	/// Sort types with no entry fall back to the same title as NONE; the sprite is looked up by
	/// name in the label's own atlas.
	/// </summary>
	private void UpdateSortButtonTextSprite()
	{
		EditCardManager.SortType sortType = EditCardManager.GetInstance().GetSortType();
		string spriteName = string.Empty;
		if (sortType == EditCardManager.SortType.NONE) spriteName = "sort_get_title";
		else if (sortType == EditCardManager.SortType.ATK) spriteName = "sort_atack_title";
		else if (sortType == EditCardManager.SortType.HP) spriteName = "sort_hp_title";
		else if (sortType == EditCardManager.SortType.COST) spriteName = "sort_cost_title";
		else if (sortType == EditCardManager.SortType.LV) spriteName = "sort_level_title";
		else if (sortType == EditCardManager.SortType.ATTR) spriteName = "sort_attribute_title";
		else if (sortType == EditCardManager.SortType.FAVORITE) spriteName = "sort_fav_title";
		else if (sortType == EditCardManager.SortType.RACE) spriteName = "sort_material_title";
		else if (sortType == EditCardManager.SortType.RARITY) spriteName = "sort_rare_title";
		else spriteName = "sort_get_title";
		m_sortButtonLabelSprite.SetSprite(m_sortButtonLabelSprite.atlas, m_sortButtonLabelSprite.atlas.GetIndexByName(spriteName), false);
	}

	/// <summary>
	/// Checks the current page first, then the page that just slid out, matching on the card's id.
	/// </summary>
	public InventoryCardCell SearchCell(EditCardInfo info)
	{
		InventoryCardCell cell = m_currentPage.FindCell(info.id);
		if (cell != null) return cell;
		if (m_prevPage != null)
		{
			cell = m_prevPage.FindCell(info.id);
			if (cell != null) return cell;
		}
		return null;
	}

	private void OnFirstButton()
	{
		SlideTo(0);
	}

	private void OnLastButton()
	{
		SlideTo(EditCardManager.GetInstance().GetPageMax(CardCountPerPage));
	}

	private void OnSetPageMove()
	{
		// The dialog works in one-based numbers: for Page 2 and max 4 it opens at 3 with range
		// 1..5, and picking 3 slides to page 2.
		int maxPage = EditCardManager.GetInstance().GetPageMax(CardCountPerPage);

		EditCardManager.GetInstance().BootPageChangeDialog(
			Page + 1,
			1,
			(maxPage + 1),
			_num => {
				this.SlideTo(_num - 1);
			}
		);
	}

	private void OnButtonRightPage()
	{
		int rightPage = Page + 1;
		// Moves past the last page are ignored.
		if (rightPage > EditCardManager.GetInstance().GetPageMax(CardCountPerPage))
		{
			return;
		}
		SlideTo(rightPage);
	}

	private void OnButtonLeftPage()
	{
		int leftPage = Page - 1;
		if (leftPage < 0)
		{
			return;
		}

		SlideTo(leftPage);
	}

	private void SlideTo(int pageNo, bool immediate = false)
	{
		// forward is computed before Page changes, so it compares the target with the old page.
		bool forward = pageNo > Page;
		Page = pageNo;

		// Captured before the swap, so these are the IDs of the cards that were on screen; they go
		// with the new page number to the small-image request.
		int[] cardIds = m_currentPage.GetAllCardID();

		// ページ情報を更新
		EditCardInventoryPage temp = m_prevPage;
		// The page that was showing becomes the outgoing page, and the spare one is reinitialized
		// as the new current page.
		m_prevPage = m_currentPage;
		m_currentPage = RefreshPage(temp, pageNo);

		EditCardManager.GetInstance().RequestImageSmallNearTargetInventoryPage(Page, cardIds, () => {}, false);

		ExecSlide(forward, immediate);
	}

	private void ExecSlide(bool isForward, bool immediate)
	{
		// Moving forward, the old page leaves to x=-600 and the new one enters from x=600; moving
		// back mirrors this.
		float outX = CONTAINER_PADDING_X * (isForward ? -1 : 1);
		float inX = CONTAINER_PADDING_X * (isForward ? 1 : -1);
		if (immediate)
		{
			if (m_prevPage != null)
			{
				Vector3 v = m_prevPage.transform.localPosition;
				m_prevPage.transform.localPosition = new Vector3(outX, v.y, v.z);
			}
			m_currentPage.transform.localPosition = Vector3.zero;
			Refresh();
			return;
		}

		// Cancels any slide still running on that page before starting the new one.
		iTween.Stop(m_prevPage.gameObject);
		iTween.MoveTo(m_prevPage.gameObject, iTween.Hash(
			"time", 0.3f,
			"x", outX,
			"islocal", true,
			"oncompletetarget", this.gameObject,
			"oncomplete", "OnCompleteSlideOut",
			"oncompleteparams", Page
			));

		iTween.Stop(m_currentPage.gameObject);
		// The incoming page is snapped to the entry side and then tweened to x=0 over 0.3 s.
		m_currentPage.transform.localPosition = new Vector3(inX, 0, 0);
		iTween.MoveTo(m_currentPage.gameObject, iTween.Hash(
			"time", 0.3f,
			"x", 0,
			"islocal", true,
			"oncompletetarget", this.gameObject,
			"oncomplete", "OnCompleteSlideIn",
			"oncompleteparams", Page
			));
		// Labels and buttons update at once, not when the tween ends.
		Refresh();
	}

	private void OnCompleteSlideOut(int pageNo)
	{
	}

	private void OnCompleteSlideIn(int pageNo)
	{
	}
    
	private void RefreshLabel()
	{
		m_pageCountLabel.text = GetPageCountText();
		m_pageCountLabel.Commit();
		
		m_cardCountLabel.text = GetCardCountText();
		m_cardCountLabel.Commit();
		if (IsCardCountLimitOver())
		{
            // While over the limit, a ping-pong tween between 0.9 and 0 every 0.5 s drives
            // UpdateLabelColor, so the count blinks red.
            iTween.ValueTo(
                gameObject, iTween.Hash(
                    "from", 0.9f,
                    "to", 0.0f,
                    "time", 0.5f,
                    "onupdate", "UpdateLabelColor",
                    "looptype", iTween.LoopType.pingPong
                )
            );
		}
		else
		{
			// Stops every iTween on this object, which covers the blink; page slides run on the
			// page objects and are not affected.
			iTween.Stop(this.gameObject);
			ResetLabelColor();
		}
	}

	private void UpdateLabelColor(float param)
	{
		// param sets green and blue with red fixed at 1: 0.9 gives a pale pink and 0 gives pure
		// red.
		m_cardCountLabel.topColor = new Color(1, param, param, 1);
		m_cardCountLabel.botColor = new Color(1, param, param, 1);
		m_cardCountLabel.Commit();
	}

	private void ResetLabelColor()
	{
		m_cardCountLabel.topColor = new Color(1, 1, 1, 1);
		m_cardCountLabel.botColor = new Color(1, 1, 1, 1);
		m_cardCountLabel.Commit();
	}

	private string GetPageCountText()
	{
		// Shows one-based numbers: Page 0 with GetPageMax 4 reads "1 / 5".
		return string.Format("{0} / {1}", Page + 1, EditCardManager.GetInstance().GetPageMax(CardCountPerPage) + 1);
	}

	private string GetCardCountText()
	{
		return string.Format("{0} / {1}", PlayersStatus.GetInstance().UserNowCard, PlayersStatus.GetInstance().UserMaxCard);
	}

	private bool IsCardCountLimitOver()
	{
		// Strictly greater, so holding exactly the maximum is not over the limit.
		return PlayersStatus.GetInstance().UserNowCard > PlayersStatus.GetInstance().UserMaxCard;
	}

	public void CreateSwipeMessage()
	{
		// The message is built once; later calls only reactivate it.
		if (m_swipeMsgObj == null)
		{
			m_swipeMsgObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/CardSwipeMessage"));
			m_swipeMsgObj.transform.parent = this.transform;
			m_swipeMsgObj.transform.localPosition = new Vector3(0, -293.75f, -1);
		}
		else
		{
			m_swipeMsgObj.SetActive(true);
		}
	}

	public void DestroySwipeMessage()
	{
		if (m_swipeMsgObj != null)
		{
			GameObject.Destroy(m_swipeMsgObj);
		}
	}
}
