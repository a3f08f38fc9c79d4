using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// 4x4 matrix for column vectors: Mcr is column c, row r, so the translation is M41, M42, M43.
	/// a * b applies b first.
	/// </summary>
	public struct rMatrix4
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public static readonly rMatrix4 Identity = FromArray(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

		public static rMatrix4 RotationZ(float radian)
		{
			rMatrix4 m = Identity;
			m.M11 = m.M22 = (float)Math.Cos(radian);
			m.M12 = (float)Math.Sin(radian);
			m.M21 = -m.M12;
			return m;
		}

		public void Translate(float x, float y, float z) { M41 += x; M42 += y; M43 += z; }

		/// <summary>The rect with both corners moved by this matrix (z = 0); for rCamera.AllMatrix (UIPannel).</summary>
		public rRect TransformPoint(rRect r)
		{
			float x0 = M11 * r.x + M21 * r.y + M41, y0 = M12 * r.x + M22 * r.y + M42;
			float x1 = M11 * (r.x + r.width) + M21 * (r.y + r.height) + M41, y1 = M12 * (r.x + r.width) + M22 * (r.y + r.height) + M42;
			return new rRect(x0, y0, x1 - x0, y1 - y0);
		}

		public static rMatrix4 operator *(rMatrix4 a, rMatrix4 b)
		{
			float[] p = a.ToArray(), q = b.ToArray(), m = new float[16];
			for (int c = 0; c < 4; c++)
				for (int r = 0; r < 4; r++)
					for (int k = 0; k < 4; k++)
						m[c * 4 + r] += p[k * 4 + r] * q[c * 4 + k];
			return FromArray(m);
		}

		float[] ToArray() { return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 }; }

		static rMatrix4 FromArray(float[] v)
		{
			return new rMatrix4 { M11 = v[0], M12 = v[1], M13 = v[2], M14 = v[3], M21 = v[4], M22 = v[5], M23 = v[6], M24 = v[7],
				M31 = v[8], M32 = v[9], M33 = v[10], M34 = v[11], M41 = v[12], M42 = v[13], M43 = v[14], M44 = v[15] };
		}
	}
}
