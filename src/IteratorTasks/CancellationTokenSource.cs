/*
 * Owns the flag read by the one Token created in its constructor. Cancel runs the Canceled
 * handlers before setting the flag, so handlers still see IsCancellationRequested as false.
 */
using System;

namespace IteratorTasks
{
	public class CancellationTokenSource
	{
		public CancellationTokenSource()
		{
			Token = new CancellationToken(this);
		}

		internal event Action Canceled;

		public CancellationToken Token { get; private set; }
		public bool IsCancellationRequested { get; private set; }

		public void Cancel()
		{
			var canceled = Canceled;
			if (canceled != null) {
				canceled();
			}
			IsCancellationRequested = true;
		}

		Exception _cancelReason;
		/// <summary>
		/// The reason is stored before Cancel runs, so tokens throw it.
		/// </summary>
		public void Cancel(Exception cancelReason)
		{
			_cancelReason = cancelReason;
			Cancel();
		}

		internal Exception CancelReason {
			get {
				return _cancelReason;
			}
		}
	}
}
