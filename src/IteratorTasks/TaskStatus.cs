namespace IteratorTasks
{
	/// <summary>
	/// タスクの状態。
	/// </summary>
	public enum TaskStatus
	{
		Created,
		Running,
		RanToCompletion,
		Faulted,
		Canceled,
	}
}
