/*
 * Builds a login quiz from JSON in its constructor. It reads state first, then, unless state is
 * After, the quiz id, image, text, answers and up to three rewards. IsExecutable and IsHold test
 * the state, and CreateResultRequest pairs an answer result with quizId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LoginQuizData : AbstractData
{
	public class AnswerInfo
	{
		public bool isCorrect;

		public string text = string.Empty;
	}

	public class ResultRequestParam
	{
		public bool IsCorrect
		{
			get;
			private set;
		}

		public int QuizId
		{
			get;
			private set;
		}

		public ResultRequestParam(bool correct, int quizId)
		{
			IsCorrect = correct;
			QuizId = quizId;
		}
	}

	public enum State
	{
		None = 0,
		Before = 1,
		After = 2,
		Max = 3
	}

	public State state;

	public int quizId;

	public int answerCount;

	public Texture2D image;

	public string imgName = string.Empty;

	public string quizText = string.Empty;

	public List<AnswerInfo> answerInfoList = new List<AnswerInfo>();

	private List<LoginQuizRewardInfo.Reward> m_rewards;

	public int CountNext
	{
		get;
		private set;
	}

	public bool HasCountReward
	{
		get;
		private set;
	}

	public LoginQuizData()
	{
	}

	public LoginQuizData(JSONObject src)
	{
		state = (State)src.GetInt("state", 0);
		if (state == State.After)
		{
			return;
		}
		quizId = src.GetInt("quizid", 0);
		imgName = src.GetString("img", string.Empty);
		answerCount = src.GetInt("count", 0);
		// "@@" in the quiz text becomes a line break.
		quizText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(src.GetString("quizText", string.Empty)).Replace("@@", "\n");
		ArrayList list = src.GetField("answerArray").list;
		for (int i = 0; i < list.Count; i++)
		{
			AnswerInfo answerInfo = new AnswerInfo();
			string text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(list[i].ToString());
			// The first and last characters of each answer are removed, so the 5-character text
			// "Cat" wrapped in quotes gives Cat. Text shorter than 2 characters becomes empty.
			if (text.Length < 2)
			{
				text = string.Empty;
			}
			else
			{
				text = text.Substring(1, text.Length - 2);
			}
			answerInfo.text = text;
			// The first entry of answerArray is the correct one. The flag is set before sorting,
			// so it moves with its answer.
			answerInfo.isCorrect = (i == 0);
			answerInfoList.Add(answerInfo);
		}
		// The comparer returns -1, 0 or 1 at random, so the answer order differs between runs.
		answerInfoList.Sort(delegate(AnswerInfo a, AnswerInfo b)
		{
			return Random.Range(-1, 2);
		});
		m_rewards = new List<LoginQuizRewardInfo.Reward>();
		// Rewards are stored in the order correct, count, miss, and any that ParseReward returns
		// as null is skipped. Only a count reward sets HasCountReward.
		LoginQuizRewardInfo.Reward reward = LoginQuizRewardInfo.ParseReward("correctReward", src, LoginQuizRewardInfo.Reward.Kind.CORRECT);
		if (reward != null)
		{
			m_rewards.Add(reward);
		}
		LoginQuizRewardInfo.Reward reward2 = LoginQuizRewardInfo.ParseReward("countReward", src, LoginQuizRewardInfo.Reward.Kind.COUNT);
		if (reward2 != null)
		{
			HasCountReward = true;
			m_rewards.Add(reward2);
		}
		CountNext = src.GetInt("countNext", 0);
		LoginQuizRewardInfo.Reward reward3 = LoginQuizRewardInfo.ParseReward("missReward", src, LoginQuizRewardInfo.Reward.Kind.MISS);
		if (reward3 != null)
		{
			m_rewards.Add(reward3);
		}
	}

	public ResultRequestParam CreateResultRequest(bool correct)
	{
		return new ResultRequestParam(correct, quizId);
	}

	public bool IsExecutable()
	{
		return state == State.Before;
	}

	public bool IsHold()
	{
		return state == State.Before || state == State.After;
	}

	/// <summary>
	/// Returns a new array. m_rewards exists only on instances built by the JSON constructor with a
	/// state other than After.
	/// </summary>
	public LoginQuizRewardInfo.Reward[] GetRewards()
	{
		return m_rewards.ToArray();
	}

	public override bool validateData()
	{
		return true;
	}
}
