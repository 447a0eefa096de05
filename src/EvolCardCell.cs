/*
 * Handles one card slot in the evolution window. It shows a large icon for its card, opens the
 * card's status view on a tap, and lets the card be dragged out to remove it. A mostly downward
 * drag starts the drag at once through ForceDrag. On release, the cell either restores its icon or
 * asks the window to remove it. Drops onto the cell are passed to the window's OnReceive.
 */
using UnityEngine;

//====================================================================================
// 進化セル
//====================================================================================
public class EvolCardCell : CardCellBase 
{
    /// <summary>
    /// The force-drag area: horizontal movement must stay under 30, and vertical movement must go
    /// below -30.
    /// </summary>
    private readonly float FORCE_DRAG_RANGE_X = 30f;
    private readonly float FORCE_DRAG_UNDER_Y = -30f;

    private EditCardIconSetLarge m_icon;
    private GameObject m_ghost;
    private EvolCardWindow m_window;

    public void Entry(EvolCardWindow window) { m_window = window; }

    #region 初期化

    /// <summary>
    /// The icon is created once and reused, then filled with the new info on each call.
    /// </summary>
    public void Initialize(EditCardInfo info)
    {
        CurrentInfo = info;

        if (m_icon == null)
        {
            m_icon = CreateIconSetL(new Vector3(0f, 0f, -1f), 1f);
            m_icon.transform.parent = transform;
            m_icon.transform.localScale = Vector3.one;
        }
        m_icon.Initialize(CurrentInfo);
        m_icon.gameObject.SetActive(true);
    }

    public void InitializeAsEmpty()
    {
        CurrentInfo = null;
        // The icon is destroyed rather than hidden, so a later Initialize creates a new one.
        if (m_icon != null)
        {
            Destroy(m_icon.gameObject);
            m_icon = null;
        }
    }

    #endregion

    #region イベントコールバック

    protected override void OnPressing(Vector3 pos)
    {
        if (IsInDragArea(pos))
            ForceDrag(pos);
    }
    protected override void OnPressRelease(Vector3 pos)
    {
        if (CurrentInfo == null)
            return;

        // After the status view is shown, the window's Refresh is passed as the callback.
        EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo.id, m_window.Refresh);
    }

    #endregion

    #region ドラッグ対策

    private bool IsInDragArea(Vector3 pos)
    {
        // Movement is measured from the press start. For example, a start at (100, 200) and a
        // current position of (110, 160) give (10, -40), which is inside the area and forces a
        // drag.
        var downAmount = pos - m_startPos;
        if (downAmount.y < FORCE_DRAG_UNDER_Y && Mathf.Abs(downAmount.x) < FORCE_DRAG_RANGE_X)
            return true;
        return false;
    }

    protected override void OnDragRelese(Vector3 pos)
    {
        if (m_ghost != null)
        {
            Destroy(m_ghost);
            m_ghost = null;
        }
        // Releasing back over this same cell cancels the drag and shows the icon again. Releasing
        // anywhere else, or over nothing, removes the card.
        var cardObj = TryRaycast(pos);
        if (cardObj == gameObject)
            m_icon.gameObject.SetActive(true);
        else
            m_window.OnRemove(this);
    }

    protected override bool OnTryDragStart(Vector3 pos)
    {
        if (CurrentInfo == null)
            return false;

        // The ghost is a separate scaled icon placed in front at z -40. The real icon is hidden
        // until the drag ends.
        var icon = CreateIconSetL(new Vector3(0f, 0f, -40f), DRAGGING_ICON_SCALE);
        icon.InitializeHideStatus(CurrentInfo);
        icon.ShowSwipeGuide(true);
        m_ghost = icon.gameObject;
        m_icon.gameObject.SetActive(false);
        return true;
    }

    #endregion

    #region ドロップ対応

    public override bool TryReceive(EditCardInfo info)
    {
        return m_window.OnReceive(info);
    }

    #endregion
}
