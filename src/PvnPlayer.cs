/*
 * Replays one opponent's recorded quiz answers during a versus battle. SetData parses per-battle
 * result and timing strings into arrays. CheckTime is called with the remaining quiz time, and
 * once the recorded answer time has passed, Move hands this player to PvnBattleManager. ShowVoice
 * then shows a mark chosen by the recorded 0 or 1 result. CheckClear flags the opponent once its
 * last recorded turn is reached, and SetClearEffect starts a slide-in banner that Update and tween
 * callbacks carry through the CLEAR states. destroyWindow or Prepare resets the player.
 */
using System;
using UnityEngine;

public class PvnPlayer : MonoBehaviour {
	public const int STATE_IDLE = 0;
	public const int STATE_CLEAR = 1;
	public const int STATE_ANSWERED = 2;
	public const int STATE_CLEAR_MOVING = 3;
	public const int STATE_CLEAR_MOVE = 4;
	public const int STATE_CLEAR_MOVED = 5;
	public const int STATE_CLEARED = 6;

	/// <summary>
	/// Caps the turns stored per battle; extra comma-separated entries in a battle string are
	/// dropped.
	/// </summary>
	public const int BATTLE_TURN_MAX = 13;
	public GameObject leaderCard;
	public exSprite collect;
	public exSpriteFont level;
	public SysFontText clearMessage;
	GameObject clearWindow;
	public int state;
	PvnMatchUserData UserData;
	/// <summary>
	/// Recorded turn count per battle; CheckClear and AddScore treat it as the last valid turn
	/// index plus one.
	/// </summary>
	int[] turn;
	public float[,] aTime;
	/// <summary>
	/// Per battle and turn this holds 1 or 0: any other parsed value becomes 0, and the last turn
	/// of each battle is forced to 1.
	/// </summary>
	int[,] aCollect;
	int currentBattle;
	int currentTurn;
	float timeSpawn;

	public void SetData(PvnMatchUserData _dat)
	{
		UserData = _dat;
		// Data that is empty or begins with the separator is rejected and leaves the arrays
		// unassigned.
		if (UserData.quizResult == string.Empty || UserData.quizResult[0] == '|') {
			Debug.LogError(string.Format("Invalid Data!!! : {0}",UserData.quizResult));
			return;
		}

		// Battles are split by '|' and turns by ','; "0,1,0|1" gives two battles with 3 and 1
		// turns, and the time string is split the same way so entries line up by index.
		string[] stRslt = UserData.quizResult.Split(new char[]{'|'});
		string[] stTime = UserData.quizTime.Split(new char[]{'|'});
		int cnt = stRslt.Length;
		turn = new int[cnt];
		aCollect = new int[cnt, BATTLE_TURN_MAX];
		aTime = new float[cnt, BATTLE_TURN_MAX];
		for(int i = 0; i < cnt; i++)
		{
			string[] rsltArray = stRslt[i].Split(new char[]{','});
			string[] timeArray = stTime[i].Split(new char[]{','});
			int iMax = Mathf.Min(rsltArray.Length, BATTLE_TURN_MAX);
			turn[i] = iMax;

			for(int j = 0; j < iMax; j++)
			{
				int itmp = 0;
				if (int.TryParse(rsltArray[j], out itmp))
				{
					if(itmp != 0 && itmp != 1) itmp = 0;
				}
				// The final recorded turn is always stored as 1, so "0,1,0" is stored as 0,1,1.
				if(j == (iMax-1)) itmp = 1;
				aCollect[i, j] = itmp;
				float ftmp = 0.0f;
				if (float.TryParse(timeArray[j], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ftmp))
				{
					aTime[i, j] = ftmp;
				}
				else{
					aTime[i, j] = 0.0f;
				}
			}
		}
		Utils.DeactivateChildren(collect.gameObject, false);
	}

	public void SetTexture(Texture2D _tex)
	{
		leaderCard.renderer.material.mainTexture = _tex;
	}

