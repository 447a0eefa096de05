/*
 * An exception type holding nothing but an optional message string.
 */
using System;
using System.Security.Cryptography;

public class MaintenanceException : Exception {
	public MaintenanceException() : base() {}
	public MaintenanceException(string msg) : base(msg) {}
}
