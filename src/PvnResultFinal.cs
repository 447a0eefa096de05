/*
 * Plays the end-of-match rank screen: rank title, placing, points gained or lost, and a gauge
 * toward the next rank, followed by any rank change and reward. Open fills every label from the
 * before and after rank data and the result, then starts a chain of child SimpleITween groups
 * picked by id. Each completion handler opens the next group. The gauge animates from the
 * pre-match points to the new total within the current rank band. If the rank changed, NewRank
 * runs, the band switches and the gauge animates again before the reward or close button appears.
 */
using UnityEngine;

public class PvnResultFinal : MonoBehaviour {

	public delegate void OnCloseCompleteDelegate();

	enum STATE{
		MAIN,
		CLOSE
	}

	const float GUAGE_TIME = 1.0f;

	[SerializeField]
	SysFontText text_title = null;

	[SerializeField]
	SysFontText text_rank = null;
	[SerializeField]
	SysFontText text_rank_new = null;
	[SerializeField]
	GameObject obj_rank_particle = null;
	[SerializeField]
	exSprite icon_order = null;
	[SerializeField]
	exSpriteFont text_order = null;
	[SerializeField]
	exSpriteFont text_point_up = null;
	[SerializeField]
	exSpriteFont text_point_down = null;
	[SerializeField]
	exSpriteFont text_next = null;
	[SerializeField]
	exSpriteBorder icon_guage_bar = null;
	//GuildPvNRewared
	[SerializeField]
	GameObject obj_reward_particle = null;
	[SerializeField]
	SysFontText text_reward = null;
	[SerializeField]
	GameObject text_reward_none = null;
	[SerializeField]
	exSprite icon_reward_rank = null;
	[SerializeField]
	exSprite icon_reward_present = null;
	[SerializeField]
	Animation obj_rank_effect = null;
	[SerializeField]
	GameObject obj_rank_effect_up = null;
	[SerializeField]
	GameObject obj_rank_effect_down = null;

	public bool isDbgAutoPlay = false;

	float guage_width;
	/// <summary>
	/// After-minus-before rank, where a positive value means promoted; the _temp copy is zeroed
	/// after the rank change so the second gauge pass goes to the reward branch.
	/// </summary>
	int rank_move_num;
	int rank_move_num_temp;
	GuildPvN.REWARD_TYPE reward_type;
	PvnUserResultData pvnUserResultData;
	PvnData bfPvnData;
	PvnData afPvnData;
	int rankPoint;
	QuestManager.QuestResult pvnResult;
	QuestManager.LoseType loseType;

