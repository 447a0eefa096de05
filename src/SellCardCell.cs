/*
 * Runs one slot of the sell window. The slot shows a card icon and opens the card's status view on
 * release. Dragging the card out shows a ghost icon, hides the real one, and reports the drag and
 * the removal to its SellCardWindow. Drops are forwarded to the window, and icon slides use
 * iTween, with completion reported through OnFinishTranslate. Entry must run before any touch
 * handling, since every callback uses m_window.
 */
using UnityEngine;

public class SellCardCell : CardCellBase
{
	private EditCardIconSet m_icon;
	private GameObject m_ghost;
	private SellCardWindow m_window;

	public int Index { get; set; }

	public void Entry(SellCardWindow window)
	{
		m_window = window;
	}

	/// <summary>
	/// Rebuilds the display from CurrentInfo after removing any leftover ghost. This lets
	/// SetReceivableIconTrans change the info first and the icon catch up later.
	/// </summary>
	public void Refresh()
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}

		if (CurrentInfo == null)
		{
			InitializeAsEmpty();
		}
		else
		{
			Initialize(CurrentInfo);
		}
	}

	public void Initialize(EditCardInfo info)
	{
		CurrentInfo = info;

		if (m_icon == null)
		{
			m_icon = CreateIconSetS(new Vector3(0f, 0f, -1f), 1f);
			m_icon.transform.parent = transform;
			m_icon.transform.localScale = Vector3.one;
		}
		m_icon.InitializeAsSimple(CurrentInfo);
		m_icon.gameObject.SetActive(true);
	}

	public void InitializeAsEmpty()
	{
		CurrentInfo = null;
		if (m_icon != null)
		{
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if (CurrentInfo == null)
		{
			return;
		}

		EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo.id, m_window.Refresh);
	}

	private readonly float FORCE_DRAG_UNDER_Y = -30f;

	protected override void OnPressing(Vector3 pos)
	{
		if (IsInDragArea(pos))
		{
			ForceDrag(pos);
		}
	}

	bool IsInDragArea(Vector3 pos)
	{
		//指定の領域に入ればドラッグとみなし、以降はLongPressを発動しないようにする
		if ((pos - m_startPos).y < FORCE_DRAG_UNDER_Y) return true;
		return false;
	}

	protected override void OnDragRelese(Vector3 pos)
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}

		GameObject touched = TryRaycast(pos);
		// Releasing over this same cell restores the hidden icon; releasing anywhere else removes
		// the card through the window.
		if(touched == gameObject)
		{
			//自分から離した
			if(m_icon != null)
			{
				m_icon.gameObject.SetActive(true);
			}
		}
		else
		{
			m_window.OnRemove(this);
		}
	}

	/// <summary>
	/// An empty cell refuses the drag. Otherwise the window is notified first, then the ghost
	/// replaces the visible icon.
	/// </summary>
	protected override bool OnTryDragStart(Vector3 pos)
	{
		if (CurrentInfo == null)
		{
			return false;
		}

		m_window.OnDrag(this);
		CreateGhost();

		if(m_icon != null)
		{
			m_icon.gameObject.SetActive(false);
		}

		return true;
	}

	void CreateGhost()
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}

		EditCardIconSet ghostIcon = CreateIconSetS(new Vector3(0f, 0f, -40.0f), DRAGGING_ICON_SCALE);
		ghostIcon.InitializeAsSimple(CurrentInfo);
		ghostIcon.ShowSwipeGuide(true);
		ghostIcon.transform.parent = transform;

		m_ghost = ghostIcon.gameObject;
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return m_window.OnReceive(this, info);
	}

	GameObject m_transObj;
	System.Action m_onFinishTranslateIcon;

	public void StopTranslation()
	{
		OnFinishTranslate();
	}

	public void SetReceivableIconTrans(EditCardInfo info)
	{
		CurrentInfo = info;
		if (m_icon != null)
		{
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	public void IconTranslate(Transform to, System.Action onFinish)
	{
		m_onFinishTranslateIcon = onFinish;

		// Depth varies by Index so icons sliding from different cells do not share a z value. For
		// example, Index 2 gives -190.
		EditCardIconSet icon = CreateIconSetS(new Vector3(0f, 0f, -200.0f + this.Index * 5.0f), 1f);
		icon.InitializeAsSimple(CurrentInfo);
		icon.transform.parent = transform;
		m_transObj = icon.gameObject;

		iTween.MoveTo(m_transObj, iTween.Hash(
			"x", to.position.x,
			"y", to.position.y,
			"time", TRANSLATE_ANIMATION_TIME,
			"oncomplete", "OnFinishTranslate",
			"oncompletetarget", gameObject
			));
	}

	/// <summary>
	/// Reached both through iTween's oncomplete, by name, and through StopTranslation. It destroys
	/// the moving icon and runs the stored callback.
	/// </summary>
	void OnFinishTranslate()
	{
		if (m_transObj != null)
		{
			Destroy(m_transObj);
		}

		if (m_onFinishTranslateIcon != null)
		{
			m_onFinishTranslateIcon();
		}
	}
}
