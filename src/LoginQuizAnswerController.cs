/*
 * Lays out and animates the LoginQuizAnswer children. Start collects them sorted by GameObject
 * name and remembers the first one's local position as the top slot. Initialize must run after
 * Start, and info must hold at least as many entries as there are answers. AnimateResult moves the
 * chosen answer to the top slot and slides the others off.
 */
using UnityEngine;
using System.Linq;

public class LoginQuizAnswerController : MonoBehaviour {

	private const float OUT_SCREEN = 600f;
	private const float ANIM_DUL = 0.05f;

	private Vector3 m_answerTopLocalPos;	// アンサーパネルの一番上のポジション

	private LoginQuizAnswer[] answers;

	// Use this for initialization
	void Start () {
		answers = GetComponentsInChildren<LoginQuizAnswer> ()
			.OrderBy(lqa => lqa.gameObject.name)
				.ToArray();

		m_answerTopLocalPos = answers [ 0 ].transform.localPosition;
	}

	/// <summary>
	/// Initialize the specified info.
	/// </summary>
	/// <param name="info">解答の情報</param>
	public void Initialize( LoginQuizData.AnswerInfo[] info )
	{
		for ( int i = 0; i < answers.Length; i++ ) {
			answers[i].Initialize(info[i]);
		}
	}

	public void SetActive( bool isActive )
	{
		foreach (var ans in answers) {
			ans.GetComponent<EX2D_Button>().ButtonEnable = isActive;
		}
	}

	public void AnimateResult( bool isCorrect )
	{
		int num = 0;
		foreach (var ans in answers) {
			// Only answers that leave increment num, so their exits are staggered by 0.05s each:
			// 0, 0.05, 0.1.
			var dul = num * ANIM_DUL;
			// 正解した時
			if ( isCorrect ) {
				// 正解したやつだったらセンタリング
				if ( ans.IsSelect ) {
					iTween.MoveTo ( ans.gameObject, iTween.Hash ( "islocal", true, "y", m_answerTopLocalPos.y, "deleay", 0.3f));
					ans.ShowResult (); // 正解か不正解の画像を表示する
				}else{	// 正解したやつじゃなかったら退場
					// MoveAdd shifts by the given amount, here the current x minus 600; e.g. x 0
					// moves 600 units left.
					iTween.MoveAdd( ans.gameObject, iTween.Hash( "islocal", true, "x", ans.transform.localPosition.x - OUT_SCREEN, "delay", dul ) );
					++num;
				}
			// 不正解の時
			}else{
				if (ans.IsSelect) {	// 選んでいた場合
					iTween.MoveTo ( ans.gameObject, iTween.Hash ( "islocal", true, "y", m_answerTopLocalPos.y, "deleay", 0.3f));
					ans.ShowResult (); // 正解か不正解の画像を表示する
				}else if(ans.IsCorrect){	// 選んでおらず、正解であった場合
					// On a wrong pick, the correct answer that was not chosen stops 70 below the
					// top slot, under the chosen one.
					iTween.MoveTo ( ans.gameObject, iTween.Hash ( "islocal", true, "y", m_answerTopLocalPos.y - 70.0f, "deleay", 0.3f));
					ans.ShowResult (); // 正解か不正解の画像を表示する
				}else{	// それ以外のやつは退場させる
					iTween.MoveAdd( ans.gameObject, iTween.Hash( "islocal", true, "x", ans.transform.localPosition.x - OUT_SCREEN, "delay", dul ) );
					++num;
				}
			}
		}
	}
}
