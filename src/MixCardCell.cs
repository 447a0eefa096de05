/*
 * A slot in the mix window that shows a base or material card as a small or large icon, chosen by
 * the size given to Entry. A press opens the card's status view and refreshes the window
 * afterwards. Pulling down far enough forces a drag, which tells the window, spawns a ghost with a
 * swipe guide and hides the slot's own icon. Dropping back on the slot shows the icon again, while
 * a drop anywhere else asks the window to remove the card. Cards dropped onto this slot are
 * accepted or refused by the window, and IconTranslate animates a temporary icon to another
 * transform.
 */
using System;
using UnityEngine;

public class MixCardCell : CardCellBase
{
	public enum Size
	{
		SMALL,
		LARGE
	}

	/// <summary>
	/// A pressing move with y below -30 relative to m_startPos forces a drag; start y 100 and
	/// current y 60 gives -40, which qualifies.
	/// </summary>
	private readonly float FORCE_DRAG_UNDER_Y = -30f;

	private GameObject m_iconObj;

	private GameObject m_ghost;

	private MixCardWindow m_window;

	private MixCardCell.Size m_size;

	private int m_index;

	private Action m_onFinishTranslateIcon;

	private GameObject m_transObj;

	public void Entry(MixCardWindow window, MixCardCell.Size size, int index)
	{
		this.m_window = window;
		this.m_size = size;
		this.m_index = index;
	}

	public void Refresh()
	{
		if (this.CurrentInfo == null)
		{
			this.InitializeAsEmpty();
		}
		else
		{
			this.Initialize(this.CurrentInfo);
		}
	}

	public void Initialize(EditCardInfo info)
	{
		this.CurrentInfo = info;
		if (this.CurrentInfo == null)
		{
			this.InitializeAsEmpty();
			return;
		}
		if (this.m_size == MixCardCell.Size.SMALL)
		{
			// The icon is built once, of the kind matching m_size at that moment, and reused by
			// later calls.
			if (this.m_iconObj == null)
			{
				EditCardIconSet editCardIconSet = base.CreateIconSetS(new Vector3(0f, 0f, -1f), 1f);
				editCardIconSet.transform.parent = base.transform;
				editCardIconSet.transform.localScale = Vector3.one;
				this.m_iconObj = editCardIconSet.gameObject;
			}
			this.m_iconObj.GetComponent<EditCardIconSet>().InitializeAsSimple(this.CurrentInfo);
		}
		else if (this.m_size == MixCardCell.Size.LARGE)
		{
			if (this.m_iconObj == null)
			{
				EditCardIconSetLarge editCardIconSetLarge = base.CreateIconSetL(new Vector3(0f, 0f, -1f), 1f);
				editCardIconSetLarge.transform.parent = base.transform;
				editCardIconSetLarge.transform.localScale = Vector3.one;
				this.m_iconObj = editCardIconSetLarge.gameObject;
			}
			this.m_iconObj.GetComponent<EditCardIconSetLarge>().Initialize(this.CurrentInfo);
		}
		this.m_iconObj.SetActive(true);
	}

	public void InitializeAsEmpty()
	{
		this.CurrentInfo = null;
		if (this.m_iconObj != null)
		{
			UnityEngine.Object.Destroy(this.m_iconObj);
			this.m_iconObj = null;
		}
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if (this.CurrentInfo == null)
		{
			return;
		}
		EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(this.CurrentInfo.id, new Action(this.m_window.Refresh));
	}

	protected override void OnPressing(Vector3 pos)
	{
		if (this.IsInDragArea(pos))
		{
			base.ForceDrag(pos);
		}
	}

	private bool IsInDragArea(Vector3 pos)
	{
		return (pos - this.m_startPos).y < this.FORCE_DRAG_UNDER_Y;
	}

	protected override void OnDragRelese(Vector3 pos)
	{
		if (this.m_ghost != null)
		{
			UnityEngine.Object.Destroy(this.m_ghost);
			this.m_ghost = null;
		}
		GameObject x = base.TryRaycast(pos);
		// Only a drop whose raycast hits this cell's own object keeps the card; any other result
		// removes it through the window.
		if (x == base.gameObject)
		{
			if (this.m_iconObj != null)
			{
				this.m_iconObj.SetActive(true);
			}
		}
		else
		{
			this.m_window.OnRemove(this);
		}
	}

	protected override bool OnTryDragStart(Vector3 pos)
	{
		if (this.CurrentInfo == null)
		{
			return false;
		}
		this.m_window.OnDrag(this);
		if (this.m_size == MixCardCell.Size.SMALL)
		{
			EditCardIconSet editCardIconSet = base.CreateIconSetS(new Vector3(0f, 0f, -40f), CardCellBase.DRAGGING_ICON_SCALE);
			editCardIconSet.InitializeAsSimple(this.CurrentInfo);
			editCardIconSet.ShowSwipeGuide(true);
			this.m_ghost = editCardIconSet.gameObject;
		}
		else if (this.m_size == MixCardCell.Size.LARGE)
		{
			EditCardIconSetLarge editCardIconSetLarge = base.CreateIconSetL(new Vector3(0f, 0f, -40f), CardCellBase.DRAGGING_ICON_SCALE);
			editCardIconSetLarge.InitializeHideStatus(this.CurrentInfo);
			editCardIconSetLarge.ShowSwipeGuide(true);
			this.m_ghost = editCardIconSetLarge.gameObject;
		}
		if (this.m_iconObj != null)
		{
			this.m_iconObj.SetActive(false);
		}
		return true;
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return this.m_window.OnReceive(this, info);
	}

	public void StopTranslation()
	{
		this.OnFinishTranslate();
	}

	public void SetReceivableIconTrans(EditCardInfo info)
	{
		// Sets the card but removes the icon, so the slot shows nothing until Initialize or
		// Refresh rebuilds it; IconTranslate draws its moving icon from this card.
		this.CurrentInfo = info;
		if (this.m_iconObj != null)
		{
			UnityEngine.Object.Destroy(this.m_iconObj.gameObject);
			this.m_iconObj = null;
		}
	}

	public void IconTranslate(Transform to, Action onFinish, float zIndex)
	{
		this.m_onFinishTranslateIcon = onFinish;
		// Each index adds 5 to z, so with zIndex -50 the slot at index 2 places its icon at -40.
		EditCardIconSet editCardIconSet = base.CreateIconSetS(new Vector3(0f, 0f, zIndex + (float)this.m_index * 5f), 1f);
		editCardIconSet.InitializeAsSimple(this.CurrentInfo);
		editCardIconSet.transform.parent = base.transform;
		this.m_transObj = editCardIconSet.gameObject;
		// iTween calls OnFinishTranslate by name on this cell's object when the move ends;
		// StopTranslation runs the same step directly.
		iTween.MoveTo(this.m_transObj, iTween.Hash(new object[]
		{
			"x",
			to.position.x,
			"y",
			to.position.y,
			"time",
			CardCellBase.TRANSLATE_ANIMATION_TIME,
			"oncomplete",
			"OnFinishTranslate",
			"oncompletetarget",
			base.gameObject
		}));
	}

	private void OnFinishTranslate()
	{
		if (this.m_transObj != null)
		{
			UnityEngine.Object.Destroy(this.m_transObj);
		}
		if (this.m_onFinishTranslateIcon != null)
		{
			this.m_onFinishTranslateIcon.Invoke();
		}
	}
}
