/*
 * A Unity component that scrolls its text horizontally in a loop when the text is wider than a
 * fixed box. Start must run first: it caches the text component, blanks it, and records the
 * starting local position. Update waits one frame, then starts the first scroll. From then on,
 * iTween completion callbacks keep the cycle going: scroll left, pause, snap back, and scroll
 * again.
 */
using UnityEngine;
using Text = SysFontText;

public class GachaTelop : MonoBehaviour {

  public enum STATE {
    WAIT,              // 待機.
    INIT,              // 初期.
    EXEC,              // 実行.
  }

  //---- Public variable --------------------------------------------
  /// 流れる速さ
  public float telop_scroll_speed = 75f;
  /// 流れる間隔
  public float telop_scroll_delay = 2f;
  //---- Private variable -------------------------------------------
  private Text m_text_telop;					//テロップのテキスト
	private Vector3 Telop_default_pos;			//テロップ初期位置
	
  /// <summary>
  /// This goes from WAIT to INIT to EXEC over the first two Update calls. EXEC has no case, so
  /// Update starts the scroll only once.
  /// </summary>
  private STATE m_state = STATE.WAIT;
  //-----------------------------------------------------------------

  //---- MonoBehaviour methods --------------------------------------
	// Use this for initialization
	void Start(){
    //テキスト参照設定
		m_text_telop = GetComponent(typeof(Text)) as Text;
    // テロップのテキスト初期化.
    m_text_telop.Text = string.Empty;
    //初期位置設定
		Telop_default_pos = gameObject.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update(){

		switch( m_state ) {
		case STATE.WAIT:						//0
			m_state = STATE.INIT;
			break;
			
		case STATE.INIT:							//1
			m_state = STATE.EXEC;
			//テロップスクロール
			TelopMoveStart();
			break;
		}
	
	}
	
	//---- Private methods --------------------------------------------

	void TelopMoveStart(){

		// This is the visible width in pixels. Example: a 600-pixel text gives move_width 150. At
		// speed 75 that takes two seconds, after a two-second delay.
		int TextConut		= 450;			//テキスト範囲

		//テロップのテキスト幅取得
		int width = m_text_telop.TextWidthPixels;

		// 文字列が枠内に収まるならスクロールしなくていい
		int move_width = width-TextConut;
		// Returning here stops the cycle for good. No tween is started, so no callback ever calls
		// this method again.
		if (move_width <= 0) {
			return;
		}
		
    //座標初期化
    gameObject.transform.localPosition	= Telop_default_pos;

    //移動させんぞ(スピードバージョン)
    iTween.MoveTo(gameObject, iTween.Hash("x", gameObject.transform.localPosition.x-move_width, "islocal", true,
      "speed", telop_scroll_speed, "delay", telop_scroll_delay, "oncomplete", "OnTelopMoveComplete", "easetype", iTween.EaseType.linear));

	}

	//テロップスクロールの完了
	void OnTelopMoveComplete(){

		// TelopLateDelayStart tweens to the current x. Nothing moves, so this only holds the
		// scrolled-out position for telop_scroll_delay.
		TelopLateDelayStart();
	}

	//テロップ後の待ち時間開始
	void TelopLateDelayStart(){

		//移動させんぞ(スピードバージョン)
    iTween.MoveTo(gameObject, iTween.Hash("x", gameObject.transform.localPosition.x, "islocal", true,
      "speed", telop_scroll_speed, "delay", telop_scroll_delay, "oncomplete", "OnTelopLateDelayComplete", "easetype", iTween.EaseType.linear));
	}

	//テロップ後の待ち時間完了
	void OnTelopLateDelayComplete(){
		// TelopMoveStart resets to the default position and measures the width again. A text
		// change made between cycles therefore sets the next scroll distance.
		TelopMoveStart();
	}

}
