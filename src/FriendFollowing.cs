/*
 * Shows one page of the friends the player follows, with paging and a "cheer everyone" action.
 * BuildPage destroys the previous rows and reads the current page from FriendManager. It then
 * instantiates one sliding row per entry and sets the page counter, arrows, swipe limit and follow
 * count. The arrow and page-picker handlers call SearchFollowing for another page and rebuild on
 * success. The REQ state blocks further paging until the reply returns it to MAIN. The collective
 * cheer asks for confirmation, sends greetings to eligible friends and reports the result in a
 * dialog, while Update runs the friend tutorial talk once the screen fade ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendFollowing : MonoBehaviour {
	[SerializeField] private GameObject obj_page;
	[SerializeField] private SysFontText text_page;
	[SerializeField] private GameObject obj_arrow_l;
	[SerializeField] private GameObject obj_arrow_r;
	[SerializeField] private GameObject swipe_target;
	[SerializeField] private exSpriteFont text_following_num;
	[SerializeField] private GameObject obj_collective_cheer;
	[SerializeField] private exSpriteFont text_not_found;
	[SerializeField] private GameObject obj_back_button;
	/// <summary>
	/// Rows for the current page, with index i matching data_list[i] and texture_array[i];
	/// BuildPage replaces the whole array each time it runs.
	/// </summary>
	private GameObject[] obj_list = null;

	/// <summary>
	/// Y position of the first row; each later row sits lower by the previous rows' heights plus
	/// list_line_height.
	/// </summary>
	public float list_default_y = 120.0f;
	public float list_line_height = 5.0f;
	/// <summary>
	/// Added to the total content height to get the scroll limit, so content must be more than 400
	/// units tall before any scrolling is allowed.
	/// </summary>
	public float swipe_max_y_offset = -400.0f;

	/// <summary>
	/// These values drive the slide-in: row i starts at x = dbg_list_default_pos and tweens to x 0
	/// after a delay of dbg_list_delay * i + dbg_list_delay_offset, so row 3 starts at 0.075 * 3 +
	/// 0.25 = 0.475 s.
	/// </summary>
	public float dbg_list_time = 0.5f;
	public float dbg_list_delay = 0.075f;
	public float dbg_list_delay_offset = 0.25f;
	public float dbg_list_default_pos = 600.0f;

	/// <summary>
	/// MAIN accepts paging input, REQ means a page request is pending, TUTORIAL waits for the fade
	/// to end, and TUTORIAL_EXEC covers the running tutorial talk; page handlers only act in MAIN.
	/// </summary>
	private enum STATE {
		MAIN,
		REQ,
		TUTORIAL,
		TUTORIAL_EXEC,
	}
	private STATE state;

	// Use this for initialization
	void Start () {
		BuildPage();

		// The tutorial runs only at sub-step 2 of the FRIEND tutorial, and Update later advances
		// it to the next sub-step.
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 2) {
			state = STATE.TUTORIAL;
		}
	}

	/// <summary>
	/// Safe to call again after a page request, because it first destroys the old rows and then
	/// rebuilds everything from FriendManager's current FriendInfo.
	/// </summary>
	private void BuildPage() {
		//リストを解放
		for(int i = 0;obj_list != null && i < obj_list.Length ; ++i) {
			Destroy(obj_list[i]);
			obj_list[i] = null;
		}

		FriendManager.FriendInfo friend_info_ = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();

		//リストが無い場合の警告文を有効無効
		text_not_found.gameObject.SetActive(friend_info_.data_list.Count <= 0);

		//全員に応援を送るボタンを有効無効
		obj_collective_cheer.SetActive(friend_info_.data_list.Count > 0);
		// With no entries, only the not-found text is shown, and the cheer button and page counter
		// are hidden.
		obj_page.SetActive(friend_info_.data_list.Count > 0);

		//ページ
		text_page.Text = friend_info_.page_now.ToString() + "/" + friend_info_.page_max.ToString();

		//矢印を有効無効
		obj_arrow_l.SetActive(friend_info_.page_now > 1);
		// Pages are 1-based: the left arrow appears above page 1 and the right arrow below
		// page_max, so on page 1 of 1 neither shows.
		obj_arrow_r.SetActive(friend_info_.page_now < friend_info_.page_max);

		float pos = 0;

		//リスト作成
		obj_list = new GameObject[friend_info_.data_list.Count];
		for(int i = 0 ; i < friend_info_.data_list.Count ; ++i) {
			obj_list[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendList"));
			obj_list[i].transform.parent = swipe_target.transform;
			obj_list[i].transform.localPosition = new Vector3(dbg_list_default_pos, (list_default_y) - pos, -1);
			iTween.MoveTo(obj_list[i], iTween.Hash(
				"x" , 0,
				"islocal" , true,
				"time" , dbg_list_time,
				"delay" , dbg_list_delay * i + dbg_list_delay_offset,
				"easetype" , iTween.EaseType.easeOutQuart
			));

			FriendList friend_list = obj_list[i].GetComponent<FriendList>();
			// pos grows by each row's height plus the gap, so it places the next row below this
			// one and ends as the total content height.
			pos += friend_list.GetHeight();
			pos += list_line_height;

			FriendData data = (FriendData)friend_info_.data_list[i];
			// The third argument is true only for a mutual follow, where the player follows the
			// friend and the friend follows back.
			friend_list.Setup(data, friend_info_.texture_array[i], data.isFollowing && data.isFollower, false);
			// A friend whose greetingFlag is set has already been cheered, so their button starts
			// disabled.
			friend_list.SetButtonType(FriendList.BUTTON_TYPE.CHEER, data.greetingFlag ? FriendList.BUTTON_STATE.DISABLE : FriendList.BUTTON_STATE.ENABLE );
		}

		//スワイプエリアの座標を(0,0)に設定
		Vector3 swipe_pos = swipe_target.transform.localPosition;
		// Scroll resets to the top, since the new page's content replaces the old.
		swipe_pos.y = 0;
		swipe_target.transform.localPosition = swipe_pos;
		// Scroll limit is total height plus the negative offset, clamped at 0; five rows of height
		// 100 give pos 525 and a limit of 125, while three rows give 315 − 400 → 0, so no
		// scrolling.
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo() {
			target = swipe_target ,
			pos_max = new Vector2(0 , Math.Max(0 , pos + swipe_max_y_offset))
		});

		//所持ポイント
		FriendTotalNumData total_data = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
		text_following_num.text = string.Format("{0}/{1}" , total_data.followNum , total_data.followMaxNum);
		text_following_num.Commit();
	}

	// Update is called once per frame
	void Update () {
		switch(state) {
		case STATE.TUTORIAL:
			//フェード待ち
			if(!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) {
				// The state changes at once so the talk is opened only once, not on every frame
				// after the fade.
				state = STATE.TUTORIAL_EXEC;

				GameObject obj_talk = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
				obj_talk.transform.parent = transform;
				obj_talk.transform.localPosition = new Vector3(0 , 0 , -410);
				// When the talk closes, tutorial progress moves to the next sub-step; once saved,
				// a finger points at the back button and paging is unlocked by returning to MAIN.
				EL_Singleton<TalkManager>.GetInstance().Open("friend_following" , gameObject , ()=>{
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND , EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub()+1 , ()=>{
						GameObject obj_finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
						obj_finger.transform.parent = obj_back_button.transform;
						obj_finger.transform.localPosition = new Vector3(0 , 0 , -280);
						obj_finger.GetComponent<Finger>().Setup(Finger.TYPE.UP , true);

						state = STATE.MAIN;
					} , true);
				} , true);
			}
			break;
		}
	}

	private void OnBackButton(EX2D_Button button) {
		// Input is ignored while ProfileManager.isEnable() is true.
		if(ProfileManager.isEnable() == true){return;}
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU);	//フレンドのメインページへ
	}

	private void OnPressedCollectiveCheer(EX2D_Button button) {
		if(ProfileManager.isEnable() == true){return;}
		// The dialog is instantiated first and then configured through DialogManager; its close
		// result goes to OnCollectiveCheerConfComplete.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO , null , GameString.GetString("FRIEND_ALL_CHEER_CONF"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnCollectiveCheerConfComplete);
	}

	/// <summary>
	/// Only a YES result does anything; any other answer closes the dialog with no request.
	/// </summary>
	private void OnCollectiveCheerConfComplete(int _result){
		switch(_result){
		case DialogManager.RESULT_YES:
			//フレンドのデータを取得
			FriendManager.FriendInfo friend_info_ =  EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();

			//フレンドリスト作成
			List<int> add_user_list = new List<int>();
			// Collects friends on this page who have not been greeted yet and are not banned.
			for(int i = 0 ; i < friend_info_.data_list.Count ; ++i) {
				FriendData data = (FriendData)friend_info_.data_list[i];
				if(data.greetingFlag == true){continue;}	//既に送った
				if(data.isBAN()){continue;}					//禁止状態

				add_user_list.Add(data.userId);
			}

			if(add_user_list.Count > 0){
				NetworkRequestManager.GetInstance().requestSendGreeting(add_user_list.ToArray() , OnSendGreetingComplete);
				Debug.Log("requestSendGreeting");

				//全員灰色にする
				for(int i = 0 ; i < obj_list.Length ; ++i) {
					// Every row on the page is marked as sent locally right after the request is
					// issued, before its reply arrives.
					obj_list[i].GetComponent<FriendList>().SetButtonState(FriendList.BUTTON_STATE.DISABLE);	//送信済みに

					// obj_list and data_list share indices, as set up by BuildPage.
					FriendData data = (FriendData)friend_info_.data_list[i];
					data.greetingFlag = true;
				}
			}else{
				//リストが空なのでエラー
				OnSendGreetingComplete(-1 , 0);
			}
		break;
		}
	}

	private void OnSendGreetingComplete(int _result , int _pointTotal){
		Debug.Log("OnSendGreetingComplete" + _result);
		state = STATE.MAIN;

		// Failure is a negative result or zero points; on success the point total is formatted
		// into the message and a sound plays.
		if(_result < 0 || _pointTotal <= 0) {	//失敗
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK , null , GameString.GetString("FRIEND_CHEER_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}else{	//成功
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK , null , string.Format(GameString.GetString("FRIEND_ALL_CHEER_SUCCESS") , _pointTotal)) ;
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GreetingAll, -1); 
		}
	}

	private void OnPressedArrowL() {
		if(state != STATE.MAIN){return;}
		// REQ blocks further arrow or picker input until the callback sets MAIN again.
		state = STATE.REQ;

		//リクエスト
		EL_Singleton<FriendManager>.GetInstance().SearchFollowing(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now-1,
			delegate(int result) {
				//結果が不正だった場合
				state = STATE.MAIN;
				if(result < 0) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
				}else{
					BuildPage();

				}
		} );
	}
	private void OnPressedArrowR() {
		if(state != STATE.MAIN){return;}
		state = STATE.REQ;

		//リクエスト
		EL_Singleton<FriendManager>.GetInstance().SearchFollowing(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now+1,
			delegate(int result) {
				//結果が不正だった場合
				state = STATE.MAIN;
				if(result < 0) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
				}else{
					BuildPage();
				}
		} );
	}
	private void OnPressedChange() {
		// Opens the page picker for the range 1 to page_max, starting at the current page.
		if(state != STATE.MAIN){return;}
		//ページチェンジ
		BootChangePage(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now, 1, EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max,delegate(int _no) {
			// REQ is set only after the player confirms a page different from the current one.
			state = STATE.REQ;

			EL_Singleton<FriendManager>.GetInstance().SearchFollowing(_no,
				delegate(int result) {
					state = STATE.MAIN;
					//結果が不正だった場合
					if(result < 0) {
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
					}else{
						BuildPage();
					}
			} );
		});
	}


	void BootChangePage(int now , int min , int max , System.Action<int> _onOK){
		PageChangeDialog page_change_dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		page_change_dialog.transform.parent = transform;
		page_change_dialog.transform.localPosition = new Vector3(0 , 0 , -430);
		page_change_dialog.transform.localScale = Vector3.one;


		//初期化パラメータ作成
		PageChangeDialog.InitData init_data = new PageChangeDialog.InitData();
		init_data.curPage = now;
		// Digit count of the last page, e.g. page_max 120 gives 3.
		init_data.figureMax = max.ToString().Length;
		init_data.pageMax = max;
		init_data.pageMin = min;
		init_data.isAutoClose = true;

		//初期化（表示)
		EX2D_SwipeController.SetEnable(false , gameObject);
		page_change_dialog.Initialize(init_data, (_result , _num)=>{
			EX2D_SwipeController.SetEnable(true , gameObject);

			//決定
			if(_result == PageChangeDialog.Result.Ok && _num != now) {
				if(_onOK != null){
					_onOK(_num);
					_onOK = null;
				}
			}
		});
	}
}
