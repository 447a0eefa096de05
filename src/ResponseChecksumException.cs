/*
 * An exception type that carries only an optional message string.
 */
using System;
using System.Security.Cryptography;

public class ResponseChecksumException : Exception {
	public ResponseChecksumException() : base() {}
	public ResponseChecksumException(string msg) : base(msg) {}
}
