/*
 * Turns raw press, move, out and release events into a tap-or-drag gesture for a card cell, and
 * passes each phase to a virtual hook that subclasses override. A press records the start point
 * and, unless drag is locked, starts a timer coroutine. Holding past TimeToDrag without leaving
 * the cell turns the press into a drag, which OnTryDragStart can refuse. A release stops the timer
 * and goes to the drag-release hook or, for a plain press, to a raycast that decides whether the
 * finger ended on this cell. The class also loads and parents the small and large icon-set
 * prefabs.
 */
using UnityEngine;
using System.Collections;

public class CardCellBase : MonoBehaviour {

	private readonly string ICON_SET_S = "Prefabs/EditCard/Common/EditCardIconSet";
	private readonly string ICON_SET_L = "Prefabs/EditCard/Common/EditCardIconSetLarge";
	private const float TIME_TO_DRAG = 0.4f;

	public static readonly float DRAGGING_ICON_SCALE = 1.2f;
	public static readonly float TRANSLATE_ANIMATION_TIME = 0.4f;

	public bool IsIgnoreDrag { get; protected set; }
	public bool IsDragging { get; private set; }

	public bool IsEmpty {
		get { return CurrentInfo == null; }
	}

	private float m_dragTime;
	
	/// <summary>
	/// Null means the cell holds no card; IsEmpty reads exactly this.
	/// </summary>
	public EditCardInfo CurrentInfo { get; protected set; }
	protected Vector3 m_startPos;
	private Vector3 m_currentPos;
	private bool m_didOut;

	public void LockDrag(bool enable) {
		this.IsIgnoreDrag = enable;
	}

	protected virtual float TimeToDrag() {
		return TIME_TO_DRAG;
	}

	/// <summary>
	/// Resets the per-press state before any hook runs, so IsDragging and the first-out flag never
	/// carry over from the previous press.
	/// </summary>
	private void OnPressButton(Vector3 pos) {
		this.m_dragTime = Time.time;
		this.IsDragging = false;
		this.m_didOut = false;
		this.m_startPos = pos;
		this.m_currentPos = pos;

		OnPressStart(pos);
		
		if(!this.IsIgnoreDrag) {
			// Started by name so that the string-based StopCoroutine calls in the release handler
			// and ForceDrag can cancel it.
			StartCoroutine("CheckDrag");
		}
	}

	private void OnMoveButton(Vector3 pos) {
		m_currentPos = pos;
		if(this.IsDragging) {
			OnDragging(pos);
		} else {
			OnPressing(pos);
		}
	}

	/// <summary>
	/// OnFirstOut fires once per press because m_didOut is reset only in OnPressButton; setting the
	/// flag also stops CheckDrag from promoting the press to a drag.
	/// </summary>
	private void OnOutButton(Vector3 pos) {
		if(!this.m_didOut) {
			OnFirstOut(pos);
			this.m_didOut = true;
		}
		OnOuting(pos);
	}

	private void OnReleaseButton(Vector3 pos) {
		// Stopping the timer first means a release before the hold threshold can never turn into a
		// drag afterwards.
		StopCoroutine("CheckDrag");

		if(this.IsDragging) {
			OnDragRelese(pos);
		} else {
			// A plain press counts as a tap only if the ray from the release point hits this
			// cell's own object; any other hit, or no hit, goes to OnPressReleaseOut.
			GameObject obj = TryRaycast(pos);
			if(obj != null && obj == this.gameObject) {
				OnPressRelease(pos);
			} else {
				OnPressReleaseOut(pos);
			}
		}
	}

	private void DragStart(Vector3 pos) {
		if(IsIgnoreDrag) return;

		// A subclass can refuse the drag by returning false, which leaves the gesture a plain
		// press.
		this.IsDragging = OnTryDragStart(pos);
	}

	/// <summary>
	/// The time threshold is checked before the out flag, so a pointer that leaves on the same
	/// frame the time runs out still starts a drag.
	/// </summary>
	private IEnumerator CheckDrag() {
		float t = 0f;
		while(true) {
			yield return null;
			t += Time.deltaTime;
			if(t > TimeToDrag()) break;
			if(this.m_didOut) yield break;
		}
		// The drag starts from the press point, not from the current pointer position.
		DragStart(this.m_startPos);
	}

	protected virtual void OnPressStart(Vector3 pos) {}
	protected virtual void OnPressing(Vector3 pos) {}
	protected virtual void OnPressRelease(Vector3 pos) {}
	protected virtual void OnPressReleaseOut(Vector3 pos) {}
	protected virtual bool OnTryDragStart(Vector3 pos) {
		return true;
	}
	protected virtual void OnDragging(Vector3 pos) {}
	protected virtual void OnDragRelese(Vector3 pos) {}
	protected virtual void OnFirstOut(Vector3 pos) {}
	protected virtual void OnOuting(Vector3 pos) {}

	/// <summary>
	/// Skips the hold timer and tries to start a drag at once; does nothing if a drag is already
	/// running.
	/// </summary>
	protected void ForceDrag(Vector3 dragStartPos) {
		if(IsDragging) return;

		StopCoroutine("CheckDrag");
		DragStart(dragStartPos);
	}

	/// <summary>
	/// Casts along +Z from the given point and returns the object of the first transform hit, or
	/// null when nothing is hit.
	/// </summary>
	protected GameObject TryRaycast(Vector3 rayOrigin) {

		RaycastHit hit = new RaycastHit();

		if(Physics.Raycast(rayOrigin, Vector3.forward, out hit)) {
			return hit.transform.gameObject;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Returns null both when nothing is hit and when the hit object has no T.
	/// </summary>
	protected T TryRaycast<T>(Vector3 rayOrigin) where T : Component {
		GameObject obj = TryRaycast(rayOrigin);
		if(obj == null) return null;
		return obj.GetComponent<T>();
	}

	/// <summary>
	/// Base cells accept nothing; subclasses override this to take a dropped card and report
	/// success.
	/// </summary>
	public virtual bool TryReceive(EditCardInfo info) {
		return false;
	}

	/// <summary>
	/// Loads the prefab from Resources, parents it under this cell and places it at this cell's
	/// world position plus the offset; only X and Y are scaled, while Z stays 1.
	/// </summary>
	protected EditCardIconSet CreateIconSetS(Vector3 positionOffset, float scaleRate = 1) {
		GameObject obj = GameObject.Instantiate(Resources.Load(ICON_SET_S)) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.position = this.gameObject.transform.position + positionOffset;
		obj.transform.localScale = new Vector3(scaleRate, scaleRate, 1.0f);
		EditCardIconSet iconSetS = obj.GetComponent<EditCardIconSet>();
		
		return iconSetS;
	}
	
	/// <summary>
	/// Same steps as CreateIconSetS, but with the large prefab and component.
	/// </summary>
	protected EditCardIconSetLarge CreateIconSetL(Vector3 positionOffset, float scaleRate = 1) {
		GameObject obj = GameObject.Instantiate(Resources.Load(ICON_SET_L)) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.position = this.gameObject.transform.position + positionOffset;
		obj.transform.localScale = new Vector3(scaleRate, scaleRate, 1.0f);
		EditCardIconSetLarge iconSetS = obj.GetComponent<EditCardIconSetLarge>();
		
		return iconSetS;
	}
}
