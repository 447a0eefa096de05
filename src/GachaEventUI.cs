/*
 * Holds the on-screen parts of a gacha reveal: a pulsing touch prompt, a card-name window that
 * grows in after a delay, and a rarity badge. Awake hides all three, and callers open them with
 * OpenTouch, OpenWindow and OpenRarity, whose iTween timers call back into OnTouchMojiUpdate,
 * OnWindowDelayComplete and OnRarityDelayComplete. The public delay fields are read when each Open
 * call starts, so a caller must set them first.
 */
using UnityEngine;

public class GachaEventUI : MonoBehaviour
{

	[SerializeField]
	private GameObject obj_touch;       	//超激レアゲットテクスチャ
	[SerializeField]
	private exSprite   obj_touch_moji;       	//超激レアゲットテクスチャ

    [SerializeField]
    private GameObject obj_window;          //タイトル
    [SerializeField]
    private SysFontText   text_window;          //タイトル

    [SerializeField]
    private GameObject obj_rarity;       	//超激レアゲットテクスチャ
    [SerializeField]
    private GameObject obj_rarity_B;        //ツボ演出
    [SerializeField]
    private GameObject obj_rarity_BPlus;    //丸演出
    [SerializeField]
    private GameObject obj_rarity_A;        //盾演出
    [SerializeField]
	private GameObject obj_rarity_APlus;    //盾演出
    [SerializeField]
    private GameObject obj_rarity_S;        //指輪演出
    [SerializeField]
	private GameObject obj_rarity_SPlus;    //指輪演出
    [SerializeField]
    private GameObject obj_rarity_SS;    //レア演出



	//演出時間
	public float touch_moji_time   = 1.0f;
	/// <summary>
	/// The prompt's alpha pulses between this value and 1.
	/// </summary>
	public float touch_moji_alpha  = 0.5f;
    public float window_delay_time = 4.0f;
    public float window_time       = 0.25f;
    public float rarity_delay_time = 4.0f;

    // Use this for initialization
    void Awake()
    {
		Utils.DeactivateChildren(obj_touch, false);
        Utils.DeactivateChildren(obj_window, false);
        Utils.DeactivateChildren(obj_rarity, false);
    }

    // Use this for initialization
    void Start()
    {
        Utils.AnimationPlayAll(obj_rarity, false);
    }

	public void OpenTouch()
	{
		Utils.DeactivateChildren(obj_touch, true);

		// Ping-pong loops without end: alpha rises from 0.5 to 1 over touch_moji_time seconds,
		// then falls back, each step passed to OnTouchMojiUpdate.
		iTween.ValueTo(this.gameObject, iTween.Hash(
		"from", touch_moji_alpha,
		"to", 1.0f,
		"time", touch_moji_time,
		"onupdate", "OnTouchMojiUpdate",
		"looptype", iTween.LoopType.pingPong)
		);
	}
	public void CloseTouch()
	{
		Utils.DeactivateChildren(obj_touch, false);
	}
	void OnTouchMojiUpdate(float param)
	{
		obj_touch_moji.color = new Color(1, 1, 1, param);
	}


    public void OpenWindow(string text)
    {
        Utils.DeactivateChildren(obj_window, true);

        // Collapsed to zero width so the window stays unseen until OnWindowDelayComplete scales
        // it; the text is set right away but only becomes visible then.
        obj_window.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", window_delay_time,
            "onupdate", "dummy",
            "oncomplete", "OnWindowDelayComplete")
        );


        text_window.Text = Utils.MultiLineCardName(text);
    }

    void OnWindowDelayComplete()
    {
        obj_window.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        // Grows from width 0 to 1 over window_time (0.25 s by default) at a constant rate.
        iTween.ScaleTo(obj_window, iTween.Hash(
            "x", 1,
            "islocal", true,
            "time", window_time,
            "easetype", iTween.EaseType.linear)
        );
    }


    public void OpenRarity(Consts.RARITY rarity)
    {
        //シルバー未満の場合は演出終了
        if (rarity < Consts.RARITY.A)
        {
            return;
        }

        // The rarity travels as the completion parameter, so no field is needed; with the default
        // 4 s delay the badge appears 4 s after this call.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", rarity_delay_time,
            "onupdate", "dummy",
            "oncomplete", "OnRarityDelayComplete",
            "oncompleteparams", rarity)
        );

    }

    void OnRarityDelayComplete(Consts.RARITY rarity)
    {
        //演出開始
        Utils.DeactivateChildren(obj_rarity, true);

		Utils.AnimationPlayAll(obj_rarity, true);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GachaLogo);

        Utils.DeactivateChildren(obj_rarity_B,      rarity == Consts.RARITY.B);
        Utils.DeactivateChildren(obj_rarity_BPlus,  rarity == Consts.RARITY.B_PLUS);
        Utils.DeactivateChildren(obj_rarity_A,      rarity == Consts.RARITY.A);
		Utils.DeactivateChildren(obj_rarity_APlus,  rarity == Consts.RARITY.A_PLUS);
		Utils.DeactivateChildren(obj_rarity_S,      rarity == Consts.RARITY.S);
		Utils.DeactivateChildren(obj_rarity_SPlus,  rarity == Consts.RARITY.S_PLUS);
		// Only the child matching the rarity is switched with true; SS covers SS and anything
		// ranked above it.
		Utils.DeactivateChildren(obj_rarity_SS,     rarity >= Consts.RARITY.SS);
    }

    public void ResetRarity()
    {
        // Returns every badge part to its hidden, stopped state so OpenRarity can run again.
        Utils.DeactivateChildren(obj_rarity, false);

        Utils.AnimationPlayAll(obj_rarity, false);

        Utils.DeactivateChildren(obj_rarity_B, false);
        Utils.DeactivateChildren(obj_rarity_BPlus, false);
        Utils.DeactivateChildren(obj_rarity_A, false);
		Utils.DeactivateChildren(obj_rarity_APlus, false);
		Utils.DeactivateChildren(obj_rarity_S, false);
		Utils.DeactivateChildren(obj_rarity_SPlus, false);
		Utils.DeactivateChildren(obj_rarity_SS, false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
