// Stand-in for UnityEngine.Matrix4x4: a 4x4 matrix (the GUI scale of the debug menus).
namespace UnityEngine
{
	public struct Matrix4x4
	{
		// m[row, column], kept as 16 numbers in row order
		float[] m_m;

		float this[int row, int column]
		{
			get { return m_m == null ? 0f : m_m[row * 4 + column]; }
			set { if (m_m == null) m_m = new float[16]; m_m[row * 4 + column] = value; }
		}

		public static Matrix4x4 identity
		{
			get { return new Matrix4x4 { m_m = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } }; }
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 r = identity;
			r[0, 0] = v.x;
			r[1, 1] = v.y;
			r[2, 2] = v.z;
			return r;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = identity;
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
					r[i, j] = s;
				}
			return r;
		}
	}
}
