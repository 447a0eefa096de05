/*
 * Encrypts text to Base64 and decrypts Base64 text or raw bytes using Rijndael with 256-bit key
 * and block in CBC mode with zero padding. It also produces lowercase hex MD5 digests and wraps
 * Ionic.Zlib compression. Every method is static and shares no state, and each call builds its own
 * cipher from the UTF-8 bytes of the key and IV strings. Decryption and decompression are separate
 * calls, so a caller that needs both picks the order.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

class SimpleHash
{
	//<<SimpleHash
	public SimpleHash(){}
	
	/**
	 * RJ256復号化
	 */
	public static string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt)
	{
		string sourceString = prm_text_to_decrypt;
		// A 256-bit block size means the IV must be 32 bytes as well as the key, not the 16 bytes
		// AES would use.
		var encryptObj = new RijndaelManaged() { 
			Padding = PaddingMode.Zeros,
			Mode = CipherMode.CBC,
			KeySize = 256,
			BlockSize = 256 
		};
		// Key and IV lengths are counted in UTF-8 bytes, not characters: 32 ASCII characters fit,
		// but each non-ASCII character takes several bytes.
		byte[] keyByte = System.Text.Encoding.UTF8.GetBytes(prm_key);
		byte[] ivByte = System.Text.Encoding.UTF8.GetBytes(prm_iv);
		var decryptor = encryptObj.CreateDecryptor(keyByte, ivByte);
		byte[] decArray = Convert.FromBase64String(sourceString); //復号化元
		// With zero padding the plaintext is never longer than the ciphertext, so a buffer of the
		// same length holds it; any unused tail stays zero. The whole buffer is filled by the
		// single Read call that follows.
		byte[] retArray = new byte[decArray.Length];
		MemoryStream ms = new MemoryStream(decArray);
		var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
		cs.Read(retArray,0,retArray.Length);
		// Trailing NUL characters left by the zero padding are trimmed, so a plaintext that itself
		// ended in NULs also loses them.
		return System.Text.Encoding.UTF8.GetString(retArray).TrimEnd('\0');
	}
	
	/**
	 * RJ256復号化
	 */
	public static string DecryptRJ256WithoutBase64(string prm_key, string prm_iv, byte[] prm_bin_to_decrypt)
	{
		var encryptObj = new RijndaelManaged() { 
			Padding = PaddingMode.Zeros,
			Mode = CipherMode.CBC,
			KeySize = 256,
			BlockSize = 256 
		};
		byte[] keyByte = System.Text.Encoding.UTF8.GetBytes(prm_key);
		byte[] ivByte = System.Text.Encoding.UTF8.GetBytes(prm_iv);
		var decryptor = encryptObj.CreateDecryptor(keyByte, ivByte);
		byte[] decArray = prm_bin_to_decrypt; //復号化元
		byte[] retArray = new byte[decArray.Length];
		MemoryStream ms = new MemoryStream(decArray);
		var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
		cs.Read(retArray, 0, retArray.Length);
		return System.Text.Encoding.UTF8.GetString(retArray).TrimEnd('\0');
	}
	
	/**
	 * RJ256復号化
	 */
	public static byte[] DecryptRJ256Byte(string prm_key, string prm_iv, byte[] prm_bin_to_decrypt)
	{
		var encryptObj = new RijndaelManaged() { 
			Padding = PaddingMode.Zeros,
			Mode = CipherMode.CBC,
			KeySize = 256,
			BlockSize = 256 
		};
		byte[] keyByte = System.Text.Encoding.UTF8.GetBytes(prm_key);
		byte[] ivByte = System.Text.Encoding.UTF8.GetBytes(prm_iv);
		var decryptor = encryptObj.CreateDecryptor(keyByte, ivByte);
		byte[] decArray = prm_bin_to_decrypt; //復号化元
		byte[] retArray = new byte[decArray.Length];
		MemoryStream ms = new MemoryStream(decArray);
		var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
		cs.Read(retArray,0,retArray.Length);
		// Unlike the string variants, the padding zeros are kept, so the result is as long as the
		// input: 64 bytes back for a 40-byte plaintext.
		return retArray;
	}
	
	/**
	 * RJ256encrypt
	 */
	public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
	{
		string sourceString = prm_text_to_encrypt;
		var encryptObj = new RijndaelManaged() { 
			Padding = PaddingMode.Zeros,
			Mode = CipherMode.CBC,
			KeySize = 256,
			BlockSize = 256
		};
		byte[] keyByte = Encoding.UTF8.GetBytes(prm_key);
		byte[] ivByte = Encoding.UTF8.GetBytes(prm_iv);
		var encryptor = encryptObj.CreateEncryptor(keyByte, ivByte);
		
		//暗号化文字列作成
		var ms = new MemoryStream();
		var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
		byte[] buffer = Encoding.UTF8.GetBytes(sourceString);			
		cs.Write(buffer, 0, buffer.Length);
		// Pads the last block with zeros to a multiple of 32 bytes: a 40-byte UTF-8 text becomes
		// 64 bytes, which is 88 Base64 characters.
		cs.FlushFinalBlock();
		byte[] encArray = ms.ToArray();
		return Convert.ToBase64String(encArray);
	}
	
	/**
	 * Md5Hash String戻す
	 */	
	public static string GetMd5Hash(string input)
	{
		// ハッシュ生成
		MD5 md5 = MD5.Create();
        byte[] bs = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
		// byte配列を16進数文字列に変換
		System.Text.StringBuilder result = new System.Text.StringBuilder();
        for (int i = 0; i < bs.Length; i++) {
            // "x2" writes two lowercase hex digits per byte, so the 16-byte digest becomes 32
            // characters.
            result.Append(bs[i].ToString("x2"));
        }
        return result.ToString();
	}
	
	/// <summary>
	/// gzip 解凍
	/// </summary>
	/// <param name="gzEncrypted">Gz encrypted.</param>
	public static string GzDecompress(byte[] gzEncrypted)
	{
		byte[] decrypted = Ionic.Zlib.ZlibStream.UncompressBuffer(gzEncrypted);
		// The decompressed bytes are read as UTF-8 text.
		string result = System.Text.Encoding.UTF8.GetString( decrypted );
		return result;
	}
	
	/// <summary>
	/// gzip 圧縮
	/// </summary>
	public static byte[] GzCompress(string decrypted)
	{
		// Writes the whole uncompressed text to the Unity log on every call.
		Debug.Log(decrypted);
        byte[] gzEncrypted = Ionic.Zlib.GZipStream.CompressString(decrypted);
		return gzEncrypted;
	}
	
	/**
	 * Md5Hash String戻す for RJ256+GZIP
	 */
	public static string GetMd5Hash(byte[] bytes)
	{
		// ハッシュ生成
		MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
	    // Uses the same hex format as the string overload, so hashing a string's UTF-8 bytes here
	    // gives the same result.
	    byte[] bs = md5CryptoServiceProvider.ComputeHash(bytes);
	
		// byte配列を16進数文字列に変換
		System.Text.StringBuilder result = new System.Text.StringBuilder();
	    foreach (byte b in bs)
	    {
	        result.Append(b.ToString("x2"));
	    }
	    return result.ToString();
	}
	
	/// <summary>
	/// gzip 解凍 for RJ256+GZIP
	/// </summary>
	/// <param name="gzEncrypted">Gz encrypted.</param>
	public static byte[] GzDecompressByte(byte[] gzEncrypted)
	{
		// Returns the raw bytes with no text decoding, so the result can go straight to
		// DecryptRJ256Byte or other binary handling.
		byte[] decrypted = Ionic.Zlib.ZlibStream.UncompressBuffer(gzEncrypted);
		return decrypted;
	}
	//>>SimpleHash
}
