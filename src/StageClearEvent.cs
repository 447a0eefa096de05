/*
 * Shows a stage-clear screen as a chain of callbacks. Open resets the panel scales, fills the
 * texts and starts a fade. Each later step is started by the completion of the one before: the
 * explanation panel opens, the stage's explanation text types out, the bonus body opens with a
 * jingle, and then the button is enabled. Pressing the button closes both panels, may show a
 * review dialog, fades back, calls the completion handle and destroys the object. iTween calls
 * these steps by method name, so renaming one breaks the chain.
 */
using UnityEngine;

/// <summary>
/// ステージクリアイベント
/// </summary>
public class StageClearEvent : MonoBehaviour
{
	#region Delegate DEfine
	public delegate void OnCompleteDelegate();
	#endregion

	#region Field
	[SerializeField] private SysFontText text_exlain = null;
	[SerializeField] private exSpriteFont text_bogy_u = null;
	[SerializeField] private exSpriteFont text_bogy_l = null;
	
	[SerializeField] private GameObject obj_exlain = null;
	[SerializeField] private GameObject obj_chara = null;
	[SerializeField] private GameObject obj_body = null;
	
	[SerializeField] private EX2D_Button obj_button = null;
	
	private OnCompleteDelegate onCompleteDelegate;
	/// <summary>
	/// Index into the stage data list from GameManager; it must be within that list's range.
	/// </summary>
	private int stage_index;
	
	public float exlain_open_time;
	public float chara_open_time;
	private Vector3 chara_default_pos;
	
	public float body_open_time;
	
	public float close_time;
	
	private string text_exlain_source;
	
	/// <summary>
	/// Passed to iTween as the speed of the count from 0 to the text length.
	/// </summary>
	public float text_speed;
	#endregion
	
	#region Property
	public bool isAutoOpen = true;
	#endregion

	#region Unity Event
	void Start()
	{
		if(isAutoOpen)
		{
			// Automatic open uses stage 0, no texture array and 1 crystal; npc_texture is null
			// here, so Open keeps the current character texture.
			Open(0, null, 1);
		}
	}
	#endregion
	// Update is called once per frame
	void Update () {
	}
	
	#region Method
	/// <summary>
    /// 開く
    /// </summary>
    /// <param name="_stage_index">開くステージの番号</param>
    /// <param name="npc_texture">ヘルパーのテクスチャ</param>
    /// <param name="crystal_num">獲得したクリスタルの数</param>
    /// <param name="handle">開いて閉じた時に呼ぶハンドル</param>
	public void Open(int _stage_index, Texture2D[] npc_texture, int crystal_num, OnCompleteDelegate handle = null)
	{
		stage_index = _stage_index;
		onCompleteDelegate = handle;
		
		//大きさを0に
		obj_exlain.transform.localScale = new Vector3(0, 1, 1);
		
		// The explanation panel is closed only along x, while the body is closed along both x and
		// y.
		obj_body.transform.localScale = new Vector3(0, 0, 1);
		
		//ボタンを使えないように
		obj_button.ButtonEnable = false;
		
		//解説テキストのObjを元にStringを入れる
		StageData[] stage_data = EL_Singleton<GameManager>.GetInstance().GetStageDataList();
		// "@@" markers in the stage text become line breaks before the text is typed out.
		text_exlain_source = stage_data[stage_index].text.Replace("@@", "\n");
		text_exlain.Text = "";
		
		//テキストのセット
		text_bogy_u.text = string.Format(GameString.GetString("STAGE_CLEAR_BONUS"), stage_index + 1);
		text_bogy_u.Commit();
		
		text_bogy_l.text = GameString.GetString("SYS_CRYSTAL") + GameString.GetString("SYS_X") + crystal_num;
		text_bogy_l.Commit();
		
		//テクスチャのセット
		if (npc_texture != null)
			obj_chara.renderer.material.mainTexture = npc_texture[0];
		
		//表示のためのフェードアウト
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(OnFadeOutComplete);
	}
	#endregion
	
	#region CallBack
	private void OnFadeOutComplete()
	{
		// The completion target is this object, so OnExlainOpenComplete must stay a method of this
		// class.
		iTween.ScaleTo(obj_exlain, iTween.Hash("x", 1.0f, "islocal", true, "time", exlain_open_time, "easetype", iTween.EaseType.linear, "oncomplete", "OnExlainOpenComplete", "oncompletetarget", gameObject));
	}
	
	private void OnExlainOpenComplete()
	{
		// There is no separate character animation; the explanation step leads straight to the
		// typing step.
		OnCharaOpenComplete();
	}
	
	private void OnCharaOpenComplete()
	{
		// Counts from 0 up to the text length; each update shows that many leading characters.
		iTween.ValueTo(text_exlain.gameObject, iTween.Hash("from", 0, "to", text_exlain_source.Length, "speed", text_speed, "onupdate", "OnTextViewUpdate", "onupdatetarget", gameObject, "oncomplete", "OnTextViewComplete", "oncompletetarget", gameObject));
	}
	
	private void OnTextViewUpdate(float param)
	{
		// The count is truncated: a value of 3.7 shows the first 3 characters.
		text_exlain.Text = text_exlain_source.Substring(0, (int)param);
	}
	
	private void OnTextViewComplete()
	{
		iTween.ScaleTo(obj_body, iTween.Hash("x", 1.0f, "y", 1.0f, "islocal", true, "time", body_open_time, "easetype", iTween.EaseType.linear, "oncomplete", "OnBodyOpenComplete", "oncompletetarget", gameObject));
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.StageClear);
	}
	
	private void OnBodyOpenComplete()
	{
		obj_button.ButtonEnable = true;
	}
	
	private void OnCloseComplete_us()
	{
		int id = (int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		// A review dialog appears only when isReview is false and the tutorial id is 33 or more; a
		// result of 0 opens the store review, and the fade back runs after the dialog either way.
		if (!EL_Singleton<PlayersStatus>.GetInstance().isReview && 33 <= id)
		{
			ReviewDialog dialog = (Instantiate(Resources.Load("Prefabs/System/ReviewDialog")) as GameObject).GetComponent<ReviewDialog>();
			dialog.SetOnCloseCompleteDelegate((result) => {
				if (result == 0)
					SNS.OpenStore.Review();
				EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(OnFadeInComplete);
			});
		}
		else
			EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(OnFadeInComplete);
	}
	
	private void OnFadeInComplete()
	{
        //ハンドルを呼ぶ
        if (onCompleteDelegate != null)
            onCompleteDelegate();
		
		// The completion handle runs before the object is destroyed.
		Object.Destroy(this.gameObject);
	}
	
	private void OnPressedButton(EX2D_Button button)
	{
		obj_button.ButtonEnable = false;
		// Only the body tween carries the completion callback; both tweens use close_time, so they
		// end together.
		iTween.ScaleTo(obj_exlain, iTween.Hash("x", 0, "islocal", true, "time", close_time, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(obj_body, iTween.Hash("x", 0, "y", 0, "islocal", true, "time", close_time, "easetype", iTween.EaseType.linear, "oncomplete", "OnCloseComplete_us", "oncompletetarget", gameObject));
	}
	
	private void OnPressedButtonSkip(EX2D_Button button)
	{
		// Acts only while the text is still typing: it shows the full text, stops the count so its
		// own completion never fires, and moves on to the body step so that step runs once.
		if (text_exlain.Text.Length < text_exlain_source.Length)
		{
			text_exlain.Text = text_exlain_source;
			iTween.Stop(text_exlain.gameObject);
			OnTextViewComplete();
		}
	}
	#endregion
}
