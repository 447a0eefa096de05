namespace Quiz.Answers
{
	/// <summary>
	/// 回答の正誤 (Unsettled: 未回答・回答途中)
	/// </summary>
	public enum CorrectState
	{
		Unsettled,
		Correct,
		Incorrect,
	}
}
