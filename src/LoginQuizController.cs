using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ログインクイズ画面 (Prefabs/LoginQuiz/LoginQuizUI)
/// Shows the question, its image and the answers. The answer the player decides on is sent to the
/// server; then the answers and the mascot show whether it was correct, with the player's total of
/// correct answers and the reward of the answer, and the quiz exits after a short wait.
/// </summary>
public class LoginQuizController : EL_Singleton<LoginQuizController>
{
	// 結果の表示時間 (○×の表示 1.5秒 + 余韻)
	private const float RESULT_TIME = 2.5f;

	[SerializeField]
	private SysFontText m_quizText;
	[SerializeField]
	private GameObject m_quizImage;
	[SerializeField]
	private LoginQuizAnswerController m_answerController;
	[SerializeField]
	private LoginQuizWizController m_wizController;
	[SerializeField]
	private SysFontText m_correctTotal;
	[SerializeField]
	private SysFontText m_reward;

	private LoginQuizData m_quizData;
	private Action m_onExit;
	private bool m_isDecided;

	public void Setup(LoginQuizData quizData, Action onExit)
	{
		m_quizData = quizData;
		m_onExit = onExit;
		m_isDecided = false;

		m_quizText.Text = quizData.quizText;
		m_correctTotal.Text = string.Empty;
		m_reward.Text = string.Empty;
		m_wizController.Initialize();
		NetworkRequestManager.GetInstance().requestLoginQuizTexture(quizData, (int status) => {
			m_quizImage.renderer.material.mainTexture = m_quizData.image;
		});
		StartCoroutine(SetupAnswers());
	}

	// 解答パネルは LoginQuizAnswerController の Start の後で設定する
	private IEnumerator SetupAnswers()
	{
		yield return null;
		m_answerController.Initialize(m_quizData.answerInfoList.ToArray());
		m_answerController.SetActive(true);
	}

	// 解答決定
	public void RecieveDecide(LoginQuizAnswer answer)
	{
		if (m_isDecided)
		{
			return;
		}
		m_isDecided = true;

		m_answerController.SetActive(false);
		m_wizController.SetUntouchable();
		SendResult(answer.IsCorrect);
	}

	private void SendResult(bool isCorrect)
	{
		NetworkRequestManager.GetInstance().requestLoginQuizResultData((int result, LoginQuizResultData resultData) => {
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, (_result) => {
					SendResult(isCorrect);
				});
				return;
			}

			m_answerController.AnimateResult(isCorrect);
			if (isCorrect)
			{
				m_wizController.PlayCorrect();
			}
			else
			{
				m_wizController.PlayIncorrect();
			}
			m_correctTotal.Text = resultData.m_correctAnswerTotal.ToString();
			m_reward.Text = RewardText(isCorrect);
			StartCoroutine(Exit());
		}, m_quizData.CreateResultRequest(isCorrect));
	}

	// 正解なら正解報酬と回数報酬、不正解なら残念賞
	private string RewardText(bool isCorrect)
	{
		string text = string.Empty;
		foreach (LoginQuizRewardInfo.Reward reward in m_quizData.GetRewards())
		{
			if ((reward.kind == LoginQuizRewardInfo.Reward.Kind.MISS) != isCorrect)
			{
				text += (text.Length > 0 ? "\n" : string.Empty) + reward.Text;
			}
		}
		return text;
	}

	private IEnumerator Exit()
	{
		yield return new WaitForSeconds(RESULT_TIME);
		m_onExit();
	}
}
