// Stand-in for the engine's Quaternion (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees, each in [0, 360): the rotation is about z, then x, then y.
		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude < 1E-10f)
			{
				return identity;
			}
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		// The engine's order: rotate about z first, then x, then y (q = qy * qx * qz).
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Mathf.Deg2Rad * 0.5;
			double hy = y * Mathf.Deg2Rad * 0.5;
			double hz = z * Mathf.Deg2Rad * 0.5;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		static Vector3 ToEuler(Quaternion q)
		{
			// Rotation matrix entries needed to undo R = Ry * Rx * Rz, from the normalised quaternion.
			double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
			if (n < 1E-20)
			{
				return Vector3.zero;
			}
			double x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n;
			double m12 = 2.0 * (y * z - w * x);
			double m02 = 2.0 * (x * z + w * y);
			double m22 = 1.0 - 2.0 * (x * x + y * y);
			double m10 = 2.0 * (x * y + w * z);
			double m11 = 1.0 - 2.0 * (x * x + z * z);
			double m00 = 1.0 - 2.0 * (y * y + z * z);
			double m20 = 2.0 * (x * z - w * y);
			double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
			double ax = Math.Atan2(-m12, cosX);
			double ay, az;
			if (cosX > 1E-6)
			{
				ay = Math.Atan2(m02, m22);
				az = Math.Atan2(m10, m11);
			}
			else
			{
				// Gimbal lock: put all of the turn about the vertical into y.
				az = 0.0;
				ay = Math.Atan2(-m20, m00);
			}
			return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
		}

		static float WrapDegrees(double radians)
		{
			double d = radians * (180.0 / Math.PI);
			d = d % 360.0;
			if (d < 0.0)
			{
				d += 360.0;
			}
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		// Rotation whose z axis points along forward and whose y axis is as close to upwards as possible.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			// A zero forward gives identity here with nothing logged. Unity also logs that the
			// look rotation viewing vector is zero.
			Vector3 zAxis = forward.normalized;
			if (zAxis.sqrMagnitude < 1E-10f)
			{
				return identity;
			}
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			if (xAxis.sqrMagnitude < 1E-10f)
			{
				return FromToRotation(Vector3.forward, zAxis);
			}
			xAxis = xAxis.normalized;
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			return FromAxes(xAxis, yAxis, zAxis);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// The rotation whose matrix has the given columns (orthonormal).
		internal static Quaternion FromAxes(Vector3 c0, Vector3 c1, Vector3 c2)
		{
			float m00 = c0.x, m10 = c0.y, m20 = c0.z;
			float m01 = c1.x, m11 = c1.y, m21 = c1.z;
			float m02 = c2.x, m12 = c2.y, m22 = c2.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1.0) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1.0 + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1.0 + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1.0 + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized;
			Vector3 b = toDirection.normalized;
			if (a.sqrMagnitude < 1E-10f || b.sqrMagnitude < 1E-10f)
			{
				return identity;
			}
			float d = Vector3.Dot(a, b);
			if (d < -0.999999f)
			{
				// Opposite: half a turn about any axis perpendicular to a.
				Vector3 axis = Vector3.Cross(Vector3.right, a);
				if (axis.sqrMagnitude < 1E-6f)
				{
					axis = Vector3.Cross(Vector3.up, a);
				}
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = Dot(rotation, rotation);
			if (n < 1E-20f)
			{
				return identity;
			}
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		// Angle in degrees between two rotations.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float d = Math.Abs(Dot(a, b));
			if (d > 0.999999f)
			{
				return 0f;
			}
			return (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
		}

		/// <summary>
		/// This is private in this stub, as is LerpUnclamped. Unity exposes
		/// Quaternion.SlerpUnclamped and Quaternion.LerpUnclamped as public.
		/// </summary>
		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float d = Dot(a, b);
			if (d < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				d = -d;
			}
			if (d > 0.9995f)
			{
				return LerpUnclamped(a, b, t);
			}
			double theta = Math.Acos(d);
			double sinTheta = Math.Sin(theta);
			float wa = (float)(Math.Sin((1.0 - t) * theta) / sinTheta);
			float wb = (float)(Math.Sin(t * theta) / sinTheta);
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		public static Quaternion Lerp(Quaternion from, Quaternion to, float t)
		{
			return LerpUnclamped(from, to, Mathf.Clamp01(t));
		}

		static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		}

		internal static Quaternion Normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(Dot(q, q));
			if (n < 1E-10f)
			{
				return identity;
			}
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			// v' = v + 2w(q x v) + 2 q x (q x v)
			float tx = 2f * (rotation.y * point.z - rotation.z * point.y);
			float ty = 2f * (rotation.z * point.x - rotation.x * point.z);
			float tz = 2f * (rotation.x * point.y - rotation.y * point.x);
			return new Vector3(
				point.x + rotation.w * tx + (rotation.y * tz - rotation.z * ty),
				point.y + rotation.w * ty + (rotation.z * tx - rotation.x * tz),
				point.z + rotation.w * tz + (rotation.x * ty - rotation.y * tx));
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs)
		{
			return Dot(lhs, rhs) > 0.999999f;
		}

		public static bool operator !=(Quaternion lhs, Quaternion rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
			{
				return false;
			}
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format("({0}, {1}, {2}, {3})", x.ToString("F1"), y.ToString("F1"), z.ToString("F1"), w.ToString("F1"));
		}
	}
}
