/*
 * Runs a queued series of world-map area events with a dedicated camera. Start builds one area
 * object per area under BG, spawns the event camera, and begins event 0. For each event,
 * StartEvent zooms and moves the camera onto that event's area. The zoom-in callback then plays
 * either a new-area animation followed by a dialog, or a dialog followed by a cleared animation,
 * and both paths end in OnEvantComplete. That method advances current_event_index or, after the
 * last event, zooms back out and calls the completion delegate. SetEventDataList must be called
 * before Start runs, with at least one entry, because Start indexes the list at once.
 */
using UnityEngine;
using System.Collections;

public class WorldEvent : MonoBehaviour
{
	/// <summary>
	/// Fraction of the camera's default orthographic size to zoom to; a default of 5 with 0.5 gives
	/// 2.5, a closer view.
	/// </summary>
	public float camera_zoom_rate = 0.5f;
	public float camera_zoom_in_time = 2.0f;
	public float camera_zoom_out_time = 1.0f;
	public float camera_move_time = 1.0f;
	public float camera_move_delay = 0.5f;

	/// <summary>
	/// A state of NEW takes the new-area path; any other value takes the cleared path. area_index
	/// indexes both GameManager's area list and area_obj.
	/// </summary>
	public class EventData
	{
		public Consts.PROGRESS state;
		public int area_index;
	}
	/// <summary>
	/// Holds EventData items. It is read by index from every callback, so it must not change while
	/// a sequence runs.
	/// </summary>
	private ArrayList				event_data_list = null;
	private int						current_event_index = 0;

	public void SetEventDataList(ArrayList list)
	{
		event_data_list = list;
	}

	[SerializeField]
	GameObject						BG;

	private GameObject				event_camera = null;

	private GameObject[] area_obj = null;

	void Start()
	{
		// BGM変更
		SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
		soundMan.Play(SoundManager.BGM.Main);

		ArrayList area_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
		area_obj = new GameObject[area_list.Count];
		for(int i = 0; i < area_list.Count; i++)
		{
			AreaData area_data = (AreaData)area_list[i];
			area_obj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldArea"));
			area_obj[i].transform.parent = BG.transform;
			// The null callback gives these areas no press handler, unlike the world menu.
			area_obj[i].GetComponent<WorldArea>().SetInfo(i, area_data, null);
			area_obj[i].GetComponent<WorldArea>().SetLayer(15);	// WorldCameraの2D-Cullingingになっているレイヤーと同じものにしておく
			area_obj[i].GetComponent<WorldArea>().UpdateParts(Consts.PROGRESS.LOCKED);
		}

		event_camera = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldEventCamera"));
		// zoom_default is the prefab's own size and is the exit target. zoom_param tracks the
		// current size so each new tween starts where the last one stopped.
		zoom_default = event_camera.GetComponent<Camera>().orthographicSize;
		zoom_param = zoom_default;

		StartEvent(0);
	}

	void OnDestroy()
	{
		// The event camera is instantiated on its own rather than under this object, so it is
		// destroyed here explicitly.
		Destroy(event_camera);
	}
	void Update()
	{
	}

	private float zoom_default;
	private float zoom_param;

	public delegate void OnCompleteDelegate();
	private OnCompleteDelegate onCompleteDelegate = null;

	public void SetCompleteDelegate(OnCompleteDelegate handle)
	{
		onCompleteDelegate = handle;
	}

