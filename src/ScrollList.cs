/*
 * Shows items whose positions come from a fixed top y and row height. Setup destroys the old items
 * and collapses the list and bar to zero height. Subclasses then fill m_scrollObjList, place each
 * item with FixScrollItemPosition and call SetupSwipeRange, which creates the swipe controller.
 * Until that call, Update, OnTouch and OnSwipe leave the swipe alone. OpenList and CloseList only
 * tween the vertical scale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical list that scrolls with swipes: the items sit under the swipe root, drawn by the
/// list's own camera. A TouchCollision over the list sends OnTouch and OnSwipe here; a tap is
/// passed to the EX2D_Button of the item under it. The swipe inertia is QuestListManager's.
/// </summary>
public class ScrollList : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_scrollListRoot;
	[SerializeField]
	protected ScrollBarCtrl m_scrollBarRoot;

	[SerializeField]
	private GameObject m_swipeRoot;
	[SerializeField]
	private Camera m_scrollListCamera;

	// 項目の並び: 先頭の y、間隔、スクロールせずに見える数
	[SerializeField]
	private float m_itemTopY = -43.75f;
	[SerializeField]
	private float m_itemHeight = 87.5f;
	[SerializeField]
	private int m_visibleItemNum = 5;

	protected List<ScrollListItem> m_scrollObjList = new List<ScrollListItem>();

	/// <summary>
	/// This stays null until SetupSwipeRange runs. Setup does not reset it, so an old controller
	/// keeps running until SetupSwipeRange is called again.
	/// </summary>
	private QuestListManager.QuestListCtrl m_swipeListCtrl;

	public void Initialize()
	{
		m_scrollBarRoot.Initialize();
	}

	public void Setup()
	{
		foreach (ScrollListItem item in m_scrollObjList)
		{
			GameObject.Destroy(item.gameObject);
		}
		m_scrollObjList.Clear();

		// OpenList で伸ばすため縦を 0 にしておく
		m_scrollListRoot.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		m_scrollBarRoot.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		Vector3 pos = m_swipeRoot.transform.localPosition;
		m_swipeRoot.transform.localPosition = new Vector3(pos.x, 0.0f, pos.z);
	}

	void Update()
	{
		if (m_swipeListCtrl != null)
		{
			m_swipeListCtrl.Update();
			// The bar's knob follows the controller's swipe range every frame.
			m_scrollBarRoot.SetKnob(m_swipeListCtrl.GetSwipeRange());
		}
	}

	public void OpenList(float time)
	{
		iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void CloseList(float time)
	{
		iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
	}

	// index 番目の位置に置く
	protected void FixScrollItemPosition(GameObject item, int index)
	{
		item.transform.parent = m_swipeRoot.transform;
		// Items step down from the top; index 2 gives y = -43.75 - 87.5 * 2 = -218.75.
		item.transform.localPosition = new Vector3(0.0f, m_itemTopY - m_itemHeight * index, -1.0f);
		item.transform.localScale = Vector3.one;
	}

	// 見える数を超えた分だけスクロールでき、そのときだけバーを出す
	protected void SetupSwipeRange()
	{
		int overNum = m_scrollObjList.Count - m_visibleItemNum;
		// For example, 8 items with 5 visible give overNum 3 and swipeMax 3 * 87.5 + 43.75 =
		// 306.25. With 5 items or fewer it is 0 and the bar is hidden.
		float swipeMax = (overNum > 0) ? overNum * m_itemHeight + m_itemHeight / 2.0f : 0.0f;

		m_swipeListCtrl = new QuestListManager.QuestListCtrl(m_swipeRoot, 0.0f, swipeMax);
		m_scrollBarRoot.gameObject.SetActive(overNum > 0);
	}

	// スクロールした量
	protected float GetScrolledLength()
	{
		return m_swipeRoot.transform.localPosition.y;
	}

	private void OnTouch(TouchCollision.TouchParam param)
	{
		// タップ位置を当たり判定の中で正規化し、一覧カメラのビューポート座標にする
		Vector3 center = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f);
		// A tap 25 units right of the collider's centre on a 100-wide collider gives viewport x
		// 0.75. The list camera then casts a ray at that point to find the item.
		Vector3 viewportPos = new Vector3((param.pos.x - center.x) / param.hitColl.width + 0.5f,
			(param.pos.y - center.y) / param.hitColl.height + 0.5f,
			m_scrollListCamera.transform.position.z - m_scrollListCamera.near);

		RaycastHit hit;
		if (Physics.Raycast(m_scrollListCamera.ViewportPointToRay(viewportPos), out hit, 1000.0f))
		{
			EX2D_Button button = hit.collider.gameObject.GetComponent<EX2D_Button>();
			if (button != null)
			{
				// 動きをストップ
				if (m_swipeListCtrl != null)
				{
					m_swipeListCtrl.speed = 0.0f;
					m_swipeListCtrl.state = QuestListManager.QuestListCtrl.State.IDLE;
				}
				button.InvokeCallBack();
			}
		}
	}

	private void OnSwipe(TouchCollision.MoveParam param)
	{
		if (m_swipeListCtrl != null)
		{
			// Each swipe event sets the speed to that move's y delta, and the controller carries
			// it on from there.
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = QuestListManager.QuestListCtrl.State.SWIPE;
		}
	}
}
