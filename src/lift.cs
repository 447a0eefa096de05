/*
 * Moves an object between two rail points with a trapezoid speed profile. After SetRail, Play
 * works out a constant acceleration for 3 seconds, a cruise phase, and a constant deceleration for
 * 3 seconds. Update then adds the current speed to localPosition each frame. Play acts only in
 * WAIT with a rail set, and reverse swaps the two ends. With looping on, a finished run waits
 * m_loopWait seconds in LOOP and then plays in the other direction, so the object shuttles. Motion
 * is added to the current local position, so the run ends at the far end only if it began at the
 * near one.
 */
using UnityEngine;

//-------------------------------------------------------------------------------
/*
 * クレーンゲームとか、わくぴたに実装されてる上下移動を模倣したモーション
 * 動く処理を実装
 * 
 * m_startPosからm_endPosに動く処理を行う
 * 
 * 動く時、一定時間一定の加速で加速し、一定速度をキープして、一定時間で減速して止まる。
 * ループも可能
 * ループさせ続けた場合、割り込みにも対応
 */
//-------------------------------------------------------------------------------
public class Lift : MonoBehaviour {

	private enum State{
		INIT,
		WAIT,
		RUN,
		LOOP,
		MAX,
	}

	//-------------------------------------------------------------------------------
	/*
	 * 局所データ
	 */
	//-------------------------------------------------------------------------------
	//レールの始点、終点
	Vector3 m_startPos;
	Vector3 m_endPos;
	bool	m_isSetRail;
	/// <summary>
	/// Records the direction of the last Play, so a loop can alternate it.
	/// </summary>
	bool	m_reverse;

	//実際に動く移動の始点、終点
	Vector3 m_moveStart;
	Vector3 m_moveEnd;
	//動く時間
	float	m_moveTime;
	//動きの待ち時間
	float	m_waitTime;
	//位置更新用
	Vector3 m_speed;
	Vector3 m_startAdd;
	Vector3 m_endAdd;
	Vector3 m_normalSpeed;
	float	m_startTime;
	float	m_endTime;
	//動きの状態
	State	m_state;

	//ループするか
	bool	m_isLoop;
	//ループの間隔
	float	m_loopWait;

	//-------------------------------------------------------------------------------
	/*
	 * 定数
	 */
	//-------------------------------------------------------------------------------
	static readonly float MOVE_START_TIME  = 3.0f;
	static readonly float MOVE_NORMAL_TIME = 25.0f;
	static readonly float MOVE_END_TIME    = 3.0f;
	
	/// <summary>
	/// The total is 31 seconds. The rail vector divided by this gives the base speed that Play
	/// builds on.
	/// </summary>
	float MOVE_TOTAL_TIME = MOVE_START_TIME + MOVE_NORMAL_TIME + MOVE_END_TIME;

	//-------------------------------------------------------------------------------
	/*
	 * public関数
	 */
	//-------------------------------------------------------------------------------
	public void Initialize(){
	}

	//レールの両端を設定する
	public void SetRail(Vector3 start, Vector3 end){
		m_startPos = start;
		m_endPos	= end;
		m_isSetRail = true;

		// Setting a rail always returns to WAIT, even in the middle of a run.
		m_state = State.WAIT;
	}

	//ループを設定
	public void SetLoop(bool isLoop, float loopWait){
		m_isLoop = isLoop;
		m_loopWait = 	loopWait;
	}

	//状態をRUNにして、開始はmoveStartFrom、終わりはmoveEndToを目的とし、移動を開始
	public void Play(bool reverse = false){
		//動かない状態なら、
		if(m_state != State.WAIT || !m_isSetRail){
			// Also ignored in RUN and LOOP, so calling Play again during a run does nothing.
			return;
		}

		if(reverse){
			m_moveStart	= m_endPos;
			m_moveEnd	= m_startPos;
		}else{
			m_moveStart	= m_startPos;
			m_moveEnd	= m_endPos;
		}

		m_reverse = reverse;
		m_moveTime	= 0.0f;
		// For a rail 31 units along x, the base speed is 1, the phases cover 3, 25 and 3 units,
		// the cruise speed is 2, and the cruise lasts 25 / 2 = 12.5 seconds, so the run ends after
		// 18.5 seconds.
		m_state = State.RUN;

		//進むとして、速度、
		Vector3 speedy = (m_moveEnd - m_moveStart) / (MOVE_TOTAL_TIME);
		//その速度の時、加速する距離
		Vector3 dist0 = MOVE_START_TIME * speedy;
		//その時、一定速度で等速運動する距離
		Vector3 dist1 = MOVE_NORMAL_TIME * speedy;
		// With a constant acceleration from rest, covering 3 units in 3 seconds gives a = 2·3/9 ≈
		// 0.667, so the speed ends at 2, twice the base speed. Braking from 2 over 3 units gives
		// (3 - 6)·2/9 ≈ -0.667, which returns the speed to 0.
		Vector3 dist2 = MOVE_END_TIME * speedy;

		//最初は止まっている
		m_speed = Vector3.zero;
		//速度0で加速して、時間終了時にspeedyになる。
		m_startAdd = GetAddForce(m_speed, dist0, MOVE_START_TIME);

		//一定速度で動く所は等速度なので、
		//何秒動いても意味は変わらず、距離だけが重要だが、初速度がdist0の設定のせいで、移動距離がくる。
		m_normalSpeed = m_speed + m_startAdd * MOVE_START_TIME;

		//終点での動く値を求める、計算方法は単純移動の時と同じ
		m_endAdd = GetAddForce(m_normalSpeed, dist2, MOVE_END_TIME);
		// This is the cruise duration. An axis with zero movement counts as zero, and Max
		// picks the other axis. A rail of equal start and end is not handled.
		m_startTime = Mathf.Max(
			 m_normalSpeed.x == 0.0f ? 0.0f : dist1.x / m_normalSpeed.x, 
			 m_normalSpeed.y == 0.0f ? 0.0f : dist1.y / m_normalSpeed.y
		);
	}

