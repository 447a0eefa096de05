/*
 * An exception whose message is the given image name, which is also stored in a private field,
 * with a public action field for callers to fill.
 */
using System;
using System.Security.Cryptography;

public class ImageNotFoundException : Exception{
	
	private string imgName;
	public RequestImageAction action;
		
	public ImageNotFoundException() : base() {}
	public ImageNotFoundException(string imgName) : base(imgName){
		this.imgName = imgName;
	}
}
