/*
 * Drives three independent full-screen fade overlays, one per TYPE, plus a now-loading indicator.
 * Each fade tweens an alpha with iTween.ValueTo. Per-step updates reach SetFaderColor through the
 * per-type method names set in Initialize, and completion moves the type's STATE and runs its
 * stored callback once. FadeOut covers the screen, raising alpha to the given colour's alpha, and
 * FadeIn uncovers it; starting either one first runs the opposite direction's pending callback.
 * Update separately ramps the loading indicator while a request is running or IsLoading is set.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// フェード管理
////////////////////////////////////////////////////////////////////////////////
public class FaderManager : EL_Singleton<FaderManager>
{
	// ハンドル
	public delegate void OnFaderCompleteDelegate();

	// 定数
	public enum TYPE
	{
		MASTER = 0,		// 画面転移用
		MASKING_MENU,	// デイリー紹介用
		NOTOFICATION,	// 通知演出用

		/// <summary>
		/// Length of the per-type arrays below; it is not a fader itself.
		/// </summary>
		MAX,
	}

	public enum STATE
	{
		// StateMachine
		IN = 0,
		IN_TO_OUT,
		OUT,
		OUT_TO_IN,
	}

	// 変数宣言
	[SerializeField]
	private GameObject[] fader;
	public bool m_IsLoading;
	public RenderTexture _renderTex;
	[SerializeField]
	NowLoading obj_nowloading;

	private OnFaderCompleteDelegate[] onFadeInCompleteDelegate = new OnFaderCompleteDelegate[(int)TYPE.MAX];
	private OnFaderCompleteDelegate[] onFadeOutCompleteDelegate = new OnFaderCompleteDelegate[(int)TYPE.MAX];
	private STATE[] state = new STATE[(int)TYPE.MAX];
	/// <summary>
	/// Indexed by TYPE, holding the names of the methods iTween calls on each tween step.
	/// </summary>
	private string[] OnUpdateMethodName = new string[(int)TYPE.MAX];
	private Color[] mColor = new Color[(int)TYPE.MAX];
	[SerializeField]
	private float connectingTimeUnder = 0.75f;
	[SerializeField]
	private float connectingTimeRange = 0.50f;
	private float connectingTime;
	////////////////////////////////////////////////////////////////////////////////
	// プロパティ
	public RenderTexture renderTex
	{
		get { return _renderTex; }
	}

	//////////////////////////////////////////////////////////////////////////////
	public bool IsLoading
	{
		get { return m_IsLoading; }
		set { m_IsLoading = value; }
	}

	// Use this for initialization
	protected override void Initialize()
	{
		OnUpdateMethodName[(int)TYPE.MASTER] = "OnUpdateFade_Master";
		OnUpdateMethodName[(int)TYPE.NOTOFICATION] = "OnUpdateFade_Notification";
		OnUpdateMethodName[(int)TYPE.MASKING_MENU] = "OnUpdateFade_MaskingMenu";
	}

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
		// 通信中表示の制御
		var connect = NetworkRequestManager.GetInstance().isConnecting() || IsLoading;
		// connectingTime rises while connecting and falls otherwise, clamped to 0 through
		// under+range. After 1.0 s of connection with the defaults (0.75, 0.50), alpha is (1.0 -
		// 0.75) / 0.50 = 0.5. Once the connection stops, it falls back at the same rate.
		connectingTime += connect ? Time.deltaTime : -Time.deltaTime;
		connectingTime = Mathf.Clamp(connectingTime, 0, connectingTimeUnder + connectingTimeRange);
		var requestParam = Mathf.Clamp(connectingTime - connectingTimeUnder, 0, connectingTimeRange) / connectingTimeRange;
		SetNowLoadingParam(requestParam, true);
	}

	//--------------------------------
	// フェードイン
	//--------------------------------
	public void FadeIn_Master(OnFaderCompleteDelegate handle = null)
	{
		FadeIn(TYPE.MASTER, 0.5f, Color.black, handle);
	}

	public void FadeIn_MaskingMenu(OnFaderCompleteDelegate handle = null)
	{
		FadeIn(TYPE.MASKING_MENU, 0.25f, new Color(0.0f, 0.0f, 0.0f, 0.75f), handle);
	}

	public void FadeIn_Notification(OnFaderCompleteDelegate handle = null)
	{
		FadeIn(TYPE.NOTOFICATION, 0.5f, Color.black, handle);
	}

	public void FadeIn(TYPE type, float time, Color color, OnFaderCompleteDelegate handle = null)
	{
		// The overlay colour is set at the full requested alpha first and then tweened down to 0.
		state[(int)type] = STATE.OUT_TO_IN;
		onFadeInCompleteDelegate[(int)type] = handle;

		SetFaderColor(type, color);

		// アニメーション
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", color.a,
			"to", 0,
			"time", time,
			"onupdate", OnUpdateMethodName[(int)type],
			"oncomplete", "OnCompleteFadeIn",
			"oncompleteparams", type,
			"easetype", iTween.EaseType.linear));

		// 残っているフェードアウトのコールバックを先に呼ぶ
		if (onFadeOutCompleteDelegate[(int)type] != null)
		{
			// The callback is copied and cleared before the call, so a callback that starts
			// another fade is neither lost nor run twice.
			OnFaderCompleteDelegate callback = onFadeOutCompleteDelegate[(int)type];
			onFadeOutCompleteDelegate[(int)type] = null;
			callback();
		}
	}

	// フェードイン完了
	private void OnCompleteFadeIn(TYPE type)
	{
		state[(int)type] = STATE.IN;
		// Children are deactivated once the overlay is clear, and FadeOut reactivates them.
		Utils.DeactivateChildren(fader[(int)type], false);

		// 完了削除
		if (onFadeInCompleteDelegate[(int)type] != null)
		{
			OnFaderCompleteDelegate callback = onFadeInCompleteDelegate[(int)type];
			onFadeInCompleteDelegate[(int)type] = null;
			callback();
		}

		// Swipes return only after a fade-in finishes; FadeOut disables them for this fader.
		EX2D_SwipeController.SetEnable(true, fader[(int)type]);

	}

	//--------------------------------
	// フェードアウト
	//--------------------------------
	public void FadeOut_Master(OnFaderCompleteDelegate handle = null)
	{
		FadeOut(TYPE.MASTER, 0.5f, Color.black, handle);
	}

	public void FadeOut_MaskingMenu(OnFaderCompleteDelegate handle = null)
	{
		FadeOut(TYPE.MASKING_MENU, 0.25f, new Color(0.0f, 0.0f, 0.0f, 0.75f), handle);
	}

	public void FadeOut_Notification(OnFaderCompleteDelegate handle = null)
	{
		FadeOut(TYPE.NOTOFICATION, 0.5f, Color.black, handle);
	}

	public void FadeOut(TYPE type, float time, Color color, OnFaderCompleteDelegate handle = null)
	{
		state[(int)type] = STATE.IN_TO_OUT;
		onFadeOutCompleteDelegate[(int)type] = handle;
		Utils.DeactivateChildren(fader[(int)type], true);
		// Starts from the target colour at zero alpha, so the tween rises from fully transparent.
		SetFaderColor(type, new Color(color.r, color.g, color.b, 0.0f));

		// アニメーション
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", color.a,
			"time", time,
			"onupdate", OnUpdateMethodName[(int)type],
			"oncomplete", "OnCompleteFadeOut",
			"oncompleteparams", type,
			"easetype", iTween.EaseType.linear));

		// 残っているフェードインのコールバックを先に呼ぶ
		if (onFadeInCompleteDelegate[(int)type] != null)
		{
			OnFaderCompleteDelegate callback = onFadeInCompleteDelegate[(int)type];
			onFadeInCompleteDelegate[(int)type] = null;
			callback();
		}

		EX2D_SwipeController.SetEnable(false, fader[(int)type]);
	}

	// フェードアウト完了
	private void OnCompleteFadeOut(TYPE type)
	{
		state[(int)type] = STATE.OUT;

		// 完了削除
		if (onFadeOutCompleteDelegate[(int)type] != null)
		{
			OnFaderCompleteDelegate callback = onFadeOutCompleteDelegate[(int)type];
			onFadeOutCompleteDelegate[(int)type] = null;
			callback();

		}
	}

	private void OnUpdateFade_Master(float param)
	{
		OnUpdateFade(param, TYPE.MASTER);
	}

	private void OnUpdateFade_Notification(float param)
	{
		OnUpdateFade(param, TYPE.NOTOFICATION);
	}

	private void OnUpdateFade_MaskingMenu(float param)
	{
		OnUpdateFade(param, TYPE.MASKING_MENU);
	}

	private void OnUpdateFade(float param, TYPE type)
	{
		// Keeps the stored RGB and takes only the alpha from the tween.
		SetFaderColor(type, new Color(mColor[(int)type].r, mColor[(int)type].g, mColor[(int)type].b, param));
	}

	private void SetFaderColor(TYPE type, Color color)
	{
		mColor[(int)type] = color;
		exSprite[] sp = fader[(int)type].GetComponentsInChildren<exSprite>();
		foreach (var spr in sp)
		{
			spr.color = color;
			spr.Commit();
		}
	}


	public void Clear(TYPE type)
	{
		// Forces the type to IN. A pending fade-out callback runs first, then the fade-in
		// callback, and the fader ends deactivated with swipes enabled.
		OnCompleteFadeOut(type);
		OnCompleteFadeIn(type);
	}

	// ステート取得
	public STATE GetState(TYPE type)
	{
		return state[(int)type];
	}

	// フェード中かを取得
	public bool isFading(TYPE type)
	{
		return (state[(int)type] == STATE.IN_TO_OUT || state[(int)type] == STATE.OUT_TO_IN);
	}

	public bool isFade(TYPE type)
	{
		// True while fading in either direction or while fully covered.
		return (isFading(type) || state[(int)type] == STATE.OUT);
	}
	public void SetNowLoadingParam(float alpha, bool isActiveBG)
	{
		// An alpha below float.Epsilon, which Update sends until the delay has passed, hides the
		// indicator instead of drawing it transparent.
		if (alpha < float.Epsilon)
		{
			obj_nowloading.gameObject.SetActive(false);
			return;
		}

		obj_nowloading.gameObject.SetActive(true);
		obj_nowloading.SetAlpha(alpha, isActiveBG);
	}

	public void OpenConnectNeco()
	{
	}

	public void CloseConnectNeco()
	{
	}

	private void LateUpdate()
	{
	}
}
