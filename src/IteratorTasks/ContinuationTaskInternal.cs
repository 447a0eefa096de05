using System;

namespace IteratorTasks
{
	/// <summary>
	/// Runs the first task to its end, then the task that the continuation builds, passing on what
	/// each routine yields. The continuation is invoked even when the first task failed; an error
	/// it throws, or the error of the task it built, goes to onError, and onComplete follows once.
	/// </summary>
	internal class ContinuationTaskInternal
	{
		Task _firstTask;
		Func<Task> _continuation;
		Action<Exception> _onError;
		Action _onComplete;
		bool _done;

		public ContinuationTaskInternal(Task firstTask, Func<Task> continuation, Action<Exception> onError, Action onComplete)
		{
			_firstTask = firstTask;
			_continuation = continuation;
			_onError = onError;
			_onComplete = onComplete;
		}

		/// <summary>
		/// The task built by the continuation (null until the first task has ended).
		/// </summary>
		public Task LastTask { get; private set; }

		public object Current { get; private set; }

		public bool MoveNext()
		{
			if (_done)
				return false;

			if (LastTask == null)
			{
				if (_firstTask.MoveNext())
				{
					Current = _firstTask.Current;
					return true;
				}
				try
				{
					LastTask = _continuation();
				}
				catch (Exception e)
				{
					return Finish(e);
				}
			}

			if (LastTask.MoveNext())
			{
				Current = LastTask.Current;
				return true;
			}
			return Finish(LastTask.Error);
		}

		bool Finish(Exception error)
		{
			_done = true;
			Current = null;
			if (error != null)
				_onError(error);
			_onComplete();
			return false;
		}
	}
}
