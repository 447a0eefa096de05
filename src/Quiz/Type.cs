namespace Quiz
{
	/// <summary>
	/// 問題形式 (QuizData.type)
	/// </summary>
	public enum Type
	{
		Answers4,
		MaruBatu,
		Multi,
		Sort,
	}
}
