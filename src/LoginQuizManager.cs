/*
 * Runs the login quiz flow: it fetches quiz data, records the quiz's hold and playable flags in
 * the player status, and then either opens the quiz UI or exits at once. Setup starts the full
 * flow and Verify only refreshes the flags, and both share one completion callback. Any failed
 * fetch shows an error dialog whose OK re-runs the same entry point, so the request repeats until
 * data arrives. Exiting calls the stored exit callback and then destroys this object, so each
 * instance serves only one run.
 */
using UnityEngine;
using System;

/// <summary>
/// ログインクイズを起動・終了管理します
/// </summary>
public class LoginQuizManager : MonoBehaviour {
	private LoginQuizData m_quizData = null;
	private Action m_onExit = null;
	private Action m_onStart = null;
	/// <summary>
	/// Selects the branch for both the completion callback and the error retry; Setup never clears
	/// it, so it stays true once Verify has run.
	/// </summary>
	private bool m_verifyOnly;	// 成功確認のみ

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( Action onStart, Action onExit) {
		m_onStart = onStart;
		m_onExit = onExit;
		NetworkRequestManager.GetInstance().requestLoginQuizData( onLoginQuizDataComplete);
	}

	/// <summary>
	/// 検証のみ実行
	/// </summary>
	public void Verify( Action onExit) {
		m_onExit = onExit;
		// Cleared before the request goes out; a successful response overwrites it from the quiz
		// data.
		EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = false;
		m_verifyOnly = true; // 成功確認のみ true
		NetworkRequestManager.GetInstance().requestLoginQuizData( onLoginQuizDataComplete);
	}

	/// <summary>
	/// ログインクイズ取得コールバック
	/// </summary>
	private void onLoginQuizDataComplete( int result, LoginQuizData login_quiz_data) {
		bool isNetWorkError = false;
		// A result of -3 alone raises no error dialog, but a null payload with -3 still does,
		// through the null check below.
		if( result == -3)
		{
			// -3 は通信エラーとして扱わない
		}
		else if( result < 0) {
			isNetWorkError = true;
		}
		if( login_quiz_data == null) {
			isNetWorkError = true;
		}

		// 通信エラー
		if( isNetWorkError) {
			// The retry re-runs Verify or Setup with the callbacks already stored, so a second
			// failure shows the dialog again.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, result, (_result) => {
				if( m_verifyOnly) {
					this.Verify( m_onExit);
				}
				else {
					this.Setup( m_onStart, m_onExit);
				}
			});
			return;
		}

		m_quizData = login_quiz_data;
		EL_Singleton<PlayersStatus>.GetInstance().SetHoldLoginQuiz( m_quizData.IsHold()); // 保留問題を保持

		// In verify mode this value is final; when the quiz is about to run, the next branch
		// resets it to false.
		EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = m_quizData.IsExecutable(); // クイズの実行可否で設定

		// クイズが実行可能な場合はPrefabLoad、検証専用の場合はLoad再生成を省く
		if ( m_quizData.IsExecutable() && !m_verifyOnly) {
			// 実行済みとして不可に設定
			EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = false;
			OnStart(); // コールバック
			// クイズUI生成
			GameObject quiz_ui = (GameObject)Instantiate( Resources.Load( "Prefabs/LoginQuiz/LoginQuizUI"));
			// 自身の子として貼り付け
			quiz_ui.transform.parent = this.transform;
			quiz_ui.transform.localPosition = Vector3.zero;
			// セットアップ
			LoginQuizController controller = quiz_ui.GetComponent< LoginQuizController>();
			// The controller takes OnExit as its finish callback, so closing the quiz destroys
			// this manager together with the UI parented under it.
			controller.Setup( m_quizData, this.OnExit);
		}
		else {
			OnExit();
		}
	}

	/// <summary>
	/// OnStartコールバック
	/// </summary>
	private void OnStart() {
		if ( m_onStart != null) {
			m_onStart();
		}
	}

	/// <summary>
	/// OnExitコールバック
	/// </summary>
	private void OnExit() {
		if ( m_onExit != null) {
			m_onExit();
		}
		// Runs after the callback, so the callback still runs while this object is alive.
		Destroy( this.gameObject);
	}
}
