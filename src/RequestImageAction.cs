using UnityEngine;
using System;

/// <summary>
/// Loads one image from IMGHOST + "/img/" + path. An image already in the image cache is read
/// from there; a downloaded one is written to it. The texture is named after the file.
/// </summary>
public class RequestImageAction : AbstractNetworkAction
{
	public string imgName = string.Empty;
	public int imgSize;
	public Texture2D imgTexture;
	public int index;
	public bool isFinished;
	public int retryCount;

	private static Texture2D dummyTexture;

	public RequestImageAction()
	{
	}

	public void setImagePath(string path)
	{
		url = IMGHOST + "/img/" + path;
		imgName = path.Substring(path.LastIndexOf('/') + 1);
	}

	public void setImagePath(string path, string name)
	{
		setImagePath(path + "/" + name);
	}

	public void setImagePathBySize(int sizeType, string name)
	{
		setImagePath(Cards.GetImagePathBySize(name, sizeType));
	}

	public void request2Server()
	{
		// キャッシュ済みの画像はキャッシュから読む
		if (imgName != string.Empty && ImageCache.checkImageExists(imgName)) {
			url = ImageCache.getCachePath(imgName);
		}
		openConnection();
	}

	/// <summary>
	/// Images are fetched with a plain GET.
	/// </summary>
	protected override void openConnection()
	{
		wwwData = new WWW(url);
	}

	public void cancelConnection()
	{
		disposeWWW();
	}

	public static Texture2D getDummyTexture()
	{
		if (dummyTexture == null) {
			dummyTexture = new Texture2D(2, 2);
			dummyTexture.name = "dummy";
		}
		return dummyTexture;
	}

	protected bool urlContainsExpectedExtensions()
	{
		return url != null && url.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
	}

	protected override void doAction(string rawDecryptedData)
	{
		// A bare image path with no file name, or an unexpected extension, is a missing image.
		if (url == (IMGHOST + "/img/") || !urlContainsExpectedExtensions()) {
			throw new DummyImageException("Error image. Not Found texture. URL:" + url);
		}

		if (!string.IsNullOrEmpty(wwwData.error)) {
			throw new Exception("Error image. www error : " + wwwData.error + " URL:" + url);
		}

		// Avoid displaying a broken texture ("?" on the texture)
		if (wwwData.bytes.Length > 0 && !PngChecker.IsValidPng(wwwData.bytes)) {
			throw new DummyImageException("Error image. To avoid question mark texture. URL:" + url);
		}

		if (!ImageCache.checkImageExists(imgName)) {
			ImageCache.write2Cache(imgName, wwwData.bytes, this);
		}
		isFinished = true;

		imgTexture = wwwData.texture;
		imgTexture.name = imgName;
	}
}
