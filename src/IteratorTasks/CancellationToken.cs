/*
 * A value token that reads cancellation state from its source. The default token, including None,
 * has no source, so it never reports cancellation and Register does nothing.
 */
using System;

namespace IteratorTasks
{
	public struct CancellationToken
	{
		CancellationTokenSource _source;

		internal CancellationToken(CancellationTokenSource source)
		{
			_source = source;
		}

		public static CancellationToken None = new CancellationToken();

		public bool IsCancellationRequested {
			get {
				if (_source == null) {
					return false;
				}
				return _source.IsCancellationRequested;
			}
		}

		public void Register(Action onCanceled)
		{
			if (_source != null) {
				_source.Canceled += onCanceled;
			}
		}

		public void ThrowIfCancellationRequested()
		{
			if (IsCancellationRequested) {
				// The reason passed to Cancel(Exception) wins; a plain Cancel throws a new
				// TaskCanceledException.
				var exception = _source.CancelReason ?? new TaskCanceledException();
				throw exception;
			}
		}
	}
}
