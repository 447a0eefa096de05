/*
 * Gives coroutine-style iterator routines a typed result, for a runtime without async and await. A
 * Task<T> stores its value in a private field, filled either by the constructor or by a callback
 * handed to the starter function that builds its routine. Each continuation method pairs this task
 * with a factory inside a ContinuationTask, which forwards Current and MoveNext to a
 * ContinuationTaskInternal and reports through AddError and Complete. Result accessors throw any
 * recorded Error before returning a value. The same file adds an aggregate exception, an
 * event-based progress reporter, a cancellation exception and an abstract scheduler.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace IteratorTasks
{
	/// <summary>
	/// IEnumeatorを結果に変換したり、終了を非同期に待ち受けるのに使う。
	/// unity3d 版の .NET には async, await が存在しないので、このクラスで
	/// その代用を行う。
	/// --- 結果があるタスク ---
	/// </summary>
	public class Task<T> : Task
	{
		/// <summary>
		/// Read only through Result, which rethrows Error first; when nothing was ever assigned it
		/// holds default(T).
		/// </summary>
		private T _result;

		/// <summary>
		/// 結果を即時に返す。
		/// タスクではなく値そのものを使った方が良い場合などに利用する。
		/// </summary>
		internal Task() { }
		/// <summary>
		/// Passing RanToCompletion to the base marks the task as finished at creation, with the
		/// given value ready at once.
		/// </summary>
		internal Task(T result) : base (TaskStatus.RanToCompletion){
			_result = result;
		}
		/// <summary>
		/// 非同期タスクを作成する。
		/// 起動関数には結果を受け取るコールバックが引数として与えられる。
		/// </summary>
		public Task(Func<Action<T>, IEnumerator> starter)
		{
			// starter is invoked here, during construction, and the lambda it receives writes
			// _result whenever the routine calls it; for example, calling the callback with 5
			// makes Result return 5 as long as no Error is set.
			Routine = starter(r => _result = r);
		}
		/// <summary>
		/// タスクが完了した際の次のタスクを構築し、返す。
		/// 必ず次の処理を行うので、エラーハンドリングを行いたい場合などに使う。
		/// </summary>
		public Task ContinueWithTask(Func<T, Task> continuation)
		{
			return new ContinuationTask(this, () =>
			{
				// Reading Result throws if this task recorded an Error, so in that case
				// continuation is never called.
				T result = Result;
				_result = default(T);	// 重複を避けるためにresultの値を消しておく。
				GC.Collect();
				// メモリは強制的にその都度開放しておく。
				return (Task)continuation(result);
			});
		}

		/// <summary>
		/// 終了後に別処理に続ける (Enumeatorで指定する。)
		/// </summary>
		public Task ContinueWith(Func<T, IEnumerator> continuation)
		{
			// Uses the base ContinueWithTask with a factory that wraps the iterator returned by
			// continuation in a plain Task.
			return base.ContinueWithTask(() =>
			{
				return new Task(continuation(Result));
			});
		}
		/// <summary>
		/// タスクが完了した際の、結果を持つ次のタスクを構築し、返す。
		/// </summary>
		public Task<U> ContinueWithTask<U>(Func<T, Task<U>> continuation)
		{
			// Unlike the non-generic overload, _result is not cleared here, so this task's Result
			// stays readable after the continuation runs.
			return new ContinuationTask<U>(this, () =>
			{
				T result = Result;
				return continuation(result);
			});
		}
		/// <summary>
		/// 終了後に別処理に続ける (Enumeatorで指定する。)
		/// </summary>
		public Task<U> ContinueWith<U>(Func<T, Action<U>, IEnumerator> continuation)
		{
			// Turns a two-argument iterator function into a Task<U> factory: the continuation
			// receives this task's result together with the callback that sets the new task's
			// result.
			Func<T, Task<U>> taskGen = resultT =>
			 {
				 Func<Action<U>, IEnumerator> starter =
					 cb => continuation(resultT, cb);
				 return new Task<U>(starter);
			 };
			return ContinueWithTask(taskGen);
		}
		/// <summary>
		/// タスクの終了結果値。
		/// </summary>
		public virtual T Result
		{
			// Checking Error first means a failed task never hands out a value.
			get { if (Error != null) throw Error; return _result; }
		}
		/// <summary>
		/// 完了したノードの型取得を楽にする。
		///  例: Task.ContinueWith{string}( /* args */ )
		///                            .OnComplete( task => DebugLog.WriteLine(task.Result) );
		/// </summary>
		public new Task<T> OnComplete(Action<Task<T>> callback)
		{
			// The wrapper gives callback this typed instance instead of the base Task, and
			// returning this allows further chained calls.
			base.OnComplete(t => callback(this));
			return this;
		}

		/// <summary>
		/// Applies the same rule as Result: throws a recorded Error, otherwise returns this task
		/// unchanged.
		/// </summary>
		private Task<T> Check()
		{
			if (Error != null) { throw Error; }
			return this;
		}
		/// <summary>
		/// Task.Resultを値T型をU型に変換して返す。
		/// </summary>
		/// <typeparam name="U">変換後の型</typeparam>
		/// <param name="selector">変換に使う関数</param>
		public Task<U> Select<U>(Func<T, U> selector)
		{
			// selector receives the value read from Result, so it is not called when this task
			// carries an Error.
			return ContinueWithTask(x => Return(selector(x)));
		}
	}

	/// <summary>
	/// Runs as its own iterator by forwarding Current and MoveNext to the inner runner, which is
	/// given this task's AddError and Complete so that it can report errors and completion.
	/// </summary>
	class ContinuationTask : Task
	{
		ContinuationTaskInternal _inner;



		internal ContinuationTask(Task firstTask, Func<Task> continuation)
		{
			_inner = new ContinuationTaskInternal(firstTask, continuation, AddError, Complete);
		}

		public override object Current
		{
			get
			{
				return _inner.Current;
			}
		}

		public override bool MoveNext()
		{
			return _inner.MoveNext();
		}

	}

	internal class ContinuationTask<U> : Task<U>
	{
		ContinuationTaskInternal _inner;

		internal ContinuationTask(Task firstTask, Func<Task<U>> continuation)
		{
			// The lambda adapts the Func<Task<U>> to the Func<Task> parameter the inner runner
			// takes.
			_inner = new ContinuationTaskInternal(firstTask, () => continuation(), AddError, Complete);
		}

		public override object Current
		{
			get
			{
				return _inner.Current;
			}
		}

		public override bool MoveNext()
		{
			return _inner.MoveNext();
		}

		public override U Result
		{
			get
			{
				// A recorded error is thrown. Otherwise, when LastTask is not a Task<U>, including
				// when it is null, default(U) is returned.
				if (Error != null) throw Error;
				var tUTask = _inner.LastTask as Task<U>;
				if (tUTask != null)
					return tUTask.Result;
				else
					return default(U);
			}
		}
	}

	/// <summary>
	/// Keeps the list passed to the constructor itself, not a copy; Exceptions hands out an array
	/// copy taken at the moment of the call.
	/// </summary>
	public class AggregateException : Exception
	{
		private List<Exception> _exceptions;


		public AggregateException(List<Exception> exceptions)
		{
			_exceptions = exceptions;
		}

		public IEnumerable<Exception> Exceptions
		{
			get { return _exceptions.ToArray(); }
		}

		public override string Message
		{
			get
			{
				// One error gives that error's own message; three give "AggregateException: 3
				// errors"; an empty list falls back to the base Message.
				int count = _exceptions.Count;
				if (count == 1)
					return _exceptions[0].Message;
				if (count > 1)
					return string.Format("AggregateException: {0} errors", count);
				return base.Message;
			}
		}
	}

	/// <summary>
	/// 進捗の通知をイベントとして受け取るための IProgress 実装。
	/// </summary>

	public class Progress<T> : IProgress<T>
	{
		public Progress() { }
		public Progress(Action<T> onProgressChanged)
		{
			// The handler given here is subscribed just like any later subscriber.
			ProgressChanged += onProgressChanged;
		}


		public event Action<T> ProgressChanged;

		/// <summary>
		/// Implemented explicitly, so Report can only be called through an IProgress&lt;T&gt;
		/// reference.
		/// </summary>
		void IProgress<T>.Report(T value)
		{
			// Copying the delegate to a local means the null check and the invocation use the same
			// set of handlers.
			var hdl = ProgressChanged;
			if (hdl != null)
				hdl(value);
		}
	}

	public class TaskCanceledException : OperationCanceledException
	{
		public TaskCanceledException() { }
		public TaskCanceledException(string message) : base(message) { }
		public TaskCanceledException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// Subclasses decide how and when a queued Task is run; QueueTask is the only member they must
	/// supply.
	/// </summary>
	public abstract class TaskScheduler
	{
		protected TaskScheduler() { }

		public abstract void QueueTask(Task task);
	}
}
