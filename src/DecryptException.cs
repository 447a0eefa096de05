/*
 * An exception type carrying only an optional message, with no extra state.
 */
using System;
using System.Security.Cryptography;

public class DecryptException : Exception {
	public DecryptException() : base() {}
	public DecryptException(string msg) : base(msg) {}
}