	/// <summary>
	/// The zoom tween and the camera move share camera_zoom_in_time, so they finish together, and
	/// only the zoom tween's completion drives the next step. From the second event on, zoom_param
	/// already equals the zoomed value, so only the position changes.
	/// </summary>
	void StartEvent(int event_index)
	{
		current_event_index = event_index;

		EventData event_data = (EventData)event_data_list[current_event_index];

		ArrayList area_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
		AreaData area_data = (AreaData)area_list[event_data.area_index];

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", zoom_param,
			"to", zoom_default * camera_zoom_rate,
			"time", camera_zoom_in_time,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OnEventCameraZoomUpdate",
			"oncomplete", "OnEventCameraZoomInComptete"));
		// The target is the UI camera's local position offset by the area's x and y.
		iTween.MoveTo(event_camera.gameObject, iTween.Hash(
			"x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x + area_data.x,
			"y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y + area_data.y,
			"islocal", true,
			"time", camera_zoom_in_time,
			"easetype", iTween.EaseType.easeOutQuad));

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);
	}
	/// <summary>
	/// Receives each interpolated value from the zoom tweens and applies it to the camera.
	/// </summary>
	void OnEventCameraZoomUpdate(float param)
	{
		zoom_param = param;
		event_camera.GetComponent<Camera>().orthographicSize = zoom_param;
	}
	void OnEventCameraZoomInComptete()
	{
		EventData event_data = (EventData)event_data_list[current_event_index];

		if(event_data.state == Consts.PROGRESS.NEW)
		{
			area_obj[event_data.area_index].GetComponent<WorldArea>().ChangeStateAnimationStart(Consts.PROGRESS.NEW, OnEvantNewAreaAnimationComplete);

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NewArea);
		}
		else
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));

			// The {0,0:D2} format pads the index to two digits, so area_index 3 looks up the key
			// AREA_03_0.
			string area_no_str = GameString.GetString(string.Format("AREA_{0,0:D2}_0", event_data.area_index));
			string message = string.Format(GameString.GetString("WORLD_EVENT_CLEAR"), area_no_str);
			string title = GameString.GetString("WORLD_EVENT_TITLE");

			DialogManager dialog_manager = EL_Singleton<DialogManager>.GetInstance();
			dialog_manager.SetDialogInfo(DialogManager.TYPE_OK, title, message);
			dialog_manager.SetOnCloseCompleteDelegate(OnEvantOldAreaDialogCloseComplete);
			dialog_manager.SetAutoDestroy(true);
		}
	}
	void OnEvantOldAreaDialogCloseComplete(int result)
	{
		EventData event_data = (EventData)event_data_list[current_event_index];
		area_obj[event_data.area_index].GetComponent<WorldArea>().ChangeStateAnimationStart(Consts.PROGRESS.JUST_CLEARD, OnEvantComplete);
	}

	void OnEvantNewAreaAnimationComplete()
	{
		EventData event_data = (EventData)event_data_list[current_event_index];

		Instantiate(Resources.Load("Prefabs/System/Dialog"));

		string area_no_str = GameString.GetString(string.Format("AREA_{0,0:D2}_0", event_data.area_index));
		string message = string.Format(GameString.GetString("WORLD_EVENT_NEW"), area_no_str);
		string title = GameString.GetString("WORLD_EVENT_TITLE");

		DialogManager dialog_manager = EL_Singleton<DialogManager>.GetInstance();
		dialog_manager.SetDialogInfo(DialogManager.TYPE_OK, title, message);
		// The dialog's result code is ignored; closing it always continues the sequence.
		dialog_manager.SetOnCloseCompleteDelegate((int result) => {OnEvantComplete();});
		dialog_manager.SetAutoDestroy(true);
	}
	void OnEvantComplete()
	{
		// With three events, index 2 gives 3 < 3, which is false, so the exit starts.
		if(current_event_index + 1 < event_data_list.Count)
		{
			StartEvent(current_event_index + 1);
		}
		else
		{
			StartExit();
		}
	}

	/// <summary>
	/// Reverses the zoom and returns the camera to the UI camera's local position over
	/// camera_zoom_out_time.
	/// </summary>
	void StartExit()
	{
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", zoom_param,
			"to", zoom_default,
			"time", camera_zoom_out_time,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OnEventCameraZoomUpdate",
			"oncomplete", "OnExitComptete"));
		iTween.MoveTo(event_camera.gameObject, iTween.Hash(
			"x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x,
			"y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y,
			"islocal", true,
			"time", camera_zoom_out_time,
			"easetype", iTween.EaseType.easeOutQuad));
	}
	void OnExitComptete()
	{
		// Without a delegate the sequence simply ends at the default zoom.
		if(onCompleteDelegate != null)
		{
			onCompleteDelegate();
		}
	}
}
