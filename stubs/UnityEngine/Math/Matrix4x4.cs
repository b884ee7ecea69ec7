// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a column-major 4x4 float matrix with real maths.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity { get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }

		public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }
		public Vector4 GetRow(int i) { return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]); }

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 res = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
				{
					float sum = 0f;
					for (int k = 0; k < 4; k++) sum += lhs[r, k] * rhs[k, c];
					res[r, c] = sum;
				}
			return res;
		}
		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			return new Vector4(
				lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w,
				lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w,
				lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w,
				lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w);
		}

		public Vector3 MultiplyPoint(Vector3 v)
		{
			Vector3 res = MultiplyPoint3x4(v);
			float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			w = 1f / w;
			return res * w;
		}
		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z + m03,
				m10 * v.x + m11 * v.y + m12 * v.z + m13,
				m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 Translate(Vector3 v) { Matrix4x4 m = identity; m.m03 = v.x; m.m13 = v.y; m.m23 = v.z; return m; }
		public static Matrix4x4 Scale(Vector3 v) { Matrix4x4 m = new Matrix4x4(); m.m00 = v.x; m.m11 = v.y; m.m22 = v.z; m.m33 = 1f; return m; }
		public static Matrix4x4 Rotate(Quaternion q)
		{
			Matrix4x4 m = identity;
			Vector3 c0 = q * Vector3.right, c1 = q * Vector3.up, c2 = q * Vector3.forward;
			m.m00 = c0.x; m.m10 = c0.y; m.m20 = c0.z;
			m.m01 = c1.x; m.m11 = c1.y; m.m21 = c1.z;
			m.m02 = c2.x; m.m12 = c2.y; m.m22 = c2.z;
			return m;
		}
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return Translate(pos) * Rotate(q) * Scale(s); }

		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left); m.m11 = 2f / (top - bottom); m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left); m.m13 = -(top + bottom) / (top - bottom); m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / Mathf.Tan(fov * Mathf.Deg2Rad / 2f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect; m.m11 = f;
			m.m22 = (zFar + zNear) / (zNear - zFar); m.m23 = 2f * zFar * zNear / (zNear - zFar);
			m.m32 = -1f;
			return m;
		}
		public Matrix4x4 inverse { get { return Inverse(this); } }
		/// <summary>General inverse by cofactors; a singular matrix gives zero.</summary>
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			float[] inv = Cofactors(m);
			float det = m.m00 * inv[0] + m.m01 * inv[4] + m.m02 * inv[8] + m.m03 * inv[12];
			if (det == 0f) return zero;
			Matrix4x4 res = new Matrix4x4();
			// inv holds the adjugate in row-major order.
			for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) res[r, c] = inv[r * 4 + c] / det;
			return res;
		}
		static float[] Cofactors(Matrix4x4 m)
		{
			float[] a = new float[16];
			for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) a[r * 4 + c] = m[r, c];
			float[] inv = new float[16];
			inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
			inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
			inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
			inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
			inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
			inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
			inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
			inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
			inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
			inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
			inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
			inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
			inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
			inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
			inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
			inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
			return inv;
		}
		public override string ToString()
		{
			return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
