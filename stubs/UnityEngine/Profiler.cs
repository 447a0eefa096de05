// Stand-in for UnityEngine.Profiler: the managed heap in use, and a texture's size at four bytes a pixel.
using System;

namespace UnityEngine
{
	public sealed class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }

		public static int GetRuntimeMemorySize(Object o)
		{
			Texture texture = o as Texture;
			return texture != null ? texture.width * texture.height * 4 : 0;
		}
	}
}
