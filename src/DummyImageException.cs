/*
 * An exception whose message is the image name, also kept privately, plus a public action field
 * callers may set.
 */
using System;
using System.Security.Cryptography;

public class DummyImageException : Exception{
	
	private string imgName;
	public RequestImageAction action;
	
	public DummyImageException() : base() {}
	public DummyImageException(string imgName) : base(imgName){
		this.imgName = imgName;
	}
}
