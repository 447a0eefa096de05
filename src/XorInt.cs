/*
 * Holds an int XOR-combined with a random per-instance key, so rawValue differs from the real
 * number; value applies the XOR again to read or write.
 */
using UnityEngine;
using System;
	
[Serializable]
public class XorInt {

	int key;

	public XorInt() : this(0) {}

	public XorInt(int value) {
		GenerateKey();
		rawValue = Xor(value);
	}

	void GenerateKey() {
		byte[] buffer = new byte[4];
		new System.Random().NextBytes(buffer);
		key = BitConverter.ToInt32(buffer, 0);
	}

	public int rawValue { get; private set; }

	public int value {
		get { return Xor(rawValue); }
		set { rawValue = Xor(value); }
	}

	int Xor (int x){
		return x ^ key;
	}

	public override string ToString(){
		return value.ToString();
	}

	public string ToString(string format){
		return value.ToString(format);
	}

	public string ToString(IFormatProvider provider){
		return value.ToString(provider);
	}

	public string ToString(string format,IFormatProvider provider){
		return value.ToString(format,provider);
	}

	public static implicit operator int(XorInt xor){
		return xor.value;
	}
	/// <summary>
	/// Each conversion from int builds a new instance with a fresh key.
	/// </summary>
	public static implicit operator XorInt(int val){
		return new XorInt(val);
	}
}
