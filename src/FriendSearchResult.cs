/*
 * Builds the scrolling list of friend rows from FriendManager's current FriendInfo when Open is
 * called. Each row slides in from the side with a staggered delay, and the swipe range is set from
 * the total row height. Row events are forwarded to the owner's callback as true or false, so the
 * owner can lock its own buttons, and SetButtonEnable passes an enable state down to every row.
 */
using UnityEngine;

public class FriendSearchResult : MonoBehaviour
{
	[SerializeField]
	GameObject swipe_target;

	/// <summary>
	/// Stays null until Open builds the list, which is why SetButtonEnable checks it.
	/// </summary>
	GameObject[] obj_list;

	//リストとかの表示用定数
	public float dbg_list_delay_offset = 0;
	public float list_default_y = 120;
	public float list_line_height = 5;
	public float swipe_max_y_offset = -400;
	public float dbg_list_time = 0.5f;
	public float dbg_list_delay = 0.075f;
	public float dbg_list_default_pos = 600;

	public delegate void OnEvent(bool flag);
	OnEvent onEvent;

	// Use this for initialization
	void Start()
	{
	}

	void BuildPage()
	{
		//情報の取得
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		// Running height of the rows placed so far; each row sits this far below list_default_y.
		float offset = 0;
		//リスト構築
		obj_list = new GameObject[info.data_list.Count];
		for (int index = 0; index < info.data_list.Count; ++index)
		{
			obj_list[index] = Instantiate(Resources.Load("Prefabs/Friend/FriendList")) as GameObject;

			obj_list[index].transform.parent = swipe_target.transform;

			//設定間隔
			obj_list[index].transform.localPosition = new Vector3(dbg_list_default_pos, list_default_y - offset, -1);

			iTween.MoveTo(obj_list[index], iTween.Hash(
				"x", 0
				, "islocal", true
				, "time", dbg_list_time
				, "delay", dbg_list_delay * index + dbg_list_delay_offset
				, "easetype", iTween.EaseType.easeOutQuart
				));

			//段差調整
			FriendList fl = obj_list[index].GetComponent<FriendList>();
			// For example, a row 100 high with the 5 gap moves the next row 105 lower.
			offset += fl.GetHeight();
			offset += list_line_height;

			FriendData f_data = (FriendData)info.data_list[index];

			// texture_array is read with the same index as data_list, so it is expected to hold at
			// least as many entries.
			fl.Setup(f_data, info.texture_array[index], false, false, false);

			fl.SetButtonType(FriendList.BUTTON_TYPE.FOLLOW, FriendList.BUTTON_STATE.ENABLE);


			fl.SetDelegate(OnEventON, OnEventOFF,
				OnEventON, OnEventOFF,
				OnEventON, OnEventOFF
				);
		}

		// For example, rows totalling 600 with the -400 offset allow 200 of scrolling; any total
		// under 400 gives 0, so no scrolling.
		EX2D_SwipeController.SetSwipeInfo(
			new EX2D_SwipeController.SwipeInfo
			{
				target = swipe_target,
				pos_max = new Vector2(0, Mathf.Max(0, offset + swipe_max_y_offset)),
			});
	}

	public void Open( OnEvent handle )
	{
		onEvent = handle;

		BuildPage();
	}

	void OnEventON()
	{
		if (onEvent != null)
		{
			onEvent( true );
		}
	}

	void OnEventOFF()
	{
		if (onEvent != null)
		{
			onEvent( false );
		}
	}



	// Update is called once per frame
	void Update()
	{
	}

	void OnBackButton(EX2D_Button button)
	{
		// The back press is ignored while the profile view is enabled.
		if (ProfileManager.isEnable()) return;

		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.SEARCH, false);
	}

	/// <summary>
	/// ボタンの無効化
	/// </summary>
	/// <param name="_isButtonEnable"></param>
	public void SetButtonEnable(bool _isButtonEnable)
	{
		if(obj_list == null) return;

		foreach (GameObject _list in obj_list)
		{
			_list.GetComponent<FriendList>().SetButtonEnable(_isButtonEnable);
		}
	}
}
