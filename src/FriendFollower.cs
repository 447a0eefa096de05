/*
 * Builds and shows one page of follower entries from FriendManager's current friend info, laying
 * them out in a swipeable column that slides in from the right. The arrow buttons and a
 * page-number dialog request another page through FriendManager.SearchFollower. A result of zero
 * or more rebuilds the page, and a negative result shows a network error dialog. The state field
 * lets only one request run at a time. It also runs a one-time tutorial talk after the master fade
 * ends, when the tutorial is at step 3 of FRIEND.
 */
using System;
using UnityEngine;

/// <summary>
/// フレンドフォロワーシーン.
/// </summary>
public class FriendFollower : MonoBehaviour
{
	/// <summary>
	/// 動作状態.
	/// </summary>
	enum STATE
	{
		MAIN,		// メイン.
		REQ,		// 通信中.
		TUTORIAL,
		/// <summary>
		/// Set while the tutorial talk is open; Update has no case for it, and the page handlers
		/// ignore input until the talk callback restores MAIN.
		/// </summary>
		TUTORIAL_EXEC,
	}

	[SerializeField] private GameObject obj_page;
	[SerializeField] private SysFontText text_page;
	[SerializeField] private GameObject obj_arrow_l;
	[SerializeField] private GameObject obj_arrow_r;
	[SerializeField] private GameObject swipe_target;
	[SerializeField] private exSpriteFont text_follower_num;
	[SerializeField] private exSpriteFont text_not_found;
	[SerializeField] private GameObject obj_back_button;

	/// <summary>
	/// One instantiated entry per item on the current page; each BuildPage destroys these and
	/// rebuilds the array.
	/// </summary>
	private GameObject[] obj_list = null;

	private STATE state = STATE.MAIN;

	//初期リストの開始Yは180
	public float list_default_y = 180.0f;
	//リスト感のオフセットYは5
	public float list_line_height = 5.0f;
	//ビューポートからYがオフセット400
	public float swipe_max_y_offset = -400.0f;
	//リストのY軸スライド時間
	public float dbg_list_time = 0.5f;
	//リストごとのディレイタイム
	public float dbg_list_delay = 0.075f;
	//リストの表示ディレイ時間
	public float dbg_list_delay_offset = 0.25f;
	//リストの初期Xは600
	public float dbg_list_default_pos = 600.0f;

