/*
 * A deck slot that shows its card as a large icon, or nothing when empty, and turns touch gestures
 * into window actions. A tap opens the card's status view, a mostly horizontal swipe pages via the
 * window's left and right buttons, and a drag that is dropped anywhere but this cell removes the
 * card. Incoming drops are decided by the window.
 */
using UnityEngine;

public class EditDeckCell : CardCellBase
{
  private EditCardIconSetLarge m_icon;

  /// <summary>
  /// Drag icon that follows the pointer; it exists only between drag start and release.
  /// </summary>
  private GameObject m_ghost = null;

  private EditDeckWindow m_window;

  /// <summary>
  /// Thresholds for starting a drag early by pulling downward: more than 30 down while staying
  /// within 30 sideways.
  /// </summary>
  readonly private float FORCE_DRAG_RANGE_X = 30.0f;
	readonly private float FORCE_DRAG_UNDER_Y = -30.0f;

	readonly private float SLIDE_Y_RATE = 0.7f;

  public void Entry(EditDeckWindow window)
  {
    m_window = window;
  }

	public void Initialize(EditCardInfo info)
  {
    if(info == null)
    {
      InitializeAsEmpty();
      return;
    }

    CurrentInfo = info;
    if(m_icon == null)
    {
      // Created once at z -1 and reused by later Initialize calls; it is destroyed only when the
      // cell becomes empty.
      m_icon = CreateIconSetL(new Vector3(0,0,-1), 1f);
      m_icon.transform.parent = this.transform;
      m_icon.transform.localScale = Vector3.one;
    }

    m_icon.Initialize(CurrentInfo);
    m_icon.gameObject.SetActive(true);
  }

	private void InitializeAsEmpty()
  {
    CurrentInfo = null;
    if(m_icon != null)
    {
      Destroy(m_icon.gameObject);
      m_icon = null;
    }
  }

  protected override float TimeToDrag()
  {
    return 0.4f;
  }

	protected override void OnPressRelease (Vector3 pos)
  {
    if(CurrentInfo == null)
      return;
    // The window is refreshed through m_window.Refresh once the status view request completes.
    EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo.id, m_window.Refresh);

  }

	protected override void OnPressReleaseOut (Vector3 pos)
  {
    if(IsInSlideArea(pos))
    {
      if(m_icon != null)
        m_icon.gameObject.SetActive(true);
      // Moving right of the start point calls OnButtonLeft, and moving left calls OnButtonRight.
      if(pos.x > m_startPos.x)
        m_window.OnButtonLeft();
      else
        m_window.OnButtonRight();
      return;
    }
	}
  
  protected override void OnPressing(Vector3 pos)
  {
    if(IsInDragArea(pos))
      ForceDrag(pos);
  }

	protected override void OnDragRelese (Vector3 pos)
  {
    if(m_ghost != null)
    {
      Destroy(m_ghost);
      m_ghost = null;
    }

    GameObject hit = TryRaycast(pos);

    // A drop back on this cell keeps the card and shows the icon again, while a drop anywhere else
    // removes the card from the deck.
    if(hit == this.gameObject)
      m_icon.gameObject.SetActive(true);
    else
      m_window.OnRemove(this);
	}

  private bool IsInSlideArea(Vector3 pos)
  {
    Vector3 rel = pos - m_startPos;
    // Horizontal travel must beat 0.7 times the vertical travel; for example rel (40, 50) gives 40
    // > 35, which counts as a slide.
    return Mathf.Abs(rel.x) > Mathf.Abs(rel.y) * SLIDE_Y_RATE;
  }
  
  private bool IsInDragArea(Vector3 pos)
  {
    Vector3 rel = pos - m_startPos;
    // For example rel (10, -40) starts a drag, while (40, -40) does not because it is too far
    // sideways.
    if(rel.y < FORCE_DRAG_UNDER_Y && Mathf.Abs(rel.x) < FORCE_DRAG_RANGE_X)
      return true;
    return false;
  }

  protected override bool OnTryDragStart (Vector3 pos)
  {
		if(CurrentInfo == null)
      return false;

    // The drag icon sits at z -40, in front of the cells, with status hidden and the swipe guide
    // shown, while the slot's own icon is hidden until release.
    EditCardIconSetLarge icon = CreateIconSetL(new Vector3(0,0,-40), DRAGGING_ICON_SCALE);
    icon.InitializeHideStatus(CurrentInfo);
    icon.ShowSwipeGuide(true);
    m_ghost = icon.gameObject;
    m_icon.gameObject.SetActive(false);
    return true;
  }

  public override bool TryReceive(EditCardInfo info)
  {
    return m_window.OnReceive(this, info);
  }
}
