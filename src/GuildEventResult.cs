/*
 * Plays the PvN result sequence as a per-frame state machine. Initialize reads the result data
 * from GameManager. Update then runs one stage per state: pre-add points, total points, the rank
 * count, an optional overtake effect, and finally the OK button. Every stage steps through the
 * shared m_rno[0] counter and resets it to 0 before setting the next state, so the next stage
 * begins at case 0. Slide-in stages start an iTween move and poll until its completion callback
 * clears the animation flag, while the remaining-time text refreshes every frame regardless of
 * stage.
 */
using UnityEngine;

/// <summary>
/// PvN結果画面
/// </summary>
public class GuildEventResult : MonoBehaviour {
	/// <summary>
	/// 状態
	/// </summary>
	private enum ResultState {
		/// <summary>
		/// Zero is the field default, so until Initialize runs Update stays in this state and does
		/// nothing.
		/// </summary>
		STATE_IDLE = 0,
		STATE_CUR_POINT,				// 加算前ポイント
		STATE_ADD_CUR_POINT,			// 加算前ポイント加算
		STATE_TOTAL,					// 通算ポイント
		STATE_ADD_TOTAL,				// 通算ポイント加算
		STATE_RANK,						// 順位
		STATE_UPDATE_RANK,				// 順位更新
		STATE_OVERTAKE,					// 追い抜かれ表示
		STATE_DISP_BUTTON,				// OKボタン表示
		STATE_SKIP,						// スキップ
		STATE_END,
		STATE_MAX
	}
	/// <summary>
	/// アニメ状態
	/// </summary>
	private enum AnimState {
		ANIM_IDLE = 0,
		ANIM_RUN,
	}

	[SerializeField]
	private GameObject	m_currentPointRoot;									// 加算ポイントルート
	[SerializeField]
	private GameObject	m_totalPointRoot;									// 通算ポイントルート
	[SerializeField]
	private GameObject	m_rankRoot;											// 順位ルート
	[SerializeField]
	private GameObject	m_buttonOk;											// OKボタン
	[SerializeField]
	private GameObject	m_banner;											// バナー
	[SerializeField]
	private SysFontText	m_endTimeText;										// 終了
	[SerializeField]
	private SysFontText	m_restTimeText;										// 残り時間
	[SerializeField]
	private exSpriteFont	m_curPointText;									// 加算ポイント
	[SerializeField]
	private exSpriteFont	m_totalPointText;								// 通算ポイント
	[SerializeField]
	private GuildEventRankCtrl	m_rankCtrl;									// ランキング
	// 変数
	private ResultState	m_state;											// 状態
	private AnimState	m_animState;										// アニメ状態
	private GameObject	m_overtake;											// 追い抜かれ演出
	private GuildEventOvertake	m_overtakeComponent;						// 追い抜かれ演出コンポーネント
	/// <summary>
	/// These single-element arrays are shared by all stages: m_rno[0] is the step inside the
	/// current stage, m_ctr[0] the per-frame increment, and m_fctr[0] the remaining wait in
	/// seconds.
	/// </summary>
	private int[]		m_rno = new int[1];									// 制御番号
	private int[]		m_ctr = new int[1];									// カウンタ
	private float[]		m_fctr = new float[1];								// float汎用カウンタ
	private int			m_addPoint;											// 加算ポイント
	private int			m_curPoint;											// 加算前ポイント
	private int			m_curLastPoint;										// 最終加算前ポイント
	private int			m_totalPoint;										// 通算ポイント
	private int			m_totalLastPoint;									// 最終通算ポイント
	private int			m_curRank;											// 現在順位
	private int			m_curLastRank;										// 最終更新順位
	private int			m_addRank;											// 更新順位
	private long		m_endTime;											// 終了日時
	private System.DateTime m_remainDate;									// 終了日時
	private bool		m_isTimeCount;										// 残り時間更新
	private float		m_passSec;											// 経過時間
	[SerializeField]
	private exSpriteFont	m_OrderUnitText;								// 順位単位

	// Use this for initialization
	private void Awake() {
	}
	
