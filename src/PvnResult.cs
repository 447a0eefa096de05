/*
 * Shows the running or final standings of a versus battle as a scrolling list. Open gathers the
 * local player's and every opponent's turn count and total time, sorts them with PvnScore.Sort,
 * and spawns one row per entry that slides up into place. It then stores the new order as the last
 * rank for the next call. On the final screen it swaps the title and, for a top-three finish,
 * spawns the rank-in effect after a short wait. Close disables buttons, completes at once and
 * invokes the caller's delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvnResult : MonoBehaviour
{
	[SerializeField]
	GameObject swipe_target = null;
	[SerializeField]
	exSprite obj_title = null;

	STATE state = STATE.INIT;
	TYPE type;
	public float open_close_time = 0.3f;
	public float list_default_y = 120.0f;
	public float list_line_height = 10f;
	public float list_line_height_final_top3 = 20f;
	public float swipe_max_y_offset = -400f;
	public float dbg_y = -500f;
	public float dbg_delay_rate = 0.1f;
	public float dbg_delay_offset = 1f;
	OnCloseCompleteDelegate onCloseCompleteDelegate;

	GameObject[] obj_list = null;
	int my_rank;

	public class PvnScore
	{
		/// <summary>
		/// Id of the local player's entry, read by the comparer to break ties in its favour; Open
		/// sets it to the opponent count.
		/// </summary>
		public static int my_id;
		public int id;
		public int turn;
		public float time;
		public int rank_now;
		public int rank_last;

		public PvnScore(int _id, int _turn, float _time)
		{
			this.id = _id;
			this.turn = _turn;
			this.time = _time;
			Debug.Log("PvnScore:" + this.id.ToString() + ", " + this.turn.ToString() + ", " + this.time.ToString());
		}

		public class Sort : IComparer
		{
			// 大きいが上、小さいが下
			public int Compare(System.Object _x, System.Object _y)
			{
				// Orders by fewer turns first (5 against 7 returns -2), then by smaller total
				// time, then the local player ahead of an equal opponent, then by lower id.
				PvnScore x = (PvnScore)_x;
				PvnScore y = (PvnScore)_y;
				
				//同じオブジェクト
				if (x == y) { return 0; }
				
				//問題数 大 > 小
				if (x.turn != y.turn) { return x.turn - y.turn; }
				
				//総制限時間 小 > 大
				if (x.time != y.time) { return x.time < y.time ? -1 : 1; }

				//自分 > 他人
				if (x.id == my_id) { return -1; }
				if (y.id == my_id) { return 1; }
				
				//id 若い順
				return x.id - y.id;
			}
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public void Open(TYPE _type, OnCloseCompleteDelegate handle = null)
	{
		this.state = STATE.OPEN;
		this.type = _type;
		this.onCloseCompleteDelegate = handle;

		Utils.DeactivateChildren(this.gameObject, true);

		ArrayList pln_list = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList();
		Texture2D[] tex_list = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserTexture();
		int player_max = EL_Singleton<PlayersStatus>.GetInstance().pvnPlayerNum;
		int my_turn = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTurn;
		float my_time = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;
		int[] turn_list = EL_Singleton<PlayersStatus>.GetInstance().pvnTotalTurn;
		float[] time_list = EL_Singleton<PlayersStatus>.GetInstance().pvnTotalTime;
		int[] last_rank = EL_Singleton<GameManager>.GetInstance().GetPvnLastRank();

		int[] rank_now = new int[player_max + 1];
		ArrayList score_list = new ArrayList();
		
		// Opponents take ids 0 to player_max-1, matching their data list and texture indices, so
		// the local player gets the next id and rank_now needs player_max+1 slots.
		int id = player_max;
		PvnScore.my_id = id;
		PvnScore score = new PvnScore(id, my_turn, my_time);
		score_list.Add(score);
		for (int i = 0; i < player_max; i++) {
			score = new PvnScore(i, turn_list[i], time_list[i]);
			score_list.Add(score);
		}
		
		score_list.Sort(new PvnScore.Sort());

		obj_list = new GameObject[score_list.Count];
		float height = 0f;
		for (int i = 0; i < obj_list.Length; i++) {
			obj_list[i] = Instantiate(Resources.Load("Prefabs/Guild/GuildPvNList")) as GameObject;
			obj_list[i].transform.parent = swipe_target.transform;
			// Each row starts dbg_y below its final spot and tweens up with staggered delays; with
			// the defaults, row 2 waits 0.1*2+1 = 1.2 s.
			obj_list[i].transform.localPosition = new Vector3(0f, list_default_y - height + dbg_y, -1);
			obj_list[i].transform.localScale = Vector3.one;
			iTween.MoveTo(obj_list[i], iTween.Hash("y", list_default_y - height, "islocal", true, "delay", dbg_delay_rate * i + dbg_delay_offset, "easetype", iTween.EaseType.easeOutQuart));

			PvnScore p_score = (PvnScore)score_list[i];
			Texture2D tex = null;
			FriendData fdt = new FriendData();
			if (p_score.id == id)
			{
				fdt.name = EL_Singleton<PlayersStatus>.GetInstance().UserName;
				fdt.level = EL_Singleton<PlayersStatus>.GetInstance().Level;
				fdt.leaderCardAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().attr;				
				tex = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().smallTexture;
				fdt.leaderCardRarity = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().rarity;
			}
			else
			{
				PvnMatchUserData pud = (PvnMatchUserData)pln_list[p_score.id];
				fdt.name = pud.name;
				fdt.level = pud.lv;
				fdt.leaderCardAttr = pud.leaderCard.attr;					
				tex = tex_list[p_score.id];
				fdt.leaderCardRarity = pud.leaderCard.rarity;
			}

			p_score.rank_now = i;
			// Without a stored previous ranking, rank_last is -1.
			p_score.rank_last = last_rank == null ? -1 : last_rank[p_score.id];

			obj_list[i].GetComponent<GuildPvNList>().Setup(fdt,
				                                               tex,
				                                               p_score,
				                                               this.type, (p_score.id == id));
			height += obj_list[i].GetComponent<GuildPvNList>().GetHeight();
			// The accumulated height sets the next row's offset; the first three rows of the final
			// list get the larger gap.
			height += type == TYPE.FINAL && i < 3 ? list_line_height_final_top3 : list_line_height;
			rank_now[p_score.id] = i;
		}

		// Stored by id so that the next Open can show each player's previous place; the total
		// height, less the offset, also sets the swipe range below.
		EL_Singleton<GameManager>.GetInstance().SetPvnLastRank(rank_now);

		// スワイプ範囲更新
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo() { target = this.swipe_target, pos_max = new Vector2(0, System.Math.Max(0, height + swipe_max_y_offset)) });

		// Finalなら、タイトル更新。１〜３位ならエフェクト再生
		if (this.type == TYPE.FINAL) {
			int index = this.obj_title.atlas.GetIndexByName("tournament_resultsFinal_title 1");
			this.obj_title.SetSprite(this.obj_title.atlas, index, false);
			this.obj_title.Commit ();

			// rank_now is 0-based, so 1 means first place; the ValueTo only serves as a 0.7 s
			// timer before the effect spawns.
			this.my_rank = rank_now[id] + 1;
			if (this.my_rank <= 3) {
				iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.7f, "onupdate", "dummy", "oncomplete", "OnRankInEffectStart"));
			}
		}
	}

	void OnRankInEffectStart()
	{
		GameObject go = Instantiate(Resources.Load("Prefabs/Battle/PvnResultRankIn")) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0f, 0f, -100);
		// Passes the 1-based place so the effect shows the matching graphic; its close callback
		// does nothing here.
		go.GetComponent<PvnResultRankIn>().Open(this.my_rank, () => {
		});
	}

	private void OnOpenComplete()
	{
		this.state = STATE.OPENED;
	}	

	public void Close()
	{
		EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
		foreach (EX2D_Button button in buttons) {
			button.ButtonEnable = false;
		}

		// Stopping tweens cancels a pending rank-in timer, and completion then runs immediately
		// instead of waiting for an animation.
		iTween.Stop(this.gameObject);

		this.state = STATE.CLOSE;

		// なんか遅いなー 瞬間に変更
		this.OnCloseComplete();
	}

	private void OnCloseComplete()
	{
		this.state = STATE.CLOSED;

		if (this.onCloseCompleteDelegate != null) {
			this.onCloseCompleteDelegate();
		}
	}

	public delegate void OnCloseCompleteDelegate();

	private void OnPressedNext(EX2D_Button button)
	{
		// Relies on enum order: CLOSE and CLOSED come after the open states, so presses after
		// closing are ignored.
		if(state >= STATE.CLOSE) return;
		this.Close();
	}


	public enum TYPE
	{
		INTERRIM,
		FINAL
	}

	public enum STATE
	{
		INIT,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED,
	}
}