	/// <summary>
	/// 開始.
	/// </summary>
	void Start()
	{
		// Uses whatever friend info FriendManager already holds; no request is made here.
		BuildPage();
		

		// The talk is started by Update, not here, so it can wait for the fader.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() ==
		    Consts.TUTORIAL_ID.FRIEND
		    && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() ==
		    3) {
			state = STATE.TUTORIAL;
		}
	}
	
	/// <summary>
	/// ページ作成.
	/// </summary>
	private void BuildPage()
	{
		// 削除.
		if (obj_list != null) {
			// Removes the previous page's entries before the new ones are created.
			for (int i = 0; i < obj_list.Length; i++) {
				Destroy(obj_list[i]);
				obj_list[i] = null;
			}	
		}

		// ページ数.
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();

		// 表示状態を設定.
		Utils.DeactivateChildren(text_not_found.gameObject, info.data_list.Count <= 0);
		// The page indicator is active only when the page has at least one entry.
		obj_page.SetActive(info.data_list.Count > 0);

		text_page.Text = info.page_now.ToString() + "/" + info.page_max.ToString();
		// With page 1 of 3, the left-arrow condition is false and the right one true; on page 3 of
		// 3 it is the reverse.
		Utils.DeactivateChildren(obj_arrow_l, info.page_now > 1);
		Utils.DeactivateChildren(obj_arrow_r, info.page_now < info.page_max);

		// 表示データ分作る.
		obj_list = new GameObject[info.data_list.Count];
		// Running offset down the column: item i sits at list_default_y - position. With heights
		// of 100 and a gap of 5, items land at y 180, 75 and -30.
		float position = 0.0f;
		for (int i = 0; i < info.data_list.Count; i++) {
			// プレハブから作成.
			obj_list[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendList"));
			// フレンドシーンに移動.
			obj_list[i].transform.parent = swipe_target.transform;

			// 座標合わせ.
			obj_list[i].transform.localPosition = new Vector3(
				dbg_list_default_pos, 
				list_default_y - position, 
				-1f);

			// 演出を追加.
			iTween.MoveTo(obj_list[i], iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", dbg_list_time,
				"delay", dbg_list_delay * i + dbg_list_delay_offset,
				"easetype", iTween.EaseType.easeOutQuart));

			// ディレイ後、演出される.
			FriendList list = obj_list[i].GetComponent<FriendList>();
			// Each item's height plus the line gap is added after it is placed, so the offset only
			// affects the items after it.
			position += list.GetHeight();
			position += list_line_height;

			// 情報を流し込み.
			FriendData data = ((FriendData)info.data_list[i]);
			// The third argument is true only for mutual follows; the follow button is disabled
			// when the player already follows this user.
			list.Setup(data, info.texture_array[i], data.isFollowing && data.isFollower, false, false);
            // フォロー状態に合わせたボタン.
			list.SetButtonType(FriendList.BUTTON_TYPE.FOLLOW, data.isFollowing ? FriendList.BUTTON_STATE.DISABLE : FriendList.BUTTON_STATE.ENABLE);
		}

		// y:0にしてからセットする.
		Vector3 sp = swipe_target.transform.localPosition;
		// The swipe target returns to the top before the new range is set. The max swipe is
		// position + swipe_max_y_offset, floored at 0. A 1050 column gives 650, and a 300 column
		// gives 0, so it cannot scroll.
		sp.y = 0;
		swipe_target.transform.localPosition = sp;

		// スワイプ情報を更新.
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo {
			target = swipe_target,
			pos_max = new Vector2(0,Math.Max(0, position + swipe_max_y_offset))
		});

		// Shown as "followerNum/followerMaxNum", for example "12/50".
		FriendTotalNumData tipsData = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
		text_follower_num.text = string.Format("{0}/{1}", tipsData.followerNum, tipsData.followerMaxNum);
		text_follower_num.Commit();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		switch (state) {
		case STATE.TUTORIAL:
			// Retried each frame until the master fader stops.
			if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) {
				break;
			}
			// Changed before the talk is created, so later frames do not open a second one.
			state = STATE.TUTORIAL_EXEC;

			GameObject _talk =
				(GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			_talk.transform.parent = transform;
			_talk.transform.localPosition = new Vector3(0, 0, -410);
			
			EL_Singleton<TalkManager>.GetInstance().Open(
				"friend_follower",
				gameObject,
				delegate() {
					// After the talk closes, tutorial progress moves to CARD_EVOL_OPEN step 0.
					// MAIN is restored only in that progress callback.
					EL_Singleton<PlayersStatus>.GetInstance ().SetTutorialProgress (Consts.TUTORIAL_ID.CARD_EVOL_OPEN,0, delegate {
						state = STATE.MAIN;
					}, true);
				}, true, null);
			break;
		}
	}
	
	/// <summary>
	/// 戻るボタン.
	/// </summary>
	void OnBackButton(EX2D_Button button)
	{
		// The back button does nothing while ProfileManager reports it is enabled.
		if (ProfileManager.isEnable ()) {
			return;
		}

		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU, false);
	}

	/// <summary>
	/// 左ページへ.
	/// </summary>
	void OnPressedArrowL()
	{
		if (state != STATE.MAIN) {
			return;
		}
		// REQ blocks the other page handlers until the search callback runs.
		state = STATE.REQ;
		EL_Singleton<FriendManager>.GetInstance().SearchFollower(
			EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now - 1,
			delegate(int result) {
				// MAIN is restored before either branch, so the user can try again after an error.
				state = STATE.MAIN;
				
				// 失敗
				if (result < 0) {
					// The negative result is passed to the network error dialog.
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
				} else {
					// 成功
					BuildPage();
				}
			});
	}

	/// <summary>
	/// 右ページへ.
	/// </summary>
	void OnPressedArrowR()
	{
		if (state != STATE.MAIN) {
			return;
		}
		state = STATE.REQ;
		EL_Singleton<FriendManager>.GetInstance().SearchFollower(
			EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + 1,
			delegate(int result) {
				state = STATE.MAIN;
				
				// 失敗
				if (result < 0) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
				} else {
					// 成功
					BuildPage();
				}
			});
	}

	/// <summary>
	/// ページ数ボタン.
	/// </summary>
	void OnPressedChange()
	{
		if (state != STATE.MAIN) {
			return;
		}

		// The dialog starts at the current page with a range from 1 to page_max. The search runs
		// only when a different page is chosen.
		BootChangePage(
			EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now,
			1,
			EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max,
			(_no) => {
				// REQ is set only after a page is picked; while the dialog is open, the state
				// stays MAIN.
				state = STATE.REQ;
				EL_Singleton<FriendManager>.GetInstance().SearchFollower(_no, delegate(int result) {
					state = STATE.MAIN;
					
					// 失敗
					if (result < 0) {
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
					} else {
						// 成功
						BuildPage();
					}
				});
	        });
	}
	/// <summary>
	/// Opens a page-number dialog under this object and calls _onOK with the chosen page only when
	/// it is confirmed and differs from now.
	/// </summary>
	private void BootChangePage(int now, int min, int max, Action<int> _onOK)
	{
		PageChangeDialog _pageDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		_pageDialog.transform.parent = transform;
		_pageDialog.transform.localPosition = new Vector3(0, 0, -430);
		_pageDialog.transform.localScale = Vector3.one;
		
		PageChangeDialog.InitData _initData = new PageChangeDialog.InitData();
		_initData.curPage = now;
		// The number of digits in max: 12 gives 2.
		_initData.figureMax = max.ToString().Length;
		_initData.pageMax = max;
		_initData.pageMin = min;
		_initData.isAutoClose = true;
		
		// Swiping is off while the dialog is open and is turned back on in its result callback,
		// whatever the result.
		EX2D_SwipeController.SetEnable (false, gameObject);
		_pageDialog.Initialize(_initData, (PageChangeDialog.Result _result, int _num) => {
			EX2D_SwipeController.SetEnable (true, gameObject);
			if (_result == PageChangeDialog.Result.Ok) {
				// _onOK is cleared after its first call, so a repeated result cannot start a
				// second search.
				if (_num != now) {
					if (_onOK != null) {
						_onOK(_num);
						_onOK = null;
					}
				}
			}
		});
	}
}