	private void Start() {
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize() {
		PvnEvResultData	pvnData = GameManager.GetInstance().GetPvnResultData();
		// 変数
		m_state = ResultState.STATE_CUR_POINT;
		m_animState = AnimState.ANIM_IDLE;
		m_rno[0] = 0;
		m_addPoint = pvnData.pt;
		m_curPoint = 0;
		// The total is rewound so that adding m_addPoint lands back on totalPt: with totalPt 1500
		// and pt 100, the total counts from 1400 to 1500.
		m_totalPoint = pvnData.totalPt - pvnData.pt;
		// The rank count starts at rank + upRank and moves by -upRank back to rank; e.g. rank 8
		// and upRank 42 counts from 50 down to 8.
		m_curRank = pvnData.rank + pvnData.upRank;
		m_addRank = -pvnData.upRank;
		// フォント
		m_endTimeText.Text = GameString.GetString("PVN_EV_END");	// 終了
		m_restTimeText.Text = pvnData.endDate;
		// 終了日時が読めれば、サーバ時間からの残り時間を数える
		m_isTimeCount = System.DateTime.TryParse(pvnData.endDate, out m_remainDate);
		m_passSec = 0.0f;
		if (m_isTimeCount) {
			setRemainTimeText(m_remainDate);
		}
		// The rank suffix stays blank until the rank count reaches its final value.
		m_OrderUnitText.text = string.Empty;
		m_banner.renderer.material.mainTexture = GameManager.GetInstance().GetPvnEvLogoBanner();

	}

	/// <summary>
	/// 残り時間テキスト制御
	/// </summary>
	/// <param name="remainDate">終了日時</param>
	private void setRemainTimeText(System.DateTime remainDate)  {
		// 残り = 終了日時 - (サーバ時間 + 経過時間)、時:分:秒で表示し、0で止める
		System.TimeSpan rest = remainDate - GameManager.GetInstance().GetPvnResultData().nowTime.AddSeconds(m_passSec);
		// Clamping at zero also clears m_isTimeCount, which stops the per-frame refresh in Update,
		// so the text freezes at 0:00:00.
		if (rest <= System.TimeSpan.Zero) {
			rest = System.TimeSpan.Zero;
			m_isTimeCount = false;
		}
		// Hours come from TotalHours, so days roll into the hour field: 1 day 2 h 3 min 4 s shows
		// as 26:03:04.
		m_restTimeText.Text = string.Format("{0}:{1:00}:{2:00}", (int)rest.TotalHours, rest.Minutes, rest.Seconds);
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update() {
		// 残り時間演出
		if (m_isTimeCount) {
			// m_passSec accumulates frame time since Initialize and is added to the server time
			// inside setRemainTimeText.
			m_passSec += Time.deltaTime;
			setRemainTimeText(m_remainDate);
		}
		// STATE_SKIP and STATE_END do nothing, so once the sequence ends only the timer above
		// keeps running.
		switch(m_state) {
		case ResultState.STATE_IDLE:
			resultIdle();
			break;
		case ResultState.STATE_CUR_POINT:
			resultCurPoint();
			break;
		case ResultState.STATE_ADD_CUR_POINT:
			resultAddCurPoint();
			break;
		case ResultState.STATE_TOTAL:
			resultTotal();
			break;
		case ResultState.STATE_ADD_TOTAL:
			resultAddTotal();
			break;
		case ResultState.STATE_RANK:
			resultRank();
			break;
		case ResultState.STATE_UPDATE_RANK:
			resultUpdateRank();
			break;
		case ResultState.STATE_OVERTAKE:
			resultOvertake();
			break;
		case ResultState.STATE_DISP_BUTTON:
			resultDispButton();
			break;
		case ResultState.STATE_SKIP:
			break;
		case ResultState.STATE_END:
			break;
		}
	}

	/// <summary>
	/// IDLE
	/// </summary>
	private void resultIdle() {

	}

	/// <summary>
	/// 加算前ポイント
	/// </summary>
	private void resultCurPoint() {
		switch(m_rno[0]) {
		case 0:
			// 0になってるのでポイント代入
			m_curPointText.text = m_curPoint.ToString();
			SoundManager.GetInstance().Play(SoundManager.SE.UI_Move,-1);
			// Case 1 polls m_animState, which animComplete sets back to idle when this tween ends.
			playAnim(0.4f,m_currentPointRoot);
			m_rno[0]++;
		break;
		case 1:
			if (m_animState == AnimState.ANIM_IDLE) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_ADD_CUR_POINT;
			}
			break;
		}
	}

	/// <summary>
	/// 加算前ポイント加算
	/// </summary>
	private void resultAddCurPoint() {
		switch(m_rno[0]) {
		case 0:
			// 加算数計算
			m_ctr[0] = m_addPoint / 11 + 1;
			m_curLastPoint = m_curPoint + m_addPoint;
			m_rno[0]++;
			break;
		case 1:
			// 加算
			m_curPoint += m_ctr[0];
			// The last step overshoots unless the sum divides evenly, so the value is clamped to
			// the exact target before moving on.
			if (m_curPoint >= m_curLastPoint) {
				m_curPoint = m_curLastPoint;
				m_rno[0]++;
			}
			m_curPointText.text = m_curPoint.ToString();	// 表示
			break;
		case 2:
			// 待機
			m_fctr[0] = 0.2f;
			m_rno[0]++;
			break;
		case 3:
			m_fctr[0] -= Time.deltaTime;
			if (m_fctr[0] <= 0.0f) {
				m_rno[0]++;
			}
			break;
		case 4:
			m_rno[0] = 0;
			m_state = ResultState.STATE_TOTAL;
			break;
		}
	}

	/// <summary>
	/// 通算ポイント
	/// </summary>
	private void resultTotal() {
		switch(m_rno[0]) {
		case 0:
			// Shows the rewound total (totalPt - pt) before it slides in.
			m_totalPointText.text = m_totalPoint.ToString();
			SoundManager.GetInstance().Play(SoundManager.SE.UI_Move,-1);
			playAnim(0.4f,m_totalPointRoot);
			m_rno[0]++;
			break;
		case 1:
			if(m_animState == AnimState.ANIM_IDLE) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_ADD_TOTAL;
			}
			break;
		}
	}