	/// <summary>
	/// Bounds of the current rank band, the pre-match total, the post-match total, and the value
	/// shown while the gauge animates.
	/// </summary>
	int total_point_max;
	int total_point_min;
	int total_point_now;
	int total_point_new;
	int total_point_tmp;
	OnCloseCompleteDelegate onCloseCompleteDelegate;
	STATE state;
	// Use this for initialization
	void Start () {
		obj_rank_particle.SetActive(false);
		obj_reward_particle.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void Open(PvnUserResultData _pvnUserResultData
	                  , PvnData _bfPvnData
	                  , PvnData _afPvnData
	                  , int _rankPoint
	                  , QuestManager.QuestResult _pvnResult
	                  , QuestManager.LoseType _loseType
	                  , OnCloseCompleteDelegate handle = null) 
	{
		this.pvnUserResultData = _pvnUserResultData;
		this.bfPvnData = _bfPvnData;
		this.afPvnData = _afPvnData;
		this.rankPoint = _rankPoint;
		this.pvnResult = _pvnResult;
		this.loseType = _loseType;
		this.onCloseCompleteDelegate = handle;

		total_point_max = bfPvnData.nextBattlePoint;
		total_point_min = bfPvnData.upBattlePoint;
		// The match's battle points are subtracted to get the starting total; rankPoint 250 with
		// +30 earned starts the gauge at 220.
		total_point_now = rankPoint - pvnUserResultData.rewardData.battlePoint;
		total_point_new = rankPoint;
		total_point_tmp = total_point_now;
		rank_move_num = pvnUserResultData.afPvnRank - pvnUserResultData.bfPvnRank;
		rank_move_num_temp = rank_move_num;

		obj_rank_effect_up.SetActive(rank_move_num >0);
		obj_rank_effect_down.SetActive(rank_move_num <0);

		obj_rank_effect.gameObject.SetActive(false);
		obj_rank_effect.playAutomatically = false;

		// Valueの表示定義
		text_title.Text = bfPvnData.title;
		text_rank.Text = bfPvnData.name;
		text_rank_new.Text = afPvnData.name;
		text_rank_new.renderer.enabled = false;

		//ゲタ表示定義
		switch(_pvnResult){
		case QuestManager.QuestResult.Win:
			if(pvnUserResultData.order <= 3){
				// For a top-three win the placing sprite is prepared but kept hidden until
				// OnOpenParamHeaderComplete; other wins show the placing as text.
				icon_order.SetSprite(icon_order.atlas, icon_order.atlas.GetIndexByName("logo_juni0" + pvnUserResultData.order.ToString()), false);
                icon_order.Commit();
				icon_order.gameObject.SetActive(false);
				text_order.gameObject.SetActive(false);
			}else{
				icon_order.gameObject.SetActive(false);
				text_order.text = string.Format(GameString.GetString("RESULT_ORDER"), pvnUserResultData.order);
				text_order.Commit();
			}
			break;
		default:
			//LOSE処理
			icon_order.gameObject.SetActive(false);
			text_order.text = GameString.GetString("PVN_RESULT_RETIRE");
			text_order.Commit();
			break;
		}


		// Zero counts as a gain.
		if(pvnUserResultData.rewardData.battlePoint >= 0){
			text_point_up.text = pvnUserResultData.rewardData.battlePoint.ToString();
			text_point_up.Commit();
			text_point_down.gameObject.SetActive(false); // アップ表記
		}else{
			text_point_down.text = pvnUserResultData.rewardData.battlePoint.ToString();
			text_point_down.Commit();
			text_point_up.gameObject.SetActive(false); // ダウン表記
		}
		// Shows points still needed to reach the band's upper bound, refreshed as the gauge moves.
		text_next.text = (total_point_max - total_point_tmp).ToString();
		text_next.Commit();

		// The full bar width is captured once and scaled by the 0 to 1 fraction on every update.
		guage_width = icon_guage_bar.width;
		float guage_width_percent = this.CalcGuage01(total_point_now, total_point_min, total_point_max);
		icon_guage_bar.width = this.guage_width * guage_width_percent;
		icon_guage_bar.Commit();
		
		this.reward_type = GuildPvN.CheckRewardData(pvnUserResultData.rewardData);
		GuildPvN.ApplyRewardData(this.reward_type, pvnUserResultData.rewardData, text_reward, icon_reward_present);
		if(_pvnResult == QuestManager.QuestResult.Win){
			if(pvnUserResultData.order <= 3){
				icon_reward_rank.gameObject.SetActive(this.reward_type != GuildPvN.REWARD_TYPE.NONE);
				icon_reward_rank.SetSprite(icon_reward_rank.atlas, icon_reward_rank.atlas.GetIndexByName("logo_juni0" + pvnUserResultData.order.ToString()), false);
                icon_reward_rank.Commit();
			}
		}
		icon_reward_rank.gameObject.SetActive(false);
		// Reward text and icon show only when there is a reward; otherwise only the no-reward
		// label appears.
		text_reward.gameObject.SetActive(this.reward_type != GuildPvN.REWARD_TYPE.NONE);
		icon_reward_present.gameObject.SetActive(this.reward_type != GuildPvN.REWARD_TYPE.NONE);
		text_reward_none.SetActive(this.reward_type == GuildPvN.REWARD_TYPE.NONE);

		this.Open("RankHeader");
	}

	void Open(string id)
	{
		// Plays every child tween tagged with id; an id with no match starts nothing.
		SimpleITween[] items = this.GetComponentsInChildren<SimpleITween>();
		foreach (SimpleITween item in items) {
			if (item.id == id) {
				item.Play();
			}
		}
	}

	void OnOpenRankHeaderComplete()
	{
		this.Open("Rank");
	}

	void OnOpenRankComplete()
	{
		this.Open("ParamHeader");
	}
	void OnOpenParamHeaderComplete()
	{
		if (pvnUserResultData.order <= 3 && pvnResult == QuestManager.QuestResult.Win) {
			icon_order.gameObject.SetActive(true);
		}
		this.Open("Param");
	}

	void OnOpenParamComplete()
	{
		this.OpenGuageMove();
	}

	void OpenGuageMove()
	{
		// The target is clamped to the band so the bar stops at its edge; with band 100 to 300 and
		// a new total of 350, it stops at 300.
		int p_tmp = Mathf.Clamp(this.total_point_new, this.total_point_min, this.total_point_max);

		iTween.ValueTo(gameObject,
		               iTween.Hash("from", total_point_tmp,
		            "to", p_tmp,
		            "time", GUAGE_TIME,
		            "onupdate", "OnOpenGuageMoveUpdate",
		            "oncomplete", "OnOpenGuageMoveComplete"));
	}

	void OnOpenGuageMoveUpdate(float param)
	{
		total_point_tmp = (int)param;
		float guage_width_percent = this.CalcGuage01(param, this.total_point_min, this.total_point_max);
		icon_guage_bar.width = this.guage_width * guage_width_percent;
		icon_guage_bar.Commit();
		text_next.text = (total_point_max - total_point_tmp).ToString();
		text_next.Commit();
	}

	void OnOpenGuageMoveComplete()
	{
		// With no pending rank change this moves on to rewards or the close button; otherwise it
		// plays the rank effect, waits 0.75 s through a dummy ValueTo, and continues in
		// OnOpenRankMoveComplete.
		if (rank_move_num_temp == 0) {
			if (this.reward_type == GuildPvN.REWARD_TYPE.NONE) {
				// 報酬が無い場合のみ
				this.Open("CloseButton");
			} else {
				// 報酬表示
				if(pvnUserResultData.order <= 3 && pvnResult == QuestManager.QuestResult.Win){
					icon_reward_rank.gameObject.SetActive(true);
					this.Open("RewardOrder");
				}else{
					this.Open("Reward");
					if( rank_move_num <= 0)
					{
						// The item sound plays here only when not promoted, using the stronger
						// variant for a top-three win.
						bool win = pvnResult == QuestManager.QuestResult.Win && pvnUserResultData.order <= 3;
						EL_Singleton<SoundManager>.GetInstance().Play(win ? SoundManager.SE.ItemGet3 : SoundManager.SE.ItemGet2);
					}
				}
			}
		} else {
			obj_rank_effect.gameObject.SetActive(true);
			obj_rank_effect.Play();
			iTween.ValueTo(this.gameObject,
			               iTween.Hash("from", 0,
			            "to", 1,
			            "time", 0.75f,
			            "onupdate", "dummy",
			            "oncomplete", "OnOpenRankMoveComplete"));

			if(this.rank_move_num > 0)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.GuildRankUp);
			}else{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NG);

			}
		}
	}

	void OnOpenRankMoveComplete()
	{
		text_rank_new.renderer.enabled = true;
		Open("NewRank");
	}

	void OnOpenNewRankComplete()
	{
		// The old label takes the new rank name and the overlay hides; particles appear only for a
		// promotion.
		text_rank.Text = afPvnData.name;
		text_rank_new.renderer.enabled = false;
		if (rank_move_num > 0) {
			obj_rank_particle.SetActive(true);
		}
		this.rank_move_num_temp = 0;

		// Switches to the new rank's band and reruns the gauge from the clamped value; band 300 to
		// 600 then carries 300 on to 350.
		this.total_point_max = this.afPvnData.nextBattlePoint;
		this.total_point_min = this.afPvnData.upBattlePoint;
		this.OpenGuageMove();
	}

	void OnOpenRewardOrderComplete()
	{
		obj_reward_particle.SetActive(true);
		Open("Reward");
		if( rank_move_num <= 0)
		{
			bool win = pvnResult == QuestManager.QuestResult.Win && pvnUserResultData.order <= 3;
			EL_Singleton<SoundManager>.GetInstance().Play(win ? SoundManager.SE.ItemGet3 : SoundManager.SE.ItemGet2);
		}
	}
	

	void OnOpenRewardComplete()
	{
		Open("RewardGet");
	}

	void OnOpenRewardGetComplete()
	{
		Open("CloseButton");
	}

	void OnOpenCloseButtonComplete()
	{
	}

	float CalcGuage01(float _point_tmp, float _point_min, float _point_max)
	{
		// Fraction of the band covered, clamped to 0..1: band 100 to 300 with 250 gives 0.75, and
		// an empty or inverted band gives 0.
		float sub = _point_tmp - _point_min;
		float all = _point_max - _point_min;
		return Mathf.Clamp( all > 0 ? sub / all : 0, 0, 1);
	}

	public void Close(){
		OnCloseComplete();
	}
	void OnCloseComplete()
	{
		if(onCloseCompleteDelegate != null){
			this.onCloseCompleteDelegate();
		}
	}
	void OnPressedOK(EX2D_Button button)
	{
		// state starts as MAIN, the enum's first value, so only the first press closes.
		if(state != STATE.MAIN) return;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		state = STATE.CLOSE;
		this.Close();
	}

}
