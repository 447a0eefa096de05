// Stand-in for UnityEngine.Texture2D: a texture made by the game, read from an image file or a download (its
// size read from the PNG header), or a blank placeholder for art that has no file. EncodeToPNG gives the PNG the
// texture came from, else a blank (transparent) PNG of its size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		byte[] m_Png;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public byte[] EncodeToPNG()
		{
			return m_Png ?? BlankPng(m_Width, m_Height);
		}

		// A texture from image file bytes: a PNG's size comes from its header; other data gives an 8 x 8 texture,
		// as Unity shows for an image it can't read.
		internal static Texture2D FromImage(byte[] bytes)
		{
			bool png = bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
			if (!png) return new Texture2D(8, 8);
			Texture2D texture = new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20));
			texture.m_Png = bytes;
			return texture;
		}

		static int BigEndian(byte[] b, int i)
		{
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}

		static byte[] BlankPng(int width, int height)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, width);
			WriteInt(header, height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5); // 8 bits, RGBA, deflate, no filter, no interlace
			Chunk(png, "IHDR", header.ToArray());
			// Each row: filter byte 0 and four zero bytes a pixel, all compressed as a zlib stream.
			byte[] raw = new byte[height * (1 + width * 4)];
			MemoryStream zlib = new MemoryStream();
			zlib.WriteByte(0x78);
			zlib.WriteByte(0x01);
			using (DeflateStream deflate = new DeflateStream(zlib, CompressionMode.Compress, true)) deflate.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			WriteInt(zlib, (int)((b << 16) | a));
			Chunk(png, "IDAT", zlib.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] typeAndData = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
			data.CopyTo(typeAndData, 4);
			WriteInt(png, data.Length);
			png.Write(typeAndData, 0, typeAndData.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in typeAndData)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(png, (int)~crc);
		}

		static void WriteInt(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}
	}
}