	//-------------------------------------------------------------------------------
	/*
	 * mono
	 */
	//-------------------------------------------------------------------------------
	void Update () {
		switch(m_state){
			case State.RUN		: OnUpdateMove(); break;
			// In LOOP with looping switched off, the object stays parked; a later SetLoop(true,
			// ...) resumes the countdown.
			case State.LOOP		: if(m_isLoop){OnUpdateLoopWait();}; break;
		}
	}

	void OnUpdateLoopWait(){
		//待ち時間を計算
		m_waitTime -= Time.deltaTime;
		//待ち時間終わったら、ループ
		if(m_waitTime <= 0.0f){
			m_state = State.WAIT;
			// State is set to WAIT first, because Play ignores every other state, and the
			// direction is flipped relative to the last run.
			Play(m_reverse? false:true);
		}
	}
	//-------------------------------------------------------------------------------
	/*
	 * private関数
	 */
	//-------------------------------------------------------------------------------
	void OnUpdateMove(){
		//移動
		m_moveTime += Time.deltaTime;
		//動く時間終わったら終了
		if(m_moveTime >= MOVE_START_TIME + m_startTime + MOVE_END_TIME){
			//ループさせていたら、ループさせて待ち状態にする
			if(m_isLoop){
				// m_waitTime is the countdown that OnUpdateLoopWait consumes.
				m_waitTime = m_loopWait;
				m_state = State.LOOP;
			//ループさせていなかったら終わり
			}else{
				m_state = State.WAIT;
			}
			return;
		}
		//加速時間中
		if(m_moveTime <= MOVE_START_TIME) {
			//加速処理
			m_speed = m_speed + m_startAdd * Time.deltaTime;
		//等速度はそのまま
		}else if(m_moveTime <= MOVE_START_TIME + m_startTime){
		//終了してから
		}else{
			//今動いている速度を算出
			m_speed = m_speed + m_endAdd * Time.deltaTime;
		}

		//算出した速度を足していく
		gameObject.transform.localPosition += m_speed * Time.deltaTime;
	}

	//指定した速度、距離になるように、と同時に進む力を計算
	Vector3 GetAddForce(Vector3 curSpeed, Vector3 maxSpeed, Vector3 dist){
		//加速度を求める時・・
		//V ^ 2 = 2*a*P
		//速度の2乗（最大速度）
		Vector3 curSpeed2Dim = new Vector3(maxSpeed.x *maxSpeed.x , maxSpeed.y * maxSpeed.y, maxSpeed.z * maxSpeed.z);
		//速度の2乗（今の速度）
		Vector3 maxsSpeed2Dim = new Vector3(curSpeed.x * curSpeed.x, curSpeed.y*curSpeed.y, curSpeed.z*curSpeed.z);

		//速度の2乗の差
		Vector3 velocitySub =  curSpeed2Dim - maxsSpeed2Dim;

		Vector3 dist2 = 2.0f * dist;

		// Solves v² = u² + 2as per axis for a = (max² - cur²) / (2·dist). For example, cur 0, max
		// 2 and dist 3 give 4/6 ≈ 0.667. An axis with zero distance gets zero.
		Vector3 accell = new Vector3(dist2.x == 0.0f? 0.0f: velocitySub.x/dist2.x,
			dist2.y == 0.0f? 0.0f: velocitySub.y/dist2.y,
			dist2.z == 0.0f? 0.0f: velocitySub.z/dist2.z
			 );

		return accell;
	}

	//距離がtimeの間で変動するものを算出
	Vector3 GetAddForce(Vector3 curSpeed, Vector3 dist,float time){
		// Comes from s = ut + at²/2, giving a = 2(s - ut)/t², which covers dist in exactly time
		// seconds starting from curSpeed.
		return (dist - curSpeed*time) * (2.0f / (time*time));
	}
}
