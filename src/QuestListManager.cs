/*
 * Builds and animates a vertically scrolling list of guild event quest rows, and handles taps and
 * swipes on it. Setup clears old rows and collapses the list, SetDungeonData or SetQuestData then
 * creates one prefab row per entry and sizes the scroll range, and OpenList tweens the list open.
 * Each frame, Update moves the rows through the nested QuestListCtrl and syncs the scroll bar
 * knob. Select, cancel and hide animations store a one-shot callback, which iTween later invokes
 * through the private Complete handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class QuestListManager : MonoBehaviour {

	// ---------------- field

	[SerializeField]
	private GameObject m_questListRoot;
	[SerializeField]
	private ScrollBarCtrl m_scrollBarRoot;

	[SerializeField]
	private GameObject m_swipeRoot;
	[SerializeField]
	private Camera m_questListCamera;

	/// <summary>
	/// Recreated by SetupSwipeRange each time rows are added, so it always holds the range for the
	/// current row count.
	/// </summary>
	private QuestListManager.QuestListCtrl m_swipeListCtrl;

	private float m_swipeMove;
	private float m_swipeMin;
	private float m_swipeMax;

	private List<UnityEngine.GameObject> m_questObjList = new List<UnityEngine.GameObject>();

	/// <summary>
	/// Set when a row is tapped so swipes are ignored, and cleared only in CancelQuestComplete.
	/// </summary>
	private bool m_swipeBlock;
	private bool m_pressEnable;
	private float m_questSelectPosY = 0.0f;

	/// <summary>
	/// One-shot callbacks: each is stored before its tween starts and cleared after it is invoked.
	/// </summary>
	System.Action m_questSelectComplete = null;
	System.Action m_questCancelComplete = null;
	System.Action m_questHideComplete = null;

	// ---------------- public method

	static readonly float BASE_POS_Y = 203.75f;

	static readonly float LIST_LEFT = -1000.0f;
	static readonly float LIST_RIGHT = 0.0f;

	static readonly float LIST_BASE_Y = -43.75f;
	/// <summary>
	/// Row i sits at y = LIST_BASE_Y - LIST_HEIGHT * i, so row 2 is at -43.75 - 175 = -218.75.
	/// </summary>
	static readonly float LIST_HEIGHT = 87.5f;

	static readonly float LIST_TOP = 110.0f;
	static readonly float LIST_BOTTOM = -440.0f;

	static readonly float SELECTED_POS_Y = -66.0f;

	public void Initialize() {
		m_questListRoot.transform.localPosition += new Vector3( 0.0f, BASE_POS_Y, 0.0f );
		m_scrollBarRoot.Initialize( new Vector3( 0.0f, 0.0f, -1.0f ), new Vector3( 0.0f, -388.0f, -1.0f ) );

		// Any extra UI camera size beyond 400 shifts and shrinks the list camera viewport. For
		// example, a size of 450 gives add_y 50, which raises the rect by 50 * 0.4 / 375 ≈ 0.053
		// and cuts its height by 50 * 0.5 / 375 ≈ 0.067.
		float add_y = ( EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize - 400.0f );

		m_questListCamera.orthographicSize = 230.0f;
		m_questListCamera.rect = new Rect( m_questListCamera.rect.x,
			m_questListCamera.rect.y + add_y * 0.4f / 375.0f,
			m_questListCamera.rect.width,
			m_questListCamera.rect.height - add_y * 0.5f / 375.0f );
	}

	public void Setup() {

		// Clearing the block and enabling presses lets a fresh list take input again after an
		// earlier select.
		m_swipeMove = 0.0f;
		m_swipeBlock = false;
		m_pressEnable = true;

		// clear
		if (( m_questObjList != null )) {
			foreach ( var elem in m_questObjList ) {
				GameObject.Destroy( elem );
			}
			m_questObjList.Clear();
		}

		// A y scale of 0 hides the list and bar until OpenList tweens them back to 1.
		this.m_questListRoot.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		this.m_scrollBarRoot.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		// Returns the list to the top scroll position, which matches the swipe minimum of 0.
		m_swipeRoot.transform.localPosition = new Vector3( m_swipeRoot.transform.localPosition.x,
			0.0f,
			m_swipeRoot.transform.localPosition.z );

	}

	void Update() {

		if (( m_swipeListCtrl != null )) {
			m_swipeListCtrl.Update();
			// GetSwipeRange gives the scroll fraction, from 0 at the top to 1 at the bottom.
			m_scrollBarRoot.SetKnob( m_swipeListCtrl.GetSwipeRange() );
		}

	}

	public void SetDungeonData( System.Collections.Generic.List<DungeonData> list, GuildEventQuestList.OnCloseCompleteDelegate onPressedAction ) {

		for ( int i = 0; i < list.Count; i++ ) {
			// create
			var obj = GameObject.Instantiate( Resources.Load( "Prefabs/Guild/GuildEventQuestList" ) ) as GameObject;
			obj.transform.parent = m_swipeRoot.transform;
			obj.transform.localPosition = new Vector3( LIST_RIGHT, LIST_BASE_Y - LIST_HEIGHT * i, -1.0f );
			obj.transform.localScale = Vector3.one;
			var script = obj.GetComponent<GuildEventQuestList>();
			script.Open( i, list[i], onPressedAction );

			m_questObjList.Add( obj );
		}

		// Must run after the rows are added, because the swipe range is taken from
		// m_questObjList.Count.
		this.SetupSwipeRange();
	}

	public void SetQuestData( System.Collections.ArrayList list, GuildEventQuestList.OnCloseCompleteDelegate onPressedAction ) {

		for ( int i = 0; i < list.Count; i++ ) {

			// create
			var obj = GameObject.Instantiate( Resources.Load( "Prefabs/Guild/GuildEventQuestList" ) ) as GameObject;
			obj.transform.parent = m_swipeRoot.transform;
			obj.transform.localPosition = new Vector3( LIST_RIGHT, LIST_BASE_Y - LIST_HEIGHT * i, -1.0f );
			obj.transform.localScale = Vector3.one;
			var script = obj.GetComponent<GuildEventQuestList>();
			// Each ArrayList element is cast to QuestData, so an element of any other type throws
			// here.
			script.Open( i, (QuestData)list[i], onPressedAction );

			m_questObjList.Add( obj );

		}

		// set
		this.SetupSwipeRange();
	}



	public void OpenList( float time ) {
		iTween.ScaleTo( m_questListRoot, iTween.Hash( "y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad ) );
		iTween.ScaleTo( m_scrollBarRoot.gameObject, iTween.Hash( "y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad ) );
	}

	public void CloseList( float time ) {
		iTween.ScaleTo( m_questListRoot, iTween.Hash( "y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad ) );
		iTween.ScaleTo( m_scrollBarRoot.gameObject, iTween.Hash( "y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad ) );
	}

	// クエスト表示
	public void ShowList( float time, int index = -1 ) {

		// The row at index is skipped, so its own tween can bring it back.
		for ( int i = 0; i < m_questObjList.Count; i++ ) {

			// 対象のものは除く.
			if (( i == index )) {
				continue;
			}

			// Each row slides back to x 0 over a fixed 0.3 seconds.
			iTween.MoveTo( m_questObjList[i], iTween.Hash( "x", 0.0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad ) );
		}

	}

	// クエスト非表示
	private void HideList( float time, int index ) {

		for ( int i = 0; i < m_questObjList.Count; i++ ) {

			if (( i == index )) {
				// Only the selected row's tween has an oncomplete, so SelectQuestComplete runs
				// once rather than once per row.
				iTween.MoveAdd( m_questObjList[i], iTween.Hash( "x", -500.0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "SelectQuestComplete", "oncompletetarget", this.gameObject ) );
			} else {
				iTween.MoveAdd( m_questObjList[i], iTween.Hash( "x", 500.0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad ) );
			}

		}
	}

	public void SetAllButton( bool isEnable ) {
		m_pressEnable = isEnable;
	}

	// 選択進行
	public void SelectQuest( System.Action _complete, int index ) {

		// The callback is stored before HideList starts, so the completion handler can find it.
		m_questSelectComplete = _complete;

		m_questSelectPosY = m_questObjList[index].transform.localPosition.y;

		HideList( 0.3f, index );

		// The bar stays hidden until CancelQuestComplete restores it.
		m_scrollBarRoot.gameObject.SetActive( false );
	}

	// キャンセル進行
	public void CancelQuest( System.Action _complete, int index ) {
		m_questCancelComplete = _complete;

		// Returns the row to its original slot's y, and its completion runs CancelQuestComplete.
		iTween.MoveTo( m_questObjList[index], iTween.Hash( "y", LIST_BASE_Y - LIST_HEIGHT * index, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "CancelQuestComplete", "oncompletetarget", this.gameObject ) );

		ShowList( 0.3f, index );
	}

	// 選択中のクエストを表示
	public void ShowSelectedQuest( int index ) {

		float selectQuestY = SELECTED_POS_Y;

		// The row jumps to x -600 at SELECTED_POS_Y, then slides right into view over 0.2 seconds.
		this.m_questObjList[index].transform.localPosition = new Vector3( -600.0f, selectQuestY, -1.0f );
		iTween.MoveTo( m_questObjList[index], iTween.Hash( "x", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear ) );

	}

	// 選択中のクエストを非表示
	public void HideSelectedQuest( int index, System.Action callback ) {

		m_questHideComplete = callback;

		// The index is passed as oncompleteparams, so FixQuestPosition knows which row to reset.
		iTween.MoveAdd( m_questObjList[index], iTween.Hash( "x", -500.0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "FixQuestPosition", "oncompleteparams", index, "oncompletetarget", this.gameObject ) );
	}


	private void FixQuestPosition( int index ) {
		// Leaves the row off screen at x -500, back in its own list slot, ready for ShowList to
		// slide it to x 0.
		m_questObjList[index].transform.localPosition = new Vector3( -500.0f, LIST_BASE_Y - LIST_HEIGHT * index, -1.0f );

		if (( m_questHideComplete != null )) {
			m_questHideComplete();
		}
		// Cleared after the call, so a later hide without a callback does not invoke this one
		// again.
		m_questHideComplete = null;
	}

	public void ForceShowSelectedQuest( int index ) {
		this.m_questObjList[index].SetActive( true );
	}

	public void ForceHideSelectedQuest( int index ) {
		this.m_questObjList[index].SetActive( false );
	}

	// --------------------------------
	// Completeハンドラ
	// --------------------------------
	private void SelectQuestComplete() {
		if (( m_questSelectComplete != null )) {
			m_questSelectComplete();
			m_questSelectComplete = null;
		}
	}

	private void CancelQuestComplete() {
		// Shows the bar again only when more than five rows exist, the same rule SetupSwipeRange
		// uses.
		m_scrollBarRoot.gameObject.SetActive( m_questObjList.Count > 5 );

		if (( m_questCancelComplete != null )) {
			m_questCancelComplete();
			m_questCancelComplete = null;
		}

		// Clearing the block here, after the cancel animation, lets swipes work again.
		m_swipeBlock = false;
	}

	// --------- private method


	private GameObject CreateQuestObject( int no ) {
		// create
		var obj = GameObject.Instantiate( Resources.Load( "Prefabs/Guild/GuildEventQuestList" ) ) as GameObject;
		obj.transform.parent = m_swipeRoot.transform;
		// Rows are placed as in the data setters, but the GuildEventQuestList component is not
		// opened.
		obj.transform.localPosition = new Vector3( LIST_RIGHT, LIST_BASE_Y - LIST_HEIGHT * no, -1.0f );
		obj.transform.localScale = Vector3.one;

		return obj;
	}

	private void SetupSwipeRange() {
		int questNum = m_questObjList.Count;

		m_swipeMin = 0.0f;
		// Five rows fit without scrolling. With 8 rows the maximum is 3 * 87.5 + 43.75 = 306.25,
		// and with five or fewer it is 0, so the list cannot move.
		m_swipeMax = (( ( questNum - 5 ) > 0 ) ? ( questNum - 5 ) * LIST_HEIGHT + (float)LIST_HEIGHT / 2.0f : 0.0f );

		m_swipeListCtrl = new QuestListCtrl( m_swipeRoot, m_swipeMin, m_swipeMax );

		// バーの設定 動くかどうか
		m_scrollBarRoot.gameObject.SetActive( questNum > 5 );
	}

	#region Callback

	private void OnTouch( TouchCollision.TouchParam param ) {

		if (!m_pressEnable) {
			return;
		}

		Vector3 tapScreenPos = param.pos;
		// The collider rect's center is the hit position plus the rect's offset, and min and max
		// lie half its width and height from that center.
		Vector3 rectCenterPos = param.hitCollPos + new Vector3( param.hitColl.x, param.hitColl.y, 0.0f );
		Vector3 rectMinPos = (param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f)) - new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
		Vector3 rectMaxPos = (param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f)) + new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
		Vector2 rectVtxSize = new Vector2( rectMaxPos.x - rectMinPos.x, rectMaxPos.y - rectMinPos.y );

		// タッチしたスクリーン座標の正規化
		Vector2 normPos = new Vector2( ( tapScreenPos.x - rectCenterPos.x ) / ( rectVtxSize.x / 2.0f ), ( tapScreenPos.y - rectCenterPos.y ) / ( rectVtxSize.y / 2.0f ) );
		normPos = ( normPos + new Vector2( 1.0f, 1.0f ) ) / 2.0f;

		tapScreenPos.x = normPos.x;
		tapScreenPos.y = normPos.y;
		tapScreenPos.z = m_questListCamera.transform.position.z - m_questListCamera.near;

		// 正規化されたタッチ座標からRayを生成
		Ray ray = m_questListCamera.ViewportPointToRay( tapScreenPos );

		// Rayが当たった場合
		RaycastHit hit;
		if (Physics.Raycast( ray, out hit, 1000.0f )) {
			// The hit collider's parent must carry GuildEventQuestList, or the tap is ignored.
			GuildEventQuestList colider_guildQuestList = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();
			if (( colider_guildQuestList != null )) {
				Debug.Log( "Hit Object Index : " + colider_guildQuestList.GetIndex() + ", hit screenPos : " + tapScreenPos + ", hits : " + hit.point );

				// 動きをストップ
				m_swipeBlock = true;
				// Zeroing the speed and forcing IDLE stops any scroll still in motion before the
				// row handles the press.
				m_swipeListCtrl.speed = 0.0f;
				m_swipeListCtrl.state = QuestListCtrl.State.IDLE;

				colider_guildQuestList.OnPressedBG( null );

				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
			}

		} else {
			Debug.Log( "Not Hit... hit screenPos : " + tapScreenPos );
		}

	}

	private void OnSwipe( TouchCollision.MoveParam param ) {

		if (( m_swipeListCtrl != null ) && !m_swipeBlock) {
			// The sign of the vertical move becomes the scroll direction and its magnitude becomes
			// the starting speed.
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = QuestListCtrl.State.SWIPE;

			Debug.Log( "Set Speed : " + m_swipeListCtrl.speed + ", Move : " + param.curMove );
		}
	}

	#endregion

	// ------------------- 内部クラス

	public class QuestListCtrl {

		public State state {
			get {
				return m_state;
			}
			set {
				m_state = value;
			}
		}

		// スワイプの速度
		public float speed {
			set {
				// The speed keeps only the magnitude, while m_dist keeps the direction as -1 or
				// +1.
				m_speed = UnityEngine.Mathf.Abs( value );
				m_dist = ( value < 0.0f ) ? -1.0f : 1.0f; ;
			}
			get {
				return m_speed;
			}
		}

		// ------ private field

		private State m_state = State.IDLE;

		// ------ private field
		GameObject m_swipeRoot;

		float m_swipeMin;
		float m_swipeMax;

		float m_swipeMove;

		float m_speed;
		float m_dist;
		/// <summary>
		/// The speed drops by this amount every frame during a swipe.
		/// </summary>
		float m_brake = 1.0f;

		// ------- public 


		public QuestListCtrl( GameObject swipeRoot, float min, float max ) {

			m_swipeMin = min;
			m_swipeMax = max;
			m_swipeRoot = swipeRoot;
		}

		public void Update() {

			switch (m_state) {
				case State.IDLE:
					break;
				// Only the SWIPE state moves the list, so IDLE leaves the root where it is.
				case State.SWIPE:
					UpdateSwipe();
					break;
				default:
					break;
			}
		}

		public float GetSwipeRange() {

			if (( m_swipeMax == m_swipeMin )) {
				return 0.0f;
			}

			// Because the minimum is 0, this is the fraction scrolled: y 153.125 with a maximum of
			// 306.25 gives 0.5.
			return m_swipeRoot.transform.localPosition.y / ( m_swipeMax - m_swipeMin );
		}

		// スワイプ中
		private void UpdateSwipe() {

			if (( m_swipeRoot != null )) {
				Vector3 localPos = m_swipeRoot.transform.localPosition;

				// The current speed is captured as this frame's step before the brake lowers it. A
				// speed of 3 moves 3, 2, 1 and then 0 over four frames, then goes IDLE.
				m_swipeMove = m_speed;

				m_speed = m_speed - m_brake;

				float posY = localPos.y + ( m_swipeMove * m_dist );
				// The y is clamped to the swipe range, so the list never scrolls past the first or
				// last rows.
				posY = Mathf.Max( m_swipeMin, Mathf.Min( posY, m_swipeMax ) );

				m_swipeRoot.transform.localPosition = new Vector3( localPos.x, posY, localPos.z );

				if (( m_swipeMove < 0.001f )) {
					m_swipeMove = 0.0f;

					m_state = State.IDLE;

				}

				Debug.Log( "Swipe Speed : " + m_swipeMove * m_dist );

			}
		}

		public enum State {
			IDLE,
			SWIPE,

			MAX,
		}

	}
}
