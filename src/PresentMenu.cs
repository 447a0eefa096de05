/*
 * Shows one page of a present inbox as a swipeable list and lets the player accept one present or
 * every present on the page. A two-value state blocks taps, page moves and the page dialog while a
 * server request is running; the completion paths that stay on this screen set it back to MAIN.
 * Accept results are sorted into success or one of four error kinds, the page list is fetched
 * again, a dialog is shown where needed, and BuildPage recreates the rows, page label, arrows and
 * scroll limits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PresentMenu : MonoBehaviour {
	public enum STATE {
		MAIN,
		REQ
	}
	
	public enum TYPE {
		NORMAL,
		COLLECTIVE
	}
	
	/// <summary>
	/// Passed to DialogManager as the dialog kind for the network-error dialog and for the
	/// card-error dialog, whose close result 1 switches to the card scene.
	/// </summary>
	private const int ERROR_CARD = 2;
	private const int ERROR_CRYSTAL = 3;
	
	/// <summary>
	/// MAIN accepts input; REQ is set while a present or page request runs and makes every handler
	/// that checks it return early.
	/// </summary>
	private STATE state;
	/// <summary>
	/// One-based page index, shown in the page label and sent with each list request.
	/// </summary>
	private int page_now = 1;
	
	[SerializeField] private GameObject obj_page;
	[SerializeField] private SysFontText text_page;
	[SerializeField] private GameObject obj_arrow_l;
	[SerializeField] private GameObject obj_arrow_r;
	[SerializeField] private GameObject obj_arrow_top;
	[SerializeField] private GameObject obj_arrow_end;
	[SerializeField] private GameObject swipe_target;
	[SerializeField] private GameObject obj_collective_button;
	[SerializeField] private GameObject obj_not_found;
	
	private GameObject[] obj_list;
	
	/// <summary>
	/// Rows start at list_default_y and step down by each row's height plus list_line_height;
	/// swipe_max_y_offset is added to the total height to get the furthest scroll position, clamped
	/// at zero.
	/// </summary>
	public float list_default_y = 120f;
	public float list_line_height = 5.0f;
	public float swipe_max_y_offset = -340.0f;
	
	/// <summary>
	/// Records whether the pending accept was one row or the whole page; it picks the success
	/// dialog and decides whether BuildPage keeps the scroll position.
	/// </summary>
	TYPE type;
	
	ArrayList presentAcceptList;
	/// <summary>
	/// Ids sent in the last accept request, kept so the network-error retry resends the same set.
	/// </summary>
	int[] present_array;
	
	/// <summary>
	/// Copies of the manager's textures owned by this menu, destroyed on every rebuild and when the
	/// menu is destroyed.
	/// </summary>
	List<Texture2D> present_texture;
	
	void OnDestroy() {
		Utils.DestroyTexture(ref present_texture);
	}
	
	void Start () {
		BuildPage();
	}
	
	/// <summary>
	/// Rebuilds from GameManager's current page data, so a list request has to finish first. Old
	/// rows and texture copies are destroyed, then rows are stacked downward and their heights
	/// summed to size the scroll range. Row i takes present_texture[i], so the texture list needs
	/// at least as many entries as the present list.
	/// </summary>
	void BuildPage(bool isPageButton=false) {
		if(obj_list!=null) {
			for(int i=0;i<obj_list.Length;i++) {
				Destroy(obj_list[i]);
				obj_list[i] = null;
			}
		}
		
		ArrayList list = EL_Singleton<GameManager>.GetInstance().GetPresentList();
		int max = EL_Singleton<GameManager>.GetInstance().GetPresentPageMax();
		List<Texture2D> texture_list = EL_Singleton<GameManager>.GetInstance().GetPresentTexture();
		
		Utils.DestroyTexture(ref present_texture);
		present_texture = new List<Texture2D>();
		foreach(Texture2D t in texture_list) {
			present_texture.Add((Texture2D)Instantiate(t));
		}
		
		obj_list = new GameObject[list.Count];
		
		float _height = 0.0f;
		for(int i=0;i<list.Count;i++) {
			obj_list[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentList"));
			obj_list[i].transform.parent = swipe_target.gameObject.transform;
			obj_list[i].transform.localPosition = new Vector3(0,list_default_y-_height,-1);
			
			obj_list[i].GetComponent<PresentList>().Setup(i,(PresentData)list[i],present_texture[i],OnPressedList);
			
			// Example: two rows of height 100 with a line height of 5 give _height 210; with the
			// default offset of -340 the limit is max(0, -130) = 0, so a short list cannot scroll.
			_height += obj_list[i].GetComponent<PresentList>().GetHeight();
			_height += list_line_height;
		}
		
		
		// The collective button, page label and not-found notice depend only on whether this page
		// has any rows.
		obj_collective_button.SetActive(list.Count>0);
		obj_not_found.SetActive(list.Count<=0);
		obj_page.SetActive(list.Count>0);
		
		text_page.Text = page_now.ToString()+"/"+max.ToString();
		
		// Step and jump arrows hide at the ends: on page 1 of 3 only right and end show, on page 3
		// of 3 only left and top.
		obj_arrow_l.SetActive(page_now>1);
		obj_arrow_r.SetActive(page_now<max);
		
		obj_arrow_top.SetActive(page_now>1);
		obj_arrow_end.SetActive(page_now<max);
		
		Vector3 _pos = swipe_target.transform.localPosition;
		
		// After a single accept, and on the first build, the scroll is kept unless it now lies
		// past the shorter list's end, where it is pulled back to the new limit; page changes and
		// collective accepts start at the top.
		if(!isPageButton && type == TYPE.NORMAL) {
			if(_pos.y>_height+swipe_max_y_offset) {
				_pos.y = Math.Max(0,_height+swipe_max_y_offset);
			}
		}
		else {
			_pos.y = 0;
		}
			
		swipe_target.transform.localPosition = _pos;
		
		// Registers the scroll range with the shared swipe controller; only the y limit varies.
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo {
			target = swipe_target,
			pos_max = new Vector2(0,Math.Max(0,_height+swipe_max_y_offset))
		});
		
		EX2D_SwipeController.SetEnable(true,gameObject);
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Row tap: sends an accept request for that one present, ignored while another request is
	/// pending.
	/// </summary>
	void OnPressedList(int id,PresentData data) {
		if(state != STATE.MAIN) return;
		
		type = TYPE.NORMAL;
		state = STATE.REQ;
		
		present_array = new []{data.id};
		NetworkRequestManager.GetInstance().requestPresentAccept(AbstractNetworkAction.userId,present_array,OnPresentAcceptComplete);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
	}
	
	/// <summary>
	/// Accept-all button: gathers the id of every present in the current page list into
	/// present_array, and returns without a request when that list is null or empty.
	/// </summary>
	void OnPressedCollective(EX2D_Button button) {
		if(state != STATE.MAIN) return;
		
		ArrayList list = EL_Singleton<GameManager>.GetInstance().GetPresentList();
		if(list == null || list.Count<=0) {
			return;
		}
		
		ArrayList tempList = new ArrayList();
		int c = 0;
		
		for(int i=0;i<list.Count;i++) {
			PresentData data = (PresentData)list[i];
			tempList.Add(data.id);
			if(data.type == 4) c++;
		}
		
		if(tempList.Count<=0) {
			return;
		}
		
		present_array = new int[tempList.Count];
		for(int i=0;i<present_array.Length;i++) {
			present_array[i] = (int)tempList[i];
		}
		
		type = TYPE.COLLECTIVE;
		state = STATE.REQ;
		NetworkRequestManager.GetInstance().requestPresentAccept(AbstractNetworkAction.userId,present_array,OnPresentAcceptComplete);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
	}
	
	/// <summary>
	/// A negative result means the request failed: the network-error dialog moves to the fatal
	/// scene on code 0 or otherwise retries with the same ids, leaving the state at REQ meanwhile.
	/// </summary>
	void OnPresentAcceptComplete(int result,ArrayList _presentAcceptList) {
		if(result < 0) {
			Debug.LogError("Fatal error:"+result);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(ERROR_CARD,result,(int errorCode) => {
				if(errorCode == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else {
					NetworkRequestManager.GetInstance().requestPresentAccept(AbstractNetworkAction.userId,present_array,OnPresentAcceptComplete);
				}
			});
			return;
		}
		
		presentAcceptList = _presentAcceptList;
		
		// Only status 1 counts as accepted.
		int count = 0;
		for(int i=0;i<presentAcceptList.Count;i++) {
			PresentAcceptData data = (PresentAcceptData)presentAcceptList[i];
			if(data.status != 1) continue;
			count++;
		}
		
		// The order of checks matters: a lone present with status 2 or 3 gets its own message
		// before the general checks; after that, zero accepted is ERROR_ALL and some but not all
		// is ERROR_MULTI. E.g. 5 sent with 3 at status 1 gives count 3 and ERROR_MULTI.
		AcceptComplete(count,
			presentAcceptList.Count==1&&((PresentAcceptData)presentAcceptList[0]).status==2? RESULT.ERROR_CARD :
			presentAcceptList.Count==1&&((PresentAcceptData)presentAcceptList[0]).status==3? RESULT.ERROR_CRYSTAL :
			count<=0? RESULT.ERROR_ALL :
			count!=presentAcceptList.Count? RESULT.ERROR_MULTI :
			RESULT.SUCCESS
		);
	}
	
	private enum RESULT {
		SUCCESS,
		ERROR_CRYSTAL,
		ERROR_CARD,
		ERROR_MULTI,
		ERROR_ALL
	}
	
	void AcceptComplete(int _accept_num,RESULT result) {
		// Predicts the remaining count at ten per page, to step back when the last page empties.
		// E.g. 11 presents minus 1 accepted leaves 10, so new_page_max is 9/10+1 = 1 and page 2
		// becomes 1. With 0 left, -1/10 truncates to 0, giving 1.
		int new_num = EL_Singleton<GameManager>.GetInstance().GetPresentNum() - _accept_num;
		int new_page_max = ((new_num-1)/10+1);
		
		if(new_page_max < page_now) {
			page_now = new_page_max;
		}
		
		// Dialogs appear only after the refreshed page list arrives, and every route except the
		// change to the card scene ends in OnPresentGetComplete to unlock input and rebuild.
		EL_Singleton<GameManager>.GetInstance().requestPresentList(page_now,() => {
			switch(result) {
				// ERROR_CARD
				case RESULT.ERROR_CARD:
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
					// Each error dialog is created from the prefab first, then configured through
					// DialogManager and set to destroy itself on close.
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(ERROR_CARD,null,GameString.GetString("PRESENT_ERROR_CARD"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
						// Close result 1 leaves for the card scene; any other result returns to
						// this list.
						if(_result == 1) {
							EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
						}
						else {
							OnPresentGetComplete();
						}
					});
					break;
				// ERROR_CRYSTAL
				case RESULT.ERROR_CRYSTAL:
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,null,GameString.GetString("PRESENT_ERROR_CRYSTAL"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
						OnPresentGetComplete();
					});
					break;
				// ERROR_MULTI
				case RESULT.ERROR_MULTI:
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,null,string.Format(GameString.GetString("PRESENT_ERROR_MULTI"),_accept_num));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
						OnPresentGetComplete();
					});
					break;
				// ERROR_ALL
				case RESULT.ERROR_ALL:
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,null,GameString.GetString("PRESENT_ERROR_ALL"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
						OnPresentGetComplete();
					});
					break;
				default:
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good);
					// A single successful accept skips the dialog and rebuilds at once; a
					// collective one reports the accepted count.
					if(type == TYPE.COLLECTIVE) {
						Instantiate(Resources.Load("Prefabs/System/Dialog"));
						EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,null,string.Format(GameString.GetString("PRESENT_GET"),_accept_num));
						EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
						EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
							OnPresentGetComplete();
						});
					}
					else {
						OnPresentGetComplete();
					}
					break;
			}
		});
	}
	
	void OnPresentGetComplete() {
		state = STATE.MAIN;
		BuildPage();
	}
	
	void OnPressedArrowTop(EX2D_Button button) {
		PageMove(1);
	}
	
	void OnPressedArrowEnd(EX2D_Button button) {
		PageMove(EL_Singleton<GameManager>.GetInstance().GetPresentPageMax());
	}
	
	void OnPressedArrowL(EX2D_Button button) {
		PageMove(page_now-1);
	}
	
	void OnPressedArrowR(EX2D_Button button) {
		PageMove(page_now+1);
	}
	
	/// <summary>
	/// Sets the page before requesting it and rebuilds with isPageButton set, so the list scrolls
	/// to the top. There is no range check here; the arrow buttons are shown only when the
	/// neighbouring page exists.
	/// </summary>
	void PageMove(int nextPage) {
		if(state!=STATE.MAIN) return;
		
		state = STATE.REQ;
		page_now = nextPage;
		
		EL_Singleton<GameManager>.GetInstance().requestPresentList(page_now,() => {
			state = STATE.MAIN;
			BuildPage(true);
		});
	}
	
	void OnPressedPageChangeDialog(EX2D_Button btn) {
		if(state != STATE.MAIN) return;
		BootPageChangeDialog();
	}
	
	/// <summary>
	/// figureMax is the digit count of the page max, e.g. 3 for 120 pages. Swiping is turned off
	/// while the dialog is open and back on in its callback; choosing the current page does
	/// nothing.
	/// </summary>
	void BootPageChangeDialog() {
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"));
		PageChangeDialog pageChangeDialog = obj.GetComponent<PageChangeDialog>();
		pageChangeDialog.transform.parent = transform;
		pageChangeDialog.transform.localPosition = new Vector3(0f,0f,-430f);
		pageChangeDialog.transform.localScale = Vector3.one;
		
		PageChangeDialog.InitData init_data = new PageChangeDialog.InitData();
		init_data.curPage = page_now;
		init_data.figureMax = EL_Singleton<GameManager>.GetInstance().GetPresentPageMax().ToString().Length;
		init_data.pageMax = EL_Singleton<GameManager>.GetInstance().GetPresentPageMax();
		init_data.pageMin = 1;
		init_data.isAutoClose = true;
		
		EX2D_SwipeController.SetEnable(false,gameObject);
		pageChangeDialog.Initialize(init_data,(PageChangeDialog.Result _result,int _num) => {
			EX2D_SwipeController.SetEnable(true,gameObject);
			if(_result == PageChangeDialog.Result.Ok && _num != page_now) {
				PageMove(_num);
			}
		});
	}
}
