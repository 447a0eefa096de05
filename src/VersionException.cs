using System;
using System.Security.Cryptography;
    
/// <summary>
/// Message-only exception; no constructor here takes an inner exception.
/// </summary>
public class VersionException : Exception {
	public VersionException() : base() {}
	public VersionException(string msg) : base(msg) {}
}
