// Stand-in for UnityEngine.MissingReferenceException: thrown when a script reaches the gameObject or transform
// of an object that was destroyed.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
