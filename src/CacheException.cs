/*
 * An exception type that adds nothing beyond an optional message.
 */
using System;
using System.Security.Cryptography;

public class CacheException : Exception {
	public CacheException() : base() {}
	public CacheException(string msg) : base(msg) {}
}
