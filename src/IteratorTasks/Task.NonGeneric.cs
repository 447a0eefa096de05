using System;
using System.Collections;
using System.Collections.Generic;

namespace IteratorTasks
{
	/// <summary>
	/// IEnumeatorを結果に変換したり、終了を非同期に待ち受けるのに使う。
	/// --- 結果がないタスク ---
	/// The task is itself the IEnumerator that StartCoroutine runs: each MoveNext steps the routine
	/// and hands on what it yields. An exception thrown by the routine is recorded in Error and ends
	/// the task; the OnComplete callbacks run once, when it ends.
	/// </summary>
	public class Task : IEnumerator
	{
		TaskStatus _status;
		List<Exception> _errors = new List<Exception>();
		List<Action<Task>> _callbacks = new List<Action<Task>>();

		public Task() { }

		protected Task(TaskStatus status)
		{
			_status = status;
		}

		public Task(IEnumerator routine)
		{
			Routine = routine;
		}

		public Task(Func<IEnumerator> starter)
		{
			Routine = starter();
		}

		protected IEnumerator Routine { get; set; }

		/// <summary>
		/// Set when the task ends with errors: every error recorded, in order.
		/// </summary>
		public AggregateException Error { get; private set; }

		/// <summary>
		/// Once cancellation is requested, the task ends as canceled at its next step.
		/// </summary>
		public CancellationTokenSource Cancellation { private get; set; }

		public bool IsDone
		{
			get { return _status == TaskStatus.RanToCompletion || _status == TaskStatus.Faulted || _status == TaskStatus.Canceled; }
		}

		public bool IsCanceled
		{
			get { return _status == TaskStatus.Canceled; }
		}

		public virtual object Current
		{
			get { return Routine == null ? null : Routine.Current; }
		}

		public virtual bool MoveNext()
		{
			if (IsDone)
				return false;

			if (Cancellation != null && Cancellation.IsCancellationRequested)
			{
				_status = TaskStatus.Canceled;
				AddError(Cancellation.CancelReason ?? new TaskCanceledException());
				Complete();
				return false;
			}

			_status = TaskStatus.Running;
			try
			{
				if (Routine != null && Routine.MoveNext())
					return true;
			}
			catch (Exception e)
			{
				AddError(e);
			}
			Complete();
			return false;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The errors of an AggregateException (a failed task's Error) are recorded one by one.
		/// </summary>
		protected void AddError(Exception e)
		{
			var aggregate = e as AggregateException;
			if (aggregate != null)
				_errors.AddRange(aggregate.Exceptions);
			else
				_errors.Add(e);
			if (Error == null)
				Error = new AggregateException(_errors);
		}

		protected void Complete()
		{
			if (_status != TaskStatus.Canceled)
				_status = _errors.Count > 0 ? TaskStatus.Faulted : TaskStatus.RanToCompletion;

			var callbacks = _callbacks.ToArray();
			_callbacks.Clear();
			foreach (var callback in callbacks)
				callback(this);
		}

		/// <summary>
		/// 完了時に呼ばれる処理を登録する。既に完了していればすぐに呼ぶ。
		/// </summary>
		public Task OnComplete(Action<Task> callback)
		{
			if (IsDone)
				callback(this);
			else
				_callbacks.Add(callback);
			return this;
		}

		/// <summary>
		/// タスクが完了した際の次のタスクを構築し、返す。
		/// </summary>
		public Task ContinueWithTask(Func<Task> continuation)
		{
			return new ContinuationTask(this, continuation);
		}

		/// <summary>
		/// 結果を即時に返す。
		/// </summary>
		public static Task<T> Return<T>(T value)
		{
			return new Task<T>(value);
		}

		/// <summary>
		/// Runs the given tasks to their ends, one after another, handing on what they yield; the
		/// errors of those that failed are recorded on the returned task.
		/// </summary>
		public static Task WhenAll(params Task[] tasks)
		{
			var all = new Task();
			all.Routine = WhenAllRoutine(all, tasks);
			return all;
		}

		static IEnumerator WhenAllRoutine(Task all, Task[] tasks)
		{
			foreach (var task in tasks)
			{
				while (task.MoveNext())
					yield return task.Current;
				if (task.Error != null)
					all.AddError(task.Error);
			}
		}
	}
}
