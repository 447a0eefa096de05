/*
 * Downloads an image into ImageCache unless a cached copy already exists. request2Server resets
 * the retry state and, on a cache hit, marks the action finished and returns without connecting;
 * otherwise it requires a url. doAction checks the downloaded data and writes valid PNG bytes to
 * the cache, rethrowing flagged failures to the caller.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class RequestCacheImageAction : RequestImageAction
{
	public RequestCacheImageAction()
	{
	}
	
	public void request2Server()
	{
		retryCount = 0;
		isFinished = false;
		
		if(ImageCache.checkImageExists(imgName)) {
			isFinished = true;
			return;
		}
		
		// A null or empty url throws instead of opening a connection.
		if(url == null || url == string.Empty) {
			throw new System.Exception("No Image url specified " + imgName);
		}
		
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData) {
		
		// A bare /img/ url, or one failing urlContainsExpectedExtensions, disposes the request and
		// throws DummyImageException before any data is read.
		if(url == (IMGHOST + "/img/") || !urlContainsExpectedExtensions()) {
			disposeWWW();
			throw new DummyImageException("Error image. Not Found texture. URL:" + url);
		}
		
		// Set before each deliberate throw; the catch rethrows only flagged exceptions and merely
		// logs the rest.
		bool throwDummyException = false;
		
		try {
			if(wwwData == null || !wwwData.isDone) {
				throwDummyException = true;
				throw new Exception("Conncection closed by something wrong");
			}
			
			if(!string.IsNullOrEmpty(wwwData.error)) {
				Debug.LogError("Error image. www error : " + wwwData.error);
				throwDummyException = true;
                throw new Exception(wwwData.error);
			}
			
			// Avoid displaying a broken texture ("?" on the texture)
			if(!PngChecker.IsValidPng(wwwData.bytes)) {
				throwDummyException = true;
				throw new DummyImageException("Error image. To avoid question mark texture.");
			}
			
			try {
				// Checked again so an image already in the cache is never written over.
				if(!ImageCache.checkImageExists(imgName)) {
					ImageCache.write2Cache(imgName, wwwData.bytes, this);
				}
            } catch (Exception e) {
                throwDummyException = true;
                throw  e;
			}
		} catch (Exception e) {
			
			// The WWW is disposed on a flagged failure or once retryCount reaches 2; an unflagged
			// failure is logged and the method returns normally.
			if(retryCount >= 2 || throwDummyException) {
				disposeWWW();
				if(throwDummyException) {
					throw e;
				}
			}
			
			Debug.Log("Image Cannot be found. Could not write to cache: [" + imgName + "]  msg:" + e.Message);
		}
	}
}