	void Update()
	{
		switch(state)
		{
		case STATE_CLEAR_MOVE:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0.0f)
			{
				iTween.MoveTo(this.gameObject,
				              iTween.Hash("x",-100,
				            "time", 0.5f,
				            "easetype", iTween.EaseType.easeInOutQuad,
				            "oncomplete", "OnClearMoved"));
				state = STATE_CLEAR_MOVING;
			}
			break;
		}
	}

	public void Prepare()
	{
		state = STATE_IDLE;
		Utils.DeactivateChildren(collect.gameObject, false);
	}
	
	public void CheckTime(int _battleCnt, float _time, int _turn)
	{
		if(state != STATE_IDLE) return;
		currentTurn = _turn;
		currentBattle = _battleCnt;
		// _time is treated as remaining time, so the difference is elapsed time; with 3.5 seconds
		// elapsed and a recorded 3.2 for this turn, the player answers now.
		if(QuizManager.kDefaultQuizTime - _time > aTime[_battleCnt, _turn])
		{
			Move();
		}
	}

	public void UpdateCurrentBattle(int _battleCnt)
	{
		currentBattle = _battleCnt;
	}
	
	public void Move()
	{
		EL_Singleton<PvnBattleManager>.GetInstance().AttachAnswer(this);
		// Leaving IDLE stops further CheckTime calls until Prepare resets the state.
		state = STATE_ANSWERED;
	}

	void OnAnswerMoved()
	{
		ShowVoice();
	}

	public void ShowVoice()
	{
		Utils.DeactivateChildren(collect.gameObject, true);
		if(aCollect[currentBattle, currentTurn] == 0)
		{
			collect.SetSprite(collect.atlas, collect.atlas.GetIndexByName("batu"), false);
			collect.Commit();
		}
		else{
			collect.SetSprite(collect.atlas, collect.atlas.GetIndexByName("maru"), false);
			collect.Commit();
		}
		// Flattening the mark vertically and tweening y back to 1 over 0.1 s makes it pop in.
		collect.transform.localScale = new Vector3(1, 0, 1);
		iTween.ScaleTo(collect.gameObject,
		              iTween.Hash("y",1,
		            "time", 0.1f,
		            "easetype", iTween.EaseType.easeInOutQuad));
	}

	public bool CheckClear(int _turn)
	{
		bool isClear = false;
		// With 3 recorded turns, _turn 2 qualifies; once CLEARED, the flag is not raised again.
		if(state !=STATE_CLEARED && _turn + 1 >= turn[currentBattle])
		{
			//當turn中の答案も終わった
			state = STATE_CLEAR;
			isClear = true;
		}
		return isClear;
	}

	public void AddScore(int _index)
	{
		for(int i = 0; i<turn[currentBattle]; i++)
		{
			EL_Singleton<PlayersStatus>.GetInstance().AddPvnData(_index,
			                                                     1,
			                                                     aTime[currentBattle, i]);
		}
	}

	public void SetClearEffect(Vector3 winPos, float delay)
	{
		Utils.DeactivateChildren(collect.gameObject, false);
		iTween.Stop(this.gameObject);

		leaderCard.transform.localScale = new Vector3(1, 1, 1);
		this.transform.position = new Vector3(600.0f, winPos.y, winPos.z - 10.0f);
		clearWindow = Instantiate(Resources.Load("Prefabs/Battle/Effect/AlphaWindow")) as GameObject;
		clearWindow.transform.parent = this.transform;
		clearWindow.transform.position = new Vector3(780.0f, winPos.y, winPos.z - 10.0f);
		clearWindow.GetComponentInChildren<SysFontText>().Text
			= string.Format(GameString.GetString("BATTLE_KACHINUKE"), UserData.name);
		// Counted down in Update; when it goes negative, the first slide to x = -100 starts.
		timeSpawn = delay;
		state = STATE_CLEAR_MOVE;
	}

	void OnClearMoved()
	{
		// After a 1 s pause, the card and its child banner slide far left, then OnClearAway
		// restores the half scale and drops the banner.
		iTween.MoveTo(this.gameObject,
		              iTween.Hash("x",-1000,
		            "time", 0.5f,
		            "delay", 1.0f,
		            "easetype", iTween.EaseType.easeInOutQuad,
		            "oncomplete", "OnClearAway"));
	}

	void OnClearAway()
	{
		leaderCard.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		Destroy(clearWindow);
		clearWindow = null;
		state = STATE_CLEAR_MOVED;
	}
	public void destroyWindow()
	{
		if(clearWindow != null)
		{
			Destroy(clearWindow);
			clearWindow = null;
			iTween.Stop(this.gameObject);
			this.transform.localPosition = new Vector3(800, 0, 0);
			leaderCard.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		}
		// Every state of the clear sequence collapses to CLEARED, which CheckClear then refuses to
		// overwrite.
		switch(state)
		{
		case STATE_CLEAR:
		case STATE_CLEAR_MOVING:
		case STATE_CLEAR_MOVE:
		case STATE_CLEAR_MOVED:
			state = STATE_CLEARED;
			break;
		}
	}
}
