/*
 * Small helpers for iterator routines: one produces an empty routine, one runs two routines one
 * after the other, and one disposes any object that implements IDisposable.
 */
using System;
using System.Collections;

namespace IteratorTasks
{
	public static class Util
	{
		/// <summary>
		/// 空っぽのIEnumerator型の値を返す
		/// </summary>
		public static IEnumerator EmptyRoutine()
		{
			// The enumerator of a zero-length array returns false on its first MoveNext.
			return new object[0].GetEnumerator();
		}

		/// <summary>
		/// e2 is not invoked until x1 is exhausted; each finally block disposes its enumerator even
		/// when the consumer stops early or MoveNext throws.
		/// </summary>
		public static IEnumerator Concat(Func<IEnumerator> e1, Func<IEnumerator> e2)
		{
			var x1 = e1();
			try
			{
				while (x1.MoveNext())
					yield return x1.Current;
			}
			finally
			{
				Dispose(x1);
			}

			var x2 = e2();
			try
			{
				while (x2.MoveNext())
					yield return x2.Current;
			}
			finally
			{
				Dispose(x2);
			}
		}

		public static void Dispose(object obj)
		{
			// Does nothing when obj is null or does not implement IDisposable.
			var d = obj as IDisposable;
			if (d != null) d.Dispose();
		}
	}
}
