// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a column-vector 4x4 matrix (m<row><column>) for transforms and camera projection.
using System;

namespace UnityEngine
{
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

		// column-major index, as in Unity
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetColumn(int i)
		{
			return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]);
		}

		public Vector4 GetRow(int i)
		{
			return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
		}

		public void SetColumn(int i, Vector4 v)
		{
			this[0, i] = v.x;
			this[1, i] = v.y;
			this[2, i] = v.z;
			this[3, i] = v.w;
		}

		public void SetRow(int i, Vector4 v)
		{
			this[i, 0] = v.x;
			this[i, 1] = v.y;
			this[i, 2] = v.z;
			this[i, 3] = v.w;
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 t = new Matrix4x4();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
					{
						t[r, c] = this[c, r];
					}
				}
				return t;
			}
		}

		public Matrix4x4 inverse
		{
			get
			{
				return Inverse(this);
			}
		}

		// Gauss-Jordan on doubles; zero matrix when singular (like Unity)
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			double[,] a = new double[4, 8];
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					a[r, c] = m[r, c];
				}
				a[r, r + 4] = 1.0;
			}
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int r = col + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
					{
						pivot = r;
					}
				}
				if (Math.Abs(a[pivot, col]) < 1E-12)
				{
					return zero;
				}
				if (pivot != col)
				{
					for (int c = 0; c < 8; c++)
					{
						double t = a[col, c];
						a[col, c] = a[pivot, c];
						a[pivot, c] = t;
					}
				}
				double p = a[col, col];
				for (int c = 0; c < 8; c++)
				{
					a[col, c] /= p;
				}
				for (int r = 0; r < 4; r++)
				{
					if (r != col && a[r, col] != 0.0)
					{
						double f = a[r, col];
						for (int c = 0; c < 8; c++)
						{
							a[r, c] -= f * a[col, c];
						}
					}
				}
			}
			Matrix4x4 res = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					res[r, c] = (float)a[r, c + 4];
				}
			}
			return res;
		}

		public static Matrix4x4 Translate(Vector3 v)
		{
			Matrix4x4 m = identity;
			m.m03 = v.x;
			m.m13 = v.y;
			m.m23 = v.z;
			return m;
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = v.x;
			m.m11 = v.y;
			m.m22 = v.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 Rotate(Quaternion q)
		{
			float x2 = q.x * 2f;
			float y2 = q.y * 2f;
			float z2 = q.z * 2f;
			float xx = q.x * x2;
			float yy = q.y * y2;
			float zz = q.z * z2;
			float xy = q.x * y2;
			float xz = q.x * z2;
			float yz = q.y * z2;
			float wx = q.w * x2;
			float wy = q.w * y2;
			float wz = q.w * z2;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = 1f - (yy + zz);
			m.m10 = xy + wz;
			m.m20 = xz - wy;
			m.m01 = xy - wz;
			m.m11 = 1f - (xx + zz);
			m.m21 = yz + wx;
			m.m02 = xz + wy;
			m.m12 = yz - wx;
			m.m22 = 1f - (xx + yy);
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = Rotate(q);
			m.m00 *= s.x;
			m.m10 *= s.x;
			m.m20 *= s.x;
			m.m01 *= s.y;
			m.m11 *= s.y;
			m.m21 *= s.y;
			m.m02 *= s.z;
			m.m12 *= s.z;
			m.m22 *= s.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			return m;
		}

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			this = TRS(pos, q, s);
		}

		// OpenGL-style projection, as Unity's Camera.projectionMatrix (camera looks down -z in view space)
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = (zFar + zNear) / (zNear - zFar);
			m.m23 = 2f * zFar * zNear / (zNear - zFar);
			m.m32 = -1f;
			return m;
		}

		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 res = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					res[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
				}
			}
			return res;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			Vector4 res;
			res.x = lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w;
			res.y = lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w;
			res.z = lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w;
			res.w = lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w;
			return res;
		}

		// full transform with the perspective divide
		public Vector3 MultiplyPoint(Vector3 v)
		{
			Vector4 r = this * new Vector4(v.x, v.y, v.z, 1f);
			float w = r.w;
			if (w != 0f)
			{
				w = 1f / w;
			}
			return new Vector3(r.x * w, r.y * w, r.z * w);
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

		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			for (int i = 0; i < 16; i++)
			{
				if (lhs[i] != rhs[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && this == (Matrix4x4)other;
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
			string s = "";
			for (int r = 0; r < 4; r++)
			{
				s += this[r, 0].ToString("F5", ci) + "\t" + this[r, 1].ToString("F5", ci) + "\t" + this[r, 2].ToString("F5", ci) + "\t" + this[r, 3].ToString("F5", ci) + "\n";
			}
			return s;
		}
	}
}
