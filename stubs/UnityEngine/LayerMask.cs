// Stand-in for UnityEngine.LayerMask: a bit mask of layers, and the names of the layers.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		// Unity's built-in layers; the project's own layer names (set in the editor, not in the code) take the free
		// user layers 8..31 in the order they are first asked for.
		static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			int i = s_layers.IndexOf(layerName);
			if (i >= 0) return i;
			if (string.IsNullOrEmpty(layerName) || s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}
	}
}
