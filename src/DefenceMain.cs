/*
 * Builds and runs the main view of the defence event: Initialize loads a field map, five character
 * figures and a UI prefab from Resources, then switches the game manager's quest mode. Update
 * counts seconds while m_isTimer is set. Once m_dt reaches m_keepTime it stops the timer and sends
 * a request through DataUpdate, and DelegateDataUpdate restarts the timer with 300 seconds after a
 * success or 60 after a negative result. Each figure is handed CreateEnemyWindow, which replaces
 * any previous enemy window over the UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceMain : IDefenceScene
{
	public DefenceField getField()
	{
		return m_field;
	}

	public Camera getViewCamera()
	{
		return m_viewCamera;
	}

	/// <summary>
	/// The field is built before the characters because each DefenceCharaCtrl is initialised with
	/// m_field; setting m_isTimer starts the first countdown of m_keepTime seconds.
	/// </summary>
	public override void Initialize()
	{
		//----フィールド初期化。
		CreateFieldObject();

		//----キャラ初期化。
		CreateCharaObject();

		CreateUI();

		m_isTimer = true;

		// ゲームマネージャーのクエストモードを変更する。
		GameManager.GetInstance().SetQuestMode(GameManager.QUEST_MODE.DEFENDER);
	}

	public override void FinalizeScene()
	{
		// m_dataUpdate is set only by DataUpdate and never cleared, so the defence request is
		// disposed only if at least one request was made during this scene's life.
		if (m_dataUpdate)
		{
			NetworkRequestManager.GetInstance ().DisposeDefenceMain();
		}

		return;
	}

	public override void LoadNetworkData(System.Action act)
	{
		m_networkCallBack = act;

		// The callback runs at once, so DefenceManager starts its fade-in without waiting for any
		// data.
		m_networkCallBack();

		return;
	}

	public override void OnFadeInCompleted()
	{
		m_ui.OnViewHelp ();

		return;
	}

	private static readonly float NETWORK_KEEP_TIME = 300.0f;				// ミニゲーム情報通信間隔。
	private static readonly float NETWORK_KEEP_TIME_SUB = 60.0f;			// ミニゲーム情報通信間隔(失敗時)。

	// Update is called once per frame
	void Update ()
	{
		if(m_isTimer)
		{
			m_dt += Time.deltaTime;
		}

		// デフェンス情報更新を確認する。
		if(m_dt >= m_keepTime)
		{
			// Stopping the timer before the request means no further request is sent until
			// DelegateDataUpdate turns the timer back on.
			m_dt = 0.0f;
			m_isTimer = false;

			DataUpdate();
		}

		// 開発用：仮ショートカットキー。ショートネスツクエストにとぶ。

		if(Input.GetKeyDown("b"))
		{
			// Pressing B stores the PvN quest data, with its stage title emptied, as the current
			// quest, forces the event defence stage id and jumps to the quest scene with the
			// quest-start jingle in place of the BGM.
			QuestDataForPvn questInfo = GameManager.GetInstance().GetPvnData().questDataForPvn;
			questInfo.stageTitle = string.Empty;

			// ゲームマネージャーにステージデータを保存する。
			GameManager.GetInstance().SetCurrentQuestData(questInfo);

			// プレイヤーステータスのステージIDを決め撃ちにする。
			PlayersStatus.GetInstance().SetStageId(Consts.STAGE_ID_EVENT_DEFENCE);

			GameManager.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

			// 専用BGMである為、SE停止した後に専用BGM再生を行う。
			SoundManager.GetInstance().StopBGM();
			SoundManager.GetInstance().Play(SoundManager.JINGLE.QuestStart);
		}
	}

	// デフェンス情報。
	public void DataUpdate()
	{
		m_dataUpdate = true;

		// デフェンス情報を通信する。
		NetworkRequestManager.GetInstance ().requestDefenceMain(DelegateDataUpdate);

		return;
	}

	// フィールドオブジェクトを作成する。
	private void CreateFieldObject()
	{
		// フィールドマップを作成する。
		string fieldFolder = "Models/EventMap/";
		string fieldFile = "eventmap00_00";
		
		m_fieldMap = (GameObject)GameObject.Instantiate(Resources.Load(fieldFolder + fieldFile));
		m_fieldMap.transform.parent = m_fieldParent.transform;
		m_fieldMap.transform.localPosition = Vector3.zero;
		m_fieldMap.transform.localScale = Vector3.one;

		m_field = (DefenceField)m_fieldMap.GetComponent( typeof(DefenceField) );
		m_field.Initialize();

		return;
	}

	// キャラクタを作成する。
	private void CreateCharaObject()
	{
		for( var index = 0; index < 5; index++ )
		{
			// 人影を作成する。
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceChara"));
			obj.transform.parent = m_charaManager.transform;

			// 仮キャラ配置処理。
			int remX = Random.Range(-10, 8);
			// remX is an integer in -10..7 and angle runs 0..60 degrees, so figures fall in a
			// 60-degree fan, mirrored for negative radii; remX -4 with angle 30 gives (-2, 0,
			// -3.46).
			int angle = Random.Range(0, 60 + 1);
			float arg = Mathf.Deg2Rad * (float)angle;
			float posX = Mathf.Sin(arg) * remX;
			float posZ = Mathf.Cos(arg) * remX;
			obj.transform.localPosition = new Vector3(posX, 0, posZ);
			Vector3 charaVec = obj.transform.position - m_viewCamera.transform.position;
			// Atan2(x, z) is the yaw from the camera to the figure; adding 180 degrees turns the
			// figure back toward the camera.
			float charaAngle = Mathf.Atan2(charaVec.x, charaVec.z);
			obj.transform.localRotation = Quaternion.AngleAxis((charaAngle * Mathf.Rad2Deg) + 180, new Vector3(0, 1, 0));

			DefenceCharaCtrl charaCtrl = (DefenceCharaCtrl)obj.GetComponent(typeof(DefenceCharaCtrl));
			charaCtrl.Initialize(m_field, CreateEnemyWindow);

			m_charaList.Add(obj);
		}
		return;
	}

	// UI作成。
	private void CreateUI()
	{
		GameObject uiObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceUI"));
		uiObject.transform.parent = this.gameObject.transform;
		uiObject.transform.localPosition = new Vector3(0, 2000.0f, 0);
		uiObject.transform.localScale = Vector3.one;
		m_ui = (DefenceUI)uiObject.GetComponent ( typeof(DefenceUI) );
		m_ui.Initialize ();

		return;
	}

	// 敵情報作成。
	private void CreateEnemyWindow(GameObject obj, Vector3 offset)
	{
		Vector3 worldPos = obj.transform.position + offset;
		Vector3 screenPos = m_viewCamera.WorldToScreenPoint(worldPos);
		// WorldToScreenPoint measures from the bottom-left corner, so half the UI screen size is
		// subtracted to move the origin to the centre; on a 640x960 screen the point (320, 480)
		// becomes (0, 0).
		screenPos = new Vector3(screenPos.x - (GameManager.GetInstance().UICamera.GetScreenWidth()  * 0.5f),
		                        screenPos.y - (GameManager.GetInstance().UICamera.GetScreenHeight() * 0.5f),
		                        screenPos.z);

		Destroy(m_enemyWindow);
		m_enemyWindow = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceEnemyWindow"));
		m_enemyWindow.transform.parent = m_ui.transform;
		// Screenに2D画像を表示させる形にする。
		m_enemyWindow.transform.localPosition = new Vector3(screenPos.x, screenPos.y, screenPos.z);
		m_enemyWindow.transform.localScale = Vector3.one;

		DefenceEnemyWindow window = (DefenceEnemyWindow)m_enemyWindow.GetComponent(typeof(DefenceEnemyWindow));
		window.Initialize(obj, m_viewCamera);

		return;
	}

	// 敵情報破壊。
	public void DestroyEnemyWindow()
	{
		Destroy(m_enemyWindow);

		return;
	}

	// 通信完了後のコールバック。
	public void DelegateDataUpdate(int result, DefenceMainData data)
	{
		m_isTimer = true;
		// The returned data is not read here; only the sign of result picks the next interval.
		if(result < 0)
		{
			m_keepTime = NETWORK_KEEP_TIME_SUB;
		}
		else
		{
			m_keepTime = NETWORK_KEEP_TIME;
		}

		return;
	}

	// 要素。
	[SerializeField]
	private Camera						m_viewCamera;
	[SerializeField]
	private GameObject					m_fieldParent;
	[SerializeField]
	private GameObject					m_charaManager;
	[SerializeField]
	private GameObject					m_touchCollision;
	[SerializeField]
	private GameObject					m_objRoot;

	private DefenceUI					m_ui;				// UI。

	private GameObject					m_enemyWindow;		// 敵情報ウインドウ。

	private GameObject					m_fieldMap;			// フィールドマップオブジェクト。
	private DefenceField				m_field;			// フィールドスクリプト。

	private bool						m_dataUpdate;		// データ更新フラグ。
	private bool						m_isTimer;			// タイマー。

	private float						m_dt;				// 通信用タイマー。
	private float						m_keepTime = NETWORK_KEEP_TIME;	// 通信間隔。

	private List<GameObject> 			m_charaList = new List<GameObject>();	// 人影リスト。
}