	/// <summary>
	/// 通算ポイント加算
	/// </summary>
	private void resultAddTotal() {
		switch(m_rno[0]) {
		case 0:
			// 加算数計算
			m_ctr[0] = m_addPoint / 11 + 1;
			m_totalLastPoint = m_totalPoint + m_addPoint;
			m_rno[0]++;
			break;
		case 1:
			// 加算
			m_totalPoint += m_ctr[0];
			if (m_totalPoint >= m_totalLastPoint) {
				m_totalPoint = m_totalLastPoint;
				m_rno[0]++;
			}
			m_totalPointText.text = m_totalPoint.ToString();	// 表示
			break;
		case 2:
			// 待機
			m_fctr[0] = 0.2f;
			m_rno[0]++;
			break;
		case 3:
			m_fctr[0] -= Time.deltaTime;
			if (m_fctr[0] <= 0.0f) {
				m_rno[0]++;
			}
			break;
		case 4:
			m_rno[0] = 0;
			m_state = ResultState.STATE_RANK;
			break;
		}
	}

	/// <summary>
	/// 順位
	/// </summary>
	private void resultRank() {
		switch(m_rno[0]) {
		case 0:
			SoundManager.GetInstance().Play(SoundManager.SE.UI_Move,-1);
			// The rank control starts at the pre-update rank held in m_curRank.
			m_rankCtrl.initialize(m_curRank);
			m_rankCtrl.transform.localScale = new Vector3(0.65f,0.8f,1.0f);
			playAnim(0.5f,m_rankRoot);
			m_rno[0]++;
			break;
		case 1:
			if(m_animState == AnimState.ANIM_IDLE) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_UPDATE_RANK;
			}
			break;
		}
	}

	/// <summary>
	/// 順位更新
	/// </summary>
	private void resultUpdateRank() {
		switch(m_rno[0]) {
		case 0:
			// The step is one twenty-first of the change, pushed one further from zero: -42 gives
			// -2 - 1 = -3 per frame, and 5 gives 0 + 1 = 1. A change of 0 steps by 1 and is
			// clamped back on the first frame.
			m_ctr[0] = m_addRank / 21 + ((m_addRank < 0)?-1:1);
			m_curLastRank = m_curRank + m_addRank;
			m_rno[0]++;
			break;
		case 1:
			m_curRank += m_ctr[0];
			// The end test depends on the direction of travel; on arrival the value snaps to the
			// target and the rank suffix is committed.
			if (((m_addRank >= 0) && (m_curRank >= m_curLastRank)) || ((m_addRank < 0) && (m_curRank <= m_curLastRank))) {
				m_curRank = m_curLastRank;
				m_OrderUnitText.text = Utils.GetNumberSuffix(m_curRank);
				m_OrderUnitText.Commit();
				m_rno[0]++;
			}
			// This runs every frame, including the clamped last one, so the control ends on the
			// final rank.
			m_rankCtrl.setValue(m_curRank);
			break;
		case 2:
			// 待機
			m_fctr[0] = 0.6f;
			m_rno[0]++;
			break;
		case 3:
			m_fctr[0] -= Time.deltaTime;
			if (m_fctr[0] <= 0.0f) {
				m_rno[0]++;
			}
			break;
		case 4:
			m_rno[0] = 0;
			// A negative change, i.e. a positive upRank, plays the overtake effect; otherwise the
			// OK button stage comes next.
			m_state = (m_addRank < 0)?ResultState.STATE_OVERTAKE:ResultState.STATE_DISP_BUTTON;
			break;
		}
	}

	/// <summary>
	/// 追い抜かれ表示
	/// </summary>
	private void resultOvertake() {
		switch(m_rno[0]) {
		case 0:
		// The effect receives upRank, the positive size of the change.
		int updateRank = m_addRank * -1;
			// The prefab is loaded from Resources at runtime, parented to this object and placed
			// at local z -10.
			m_overtake = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/Guild/GuildEventOvertake"));
			m_overtakeComponent = m_overtake.GetComponent<GuildEventOvertake>();
			m_overtake.transform.parent = this.transform;
			m_overtake.transform.localPosition = new Vector3(0.0f,0.0f,-10.0f);
			m_overtakeComponent.initialize(updateRank);
			m_rno[0]++;
			break;
		case 1:
			// Polled each frame; the instance is destroyed and both references dropped before the
			// button stage starts.
			if (m_overtakeComponent.isEnd() == true) {
				Destroy(m_overtake);
				m_overtake = null;
				m_overtakeComponent = null;
				m_rno[0] = 0;
				m_state = ResultState.STATE_DISP_BUTTON;
			}
			break;
		}
	}
	/// <summary>
	/// OKボタン表示
	/// </summary>
	private void resultDispButton() {
		switch(m_rno[0]) {
		case 0:
			playAnim(0.5f,m_buttonOk);
			m_rno[0]++;
			break;
		case 1:
			if (m_animState == AnimState.ANIM_IDLE) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_END;
			}
			break;
		}
	}

	/// <summary>
	/// スキップ
	/// </summary>
	private void resultSkip() {
		m_rno[0] = 0;
		m_state = ResultState.STATE_END;
	}

	/// <summary>
	/// 終了
	/// </summary>
	private void resultEnd() {

	}

	/// <summary>
	/// アニメ再生
	/// </summary>
	private void playAnim(float time,GameObject obj) {
		// アニメ状態
		m_animState = AnimState.ANIM_RUN;
		// 移動
		iTween.MoveTo(obj,iTween.Hash("x",0,"time",time,"oncomplete","animComplete","oncompletetarget",base.gameObject));
	}

	/// <summary>
	/// アニメ終了通知
	/// </summary>
	private void animComplete() {
		// アニメ状態
		m_animState = AnimState.ANIM_IDLE;
	}

	/// <summary>
	/// OKボタン入力
	/// </summary>
	/// <param name="btn">選択コンポーネント</param>
	private void OnButtonOK(EX2D_Button btn) {
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
	}
}
